/*
 * Draws a textured, tinted square on the XZ plane, using a device, effect and geometry held in
 * static fields shared by every instance, so InitGraphics must run once before any Draw. Each
 * instance carries only its texture, color and transform. Draw composes the world matrix as scale,
 * then rotation, then translation, turns the depth buffer off so the quad overlays the scene, and
 * turns it back on afterwards.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;

namespace StupidSpaceThing
{
    class Quad
    {
        public Quad(Texture2D texture)
        {
            this.texture = texture;
        }

        private static GraphicsDevice device;
        protected static BasicEffect quadEffect;
        private static VertexDeclaration vertexDeclaration;

        private Texture2D texture;

        public static void InitGraphics(GraphicsDevice _device)
        {
            device = _device;
            quadEffect = new BasicEffect(device, null);
            quadEffect.EnableDefaultLighting();
            quadEffect.TextureEnabled = true;
            vertexDeclaration = new VertexDeclaration(device, VertexPositionNormalTexture.VertexElements);

            // The corners span -1 to 1 on X and Z at Y 0, so a Scale of s gives a square 2s wide.
            vertices[0].Position = new Vector3(1, 0, -1);
            vertices[0].TextureCoordinate = textureLowerLeft;
            vertices[1].Position = new Vector3(1, 0, 1);
            vertices[1].TextureCoordinate = textureUpperLeft;
            vertices[2].Position = new Vector3(-1, 0, -1);
            vertices[2].TextureCoordinate = textureLowerRight;
            vertices[3].Position = new Vector3(-1, 0, 1);
            vertices[3].TextureCoordinate = textureUpperRight;

            // Two triangles, 0-1-2 and 2-1-3, cover the square.
            indexes[0] = 0;
            indexes[1] = 1;
            indexes[2] = 2;
            indexes[3] = 2;
            indexes[4] = 1;
            indexes[5] = 3;
        }

        public Vector3 Position = Vector3.Zero;
        public float Scale = 1;
        public Matrix Rotation = Matrix.Identity;

        /// <summary>
        /// Used as the ambient light color in Draw, which tints the texture.
        /// </summary>
        public Color Color = Color.TransparentWhite;

        static Vector2 textureUpperLeft = new Vector2(0.0f, 0.0f);
        static Vector2 textureUpperRight = new Vector2(1.0f, 0.0f);
        static Vector2 textureLowerLeft = new Vector2(0.0f, 1.0f);
        static Vector2 textureLowerRight = new Vector2(1.0f, 1.0f);

        static VertexPositionNormalTexture[] vertices = new VertexPositionNormalTexture[4];
        static int[] indexes = new int[6];

        public void Draw(Camera camera)
        {  
            device.RenderState.DepthBufferEnable = false;

            // With Scale 2, identity rotation and Position (5, 0, 5), the corner (1, 0, 1) lands
            // at (7, 0, 7).
            quadEffect.World = Matrix.CreateScale(Scale) * Rotation * Matrix.CreateTranslation(Position);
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
                    PrimitiveType.TriangleList, vertices, 0, 4, indexes, 0, 2);
                pass.End();
            }
            quadEffect.End();

            device.RenderState.DepthBufferEnable = true;
        }
    }
}
