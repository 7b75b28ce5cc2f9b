/*
 * Builds a Width by Height grid of cells, each drawn as one flat quad in a shared vertex and index
 * array. It surrounds the area with four static physics walls and records which FactionEntity
 * occupies each cell. Bomb requests come from a fixed pool into a queue. BombProcess turns them
 * into Gaussian draws through TextureTools, EndBombing reads the result into bombMap, and Flow
 * turns its red channel into cell target heights. A thread started by the constructor keeps easing
 * every cell's height toward its target and writes it into the vertices that Draw renders under
 * the same lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;

using System.Threading;

namespace StupidSpaceThing
{
	class Map
	{
		/// <summary>
		/// Cell.Flow clamps target heights between MinHeight and MidHeight, so a cell can sink at
		/// most to -4.9.
		/// </summary>
		public const float MinHeight = -4.9f;
        public const float MaxHeight = 5.6f;
        public static float MidHeight;

        public static Vector3 MaxHeightOffset { get { return new Vector3(0, MaxHeight, 0); } }
		public readonly int Width;
		public readonly int Height;
		public readonly float CellSize;
		public readonly float HalfCellSize;

		public Vector3 TopLeft;
		public Vector3 TopRight;
		public Vector3 BottomLeft;
		public Vector3 BottomRight;
        public Vector3 Center;

		public VertexPositionColorTexture[] Vertices;
		public int[] Indices;
		public VertexDeclaration VertexDeclaration;
		public readonly int PrimitiveCount;

		Cell[,] cells;
		Stack<BombPayload> bombPool;

		Thread thread;

		Effect effect;
		Texture2D point;
		Random random;
		SpriteBatch spriteBatch;
		GraphicsDevice device;
		/// <summary>
		/// Every cell's quad is built with this colour.
		/// </summary>
		public static Color DefaultColor = new Color(new Vector4(0.6f, 0.3f, 0.6f, 0.7f));
		RenderTarget2D bombTarget;
		Texture2D bombTexture;

		/// <summary>
		/// Holds one colour per cell in row-major order, z outer and x inner, which is the order
		/// Flow reads it.
		/// </summary>
		Color[] bombMap;

		public int BombQueue { get { return bombQueue.Count; } }
		public int BombPool { get { return bombPool.Count; } }

		/// <summary>
		/// Set to the game time of the first bomb queued since the last BombProcess, and set back
		/// to zero when BombProcess takes the queue.
		/// </summary>
		TimeSpan bombQueueTime = TimeSpan.Zero;
		Queue<BombPayload> bombQueue = new Queue<BombPayload>();

		class BombPayload
		{
			public Vector2 Position2D;
			public float Force;
			public float Limit;
		}

		/// <summary>
		/// Stride of the line walk in CheckCollision, in cells.
		/// </summary>
		readonly int step = 1;//for the Line of Sight stuff

		public Map(GraphicsDevice device, int width, int height, float cellSize)
		{
			MidHeight = 0.35f;

			Width = width;
			Height = height;
			CellSize = cellSize;
			HalfCellSize = cellSize / 2;
			this.device = device;
			bombMap = new Color[Width * Height];

			random = new Random();
			bombTarget = new RenderTarget2D(device, Width, Height, 1, SurfaceFormat.Color);
			spriteBatch = new SpriteBatch(device);

			bombPool = new Stack<BombPayload>();
			// The pool is capped at 100 payloads, so at most 100 bombs can wait between two
			// BombProcess calls.
			for (int i = 0; i < 100; i++)
				bombPool.Push(new BombPayload());

			// The X axis is mirrored: TopLeft lies at the far X corner and BottomRight at the
			// origin.
			TopLeft = new Vector3(Width * CellSize, 0, Height * CellSize);
			TopRight = new Vector3(0, 0, Height * CellSize);
			BottomLeft = new Vector3(Width * CellSize, 0, 0);
			BottomRight = new Vector3(0, 0, 0);
			Center = new Vector3(Width * CellSize / 2, 0, Height * CellSize / 2);
			VertexDeclaration = new VertexDeclaration(device, VertexPositionColorTexture.VertexElements);

			cells = new Cell[Width, Height];
			// Each cell owns four vertices and six indices (two triangles), so PrimitiveCount
			// equals two per cell.
			Vertices = new VertexPositionColorTexture[Width * Height * 4];
			Indices = new int[Width * Height * 6];
			PrimitiveCount = Indices.Length / 3;

			int vertexOffset = 0;
			int indexOffset = 0;
			// Four static walls, each 4 units thick, sit just outside the four edges of the map's
			// area in physics space. With restitution 1 and no friction, bodies bounce off them at
			// full speed.
			Body floor = BodyFactory.Instance.CreateRectangleBody(Game1.Simulator, width * CellSize, 4f, 10000000f);
			floor.Position = new Vector2(width * CellSize / 2, -2);
			floor.IsStatic = true;
			Geom floorPlane = GeomFactory.Instance.CreateRectangleGeom(Game1.Simulator, floor, width * CellSize, 4f);
			floorPlane.RestitutionCoefficient = 1;
			floorPlane.FrictionCoefficient = 0f;

			floor = BodyFactory.Instance.CreateRectangleBody(Game1.Simulator, width * CellSize, 4f, 10000000f);
			floor.Position = new Vector2(width * CellSize / 2, height * CellSize + 2);
			floor.IsStatic = true;
			floorPlane = GeomFactory.Instance.CreateRectangleGeom(Game1.Simulator, floor, width * CellSize, 4f);
			floorPlane.RestitutionCoefficient = 1;
			floorPlane.FrictionCoefficient = 0f;

			floor = BodyFactory.Instance.CreateRectangleBody(Game1.Simulator, 4f, height * CellSize, 10000000f);
			floor.Position = new Vector2(-2, height * CellSize / 2);
			floor.IsStatic = true;
			floorPlane = GeomFactory.Instance.CreateRectangleGeom(Game1.Simulator, floor, 4f, height * CellSize);
			floorPlane.RestitutionCoefficient = 1;
			floorPlane.FrictionCoefficient = 0f;

			floor = BodyFactory.Instance.CreateRectangleBody(Game1.Simulator, 4f, height * CellSize, 10000000f);
			floor.Position = new Vector2(width * CellSize + 2, height * CellSize / 2);
			floor.IsStatic = true;
			floorPlane = GeomFactory.Instance.CreateRectangleGeom(Game1.Simulator, floor, 4f, height * CellSize);
			floorPlane.RestitutionCoefficient = 1;
			floorPlane.FrictionCoefficient = 0f;

			// Offsets grow in the same row-major order as bombMap. With Width 64, cell (3,2) is
			// the 131st, so it gets vertexOffset 524 and indexOffset 786.
			for (int z = 0; z < Height; z++)
				for (int x = 0; x < Width; x++)
				{
					cells[x, z] = new Cell(x, z, MidHeight, cellSize, Vertices, Indices, vertexOffset, indexOffset);

					vertexOffset += 4;
					indexOffset += 6;
				}

			for (int z = 0; z < Height; z++)
				for (int x = 0; x < Width; x++)
				{
					// Only the four edge neighbours are linked. Edge and corner cells get three or
					// two.
					List<Cell> neighbors = new List<Cell>();

					if (x > 0)
						neighbors.Add(cells[x - 1, z]);
					if (x < Width - 1)
						neighbors.Add(cells[x + 1, z]);

					if (z > 0)
						neighbors.Add(cells[x, z - 1]);
					if (z < Height - 1)
						neighbors.Add(cells[x, z + 1]);

					cells[x, z].Neighbors = neighbors.ToArray();
				}

			// The flow thread loops until Stop clears the thread field, so Stop must be called
			// before shutdown or the process stays alive.
			thread = new Thread(flowProcess);
			thread.Start();
		}
		public void Clear()
		{
			for (int z = 0; z < Height; z++)
				for (int x = 0; x < Width; x++)
				{
					cells[x, z].Occupier = null;
				}
		}
		public void Stop()
		{
			// The flow thread ends after its current pass over the cells.
			thread = null;
		}
		public void StartBombing()
		{
			TextureTools.Begin(bombTarget);
		}
		public void EndBombing()
		{
			bombTexture = TextureTools.End();
			bombTexture.GetData<Color>(bombMap);
		}
		/// <summary>
		/// Uses a depth limit three units below MidHeight.
		/// </summary>
		public void Bomb(RealGameTime gameTime, Vector2 position2D, float force, FactionEntity entity)
		{
			Bomb(gameTime, position2D, force, MidHeight - 3, entity);
		}
		public void Bomb(RealGameTime gameTime, Vector2 position2D, float force, float limit, FactionEntity entity)
		{
			if (force == 0)
				return;

			// Only bombs from the same game time as the first one queued since the last
			// BombProcess are accepted. Bombs from any later time are dropped until BombProcess
			// runs again.
			if (bombQueueTime == TimeSpan.Zero)
				bombQueueTime = gameTime.TotalRealGameTime;
			else if (gameTime.TotalRealGameTime.CompareTo(bombQueueTime) != 0)
				return;

			// When the pool is empty GetBombPayload returns null and the bomb is silently lost.
			lock (bombQueue)
			{
				BombPayload payload = GetBombPayload(position2D, force, limit);
				if (payload != null)
					bombQueue.Enqueue(payload);
			}
		}
		public void LoadEffect(Effect effect)
		{
			this.effect = effect;
		}
		public void LoadTextures(Texture2D point)
		{
			this.point = point;
		}
		public void Draw(Camera camera)
		{
			effect.Parameters["World"].SetValue(Matrix.Identity);
			effect.Parameters["View"].SetValue(camera.View);
			effect.Parameters["Projection"].SetValue(camera.Projection);
			// The shader is given bombTexture along with the grid size so it can sample per-cell
			// colours.
			effect.Parameters["ColorTexture"].SetValue(bombTexture);
			effect.Parameters["Height"].SetValue(Height);
			effect.Parameters["Width"].SetValue(Width);
			effect.Parameters["CellSize"].SetValue(CellSize);

            effect.Parameters["Texture"].SetValue(ShaderSystem.animatedTexture.Texture);

			device.VertexDeclaration = VertexDeclaration;

			effect.Begin();
			foreach (EffectPass pass in effect.CurrentTechnique.Passes)
			{
				pass.Begin();

				// The flow thread does not rewrite the vertices while they are drawn.
				lock (this)
					device.DrawUserIndexedPrimitives<VertexPositionColorTexture>(PrimitiveType.TriangleList,
						Vertices, 0, Vertices.Length,
						Indices, 0, PrimitiveCount);

				pass.End();
			}
			effect.End();
		}
		public void DrawMinimap()
		{
			if (bombTexture != null)
			{
				spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);

				// Rotating by pi about the texture's centre turns the minimap upside down, to
				// match the mirrored X axis of the map corners.
				spriteBatch.Draw(bombTexture, new Vector2(bombTexture.Width / 2, bombTexture.Height / 2), null, Color.White, (float)Math.PI, new Vector2(bombTexture.Width / 2, bombTexture.Height / 2), 1, SpriteEffects.None, 0);
				spriteBatch.End();
			}
		}
		/// <summary>
		/// Drains queued bombs into Gaussian draws through TextureTools. Those draws reach bombMap
		/// only when EndBombing reads back the texture that TextureTools.End returns.
		/// </summary>
		public void BombProcess()
		{
			Queue<BombPayload> tempBombQueue = null;
			//copy the bombqueue
			lock (bombQueue)
			{
				// Swapping in a fresh queue keeps the lock short, and Bomb calls can queue again
				// while this batch is drawn.
				tempBombQueue = bombQueue;
				bombQueue = new Queue<BombPayload>();
				bombQueueTime = TimeSpan.Zero;
			}
			//process bombs
			if (tempBombQueue.Count > 0)
			{
				while (tempBombQueue.Count > 0)
				{
					BombPayload payload = tempBombQueue.Dequeue();
					// Adding half a cell before flooring shifts the cell boundaries. With CellSize
					// 2, X 2.9 gives (2.9+1)/2 = 1.95, so column 1.
					float x = (payload.Position2D.X + HalfCellSize) / CellSize;
					float z = (payload.Position2D.Y + HalfCellSize) / CellSize;

					int ix = (int)Math.Floor(x);
					int iz = (int)Math.Floor(z);

					// The Gaussian size is twice the force, truncated. A force of 3.7 gives 7.
					TextureTools.DrawGauss(ix, iz, (int)(payload.Force * 2), Color.White);

					// Payloads go back to the pool once drawn, so the pool refills.
					bombPool.Push(payload);
				}
			}
		}
		void flowProcess()
		{
			thread.SetProcessorAffinity(new int[] { 3 });

			while (thread == Thread.CurrentThread)
			{
				// Holds the map's lock, which Flow takes to write TargetHeight and Draw takes to read
				// Vertices, for one pass over the cells.
				lock (this)
					foreach (Cell cell in cells)
						cell.Flow();

				Thread.Sleep(30);
			}
		}
		/// <summary>
		/// Reuses a pooled payload instead of allocating one per bomb. Returns null when the pool
		/// is empty.
		/// </summary>
		BombPayload GetBombPayload(Vector2 position2D, float force, float limit)
		{
			if (bombPool.Count == 0)
				return null;

			BombPayload bp = bombPool.Pop();
			bp.Position2D = position2D;
			bp.Force = force;
			bp.Limit = limit;
			return bp;
		}
		public void Flow()
		{
			lock (Game1.CurMap)
			{
                int i = 0;
                for (int z = 0; z < Height; z++)
                    for (int x = 0; x < Width; x++)
                    {
                        // A red value of 0 gives target 0. A red value of 255 gives -5.1, which
                        // Cell.Flow then clamps to MinHeight -4.9.
                        cells[x, z].TargetHeight = -((float)bombMap[i].R / 50);

                        i++;
                    }
			}
		}
		public Cell GetCell(FactionEntity entity)
		{
			return GetCell(entity.Position);
		}
		public Cell GetCell(Vector2 Position2D)
		{
			return GetCell(new Vector3(Position2D.X, 0, Position2D.Y));
		}
		/// <summary>
		/// Out-of-range positions are clamped to the nearest edge cell. With CellSize 2 and Width
		/// 4, X -3 floors to column -2 and becomes 0, and X 9 becomes column 4 and then 3.
		/// </summary>
		public Cell GetCell(Vector3 Position)
		{
			float x = Position.X / CellSize;
			float z = Position.Z / CellSize;

			int ix = (int)Math.Floor(x);
			int iz = (int)Math.Floor(z);

			if (ix < 0 ) ix = 0;
			if (iz < 0) iz = 0;

			if (ix >= Width) ix = Width - 1;
			if (iz >= Height) iz = Height - 1;

			return cells[ix, iz];
		}
		/// <summary>
		/// Claims the unit's cell only if it is empty. Returns that cell, or null when another
		/// occupier already holds it.
		/// </summary>
		public Cell Occupy(Unit unit)
		{
            Map.Cell cell = this.GetCell(unit);

			if (cell.Occupier == null)
			{
				cell.Occupier = unit;
				return cell;
			}

			return null;

		}
		public void Occupy(FactionEntity entity, bool inverse)
		{
			Cell cell = this.GetCell(entity);

			// The half-width of the covered square in cells, truncated. A circle of radius 5 on
			// cells of size 2 gives i = 2, so a 5 by 5 block.
			int i = 0;
			if (entity.Entity.ColObject is ColCircle)
				i = (int)((entity.Entity.ColObject as ColCircle).Radius / CellSize);
			else if (entity.Entity.ColObject is ColRect)
				i = (int)((entity.Entity.ColObject as ColRect).Width / 2 / CellSize);

			for (int x = cell.X - i; x <= cell.X + i; x++)
				if (x >= 0 && x < Width)
				{
					for (int z = cell.Z - i; z <= cell.Z + i; z++)
						if (z >= 0 && z < Height)
						{
							// The inverse pass clears the cells whatever occupies them, including
							// another entity.
							if (inverse)
								cells[x, z].Occupier = null;
							else
								cells[x, z].Occupier = entity;
						}
				}
		}
		public Cell GetFreeCell()
		{
			return GetFreeCell(0, Width, 0, Height);
		}
		public Cell GetFreeCell(Vector3 Position, int cellRadius)
		{
			Cell center = GetCell(Position);

			return GetFreeCell(center.X - cellRadius, center.X + cellRadius, center.Z - cellRadius, center.Z + cellRadius);
		}
		/// <summary>
		/// Random.Next excludes its upper bound, and the bounds are clamped to at least 1 and at
		/// most Width-1 or Height-1. So column 0, row 0, the last column and the last row are never
		/// returned.
		/// </summary>
		public Cell GetFreeCell(int fromX, int toX, int fromZ, int toZ)
		{
			if (fromX < 1)
				fromX = 1;
			if (toX > Width - 1)
				toX = Width - 1;
			if (fromZ < 1)
				fromZ = 1;
			if (toZ > Height - 1)
				toZ = Height - 1;

			int x, z;
			// If every cell in the range is occupied, the first cell drawn is returned. It throws
			// if a clamped range is empty.
			bool free = false;
			// This scan only decides whether a free cell exists, so the loop below cannot spin
			// forever on a full range.
			for (x = fromX; x < toX; x++)
				for (z = fromZ; z < toZ; z++)
					free |= cells[x, z].Occupier == null;
			do
			{
				x = Game1.Random.Next(fromX, toX);
				z = Game1.Random.Next(fromZ, toZ);
			} while (free && cells[x, z].Occupier != null);

			return cells[x, z];
		}
		public LinkedList<Cell> GetPath(Vector3 start, Vector3 end)
		{
			throw new ApplicationException("definitely not yet working");
		}
		/// <summary>
		/// Walks a Bresenham line over cells from v0's cell toward v1's cell. Returns the grid
		/// coordinates of the first occupied cell met, or null if none is met.
		/// </summary>
		public Vector2? CheckCollision(Vector2 v0, Vector2 v1)
		{
			Map.Cell c0 = GetCell(v0);
			Map.Cell c1 = GetCell(v1);

			if ((c0.X < 0) || (c0.X >= Width) || (c0.Z < 0) || (c0.Z >= Height))
				return null;

			int x0 = c0.X;
			int x1 = c1.X;
			int y0 = c0.Z;
			int y1 = c1.Z;

			int w = Width;
			int h = Height;

			int tmp;

			// For steep lines the axes and bounds are swapped, so the loop always steps along the
			// longer axis, one cell per iteration.
			bool steep = Math.Abs(y1 - y0) > Math.Abs(x1 - x0);
			if (steep)
			{
				tmp = x0;
				x0 = y0;
				y0 = tmp;

				tmp = x1;
				x1 = y1;
				y1 = tmp;

				tmp = w;
				w = h;
				h = tmp;
			}

			// When the ends were swapped into ascending order, the else branch walks from x1 back
			// down. The walk still starts at v0's cell.
			bool reversed = false;
			if (x0 > x1)
			{
				reversed = true;
				tmp = x0;
				x0 = x1;
				x1 = tmp;

				tmp = y0;
				y0 = y1;
				y1 = tmp;
			}

			int dx = (x1 - x0) * step;
			int dy = Math.Abs(y1 - y0) * step;

			// Starting the error at minus half of dx centres the line on each cell. From (0,0) to
			// (4,2): dx 4, dy 2, error -2, giving cells (0,0), (1,0), (2,1), (3,1), (4,2).
			int error = -dx / 2;

			int ystep;
			if (y0 < y1)
				ystep = step;
			else
				ystep = -1 * step;

			if (!reversed)
			{
				int y = y0;
				for (int x = x0; x <= x1 && x < w; x += step)
				{
					if (y < 0 || y >= h)
						break;

					if (steep)
					{
						// Skips only the start cell itself. Returns cell coordinates, not world
						// coordinates.
						if (cells[y, x].Occupier != null && cells[y, x] != c0)
							return new Vector2(y, x);
					}
					else
					{
						if (cells[x, y].Occupier != null && cells[x, y] != c0)
							return new Vector2(x, y);
					}

					error += dy;
					if (error > 0)
					{
						y += ystep;
						error -= dx;
					}
				}
			}
			else
			{
				// Here y1 is v0's row after the swap, so y moves opposite to ystep to head toward
				// v1.
				int y = y1;
				for (int x = x1; x >= x0 && x >= 0; x -= step)
				{
					if (y < 0 || y >= h)
						break;

					if (steep)
					{
						if (cells[y, x].Occupier != null && cells[y, x] != c0)
							return new Vector2(y, x);
					}
					else
					{
						if (cells[x, y].Occupier != null && cells[x, y] != c0)
							return new Vector2(x, y);
					}

					error += dy;
					if (error > 0)
					{
						y -= ystep;
						error -= dx;
					}
				}
			}

			return null;
		}
		/// <summary>
		/// One map cell. It writes its height into its own four vertices of the shared array, so
		/// whoever changes Height must keep the map's lock that Draw also takes.
		/// </summary>
		public class Cell
		{
			/// <summary>
			/// Per-pass change in both TargetHeight and Height.
			/// </summary>
			private const float movement = 0.1f;

			public readonly int X, Z;
			public float Height;
			float size;
			VertexPositionColorTexture[] vertices;
			int[] indices;
			int vertexOffset;
			int indexOffset;
			bool inited;

			/// <summary>
			/// The texture corners run opposite to the vertex order, which matches the mirrored X
			/// of the map corners.
			/// </summary>
			private static Vector2 textureUpperLeft = new Vector2(1, 1);
			private static Vector2 textureUpperRight = new Vector2(0, 1);
			private static Vector2 textureLowerLeft = new Vector2(1, 0);
			private static Vector2 textureLowerRight = new Vector2(0, 0);

			public float TargetHeight;

			public Cell[] Neighbors;
			/// <summary>
			/// For example, cells (1,2) and (4,0) are 3 + 2 = 5 apart.
			/// </summary>
			public int ManhattanDistance(Cell other)
			{
				return Math.Abs(X - other.X) + Math.Abs(Z - other.Z);
			}
			FactionEntity occupier;
			public FactionEntity Occupier { get { return occupier; } set { occupier = value; } }
			Vector3[] tempVertices = new Vector3[8];

			public int AStarValue = -1;

			public Cell(int x, int z, float height, float size, VertexPositionColorTexture[] vertices, int[] indices, int vertexOffset, int indexOffset)
			{
				X = x;
				Z = z;
				Height = height;
				this.size = size;
				this.vertices = vertices;
				this.indices = indices;
				this.vertexOffset = vertexOffset;
				this.indexOffset = indexOffset;

				//bottom
				tempVertices[4] = new Vector3(x * size, 0, z * size);
				tempVertices[5] = new Vector3((x + 1) * size, 0, z * size);
				tempVertices[6] = new Vector3((x + 1) * size, 0, (z + 1) * size);
				tempVertices[7] = new Vector3(x * size, 0, (z + 1) * size);

				Generate();

				inited = true;
			}
			/// <summary>
			/// Each pass lifts the target by 0.1 toward MidHeight, so craters refill over time
			/// unless Flow keeps pulling TargetHeight down. Height then moves at most 0.1 toward
			/// the target. From Height 0.35 to target -1.0, that takes about 14 passes.
			/// </summary>
			public void Flow()
			{
				TargetHeight += movement;

				if (TargetHeight > MidHeight)
					TargetHeight = MidHeight;

				if (TargetHeight < MinHeight)
					TargetHeight = MinHeight;

				if (Height < TargetHeight)
				{
					Height += movement;
					if (Height > TargetHeight)
						Height = TargetHeight;
				}
				else
				{
					Height -= movement;
					if (Height < TargetHeight)
						Height = TargetHeight;
				}

				updateHeight();
			}
			/// <summary>
			/// Only the Y of the four top vertices changes. Positions in X and Z, colour and
			/// texture coordinates stay as Generate set them.
			/// </summary>
			void updateHeight()
			{
				vertices[vertexOffset].Position.Y = Height;
				vertices[vertexOffset + 1].Position.Y = Height;
				vertices[vertexOffset + 2].Position.Y = Height;
				vertices[vertexOffset + 3].Position.Y = Height;
			}
			/// <summary>
			/// Rewrites the cell's four vertices at the current Height. The indices are written
			/// only on the first call, from the constructor.
			/// </summary>
			public void Generate()
			{
				//top
				tempVertices[0] = new Vector3(X * size, Height, Z * size);
				tempVertices[1] = new Vector3((X + 1) * size, Height, Z * size);
				tempVertices[2] = new Vector3((X + 1) * size, Height, (Z + 1) * size);
				tempVertices[3] = new Vector3(X * size, Height, (Z + 1) * size);

				buildSide(tempVertices[0], tempVertices[1], tempVertices[2], tempVertices[3], DefaultColor, vertexOffset, indexOffset);
			}
			/// <summary>
			/// The six indices form two triangles, (0,1,2) and (2,3,0), over the quad's four
			/// vertices.
			/// </summary>
			void buildSide(Vector3 v0, Vector3 v1, Vector3 v2, Vector3 v3, Color color, int vertexOffset, int indexOffset)
			{
				vertices[vertexOffset] = new VertexPositionColorTexture(v0, color, textureLowerRight);
				vertices[vertexOffset + 1] = new VertexPositionColorTexture(v1, color, textureLowerLeft);
				vertices[vertexOffset + 2] = new VertexPositionColorTexture(v2, color, textureUpperLeft);
				vertices[vertexOffset + 3] = new VertexPositionColorTexture(v3, color, textureUpperRight);

				if (!inited)
				{
					indices[indexOffset] = vertexOffset;
					indices[indexOffset + 1] = vertexOffset + 1;
					indices[indexOffset + 2] = vertexOffset + 2;
					indices[indexOffset + 3] = vertexOffset + 2;
					indices[indexOffset + 4] = vertexOffset + 3;
					indices[indexOffset + 5] = vertexOffset;
				}
			}
		}
	}
}
