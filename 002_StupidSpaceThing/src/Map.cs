/*
 * Holds a grid of terrain cells that share one vertex and index array, plus four static physics
 * walls around the field. It answers cell lookup, occupancy, free-cell and line-of-sight queries.
 * Bomb calls only enqueue under bombLock; a worker thread started in the constructor swaps the
 * queue out, lowers target heights around each bomb, then runs Flow under a lock on Vertices.
 * Heights sink toward those targets and recover toward MidHeight step by step. Occupancy is one
 * FactionEntity reference per cell, read by the free-cell search and the line walk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Threading;

namespace StupidSpaceThing
{
    class Map
    {
        public const float MinHeight = 0.2f, MaxHeight = 5.6f;

        private Cell[,] cells;
        public readonly int Width, Height;
        public readonly float CellSize;
        public readonly float HalfCellSize;

        /// <summary>
        /// The corner names are mirrored along X: both Left corners lie at the far X edge, both
        /// Right corners at X 0.
        /// </summary>
        public Vector3 TopLeft, TopRight, BottomLeft, BottomRight, Center;
        /// <summary>
        /// Static and reset by every constructor, so all maps share it; cells and the bomb math
        /// read it.
        /// </summary>
        public static float MidHeight;

        /// <summary>
        /// One quad per cell, four vertices and six indices each, written row by row in z and then
        /// x, so cell (x, z) starts at vertex 4 * (z * Width + x).
        /// </summary>
        public VertexPositionColorTexture[] Vertices;
        public int[] Indices;
        public VertexDeclaration VertexDeclaration;
        /// <summary>
        /// Two triangles per cell, so Width * Height * 2.
        /// </summary>
        public readonly int PrimitiveCount;

        /// <summary>
        /// Snapshot of one Bomb call, handed from the calling thread to the worker through
        /// bombQueue.
        /// </summary>
        private class BombPayload
        {
            public readonly Vector2 Position2D;
            public readonly float Force;
            public readonly float Limit;

            public BombPayload(Vector2 position2D, float force, float limit)
            {
                this.Position2D = position2D;
                this.Force = force;
                this.Limit = limit;
            }
        }
        /// <summary>
        /// The worker swaps in a new queue under bombLock, so callers and the worker never share
        /// one queue instance outside the lock.
        /// </summary>
        private Queue<BombPayload> bombQueue = new Queue<BombPayload>();
        private readonly object bombLock = new object();
        private Thread thread;

        /// <summary>
        /// Grid step of the line walk in CheckCollision; with 1, every column along the line is
        /// visited.
        /// </summary>
        private readonly int step = 1;
        public static Vector3 MaxHeightOffset
        {
            get { return new Vector3(0, MaxHeight, 0); }
        }

        public static Color DefaultColor = new Color(new Vector4(.6f, .3f, .6f, .7f));
        public Map(GraphicsDevice device, int width, int height, float cellSize)
        {
            // Set before any cell is built, because each Cell starts at MidHeight and its
            // TargetHeight initializer reads it.
            MidHeight = 2.9f;

            this.Width = width;
            this.Height = height;
            this.CellSize = cellSize;
            this.HalfCellSize = cellSize / 2f;

            this.TopLeft = new Vector3(Width * CellSize, 0f, Height * CellSize);
            this.TopRight = new Vector3(0f, 0, Height * CellSize);
            this.BottomLeft = new Vector3(Width * CellSize, 0f, 0f);
            this.BottomRight = new Vector3(0f, 0f, 0f);
            this.Center = new Vector3((Width * CellSize) / 2f, 0f, (Height * CellSize) / 2f);

            this.VertexDeclaration = new VertexDeclaration(device, VertexPositionColorTexture.VertexElements);
            
            this.cells = new Cell[Width, Height];
            Vertices = new VertexPositionColorTexture[(Width * Height) * 4];
            Indices = new int[(Width * Height) * 6];
            PrimitiveCount = Indices.Length / 3;

            int indicesOffset = 0;
            int verticesOffset = 0;

            #region createCollisionLines
            // Each wall is 4 units thick and centered 2 units outside the field, so its inner face
            // lies on the edge: the south wall, centered at -2, spans -4 to 0.
            float thickness = 4f;
            float cushion = -2f;

            //SOUTH WALL
            FarseerGames.FarseerPhysics.Dynamics.Body body = FarseerGames.FarseerPhysics.Dynamics.BodyFactory.Instance.CreateRectangleBody(Game1.Simulator, width * CellSize, thickness, 10000000);
            // Physics Y stands for map Z here, as in GetCell(Vector2).
            body.Position = new Vector2((width * CellSize) / 2f, cushion);
            body.IsStatic = true;
            FarseerGames.FarseerPhysics.Collisions.Geom geom = FarseerGames.FarseerPhysics.Collisions.GeomFactory.Instance.CreateRectangleGeom(Game1.Simulator, body, (width * CellSize), thickness);
            // Restitution 1 and friction 0 let bodies rebound off the walls with no loss of speed.
            geom.RestitutionCoefficient = 1f;
            geom.FrictionCoefficient = 0f;

            //NORTH WALL
            body = FarseerGames.FarseerPhysics.Dynamics.BodyFactory.Instance.CreateRectangleBody(Game1.Simulator, width * CellSize, thickness, 10000000);
            body.Position = new Vector2((width * CellSize) / 2f, (height * CellSize) + Math.Abs(cushion));
            body.IsStatic = true;
            geom = FarseerGames.FarseerPhysics.Collisions.GeomFactory.Instance.CreateRectangleGeom(Game1.Simulator, body, (width * CellSize), thickness);
            geom.RestitutionCoefficient = 1f;
            geom.FrictionCoefficient = 0f;

            //WEST WALL
            body = FarseerGames.FarseerPhysics.Dynamics.BodyFactory.Instance.CreateRectangleBody(Game1.Simulator, thickness, (height * CellSize), 10000000);
            body.Position = new Vector2(cushion, (height * CellSize) / 2f);
            body.IsStatic = true;
            geom = FarseerGames.FarseerPhysics.Collisions.GeomFactory.Instance.CreateRectangleGeom(Game1.Simulator, body, thickness, (height * CellSize));
            geom.RestitutionCoefficient = 1f;
            geom.FrictionCoefficient = 0f;

            //EAST WALL
            body = FarseerGames.FarseerPhysics.Dynamics.BodyFactory.Instance.CreateRectangleBody(Game1.Simulator, thickness, height * CellSize, 10000000);
            body.Position = new Vector2((width * CellSize)+Math.Abs(cushion), (height * CellSize) / 2f);
            body.IsStatic = true;
            geom = FarseerGames.FarseerPhysics.Collisions.GeomFactory.Instance.CreateRectangleGeom(Game1.Simulator, body, thickness, height * CellSize);
            geom.RestitutionCoefficient = 1f;
            geom.FrictionCoefficient = 0f;
            #endregion

            //create vertices and initialize Cells
            for (int z = 0; z < Height; z++)
            {
                for (int x = 0; x < Width; x++)
                {
                    // Each cell writes its own quad into the shared arrays at these offsets.
                    cells[x, z] = new Cell(x, z, MidHeight, cellSize, Vertices, Indices, verticesOffset, indicesOffset);


                    verticesOffset += 4;
                    indicesOffset += 6;
                }
            }

            //create Cell neighbors
            for (int z = 0; z < Height; z++)
            {
                for (int x = 0; x < Width; x++)
                {
                    // Only the four edge-adjacent cells count, so border cells get three neighbors
                    // and corner cells two.
                    List<Cell> neighbors = new List<Cell>();
                    if (x > 0) neighbors.Add(cells[x - 1, z]);
                    if (x < Width - 1) neighbors.Add(cells[x + 1, z]);
                    if (z > 0) neighbors.Add(cells[x, z - 1]);
                    if (z < Height - 1) neighbors.Add(cells[x, z + 1]);

                    cells[x, z].Neighbors = neighbors.ToArray();
                }
            }

            // The worker loops until Stop clears the thread field.
            thread = new Thread(new ThreadStart(bombProcess));
            thread.Start();
        }

        /// <summary>
        /// Only occupancy is reset; heights and target heights stay.
        /// </summary>
        public void Clear()
        {
            for (int z = 0; z < Height; z++)
            {
                for (int x = 0; x < Width; x++)
                {
                    cells[x, z].Occupier = null;
                }
            }
        }

        public void Stop()
        {
            // The worker ends after its current batch of bombs.
            thread = null;
        }

        public void Bomb(Vector2 position2D, float force)
        {
            // The default limit is MidHeight - 3, so with MidHeight 2.9 a bomb lowers a cell's
            // target to -0.1 at most.
            Bomb(position2D, force, MidHeight-3);
        }

        public void Bomb(Vector2 position2D, float force, float limit)
        {
            // Only enqueues; the terrain changes later, when the worker next wakes.
            lock (bombLock) { bombQueue.Enqueue(new BombPayload(position2D, force, limit)); }
        }

        private void bombProcess()
        {
            // The check compares thread identity, so the loop ends on the next pass after the
            // field holds anything else.
            while (thread == Thread.CurrentThread)
            {
                Queue<BombPayload> queue = null;
                lock (bombLock)
                {
                    // The swap keeps the lock short: bombs are processed from the detached queue
                    // while callers fill the new one.
                    queue = bombQueue;
                    bombQueue = new Queue<BombPayload>();
                }

                if (queue.Count > 0)
                {
                    do
                    {
                        BombPayload bomb = queue.Dequeue();

                        // Bomb position in cell units, shifted by half a cell: a bomb at the
                        // center of cell 3 (X = 3.5 * CellSize) gives startX 3.0.
                        float startX = (bomb.Position2D.X - HalfCellSize) / CellSize;
                        float startZ = (bomb.Position2D.Y - HalfCellSize) / CellSize;
                        int iX = (int)Math.Floor(startX);
                        int iZ = (int)Math.Floor(startZ);

                        // One cell of range per 5 force, at least 4; force 40 gives range 8 and
                        // rows and columns iX - 8 through iX + 7, since the upper bound is
                        // exclusive.
                        int range = (int)bomb.Force / 5;
                        if (range < 4) range = 4;

                        for (int z = iZ - range; z < iZ + range; z++)
                        {
                            if (z < 0 || z >= Height) continue;

                            for (int x = iX - range; x < iX + range; x++)
                            {
                                if (x < 0 || x >= Width) continue;

                                // Squared Manhattan distance in cells, floored at 1 so cells near
                                // the center take the full force instead of dividing by a tiny
                                // number.
                                float pow = (float)Math.Pow(Math.Abs(x - startX) + Math.Abs(z - startZ), 2f);
                                if (pow < 1) pow = 1;

                                // With force 40 at distance 2, pow is 4 and the target height is
                                // 2.9 - 10 = -7.1 before the limit clamp.
                                float targetHeight = -bomb.Force / pow + MidHeight;
                                // Targets only get deeper: a shallower result never raises a cell,
                                // overlapping bombs keep the deepest target, and that target is
                                // clamped up to the bomb's limit.
                                if (targetHeight < cells[x, z].TargetHeight)
                                {
                                    cells[x, z].TargetHeight = targetHeight;
                                    if (cells[x, z].TargetHeight < bomb.Limit)
                                    {
                                        cells[x, z].TargetHeight = bomb.Limit;
                                    }
                                }
                            }
                        }
                    } while (queue.Count > 0);

                    // Flow runs only after a batch of bombs, so levelling happens on the worker at
                    // most once every 10 ms while bombs keep coming in, and not at all when the
                    // queue is idle. The vertices it rewrites are not drawn meanwhile.
                    lock (Vertices)
                        Flow();
                }
                // Sleeps on every pass, empty or not, so an idle worker polls every 10 ms.
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Also public; each call moves every cell one step toward its target and writes the new Y
        /// into Vertices.
        /// </summary>
        public void Flow()
        {
            foreach (Cell cell in cells)
            {
                cell.Flow();
            }
        }

        public Cell GetCell(FactionEntity entity)
        {
            return GetCell(entity.Position);
        }

        public Cell GetCell(Vector2 Position2D)
        {
            return GetCell(new Vector3(Position2D.X, 0f, Position2D.Y));
        }

        /// <summary>
        /// Positions outside the field clamp to the nearest border cell: X -0.5 floors to -1 and
        /// becomes column 0, X past the far edge becomes Width - 1.
        /// </summary>
        public Cell GetCell(Vector3 Position)
        {
            float cellX = Position.X / CellSize;
            float cellZ = Position.Z / CellSize;

            int cellIX = (int)Math.Floor(cellX);
            int cellIZ = (int)Math.Floor(cellZ);

            if (cellIX < 0) cellIX = 0;
            if (cellIZ < 0) cellIZ = 0;

            if (cellIX >= Width) cellIX = Width - 1;
            if (cellIZ >= Height) cellIZ = Height - 1;

            return cells[cellIX, cellIZ];
        }

        /// <summary>
        /// Claims only the cell under the unit and returns it; returns null if the cell already has
        /// an occupier, including this same unit.
        /// </summary>
        public Cell Occupy(Unit unit)
        {
            Cell cell = GetCell(unit);
            if (cell.Occupier == null)
            {
                cell.Occupier = unit;
                return cell;
            }

            return null;
        }

        /// <summary>
        /// Marks, or with inverse clears, a square centered on the entity's cell with a half-width
        /// taken from its collision shape: radius 10 with CellSize 4 gives cellRadius 2, a 5 by 5
        /// block. Other shapes cover one cell, and clearing ignores who held each cell.
        /// </summary>
        public void Occupy(FactionEntity entity, bool inverse)
        {
            Cell cell = GetCell(entity);

            int cellRadius = 0;
            if (entity.Entity.ColObject is ColCircle)
            {
                ColCircle circle = entity.Entity.ColObject as ColCircle;
                cellRadius = (int)(circle.Radius / this.CellSize);
            }
            else if (entity.Entity.ColObject is ColRect)
            {
                ColRect rect = entity.Entity.ColObject as ColRect;
                cellRadius = (int)((rect.Width/2f) / this.CellSize);
            }

            for (int x = cell.X - cellRadius; x <= cell.X + cellRadius; x++)
            {
                if (x < 0 || x >= this.Width) continue;
                for (int z = cell.Z - cellRadius; z <= cell.Z + cellRadius; z++)
                {
                    if (z < 0 || z >= this.Height) continue;

                    if (inverse)
                    {
                        this.cells[x, z].Occupier = null;
                    }
                    else
                    {
                        this.cells[x, z].Occupier = entity;
                    }
                }
            }
        }

        public Cell GetFreeCell()
        {
           return GetFreeCell(0, Width, 0, Height);
        }

        /// <summary>
        /// Upper bounds are exclusive, so the window runs from cell.X - cellRadius to cell.X +
        /// cellRadius - 1, one cell short on the high side.
        /// </summary>
        public Cell GetFreeCell(Vector3 Position, int cellRadius)
        {
            Cell cell = GetCell(Position);
            return GetFreeCell(cell.X - cellRadius, cell.X + cellRadius, cell.Z - cellRadius, cell.Z + cellRadius);
        }

        /// <summary>
        /// Upper bounds are exclusive. It samples randomly until a free cell turns up; if the range
        /// holds no free cell, the first cell drawn is returned.
        /// </summary>
        public Cell GetFreeCell(int fromX, int toX, int fromZ, int toZ)
        {
            if (fromX < 0) fromX = 0;
            if (toX > Width) toX = Width;
            if (fromZ < 0) fromZ = 0;
            if (toZ > Height) toZ = Height;

            // Without this scan, a range with every cell occupied would keep the loop below
            // drawing forever.
            bool free = false;
            for (int x = fromX; x < toX; x++)
                for (int z = fromZ; z < toZ; z++)
                    free |= cells[x, z].Occupier == null;
            while (true)
            {
                // Random.Next excludes its upper bound, matching the exclusive toX and toZ.
                int x = Game1.Random.Next(fromX, toX);
                int z = Game1.Random.Next(fromZ, toZ);

                if (!free || cells[x, z].Occupier == null)
                {
                    return cells[x, z];
                }
            }
        }

        public LinkedList<Cell> GetPath(Vector3 start, Vector3 end)
        {
            throw new ApplicationException("definitely not yet working");
        }

        /// <summary>
        /// Walks the grid line from v0's cell to v1's cell with Bresenham's algorithm and returns
        /// the first occupied cell other than the start, or null if none is found.
        /// </summary>
        public Vector2? CheckCollision(Vector2 v0, Vector2 v1)
        {
            Cell cell1 = GetCell(v0);
            Cell cell2 = GetCell(v1);

            if (cell1.X < 0 || cell1.X >= Width || cell1.Z < 0 || cell1.Z >= Height)
                return null;

            int x0 = cell1.X, x1 = cell2.X, y0 = cell1.Z, y1 = cell2.Z, width = Width, height = Height;

            // Steep lines swap x and y, and width and height, so the walk advances one column per
            // step; cells are then indexed back as [y, x].
            bool steep = Math.Abs(y1 - y0) > Math.Abs(x1 - x0);
            if (steep)
            {
                int swap = x0;
                x0 = y0;
                y0 = swap;

                swap = x1;
                x1 = y1;
                y1 = swap;

                swap = width;
                width = height;
                height = swap;
            }

            // Endpoints are swapped so x0 <= x1, but the reversed branch starts at x1 and steps
            // down, so cells are still visited from v0's side outward.
            bool reversed = false;
            if (x0 > x1)
            {
                reversed = true;
                int swap = x0; x0 = x1; x1 = swap;
                swap = y0; y0 = y1; y1 = swap;
            }
            int delta_x = ((x1 - x0) * step);
            int delta_y = (Math.Abs(y1 - y0) * step);

            // Starting at -dx/2 moves y at midpoints: from (0,0) to (4,2), error runs -2, 0, 2, so
            // the walk visits (0,0), (1,0), (2,1), (3,1), (4,2).
            int error = -delta_x / 2;
            int y_step;
            if (y0 < y1) y_step = step; else y_step = -step;


            if (!reversed)
            {
                for (int y = y0, x = x0; x <= x1 && x < width; x += step)
                {
                    // Leaving the grid on the minor axis stops the walk; the loop condition bounds
                    // the major axis.
                    if (y < 0 || y >= height) break;

                    if (steep)
                    {
                        // The start cell is skipped so the shooter's own cell does not block; the
                        // returned vector is in cell units, not world units.
                        if (cells[y, x].Occupier != null && (y != cell1.X || x != cell1.Z))
                        {
                            return new Vector2(y, x);
                        }
                    }
                    else
                    {
                        if (cells[x, y].Occupier != null && (x != cell1.X || y != cell1.Z))
                        {
                            return new Vector2(x, y);
                        }
                    }

                    error += delta_y;
                    if (error > 0)
                    {
                        y += y_step;
                        error -= delta_x;
                    }
                }
            }
            else
            {
                for (int y = y1, x = x1; x >= x0 && x >= 0; x -= step)
                {
                    if (y < 0 || y >= height) break;

                    if (steep)
                    {
                        if (cells[y, x].Occupier != null && (y != cell1.X || x != cell1.Z))
                        {
                            return new Vector2(y, x);
                        }
                    }
                    else
                    {
                        if (cells[x, y].Occupier != null && (x != cell1.X || y != cell1.Z))
                        {
                            return new Vector2(x, y);
                        }
                    }

                    error += delta_y;
                    if (error > 0)
                    {
                        y -= y_step;
                        error -= delta_x;
                    }
                }
            }

            return null;
        }

        internal class Cell
        {
            /// <summary>
            /// Height and TargetHeight each move by at most this much per Flow call.
            /// </summary>
            private const float movement = .15f;
            public readonly int X;
            public readonly int Z;
            /// <summary>
            /// The height that is drawn; TargetHeight is where it is heading.
            /// </summary>
            public float Height;
            private float size;

            VertexPositionColorTexture[] vertices;
            int[] indices;

            int vertexOffset, indexOffset;
            public Cell[] Neighbors;

            public int ManhattanDistance(Cell other)
            {
                return Math.Abs(this.X - other.X) + Math.Abs(this.Z - other.Z);
            }

            private FactionEntity occupier;
            public FactionEntity Occupier
            {
                get { return occupier; }
                set { occupier = value; }
            }

            public Cell(int x, int z, float height, float size, VertexPositionColorTexture[] vertices, int[] indices, int vertexOffset, int indexOffset)
            {
                this.X = x;
                this.Z = z;
                this.Height = height;
                this.size = size;

                this.vertices = vertices;
                this.indices = indices;

                this.vertexOffset = vertexOffset;
                this.indexOffset = indexOffset;

                // Slots 4 to 7 hold the base corners at Y 0; only slots 0 to 3 reach the vertex
                // array.
                tempVertices[4] = new Vector3(x * size, 0, z * size);
                tempVertices[5] = new Vector3((x + 1) * size, 0, z * size);
                tempVertices[6] = new Vector3((x + 1) * size, 0, (z + 1) * size);
                tempVertices[7] = new Vector3((x) * size, 0, (z + 1) * size);

                // Generate runs while inited is false, so buildSide writes the index entries just
                // this once; later calls rewrite only vertices.
                Generate();
                inited = true;
            }

            Vector3[] tempVertices = new Vector3[8];
            bool inited = false;
            /// <summary>
            /// Lowered by bombs on the worker thread and raised again by Flow.
            /// </summary>
            public float TargetHeight = Map.MidHeight;
            public int AStarValue = -1;
            /// <summary>
            /// The target recovers by 0.15 up to MidHeight, then Height steps 0.15 toward it
            /// without overshooting. From Height 2.9 and target -0.1 they meet at 1.4 after 10
            /// calls, then rise together to 2.9 after 20.
            /// </summary>
            public void Flow()
            {
                TargetHeight += movement;
                if (TargetHeight > Map.MidHeight)
                {
                    TargetHeight = Map.MidHeight;
                }

                if(Height < TargetHeight)
                {
                    Height += movement;
                    if (Height > TargetHeight)
                    {
                        Height = TargetHeight;
                    }
                }
                else
                {
                    Height -= movement;
                    if (Height < TargetHeight)
                    {
                        Height = TargetHeight;
                    }
                }

                updateHeight();
            }

            /// <summary>
            /// Only Y changes; position, color and texture coordinates from Generate stay.
            /// </summary>
            private void updateHeight()
            {
                vertices[vertexOffset + 0].Position.Y = this.Height;
                vertices[vertexOffset + 1].Position.Y = this.Height;
                vertices[vertexOffset + 2].Position.Y = this.Height;
                vertices[vertexOffset + 3].Position.Y = this.Height;
            }


            public void Generate()
            {
                tempVertices[0] = new Vector3(X * size, this.Height, Z * size);
                tempVertices[1] = new Vector3((X + 1) * size, this.Height, Z * size);
                tempVertices[2] = new Vector3((X + 1) * size, this.Height, (Z + 1) * size);
                tempVertices[3] = new Vector3((X) * size, this.Height, (Z + 1) * size);

                buildSide(tempVertices[0], tempVertices[1], tempVertices[2], tempVertices[3], DefaultColor, vertexOffset, indexOffset);
            }
            
            private void buildSide(Vector3 v0, Vector3 v1, Vector3 v2, Vector3 v3, Color color, int vertexOffset, int indexOffset)
            {
                vertices[vertexOffset + 0] = new VertexPositionColorTexture(v0, color, textureUpperLeft);
                vertices[vertexOffset + 1] = new VertexPositionColorTexture(v1, color, textureUpperRight);
                vertices[vertexOffset + 2] = new VertexPositionColorTexture(v2, color, textureLowerRight);
                vertices[vertexOffset + 3] = new VertexPositionColorTexture(v3, color, textureLowerLeft);

                if (!inited)
                {
                    // Indices are absolute into the shared vertex array, so they add vertexOffset;
                    // the triangles are 0-1-2 and 2-3-0.
                    indices[indexOffset + 0] = 0 + vertexOffset;
                    indices[indexOffset + 1] = 1 + vertexOffset;
                    indices[indexOffset + 2] = 2 + vertexOffset;

                    indices[indexOffset + 3] = 2 + vertexOffset;
                    indices[indexOffset + 4] = 3 + vertexOffset;
                    indices[indexOffset + 5] = 0 + vertexOffset;
                }
            }

            static Vector2 textureUpperLeft = new Vector2(0.0f, 0.0f);
            static Vector2 textureUpperRight = new Vector2(1.0f, 0.0f);
            static Vector2 textureLowerLeft = new Vector2(0.0f, 1.0f);
            static Vector2 textureLowerRight = new Vector2(1.0f, 1.0f);
        }
    }
}
