/*
 * Draws a textured, tinted square that ignores depth, using one set of graphics objects shared by
 * every instance. InitGraphics must run once before any Draw: it stores the device, builds the
 * effect and vertex declaration, and fills the static four-vertex, six-index square lying flat in
 * the XZ plane. Each instance carries only its texture and placement (Position, Scale, Rotation,
 * Color). Draw turns these into a world matrix and settings on the shared effect.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace RacerGame
{
    class Quad
    {
        private static GraphicsDevice device;

        protected static BasicEffect quadEffect;
        private static VertexDeclaration vertexDeclaration;
        private Texture2D texture;

        private static Vector2 textureUpperLeft = new Vector2(0, 0);
        private static Vector2 textureUpperRight = new Vector2(1f, 0);
        private static Vector2 textureLowerLeft = new Vector2(0, 1f);
        private static Vector2 textureLowerRight = new Vector2(1f, 1f);

        public static void InitGraphics(GraphicsDevice _device)
        {
            device = _device;

            // One effect serves all quads, so Draw overwrites its matrices, texture and ambient
            // color on every call.
            quadEffect = new BasicEffect(device, null);
            quadEffect.EnableDefaultLighting();
            quadEffect.TextureEnabled = true;
            vertexDeclaration = new VertexDeclaration(device, VertexPositionNormalTexture.VertexElements);

            // Corners span -1..1 in X and Z at Y = 0, so a Scale of s gives a square 2s wide
            // centred on Position.
            vertices[0].Position = new Vector3(1f, 0f, -1f);
            vertices[0].TextureCoordinate = textureLowerLeft;
            vertices[1].Position = new Vector3(1f, 0f, 1f);
            vertices[1].TextureCoordinate = textureUpperLeft;
            vertices[2].Position = new Vector3(-1f, 0f, -1f);
            vertices[2].TextureCoordinate = textureLowerRight;
            vertices[3].Position = new Vector3(-1f, 0f, 1f);
            vertices[3].TextureCoordinate = textureUpperRight;
            // Two triangles, (0,1,2) and (2,1,3), cover the square and share the diagonal from
            // vertex 1 to vertex 2.
            indexes[0] = 0;
            indexes[1] = 1;
            indexes[2] = 2;
            indexes[3] = 2;
            indexes[4] = 1;
            indexes[5] = 3;
        }


        public Texture2D Texture
        {
            get
            {
                return texture;
            }
            set
            {
                texture = value;
            }
        }

        public Vector3 Position = Vector3.Zero;
        public float Scale = 1f;
        public Matrix Rotation = Matrix.Identity;
        /// <summary>
        /// Tint, applied as the effect's ambient light color in Draw.
        /// </summary>
        public Color Color = Color.TransparentWhite;

        static VertexPositionNormalTexture[] vertices = new VertexPositionNormalTexture[4]; // triangles used for the quad
        static int[] indexes = new int[6]; // Points used for the triangles

        public Quad(Texture2D texture)
        {
            this.texture = texture;
        }

        public void Draw(Camera camera)
        {
            // With depth testing off, the quad is not hidden by what is already drawn. It is
            // switched back on afterwards so that later draws test depth again.
            device.RenderState.DepthBufferEnable = false;

            // Scale first, then Rotation, then translation to Position, so the quad turns about
            // its own centre.
            quadEffect.World =
                    Matrix.CreateScale(Scale) *
                    Rotation *
                    Matrix.CreateTranslation(Position);
            quadEffect.View = camera.View;
            quadEffect.Projection = camera.Projection;
            quadEffect.Texture = texture;
            quadEffect.AmbientLightColor = Color.ToVector3();
            


            device.VertexDeclaration = vertexDeclaration;
            quadEffect.Begin();
            foreach (EffectPass pass in quadEffect.CurrentTechnique.Passes)
            {
                pass.Begin();
                // Four vertices and two triangles taken from the shared static arrays.
                device.DrawUserIndexedPrimitives<VertexPositionNormalTexture>(PrimitiveType.TriangleList, vertices, 0, 4, indexes, 0, 2);
                pass.End();
            }
            quadEffect.End();

            device.RenderState.DepthBufferEnable = true;
        }
    }
}
