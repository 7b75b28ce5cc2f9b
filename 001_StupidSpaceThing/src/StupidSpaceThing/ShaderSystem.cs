/*
 * Holds one custom effect and its named parameters as static state, and draws model meshes with
 * it. Init must run first: it stores the device and effect, caches each parameter by name, sets
 * starting colour, light and fog values, and binds an animated texture. Draw throws before Init.
 * SetParametersFor switches between lighting and fog presets only when the preset changes.
 * AnimateTexture steps the texture and rebinds it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RacerGame;

namespace StupidSpaceThing
{
    class ShaderSystem
    {
        private static GraphicsDevice device;
        private static Effect effect;

        public static TextureTools.AnimatedTexture animatedTexture;

        public enum Technique
        {
            Default = 0
        }
        /// <summary>
        /// Only Init assigns device, so a non-null device means Init has run.
        /// </summary>
        private static bool Initialized
        {
            get { return device != null; }
        }
        private static void CheckInit()
        {
            if (!Initialized)
                throw new Exception("Error ShaderSystem not initialized.");
        }

        public static Technique ActiveTechnique;

        public static EffectParameter WorldParameter;
        public static EffectParameter ViewParameter;
        public static EffectParameter ProjectionParameter;

        public static EffectParameter CameraPositionParameter;
        public static EffectParameter ColorParameter;
        public static EffectParameter EdgeColorParameter;
        public static EffectParameter TopLightColorParameter;
        public static EffectParameter BottomLightColorParameter;
        public static EffectParameter FogStartParameter;
        public static EffectParameter FogEndParameter;
        public static EffectParameter FogColorParameter;
        public static EffectParameter TopLightDirectionParameter;
        public static EffectParameter BottomLightDirectionParameter;
        public static EffectParameter TextureParameter;

        /// <summary>
        /// A repeat call only prints a warning, so the first device and effect stay in use.
        /// </summary>
        public static void Init(GraphicsDevice device, Effect effect)
        {
            if (Initialized)
            {
                Console.Error.WriteLine("Warning: ShaderSystem already initialized.");
                return;
            }
            ShaderSystem.device = device;
            ShaderSystem.effect = effect;

            animatedTexture = new TextureTools.MovingSpots(64, 64, 32);

            // Each parameter is looked up by name once and kept in a public static field, so other
            // code can set it directly.
            WorldParameter = effect.Parameters["World"];
            ViewParameter = effect.Parameters["View"];
            ProjectionParameter = effect.Parameters["Projection"];

            CameraPositionParameter = effect.Parameters["CameraPosition"];
            ColorParameter = effect.Parameters["Color"];
            EdgeColorParameter = effect.Parameters["EdgeColor"];
            TopLightColorParameter = effect.Parameters["TopLightColor"];
            BottomLightColorParameter = effect.Parameters["BottomLightColor"];
            FogStartParameter = effect.Parameters["FogStart"];
            FogEndParameter = effect.Parameters["FogEnd"];
            FogColorParameter = effect.Parameters["FogColor"];
            TopLightDirectionParameter = effect.Parameters["TopLightDirection"];
            BottomLightDirectionParameter = effect.Parameters["BottomLightDirection"];
            TextureParameter = effect.Parameters["Texture"];
            // These starting values are the same as the Game preset. Fog goes from 100 to 140
            // units, inside the camera's 180 far plane.
            ColorParameter.SetValue(Color.Gray.ToVector4());
            EdgeColorParameter.SetValue(new Vector4(0.3f, 0.2f, 0.3f, 1.0f));
            TopLightColorParameter.SetValue(Color.LightGray.ToVector4());
            BottomLightColorParameter.SetValue(new Vector4(0.4f, 0.2f, 0.4f, 1.0f));
            FogStartParameter.SetValue(100f);
            FogEndParameter.SetValue(140f);
            FogColorParameter.SetValue(Color.Black.ToVector4());
            TopLightDirectionParameter.SetValue(Vector3.Up);
            BottomLightDirectionParameter.SetValue(Vector3.Normalize(new Vector3(0, -1, -0.5f)));

            // Binds a texture right away, so the effect has one before the first draw.
            AnimateTexture();
        }

        /// <summary>
        /// Draws only the first mesh part. World, View and Projection are not set here, so they
        /// must already hold the values wanted for this mesh.
        /// </summary>
        public static void Draw(ModelMesh mesh)
        {
            CheckInit();
            ModelMeshPart meshPart = mesh.MeshParts[0];

            // We want the VertexDeclaration from the ModelMeshPart.
            device.Vertices[0].SetSource(mesh.VertexBuffer,
                meshPart.StreamOffset, meshPart.VertexStride);
            device.VertexDeclaration = meshPart.VertexDeclaration;
            device.Indices = mesh.IndexBuffer;

            // The enum value is used as the technique index; Default, 0, selects the first
            // technique.
            effect.CurrentTechnique = effect.Techniques[(int)ActiveTechnique];
            // With SaveStateMode.None, device state changed by the passes is not restored after
            // End.
            effect.Begin(SaveStateMode.None);
            int passes = effect.CurrentTechnique.Passes.Count;
            for (int i = 0; i < passes; i++)
            {
                effect.CurrentTechnique.Passes[i].Begin();
                device.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                    meshPart.BaseVertex, 0, meshPart.NumVertices,
                    meshPart.StartIndex, meshPart.PrimitiveCount);
                effect.CurrentTechnique.Passes[i].End();
            }
            effect.End();
        }

        public static void AnimateTexture()
        {
            animatedTexture.Update();
            TextureParameter.SetValue(animatedTexture.Texture);
        }

        public enum ParametersPresets
        {
            NotSat, Menu, Game
        }
        /// <summary>
        /// Starts as NotSat, the enum's default, so a first call with NotSat returns at once.
        /// </summary>
        private static ParametersPresets currentPreset;
        public static void SetParametersFor(ParametersPresets preset)
        {
            // Presets set only the values they list, so the rest carry over. For example, Menu
            // keeps whatever top light colour was set before, and Game sets it back to LightGray.
            if (preset == currentPreset)
                return;
            currentPreset = preset;
            switch (preset)
            {
                case ParametersPresets.Menu:
                    TopLightDirectionParameter.SetValue(Vector3.Normalize(new Vector3(0, 1, 0.5f)));
                    BottomLightDirectionParameter.SetValue(Vector3.Normalize(new Vector3(0, -1, 0.5f)));
                    BottomLightColorParameter.SetValue(Color.DarkGoldenrod.ToVector4());
                    FogStartParameter.SetValue(140f);
                    FogEndParameter.SetValue(180f);
                    break;
                case ParametersPresets.Game:
                    TopLightDirectionParameter.SetValue(Vector3.Up);
                    BottomLightDirectionParameter.SetValue(Vector3.Normalize(new Vector3(0, -1, -0.5f)));
                    TopLightColorParameter.SetValue(Color.LightGray.ToVector4());
                    BottomLightColorParameter.SetValue(new Vector4(0.4f, 0.2f, 0.4f, 1.0f));
                    FogStartParameter.SetValue(100f);
                    FogEndParameter.SetValue(140f);
                    break;
                // Records the preset but changes no parameter values.
                case ParametersPresets.NotSat:
                    break;
                // Reached only by values outside the three named presets.
                default:
                    throw new Exception("Unknow parameter preset");
            }
        }
    }
}
