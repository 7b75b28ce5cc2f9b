/*
 * Wraps one shared Effect in static state. Init caches its named parameters, writes default
 * lighting and fog values and uploads a generated animated texture. Draw then renders a mesh's
 * first part through every pass of the active technique. SetParametersFor switches between
 * lighting presets and skips a preset that is already current. Init must run first: Draw throws
 * through CheckInit, and AnimateTexture and SetParametersFor use the parameter handles that Init
 * fills in.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RacerGame
{
    class ShaderSystem
    {
        /// <summary>
        /// NotSat is zero, the default of currentPreset, so the first SetParametersFor call with
        /// Menu or Game always applies its values.
        /// </summary>
        public enum ParametersPresets
        {
            NotSat = 0,
            Menu = 1,
            Game = 2
        }
        /// <summary>
        /// The integer value indexes effect.Techniques in Draw, so the order here must match the
        /// technique order inside the effect.
        /// </summary>
        public enum Technique
        {
            Default = 0,
        }
        static GraphicsDevice device;
        static Effect effect;
        public static TextureTools.AnimatedTexture animatedTexture;
        static ParametersPresets currentPreset;

        public static Technique ActiveTechnique;
        /// <summary>
        /// Handles are looked up by name once in Init, so later code sets values without a string
        /// lookup. Other code sets World, View and Projection through these before calling Draw.
        /// </summary>
        public static EffectParameter WorldParameter, ViewParameter, ProjectionParameter, CameraPositionParameter
            , ColorParameter, EdgeColorParameter, TopLightColorParameter, BottomLightColorParameter
            , FogStartParameter, FogEndParameter, FogColorParameter, TopLightDirectionParameter, BottomLightDirectionParameter
            , TextureParameter;

        static bool Initialized
        {
            // Init sets device, so this flag flips only when Init runs.
            get { return device != null; }
        }

        static void CheckInit()
        {
            if (!Initialized) throw new Exception("Error ShaderSystem not initialized.");
        }

        public static void Init(GraphicsDevice device, Effect effect)
        {
            // A second Init only warns and keeps the first device and effect.
            if (Initialized)
            {
                Console.Error.WriteLine("Warning: ShaderSystem already initialized.");
                return;
            }
            ShaderSystem.device = device;

            ShaderSystem.effect = effect;
            animatedTexture = new TextureTools.MovingSpots(64, 64, 32);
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
            // These defaults equal the Game preset values. Color, EdgeColor and FogColor are set
            // only here, because neither preset touches them.
            ColorParameter.SetValue(Color.Gray.ToVector4());
            EdgeColorParameter.SetValue(new Vector4(0.3f, 0.2f, 0.3f, 1));
            TopLightColorParameter.SetValue(Color.LightGray.ToVector4());
            BottomLightColorParameter.SetValue(new Vector4(0.4f, 0.2f, 0.4f, 1));
            FogStartParameter.SetValue(100f);
            FogEndParameter.SetValue(140f);
            FogColorParameter.SetValue(Color.Black.ToVector4());
            TopLightDirectionParameter.SetValue(Vector3.Up);
            BottomLightDirectionParameter.SetValue(Vector3.Normalize(new Vector3(0, -1, -0.5f)));

            // Uploads a texture before the first Draw so the Texture parameter is already bound.
            AnimateTexture();
        }

        public static void Draw(ModelMesh mesh)
        {
            CheckInit();

            // Only the first mesh part is drawn, and any further parts of the mesh are ignored.
            var part = mesh.MeshParts[0];
            // Binds vertex stream 0 to the mesh's shared buffer, using the part's own offset and
            // stride.
            device.Vertices[0].SetSource(mesh.VertexBuffer, part.StreamOffset, part.VertexStride);
            device.VertexDeclaration = part.VertexDeclaration;
            device.Indices = mesh.IndexBuffer;
            // The technique is chosen again on every call, so a change to ActiveTechnique applies
            // from the next Draw.
            effect.CurrentTechnique = effect.Techniques[(int)ActiveTechnique];

            // Effect Begin/End must enclose every pass Begin/End, with the draw call between them.
            effect.Begin();
            int passes = effect.CurrentTechnique.Passes.Count;
            for (int i = 0; i < passes; i++)
            {
                effect.CurrentTechnique.Passes[i].Begin();

                // Indices are read from StartIndex and offset by BaseVertex, covering NumVertices
                // vertices from index 0.
                device.DrawIndexedPrimitives(
                    PrimitiveType.TriangleList,
                    part.BaseVertex, 
                    0,
                    part.NumVertices,
                    part.StartIndex,
                    part.PrimitiveCount);

                effect.CurrentTechnique.Passes[i].End();
            }
            effect.End();
        }

        /// <summary>
        /// Calls Update on the animated texture, then rebinds its Texture so the effect uses
        /// whatever texture object it now exposes.
        /// </summary>
        public static void AnimateTexture()
        {
            animatedTexture.Update();
            TextureParameter.SetValue(animatedTexture.Texture);
        }

        public static void SetParametersFor(ParametersPresets preset)
        {
            // Skips writing values that the current preset already set.
            if (preset == currentPreset) return;
            currentPreset = preset;
            switch (preset)
            {
                // Menu tilts both lights towards +Z, gives the bottom light a gold colour and
                // pushes fog out to 140–180. It leaves TopLightColor unchanged.
                case ParametersPresets.Menu:
                    TopLightDirectionParameter.SetValue(Vector3.Normalize(new Vector3(0, 1, 0.5f)));
                    BottomLightDirectionParameter.SetValue(Vector3.Normalize(new Vector3(0, -1, 0.5f)));
                    BottomLightColorParameter.SetValue(Color.DarkGoldenrod.ToVector4());
                    FogStartParameter.SetValue(140f);
                    FogEndParameter.SetValue(180f);
                    break;
                // Game restores exactly the values Init wrote, including TopLightColor.
                case ParametersPresets.Game:
                    TopLightDirectionParameter.SetValue(Vector3.Up);
                    BottomLightDirectionParameter.SetValue(Vector3.Normalize(new Vector3(0, -1, -0.5f)));
                    TopLightColorParameter.SetValue(Color.LightGray.ToVector4());
                    BottomLightColorParameter.SetValue(new Vector4(0.4f, 0.2f, 0.4f, 1));
                    FogStartParameter.SetValue(100f);
                    FogEndParameter.SetValue(140f);
                    break;
                // currentPreset has already been overwritten by the time this throws.
                default:
                    throw new Exception("Unknow parameter preset");
           }
        }
    }
}
