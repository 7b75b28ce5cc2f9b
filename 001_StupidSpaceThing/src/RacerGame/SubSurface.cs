/*
 * Draws a textured quad beneath the map whose two texture layers scroll through a custom effect.
 * Static Init has to run first to set the device, the vertex declaration and the shared index
 * list. Instances copy the static _Background, _Foreground and _Effect at construction, so those
 * must be assigned before any instance is made. UpdatePosition rebuilds the four vertices from the
 * map's corners, and Draw advances the scroll offsets and renders two triangles in each effect
 * pass.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using StupidSpaceThing;

namespace RacerGame
{
    class SubSurface
    {
        /// <summary>
        /// World-unit borders: SideBorder moves each corner 80 along X, and the top and bottom
        /// borders are zero.
        /// </summary>
        private const float TopBorder = 0;
        private const float SideBorder = 80;
        private const float BottomBorder = 0;

        public static int[] Indices;
        public static VertexDeclaration VertexDeclaration;

        public readonly int PrimitiveCount = 2;

        public VertexPositionNormalTexture[] Vertices;

        /// <summary>
        /// The vertex math subtracts -Height, so the quad sits 5 units below the map corners' Y.
        /// </summary>
        public float Height = -5f;

        public Texture2D Background;
        public Texture2D Foreground;

        private Vector2 fgPos = new Vector2();
        private Vector2 bgPos = new Vector2();

        private readonly Vector2 fgSpeed = new Vector2(0.00001f, 0.00003f);
        private readonly Vector2 bgSpeed = new Vector2(0.00002f, -0.00001f);

        public Effect Effect;

        public static Texture2D _Background;
        public static Texture2D _Foreground;
        public static Effect _Effect;

        private static GraphicsDevice Device;

        static Vector2 textureUpperLeft = new Vector2(0.0f, 0.0f);
        static Vector2 textureUpperRight = new Vector2(1.0f, 0.0f);
        static Vector2 textureLowerLeft = new Vector2(0.0f, 1.0f);
        static Vector2 textureLowerRight = new Vector2(1.0f, 1.0f);

        public static void Init(GraphicsDevice device)
        {
            Device = device;
            VertexDeclaration = new VertexDeclaration(device, VertexPositionNormalTexture.VertexElements);
            // Two triangles, 0-1-2 and 2-3-0, share the 0-2 diagonal; PrimitiveCount 2 matches
            // these six indices.
            Indices = new int[6];
            Indices[0] = 0;
            Indices[1] = 1;
            Indices[2] = 2;
            Indices[3] = 2;
            Indices[4] = 3;
            Indices[5] = 0;

        }

        /// <summary>
        /// Requires Init and the static textures and effect to be set beforehand.
        /// </summary>
        public SubSurface(Map map)
        {
            LoadTextures(_Background, _Foreground);
            LoadEffect(_Effect);

            Vertices = new VertexPositionNormalTexture[4];

            UpdatePosition(map);
            
        }

        public void UpdatePosition(Map map)
        {


            // Example: a BottomRight of (x, y, z) gives (x - 80, y - 5, z + ZOffset). Right
            // corners get U 0 and left corners U 1, while bottom corners get V 0 and top corners V
            // 1.
            Vertices[0] = new VertexPositionNormalTexture(map.BottomRight - new Vector3(SideBorder, -Height, -map.ZOffset), Vector3.Up, textureUpperLeft);
            
            Vertices[1] = new VertexPositionNormalTexture(map.BottomLeft - new Vector3(-SideBorder, -Height, -map.ZOffset), Vector3.Up, textureUpperRight);


            // TopBorder is 0, so top corners shift in Z by ZOffset alone, as the bottom ones do.
            Vertices[2] = new VertexPositionNormalTexture(map.TopLeft - new Vector3(-SideBorder, -Height, -TopBorder - map.ZOffset), Vector3.Up, textureLowerRight);


            Vertices[3] = new VertexPositionNormalTexture(map.TopRight - new Vector3(SideBorder, -Height, -TopBorder - map.ZOffset), Vector3.Up, textureLowerLeft);


        }

        public void LoadTextures(Texture2D background, Texture2D foreground)
        {
            this.Background = background;
            this.Foreground = foreground;
        }

        public void LoadEffect(Effect effect)
        {
            this.Effect = effect;
        }

        public void Draw(RealGameTime gameTime, Camera camera)
        {
            // Scroll offsets grow with the frame's whole duration in milliseconds. Example: 16 ms
            // adds 0.00016 to fgPos.X.
            fgPos += fgSpeed * (float)gameTime.ElapsedRealTime.TotalMilliseconds;
            bgPos += bgSpeed * (float)gameTime.ElapsedRealTime.TotalMilliseconds;

            // These names must match the effect's parameters, or the lookup has nothing to set.
            Effect.Parameters["World"].SetValue(Matrix.Identity);
            Effect.Parameters["View"].SetValue(camera.View);
            Effect.Parameters["Projection"].SetValue(camera.Projection);
            Effect.Parameters["background"].SetValue(this.Background);
            Effect.Parameters["foreground"].SetValue(this.Foreground);
            Effect.Parameters["bgPos"].SetValue(bgPos);
            Effect.Parameters["fgPos"].SetValue(fgPos);

            // The declaration is set before Begin so the device can read the vertex layout for the
            // draw.
            Device.VertexDeclaration = VertexDeclaration;

            Effect.Begin();
            foreach (EffectPass pass in Effect.CurrentTechnique.Passes)
            {
                pass.Begin();

                // Sends the vertex and index arrays from memory on every draw, with no GPU
                // buffers.
                Device.DrawUserIndexedPrimitives<VertexPositionNormalTexture>(
                    PrimitiveType.TriangleList,
                    Vertices, 0, Vertices.Length,
                    Indices, 0, PrimitiveCount);
                pass.End();
            }
            Effect.End();
        }
    }
}
