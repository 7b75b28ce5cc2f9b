/*
 * Draws one textured quad under the map as a scrolling backdrop, using only static state. Call
 * Init, LoadTextures and LoadEffect before the first Draw. Init builds the quad's two triangles
 * from the map's corners, pushed past the edges by the border constants and lowered by Height.
 * Each Draw moves two texture offsets at their own speeds and passes them, together with the
 * camera matrices and both textures, to the effect.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace StupidSpaceThing
{
    class SubSurface
    {
        /// <summary>
        /// The border margins, in world units along X (sides) and Z (top and bottom).
        /// </summary>
        private const float TopBorder = 100, SideBorder = 80, BottomBorder = 20;
        /// <summary>
        /// Matches the two triangles listed in Indices.
        /// </summary>
        public static readonly int PrimitiveCount = 2;
        public static readonly float Height = -5;
        public static VertexPositionNormalTexture[] Vertices;
        public static int[] Indices;
        private static Vector2 fgPos = new Vector2();
        private static Vector2 bgPos = new Vector2();
        private static readonly Vector2 fgSpeed = new Vector2(0.00001f, 0.00003f),
            bgSpeed = new Vector2(0.00002f, -0.00001f);

        public static VertexDeclaration VertexDeclaration;

        public static Texture2D Background, Foreground;
        public static Effect Effect;
        private static GraphicsDevice Device;

        public static void Init(GraphicsDevice device, Map map)
        {
            Device = device;
            VertexDeclaration = new VertexDeclaration(device, VertexPositionNormalTexture.VertexElements);
            Vertices = new VertexPositionNormalTexture[4];
            Indices = new int[6];

            Vector2 TopLeft = new Vector2(0, 0),
                TopRight = new Vector2(1, 0),
                BottomLeft = new Vector2(0, 1),
                BottomRight = new Vector2(1, 1);

            // Each corner is moved by SideBorder on X, a Z border and Height on Y. For example,
            // the first vertex is BottomRight - (80, 5, 20), 5 below that corner. The texture
            // coordinates run opposite to the corner names, so the image is flipped across the
            // quad.
            Vertices[0] = new VertexPositionNormalTexture(
                map.BottomRight - new Vector3(SideBorder, -Height, BottomBorder), Vector3.Up, TopLeft);

            Vertices[1] = new VertexPositionNormalTexture(
                map.BottomLeft - new Vector3(-SideBorder, -Height, BottomBorder), Vector3.Up, TopRight);

            Vertices[2] = new VertexPositionNormalTexture(
                map.TopLeft - new Vector3(-SideBorder, -Height, -TopBorder), Vector3.Up, BottomRight);

            Vertices[3] = new VertexPositionNormalTexture(
                map.TopRight - new Vector3(SideBorder, -Height, -TopBorder), Vector3.Up, BottomLeft);


            // This gives two triangles, 0-1-2 and 2-3-0, that share the 0-2 diagonal.
            Indices[0] = 0;
            Indices[1] = 1;
            Indices[2] = 2;
            Indices[3] = 2;
            Indices[4] = 3;
            Indices[5] = 0;

        }

        public static void LoadTextures(Texture2D background, Texture2D foreground)
        {
            Background = background;
            Foreground = foreground;
        }

        public static void LoadEffect(Effect effect)
        {
            Effect = effect;
        }

        public static void Draw(GameTime gameTime, Camera camera)
        {
            // The offsets grow by speed times this frame's elapsed milliseconds. For example, a 16
            // ms frame adds (0.00016, 0.00048) to fgPos. Milliseconds is only the millisecond part
            // of the TimeSpan, so whole seconds in a very long frame are not counted.
            fgPos += fgSpeed * gameTime.ElapsedGameTime.Milliseconds;
            bgPos += bgSpeed * gameTime.ElapsedGameTime.Milliseconds;

            // These parameter names must exist in the loaded effect; the quad is already in world
            // space, so World is the identity.
            Effect.Parameters["World"].SetValue(Matrix.Identity);
            Effect.Parameters["View"].SetValue(camera.View);
            Effect.Parameters["Projection"].SetValue(camera.Projection);

            Effect.Parameters["background"].SetValue(Background);
            Effect.Parameters["foreground"].SetValue(Foreground);
            Effect.Parameters["bgPos"].SetValue(bgPos);
            Effect.Parameters["fgPos"].SetValue(fgPos);

            Device.VertexDeclaration = VertexDeclaration;

            // XNA's Begin and End wrap each pass, and the quad is drawn from the arrays in memory
            // without a vertex buffer.
            Effect.Begin();
            foreach (EffectPass pass in Effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                Device.DrawUserIndexedPrimitives<VertexPositionNormalTexture>(
                    PrimitiveType.TriangleList, Vertices, 0, Vertices.Length, Indices, 0, PrimitiveCount);
                pass.End();
            }
            Effect.End();
        }

    }
}
