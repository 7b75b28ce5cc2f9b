/*
 * Draws a scrolling two-layer surface as one flat quad placed a little below the map, using a
 * custom effect. Init must run first to set the static device, vertex declaration and triangle
 * indices shared by all instances. The constructor copies the static _Background, _Foreground and
 * _Effect into the instance and builds the four corners from the map. Each Draw advances the two
 * layer offsets by elapsed time and passes them to the effect along with the camera matrices and
 * textures.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace StupidSpaceThing
{
    class SubSurface
    {
        /// <summary>
        /// Margins that move the quad corners away from the map corners along X and Z.
        /// </summary>
        const float TopBorder = 100f;
        const float SideBorder = 80f;
        const float BottomBorder = 100f;

        public VertexPositionNormalTexture[] Vertices;
        public static int[] Indices;
        public readonly int PrimitiveCount = 2;
        static Vector2 textureUpperLeft = new Vector2(0, 0);
        static Vector2 textureUpperRight = new Vector2(1f, 0);
        static Vector2 textureLowerLeft = new Vector2(0, 1f);
        static Vector2 textureLowerRight = new Vector2(1f, 1f);

        public Texture2D Background;
        public Texture2D Foreground;

        public Effect Effect;

        public static Texture2D _Background = null;
        public static Texture2D _Foreground = null;
        public static Effect _Effect;

        private static GraphicsDevice Device;

        public static VertexDeclaration VertexDeclaration;

        /// <summary>
        /// Vertical offset applied to every corner; -5 puts the quad 5 units below the map corners.
        /// </summary>
        public float Height = -5f;
        private Vector2 fgPos;
        private Vector2 bgPos;
        /// <summary>
        /// Scroll rates per millisecond. The two layers move in different directions, so they slide
        /// against each other.
        /// </summary>
        private readonly Vector2 fgSpeed = new Vector2(0.00001f, 0.00003f);
        private readonly Vector2 bgSpeed = new Vector2(0.00002f, -0.00001f);

        public static void Init(GraphicsDevice device)
        {
            Device = device;
            VertexDeclaration = new VertexDeclaration(device, VertexPositionNormalTexture.VertexElements);
            // Triangles (0,1,2) and (2,3,0) split the quad along the diagonal from vertex 0 to
            // vertex 2.
            Indices = new int[6];
            Indices[0] = 0;
            Indices[1] = 1;
            Indices[2] = 2;
            Indices[3] = 2;
            Indices[4] = 3;
            Indices[5] = 0;
        }

        public SubSurface(Map map)
        {
            // Takes the static values as they are at this moment; assigning the statics later does
            // not change instances already built.
            LoadTextures(_Background, _Foreground);
            LoadEffect(_Effect);
            Vertices = new VertexPositionNormalTexture[4];
            UpdatePosition(map);
        }

        public void UpdatePosition(Map map)
        {
            // Subtracting (80, -Height, 100) from BottomRight lowers X by 80 and Z by 100 and adds
            // Height to Y, so with Height = -5 the corner is 5 units lower. The other corners flip
            // the X and Z signs in the same way.
            Vertices[0] = new VertexPositionNormalTexture(map.BottomRight - new Vector3(SideBorder, -Height, TopBorder), Vector3.Up, textureUpperLeft);
            Vertices[1] = new VertexPositionNormalTexture(map.BottomLeft - new Vector3(-SideBorder, -Height, TopBorder), Vector3.Up, textureUpperRight);
            Vertices[2] = new VertexPositionNormalTexture(map.TopLeft - new Vector3(-SideBorder, -Height, -BottomBorder), Vector3.Up, textureLowerRight);
            Vertices[3] = new VertexPositionNormalTexture(map.TopRight - new Vector3(SideBorder, -Height, -BottomBorder), Vector3.Up, textureLowerLeft);
        }

        public void LoadTextures(Texture2D background, Texture2D foreground)
        {
            this.Background = background;
            this.Foreground = foreground;
        }

        public void LoadEffect(Effect effect)
        {
            Effect = effect;
        }

        public void Draw(RealGameTime gameTime, Camera camera)
        {
            // Uses the millisecond component of ElapsedGameTime; a 16 ms frame adds (0.00016,
            // 0.00048) to the foreground offset.
            fgPos += fgSpeed * gameTime.ElapsedGameTime.Milliseconds;
            bgPos += bgSpeed * gameTime.ElapsedGameTime.Milliseconds;

            // The effect must declare parameters with exactly these names. For a missing name the
            // indexer returns null and SetValue throws.
            Effect.Parameters["World"].SetValue(Matrix.Identity);
            Effect.Parameters["View"].SetValue(camera.View);
            Effect.Parameters["Projection"].SetValue(camera.Projection);

            Effect.Parameters["background"].SetValue(this.Background);
            Effect.Parameters["foreground"].SetValue(this.Foreground);

            Effect.Parameters["bgPos"].SetValue(bgPos);
            Effect.Parameters["fgPos"].SetValue(fgPos);

            Device.VertexDeclaration = VertexDeclaration;

            Effect.Begin();
            foreach (EffectPass pass in Effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                // Two triangles built from this instance's vertices and the shared Indices.
                Device.DrawUserIndexedPrimitives<VertexPositionNormalTexture>(PrimitiveType.TriangleList, Vertices, 0, Vertices.Length, Indices, 0, PrimitiveCount);
                pass.End();
            }
            Effect.End();

        }
    }
}
