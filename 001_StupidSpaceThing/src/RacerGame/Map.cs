/*
 * Models the ground as a Width by Height grid of square cells that can be dented and slowly rise
 * back. Each cell owns four vertices and six indices in shared arrays, which Draw renders as one
 * triangle list shifted along Z by ZOffset. Any thread may call Bomb: it queues a payload under
 * bombLock. A worker thread started by the constructor drains that queue, lowers cell target
 * heights and runs Flow while holding the vertex array, which Draw also locks. Cells record
 * occupiers, read by Occupy, GetFreeCell and CheckCollision, and two static physics walls flank
 * the grid.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;

namespace RacerGame {
  class Map {
    public const float MinHeight = 0.2f, MaxHeight = 5.6f;
    /// <summary>
    /// Resting height for cells. The constructor assigns 2.9, Flow lets targets rise back to it,
    /// and the two-argument Bomb sets its floor three below it.
    /// </summary>
    public static float MidHeight;

    public readonly int Width, Height;
    public readonly float CellSize, HalfCellSize;
    public Vector3 TopLeft, TopRight, BottomLeft, BottomRight, Center;
    /// <summary>
    /// Cell (x, z) owns the four entries starting at 4 * (z * Width + x). The array also serves as
    /// the lock that keeps Draw and the worker's Flow apart.
    /// </summary>
    public VertexPositionColorTexture[] Vertices;
    public int[] Indices;
    public VertexDeclaration VertexDeclaration;
    public readonly int PrimitiveCount;

    /// <summary>
    /// The worker swaps in a new queue rather than draining this one in place, so every access to
    /// the field goes through bombLock.
    /// </summary>
    Queue<BombPayload> bombQueue = new Queue<BombPayload>();
    readonly object bombLock = new object();

    Cell[,] cells;

    /// <summary>
    /// The worker loops only while this field refers to it, so Stop ends the loop by clearing it.
    /// </summary>
    Thread thread;
    /// <summary>
    /// Stride of the line walk in CheckCollision; with 1, every cell along the line is visited.
    /// </summary>
    readonly int step = 1;

    Effect effect;
    GraphicsDevice device;

    /// <summary>
    /// Builds a new vector on each read. HiveEntity adds it to lift its position to MaxHeight.
    /// </summary>
    public static Vector3 MaxHeightOffset { get { return new Vector3(0, Map.MaxHeight, 0); } }

    float zOffset;
    Body leftWall, rightWall;
    public float ZOffset {
      get { return zOffset; }
      // Keeps each wall's X and sets its Y to the offset itself. Bomb subtracts the same offset to
      // turn world positions into grid positions.
      set {
        zOffset = value;
        leftWall.Position = new Vector2(leftWall.Position.X, zOffset);
        rightWall.Position = new Vector2(rightWall.Position.X, zOffset);
      }
    }

    public static Color DefaultColor = new Color(new Vector4(0.6f, 0.3f, 0.6f, 0.7f));

    /// <summary>
    /// A queued bomb. Position2D is already in grid space (world X, and world Z minus ZOffset),
    /// Force sets depth and reach, and Limit is the lowest target height the bomb may set.
    /// </summary>
    class BombPayload {
      public readonly Vector2 Position2D;
      public readonly float Force, Limit;
      public BombPayload(Vector2 position2D, float force, float limit) {
        this.Position2D = position2D;
        this.Force = force;
        this.Limit = limit;
      }
    }

    public Map(GraphicsDevice device, int width, int height, float cellSize) {
      Map.MidHeight = 2.9f;
      this.Width = width;
      this.Height = height;
      this.CellSize = cellSize;
      this.HalfCellSize = cellSize / 2f;
      this.device = device;

      // X runs from 0 at the right corners to Width * CellSize at the left ones; Z runs from 0 at
      // the bottom to Height * CellSize at the top.
      TopLeft = new Vector3(Width*CellSize, 0, Height*CellSize);
      TopRight = new Vector3(0, 0, Height*CellSize);
      BottomLeft = new Vector3(Width*CellSize, 0, 0);
      BottomRight = new Vector3(0, 0, 0);

      Center = new Vector3((Width*CellSize) / 2, 0, (Height*CellSize) / 2);

      VertexDeclaration = new VertexDeclaration(device, VertexPositionColorTexture.VertexElements);
      cells = new Cell[Width, Height];

      // Two triangles per cell: a 10 by 10 grid gets 400 vertices, 600 indices and 200 primitives.
      Vertices = new VertexPositionColorTexture[Width * Height * 4];
      Indices = new int[Width * Height * 6];
      PrimitiveCount = Indices.Length / 3;

      Random rand = new Random();

      int vertexOffset = 0;
      int indexOffset = 0;
      
      // Create left and right deathboxes
      rightWall = BodyFactory.Instance.CreateRectangleBody(RacerGame.Simulator, 4f, height * cellSize, 10000000f);
      // Centred 2 units outside the grid with a width of 4, so its inner edge lies on X = 0; the
      // other wall's inner edge lies on X = width * cellSize. Both span the grid's full Z length.
      rightWall.Position = new Vector2(-2, (height * cellSize) / 2);
      rightWall.IsStatic = true;
      Geom rightWallGeom = GeomFactory.Instance.CreateRectangleGeom(RacerGame.Simulator, rightWall, 4f, height * cellSize);
      rightWallGeom.RestitutionCoefficient = 1.0f;
      rightWallGeom.FrictionCoefficient = 0.0f;

      leftWall = BodyFactory.Instance.CreateRectangleBody(RacerGame.Simulator, 4f, height * cellSize, 10000000f);
      leftWall.Position = new Vector2(width * cellSize + 2, (height * cellSize) / 2);
      leftWall.IsStatic = true;
      Geom leftWallGeom = GeomFactory.Instance.CreateRectangleGeom(RacerGame.Simulator, leftWall, 4f, height * cellSize);
      leftWallGeom.RestitutionCoefficient = 1.0f;
      leftWallGeom.FrictionCoefficient = 0.0f;

      for (int z = 0; z < Height; z++) {
        for (int x = 0; x < Width; x++) {
          // Cells are created row by row, so offsets advance by 4 and 6 in the same order the
          // Vertices layout uses.
          cells[x, z] = new Cell(x, z, Map.MidHeight, cellSize, Vertices, Indices, vertexOffset, indexOffset);
          vertexOffset += 4;
          indexOffset += 6;
        }
      }

      for (int z = 0; z < Height; z++) {
        for (int x = 0; x < Width; x++) {
          // Only orthogonal neighbours are linked: corner cells get 2, edge cells 3, all others 4.
          List<Cell> l = new List<Cell>();
          if (x > 0) l.Add(cells[x - 1, z]);
          if (x < Width - 1) l.Add(cells[x + 1, z]);
          if (z > 0) l.Add(cells[x, z - 1]);
          if (z < Height - 1) l.Add(cells[x, z + 1]);

          cells[x, z].Neighbors = l.ToArray();
        }
      }

      // Started last, once every cell exists. The field is assigned before Start so that the
      // worker's loop check sees its own thread.
      thread = new Thread(bombProcess);
      thread.Start();
    }

    /// <summary>
    /// Drops every occupier but leaves heights and pending bombs as they are.
    /// </summary>
    public void Clear() {
      // Clear enemy stuff
      for (int z = 0; z < Height; z++) {
        for (int x = 0; x < Width; x++) {
          cells[x, z].Occupier = null;
        }
      }
    }

    /// <summary>
    /// Does not wait: the worker notices on its next loop check, after finishing any pass and sleep
    /// under way.
    /// </summary>
    public void Stop() {
      thread = null;
    }

    public void Bomb(Vector2 position2D, float force) {
      // Default floor: with MidHeight at 2.9 this is -0.1, computed at call time.
      Bomb(position2D, force, Map.MidHeight - 3);
    }

    /// <summary>
    /// Only queues the bomb. Heights change later on the worker thread, so the caller never waits
    /// on terrain work.
    /// </summary>
    public void Bomb(Vector2 position2D, float force, float limit) {
      lock (bombLock) {
        bombQueue.Enqueue(new BombPayload(position2D - new Vector2(0, zOffset), force, limit));
      }
    }

    public void LoadEffect(Effect effect) {
      this.effect = effect;
    }

    /// <summary>
    /// LoadEffect must have been called first. The vertex lock keeps the worker from rewriting cell
    /// heights while the array is handed to the device.
    /// </summary>
    public void Draw(Camera camera) {
      effect.Parameters["World"].SetValue(Matrix.CreateTranslation(new Vector3(0, 0, ZOffset)));
      effect.Parameters["View"].SetValue(camera.View);
      effect.Parameters["Projection"].SetValue(camera.Projection);
      effect.Parameters["Height"].SetValue(Height);
      effect.Parameters["Width"].SetValue(Width);
      effect.Parameters["CellSize"].SetValue(CellSize);

      effect.Parameters["Texture"].SetValue(ShaderSystem.animatedTexture.Texture);

      device.VertexDeclaration = VertexDeclaration;

      effect.Begin();
      foreach (EffectPass pass in effect.CurrentTechnique.Passes) {
        pass.Begin();

        lock (Vertices)
          device.DrawUserIndexedPrimitives<VertexPositionColorTexture>(PrimitiveType.TriangleList, Vertices, 0, Vertices.Length, Indices, 0, PrimitiveCount);

        pass.End();
      }
      effect.End();
    }

    void bombProcess() {
      // Pins the worker to hardware thread 3.
      thread.SetProcessorAffinity(new int[] { 3 });
      while (thread == Thread.CurrentThread) {
        Queue<BombPayload> queue = null;
        lock (bombLock) {
          // Takes the whole pending queue and leaves an empty one, so Bomb callers are blocked
          // only for the swap, not for the height work.
          queue = bombQueue;
          bombQueue = new Queue<BombPayload>();
        }

        if (queue.Count > 0) {
          while (queue.Count > 0) {
            BombPayload payload = queue.Dequeue();

            // Grid index of the cell nearest the blast, with cell centres at half a cell: with
            // CellSize 2 and X of 5, fx is 2 and x is 2.
            float fx = (payload.Position2D.X - HalfCellSize) / CellSize;
            float fy = (payload.Position2D.Y - HalfCellSize) / CellSize;
            int x = (int)Math.Floor(fx);
            int y = (int)Math.Floor(fy);

            // Force is cast before dividing, so force 37 gives a reach of 7; any force below 20
            // gives the minimum reach of 4.
            int r = (int)payload.Force / 5;
            if (r < 4) r = 4;
            // Upper bounds are exclusive, so the square covers 2r columns and rows, with one more
            // on the low side of the centre cell. Cells off the grid are skipped.
            for (int ix = x - r; ix < x + r; ix++) {
              if (ix >= 0 && ix < Width) {
                for (int iy = y - r; iy < y + r; iy++) {
                  if (iy >= 0 && iy < Height) {
                    // Squared Manhattan distance from the exact blast point, floored at 1 so cells
                    // near the centre take the full force. Force 20 at distance 2 gives s of 4 and
                    // a target of 2.9 - 5 = -2.1, which the default limit of -0.1 then raises to
                    // -0.1.
                    float s = (float)Math.Pow(Math.Abs(ix - fx) + Math.Abs(iy - fy), 2);
                    if (s < 1) s = 1;
                    float targetHeight = (-payload.Force / s) + Map.MidHeight;
                    // A bomb only deepens a cell; a shallower dent never overrides a deeper
                    // pending target.
                    if (targetHeight < cells[ix, iy].TargetHeight) {
                      cells[ix, iy].TargetHeight = targetHeight;
                      if (cells[ix, iy].TargetHeight < payload.Limit) {
                        cells[ix, iy].TargetHeight = payload.Limit;
                      }
                    }
                  }
                }
              }
            }
          }

          // Cells relax only on passes that processed at least one bomb, not on every loop. The
          // vertices they rewrite are not drawn meanwhile.
          lock (Vertices)
            Flow();
        }
        // Polls about every 10 ms; an idle pass only swaps an empty queue.
        Thread.Sleep(10);
      }
    }
    /// <summary>
    /// Steps every cell once. The worker calls it under the Vertices lock, which keeps Draw from
    /// seeing a half-updated grid.
    /// </summary>
    public void Flow() {
      foreach (Cell cell in cells) {
        cell.Flow();
      }
    }

    public Cell GetCell(FactionEntity entity) {
      return GetCell(entity.Position);
    }

    /// <summary>
    /// Reads the vector's Y as the world Z coordinate; no ZOffset is subtracted here.
    /// </summary>
    public Cell GetCell(Vector2 Position2D) {
      return GetCell(new Vector3(Position2D.X, 0, Position2D.Y));
    }

    /// <summary>
    /// Never returns null: positions off the grid clamp to the nearest edge cell. With CellSize 2,
    /// an X of -3 floors to -2 and becomes column 0.
    /// </summary>
    public Cell GetCell(Vector3 Position) {
      float fx = Position.X / CellSize;
      float fz = Position.Z / CellSize;
      int x = (int)Math.Floor(fx);
      int z = (int)Math.Floor(fz);
      
      if (x < 0) x = 0;
      if (z < 0) z = 0;
      if (x >= Width) x = Width - 1;
      if (z >= Height) z = Height - 1;

      return cells[x, z];
    }

    /// <summary>
    /// Claims the unit's cell only when it is empty, and returns null when another entity already
    /// holds it.
    /// </summary>
    public Cell Occupy(Unit unit) {
      Cell cell = GetCell(unit);
      if (cell.Occupier == null) {
        cell.Occupier = unit;
        return cell;
      }
      return null;
    }
    /// <summary>
    /// Marks, or with inverse clears, a square of cells around the entity, sized from its collision
    /// shape. Clearing empties those cells whoever holds them.
    /// </summary>
    public void Occupy(FactionEntity entity, bool inverse) {
      Cell cell = GetCell(entity);
      int extent = 0;
      if (entity.Entity.ColObject is ColCircle) {
        ColCircle cc = entity.Entity.ColObject as ColCircle;
        // Truncated, so radius 5 with CellSize 2 gives extent 2 and a 5 by 5 square. A radius
        // under one cell marks only the centre cell, as does any other collision type.
        extent = (int)(cc.Radius / CellSize);
      } else if (entity.Entity.ColObject is ColRect) {
        ColRect cr = entity.Entity.ColObject as ColRect;
        extent = (int)((cr.Width / 2) / CellSize);
      }
      for (int x = cell.X - extent; x <= cell.X + extent; x++) {
        if (x >= 0 && x < Width) {
          for (int z = cell.Z - extent; z <= cell.Z + extent; z++) {
            if (z >= 0 && z < Height) {
              if (inverse) {
                cells[x, z].Occupier = null;
              } else {
                cells[x, z].Occupier = entity;
              }
            }
          }
        }
      }
    }

    public Cell GetFreeCell() {
      return GetFreeCell(0, Width, 0, Height);
    }

    /// <summary>
    /// Searches columns and rows from cell - cellRadius up to, but not including, cell +
    /// cellRadius.
    /// </summary>
    public Cell GetFreeCell(Vector3 Position, int cellRadius) {
      Map.Cell cell = GetCell(Position);
      return GetFreeCell(cell.X - cellRadius, cell.X + cellRadius, cell.Z - cellRadius, cell.Z + cellRadius);
    }

    /// <summary>
    /// Upper bounds are exclusive, as Random.Next expects. Cells are drawn at random until one with
    /// no occupier is found; when every cell in range is held, the first cell drawn is returned
    /// (a Hive refunds a structure queued on a held cell).
    /// </summary>
    public Cell GetFreeCell(int fromX, int toX, int fromZ, int toZ) {
      // Clamping keeps the range on the grid. The range still has to hold at least one column and
      // one row, or Random.Next gets an empty or reversed range.
      if (fromX < 0) fromX = 0;
      if (toX > Width) toX = Width;
      if (fromZ < 0) fromZ = 0;
      if (toZ > Height) toZ = Height;

      int x, z;
      bool free = false;
      // A full scan first decides whether any cell is free; without it, the random draw below
      // would never end on a fully held range.
      for (x = fromX; x < toX; x++)
        for (z = fromZ; z < toZ; z++)
          free |= cells[x, z].Occupier == null;
      do {
        x = RacerGame.Random.Next(fromX, toX);
        z = RacerGame.Random.Next(fromZ, toZ);
      } while (free && cells[x, z].Occupier != null);

      return cells[x, z];
    }

    /// <summary>
    /// One grid square. Its four vertices and six indices live in the Map's shared arrays at the
    /// offsets it is given.
    /// </summary>
    internal class Cell {
      const float movement = 0.15f;
      public readonly int X, Z;
      public float Height;
      private float size;
      VertexPositionColorTexture[] vertices;
      int[] indices;
      int vertexOffset, indexOffset;
      bool inited;
      /// <summary>
      /// Height the cell is moving towards. Bombs lower it, and Flow raises it by movement per step
      /// until it is back at MidHeight.
      /// </summary>
      public float TargetHeight = Map.MidHeight;
      public Cell[] Neighbors;

      /// <summary>
      /// Grid steps without diagonals: cells (1, 2) and (4, 0) are 3 + 2 = 5 apart.
      /// </summary>
      public int ManhattanDistance(Cell other) {
        return Math.Abs(X - other.X) + Math.Abs(Z - other.Z);
      }

      FactionEntity occupier;
      public FactionEntity Occupier {
        get { return occupier; }
        set { occupier = value; }
      }

      public int AStarValue = -1;

      public Cell(int x, int z, float height, float size, VertexPositionColorTexture[] vertices, int[] indices, int vertexOffset, int indexOffset) {
        this.X = x;
        this.Z = z;
        this.Height = height;
        this.size = size;
        this.vertices = vertices;
        this.indices = indices;
        this.vertexOffset = vertexOffset;
        this.indexOffset = indexOffset;
        tempVertices[4] = new Vector3(x * size, 0, z * size);
        tempVertices[5] = new Vector3((x + 1) * size, 0, z * size);
        tempVertices[6] = new Vector3((x + 1) * size, 0, (z + 1) * size);
        tempVertices[7] = new Vector3(x * size, 0, (z + 1) * size);
        Generate();
        inited = true;
      }

      /// <summary>
      /// The target first rises by 0.15, capped at MidHeight, then Height moves 0.15 towards it
      /// without passing it. From Height 2.9 and target -0.1, one step gives target 0.05 and Height
      /// 2.75. The cell sinks until the rising target meets it at 1.4 after ten steps, and then
      /// both climb together.
      /// </summary>
      public void Flow() {
        TargetHeight += movement;
        if (TargetHeight > Map.MidHeight) TargetHeight = Map.MidHeight;
        if (Height < TargetHeight) {
          Height += movement;
          if (Height > TargetHeight) Height = TargetHeight;
        } else {
          Height -= movement;
          if (Height < TargetHeight) Height = TargetHeight;
        }
        updateHeight();
      }

      /// <summary>
      /// Moves only the Y of the cell's four vertices; X, Z, colour, texture and indices stay as
      /// Generate wrote them.
      /// </summary>
      private void updateHeight() {
        vertices[vertexOffset].Position.Y = Height;
        vertices[vertexOffset + 1].Position.Y = Height;
        vertices[vertexOffset + 2].Position.Y = Height;
        vertices[vertexOffset + 3].Position.Y = Height;
      }

      Vector3[] tempVertices = new Vector3[8];
      /// <summary>
      /// Writes the cell's flat quad at its current Height, with corners in the order drawn below.
      /// </summary>
      public void Generate() {
        tempVertices[0] = new Vector3(X * size, Height, Z * size);
        tempVertices[1] = new Vector3((X + 1) * size, Height, Z * size);
        tempVertices[2] = new Vector3((X + 1) * size, Height, (Z + 1) * size);
        tempVertices[3] = new Vector3(X * size, Height, (Z + 1) * size);
        
        buildSide(
            tempVertices[0], tempVertices[1], //   0 - 1
            tempVertices[2], tempVertices[3], //   | \ |
            DefaultColor, vertexOffset, indexOffset); //   3 - 2
      }

      /// <summary>
      /// Each cell maps the whole texture once. Indices are written only during construction, while
      /// inited is still false, forming triangles 0-1-2 and 2-3-0; later rebuilds replace vertices
      /// only.
      /// </summary>
      void buildSide(Vector3 v0, Vector3 v1, Vector3 v2, Vector3 v3, Color color, int vertexOffset, int indexOffset) {
        vertices[vertexOffset] = new VertexPositionColorTexture(v0, color, textureUpperLeft);
        vertices[vertexOffset + 1] = new VertexPositionColorTexture(v1, color, textureUpperRight);
        vertices[vertexOffset + 2] = new VertexPositionColorTexture(v2, color, textureLowerRight);
        vertices[vertexOffset + 3] = new VertexPositionColorTexture(v3, color, textureLowerLeft);

        if (!inited) {
          indices[indexOffset + 0] = vertexOffset + 0;
          indices[indexOffset + 1] = vertexOffset + 1;
          indices[indexOffset + 2] = vertexOffset + 2;
          indices[indexOffset + 3] = vertexOffset + 2;
          indices[indexOffset + 4] = vertexOffset + 3;
          indices[indexOffset + 5] = vertexOffset + 0;
        }
      }

      static Vector2 textureUpperLeft = new Vector2(0.0f, 0.0f);
      static Vector2 textureUpperRight = new Vector2(1.0f, 0.0f);
      static Vector2 textureLowerLeft = new Vector2(0.0f, 1.0f);
      static Vector2 textureLowerRight = new Vector2(1.0f, 1.0f);
    }

    #region AStar
    public LinkedList<Cell> GetPath(Vector3 start, Vector3 end) {
      throw new ApplicationException("definitely not yet working");
    }
    #endregion

    #region Collision
    /// <summary>
    /// Walks grid cells on the straight line from v0's cell to v1's. It returns the column and row
    /// of the first occupied cell other than v0's own, or null if there is none. The result is cell
    /// indices, not world coordinates.
    /// </summary>
    public Vector2? CheckCollision(Vector2 v0, Vector2 v1) {
      /* Get cells */
      Cell v0cell = GetCell(v0);
      Cell v1cell = GetCell(v1);
      if (v0cell.X < 0 || v0cell.X >= Width || v0cell.Z < 0 || v0cell.Z >= Height)
        return null;

      /* Line
       *
       *  v1 x
       *     | \
       *     |  v0 x
       *
       *  using bresenham's algorithm */
      int x0 = v0cell.X; int x1 = v1cell.X;
      int y0 = v0cell.Z; int y1 = v1cell.Z;
      int w = Width; int h = Height;
      int tmp;
      // Steep lines swap x with z, and width with height, so the loop always steps along the
      // longer axis; the cells[y, x] lookups below undo the swap.
      bool steep = Math.Abs(y1 - y0) > Math.Abs(x1 - x0);
      if (steep) {
        tmp = x0; x0 = y0; y0 = tmp;
        tmp = x1; x1 = y1; y1 = tmp;
        tmp = w; w = h; h = tmp;
      }

      bool right = false;
      // Swapping endpoints keeps x0 <= x1 for the error terms. The right flag records the swap so
      // the walk below still starts from v0's end.
      if (x0 > x1) {
        right = true;
        tmp = x0; x0 = x1; x1 = tmp;
        tmp = y0; y0 = y1; y1 = tmp;
      }

      int deltax = (x1 - x0) * step;
      int deltay = Math.Abs(y1 - y0) * step;
      // Bresenham error term: from (0, 0) to (4, 2), with deltax 4 and deltay 2, the walk visits
      // (0,0), (1,0), (2,1), (3,1) and (4,2).
      int error = -deltax / 2;
      int ystep;
      if (y0 < y1)
        ystep = step;
      else
        ystep = -1 * step;

      if (!right) {
        int y = y0;
        for (int x = x0; x <= x1 && x < w; x += step) {
          if (y < 0 || y >= h) break;
          if (steep) {
            // The start cell is skipped so an entity's own occupancy never counts as a hit.
            if (cells[y, x].Occupier != null && (y != v0cell.X || x != v0cell.Z))
              return new Vector2(y, x);
          } else {
            if (cells[x, y].Occupier != null && (x != v0cell.X || y != v0cell.Z))
              return new Vector2(x, y);
          }
          error = error + deltay;
          if (error > 0) {
            y = y + ystep;
            error = error - deltax;
          }
        }
      } else {
        // Starts at the swapped end, which is v0's cell, and moves x down and y against ystep, so
        // the first hit is still the one nearest v0.
        int y = y1;
        for (int x = x1; x >= x0 && x >= 0; x -= step) {
          if (y < 0 || y >= h) break;
          if (steep) {
            if (cells[y, x].Occupier != null && (y != v0cell.X || x != v0cell.Z))
              return new Vector2(y, x);
          } else {
            if (cells[x, y].Occupier != null && (x != v0cell.X || y != v0cell.Z))
              return new Vector2(x, y);
          }
          error = error + deltay;
          if (error > 0) {
            y = y - ystep;
            error = error - deltax;
          }
        }
      }
      return null;
    }
    #endregion
  }
}
