/*
 * Draws textured flat squares in the XZ plane. All quads share one BasicEffect, vertex array and
 * index list, set up by InitGraphics, which must run before any quad is drawn. Each instance holds
 * only its texture and transform: uniform or per-axis scale, rotation and position, plus a colour
 * used as ambient light. Draw turns depth buffering off while drawing and turns it on again
 * afterwards; DrawOpaque leaves the depth state untouched.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RacerGame;

namespace StupidSpaceThing
{
    class Quad
    {
        /// <summary>
        /// Static and shared by every quad; assigned only in InitGraphics.
        /// </summary>
        private static GraphicsDevice device;
        protected static BasicEffect quadEffect;
        private static VertexDeclaration vertexDeclaration;
        private Texture2D texture;

        private static Vector2 textureUpperLeft = new Vector2(0.0f, 0.0f);
        private static Vector2 textureUpperRight = new Vector2(1.0f, 0.0f);
        private static Vector2 textureLowerLeft = new Vector2(0.0f, 1.0f);
        private static Vector2 textureLowerRight = new Vector2(1.0f, 1.0f);

        private static VertexPositionNormalTexture[] vertices = new VertexPositionNormalTexture[4];
        private static int[] indexes = new int[6];

        public static void InitGraphics(GraphicsDevice _device) {
            device = _device;
            quadEffect = new BasicEffect(device, null);
            quadEffect.EnableDefaultLighting();
            quadEffect.TextureEnabled = true;

            //vertices
            vertices[0].Position = new Vector3(1, 0, -1);
            // Together the four vertices span −1..1 in X and Z at Y=0, so Scale s gives a quad 2s
            // wide. Texture U runs from +X to −X, and V from +Z (top of the image) to −Z.
            vertices[0].TextureCoordinate = textureLowerLeft;

            vertices[1].Position = new Vector3(1, 0, 1);
            vertices[1].TextureCoordinate = textureUpperLeft;

            vertices[2].Position = new Vector3(-1, 0, -1);
            vertices[2].TextureCoordinate = textureLowerRight;

            vertices[3].Position = new Vector3(-1, 0, 1);
            vertices[3].TextureCoordinate = textureUpperRight;

            //indexes
            indexes[0] = 0;
            // The triangles are (0,1,2) and (2,1,3), sharing the diagonal between vertices 1 and
            // 2.
            indexes[1] = 1;
            indexes[2] = 2;
            indexes[3] = 2;
            indexes[4] = 1;
            indexes[5] = 3;

            vertexDeclaration = new VertexDeclaration(device, VertexPositionNormalTexture.VertexElements);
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
        public float Scale = 1;
        /// <summary>
        /// When it has a value, this per-axis scale is used instead of Scale.
        /// </summary>
        public Vector3? VectorScale = null;
        public Matrix Rotation = Matrix.Identity;
        /// <summary>
        /// Only its RGB reaches the effect, as ambient light; the default TransparentWhite gives
        /// full white ambient.
        /// </summary>
        public Color Color = Color.TransparentWhite;

        public Quad(Texture2D texture)
        {
            this.texture = texture;
        }

        public void Draw(Camera camera)
        {
            device.RenderState.DepthBufferEnable = false;

            // Scale, then rotation, then translation, so the quad turns about its own centre
            // before it is moved to Position.
            if (!VectorScale.HasValue)
                quadEffect.World = Matrix.CreateScale(Scale) * Rotation * Matrix.CreateTranslation(Position);
            else
                quadEffect.World = Matrix.CreateScale(VectorScale.Value) * Rotation * Matrix.CreateTranslation(Position);

            quadEffect.View = camera.View;
            quadEffect.Projection = camera.Projection;
            quadEffect.Texture = texture;
            quadEffect.AmbientLightColor = Color.ToVector3();

            // Reuses the declaration made in InitGraphics, as DrawOpaque does.
            device.VertexDeclaration = vertexDeclaration;

            quadEffect.Begin();
            foreach (EffectPass pass in quadEffect.CurrentTechnique.Passes)
            {
                pass.Begin();

                // Two triangles from the four shared vertices and six indexes.
                device.DrawUserIndexedPrimitives<VertexPositionNormalTexture>(

                    PrimitiveType.TriangleList,
                    vertices, 0, 4,
                    indexes,
                    0, 2);

                pass.End();
            }

            quadEffect.End();
            // Depth buffering is always switched on here, whatever it was before Draw.
            device.RenderState.DepthBufferEnable = true;
        }
        /// <summary>
        /// Same drawing as Draw, but the depth-buffer setting is left as found, so with depth on
        /// the quad is hidden behind nearer geometry.
        /// </summary>
        public void DrawOpaque(Camera camera)
        {
            if (!VectorScale.HasValue)
                quadEffect.World = Matrix.CreateScale(Scale) * Rotation * Matrix.CreateTranslation(Position);
            else
                quadEffect.World = Matrix.CreateScale(VectorScale.Value) * Rotation * Matrix.CreateTranslation(Position);

            quadEffect.View = camera.View;
            quadEffect.Projection = camera.Projection;
            quadEffect.Texture = texture;
            quadEffect.AmbientLightColor = Color.ToVector3();

            device.VertexDeclaration = vertexDeclaration;

            quadEffect.Begin();
            foreach (EffectPass pass in quadEffect.CurrentTechnique.Passes)
            {
                pass.Begin();

                device.DrawUserIndexedPrimitives<VertexPositionNormalTexture>(

                    PrimitiveType.TriangleList,
                    vertices, 0, 4,
                    indexes,
                    0, 2);

                pass.End();
            }

            quadEffect.End();
        }
    }
}
