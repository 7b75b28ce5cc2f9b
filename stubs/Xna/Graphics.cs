// Stand-in for XNA Framework 3.1 (renderer, sound, controller and content pipeline not rebuilt; math and game loop real).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// These graphics types keep only the state the game reads back: sizes, texture data stored
    /// with SetData, and effect and model objects of fixed shape. Every drawing call does nothing.
    /// The one visible output is SpriteBatch.DrawString, whose texts are tracked per frame through
    /// two sets that Game.Run clears at start and swaps after each Draw.
    /// </summary>
    public struct Color
    {
        byte r, g, b, a;
        public Color(byte r, byte g, byte b) : this(r, g, b, 255) { }
        public Color(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(Vector4 v) : this(Pack(v.X), Pack(v.Y), Pack(v.Z), Pack(v.W)) { }
        static byte Pack(float f) => (byte)Math.Round(MathHelper.Clamp(f, 0, 1) * 255f);
        public byte R => r;
        public byte G => g;
        public byte B => b;
        public Vector3 ToVector3() => new Vector3(r / 255f, g / 255f, b / 255f);
        public Vector4 ToVector4() => new Vector4(r / 255f, g / 255f, b / 255f, a / 255f);
        public static Color White => new Color(255, 255, 255);
        public static Color Black => new Color(0, 0, 0);
        public static Color Red => new Color(255, 0, 0);
        public static Color Green => new Color(0, 128, 0);
        public static Color Yellow => new Color(255, 255, 0);
        public static Color Gray => new Color(128, 128, 128);
        public static Color Lime => new Color(0, 255, 0);
        public static Color SteelBlue => new Color(70, 130, 180);
        public static Color TransparentWhite => new Color(255, 255, 255, 0);
        public static Color Blue => new Color(0, 0, 255);
        public static Color LightGray => new Color(211, 211, 211);
        public static Color DarkGoldenrod => new Color(184, 134, 11);
        public static Color Gold => new Color(255, 215, 0);
        public static Color DeepSkyBlue => new Color(0, 191, 255);
    }

    public enum Blend { One = 2, SourceAlpha = 5, InverseSourceAlpha = 6 }
    public enum BlendFunction { Add = 1, Max = 5 }
    [Flags] public enum ClearOptions { Target = 1 }
    public enum PrimitiveType { PointList = 1, TriangleList = 4 }
    public enum SpriteBlendMode { AlphaBlend = 1, Additive = 2 }
    public enum SpriteSortMode { Immediate = 1, Texture = 2 }
    public enum SaveStateMode { None, SaveState }
    public enum SpriteEffects { None }
    public enum TextureUsage { None, AutoGenerateMipMap = 1024 }
    public enum SurfaceFormat { Color = 1 }
    public enum MultiSampleType { None }

    /// <summary>Draws nothing; only the back buffer size is kept.</summary>
    public class GraphicsDevice
    {
        internal GraphicsDevice(int width, int height)
        {
            Viewport = new Viewport(width, height);
            DisplayMode = new DisplayMode(width, height);
        }
        public RenderState RenderState { get; } = new RenderState();
        public Viewport Viewport { get; }
        public DisplayMode DisplayMode { get; }
        public VertexDeclaration VertexDeclaration { get; set; }
        public VertexStreamCollection Vertices { get; } = new VertexStreamCollection();
        public IndexBuffer Indices { get; set; }
        public TextureCollection Textures { get; } = new TextureCollection();
        public void Clear(Color color) { }
        public void Clear(ClearOptions options, Color color, float depth, int stencil) { }
        public void SetRenderTarget(int index, RenderTarget2D target) { }
        public void DrawUserPrimitives<T>(PrimitiveType type, T[] vertices, int offset, int count) where T : struct { }
        public void DrawUserIndexedPrimitives<T>(PrimitiveType type, T[] vertices, int vertexOffset, int numVertices, int[] indices, int indexOffset, int primitiveCount) where T : struct { }
        public void DrawIndexedPrimitives(PrimitiveType type, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount) { }
    }

    public class RenderState
    {
        internal RenderState() { }
        public Blend SourceBlend { get; set; }
        public Blend DestinationBlend { get; set; }
        public BlendFunction BlendFunction { get; set; }
        public bool AlphaBlendEnable { get; set; }
        public bool DepthBufferEnable { get; set; }
        public bool DepthBufferWriteEnable { get; set; }
        public bool PointSpriteEnable { get; set; }
        public float PointSize { get; set; }
    }

    public struct Viewport
    {
        internal Viewport(int width, int height) { Width = width; Height = height; }
        public int Width { get; }
        public int Height { get; }
    }

    public struct DisplayMode
    {
        internal DisplayMode(int width, int height) { Width = width; Height = height; }
        public int Width { get; }
        public int Height { get; }
    }

    public class VertexStreamCollection
    {
        readonly VertexStream stream = new VertexStream();
        internal VertexStreamCollection() { }
        public VertexStream this[int index] => stream;
    }

    public class VertexStream
    {
        internal VertexStream() { }
        public void SetSource(VertexBuffer buffer, int offset, int stride) { }
    }

    public class TextureCollection
    {
        internal TextureCollection() { }
        /// <summary>
        /// Reads always give null and writes are dropped, unlike XNA, where a texture set on a
        /// sampler is read back.
        /// </summary>
        public Texture this[int index] { get => null; set { } }
    }

    public class VertexBuffer { internal VertexBuffer() { } }
    public class IndexBuffer { internal IndexBuffer() { } }

    /// <summary>
    /// Draws nothing. DrawString writes its text to standard output once when it starts being
    /// drawn: a text drawn in the previous frame is not written again.
    /// </summary>
    public class SpriteBatch
    {
        static HashSet<string> current = new HashSet<string>(), previous = new HashSet<string>();
        internal static void ResetTexts() { current.Clear(); previous.Clear(); }
        /// <summary>
        /// The swap makes this frame's set the previous one and reuses the old previous set,
        /// emptied, for the next frame. Example: a text drawn in frames 1 and 2 is written once, in
        /// frame 1; it is not drawn in frame 3; it is drawn again in frame 4, so it is written
        /// again.
        /// </summary>
        internal static void EndFrame() { HashSet<string> t = previous; previous = current; current = t; t.Clear(); }

        public SpriteBatch(GraphicsDevice graphicsDevice) { GraphicsDevice = graphicsDevice; }
        public GraphicsDevice GraphicsDevice { get; }
        public void Begin() { }
        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode) { }
        public void End() { }
        public void Draw(Texture2D texture, Rectangle destination, Color color) { }
        public void Draw(Texture2D texture, Vector2 position, Color color) { }
        public void Draw(Texture2D texture, Vector2 position, Rectangle? source, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float depth) { }
        public void DrawString(SpriteFont font, string text, Vector2 position, Color color)
        {
            if (current.Add(text) && !previous.Contains(text))
                Console.WriteLine(text);
        }
        public void DrawString(SpriteFont font, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float depth)
            => DrawString(font, text, position, color);
    }

    /// <summary>Every character is 10 by 20 pixels.</summary>
    public class SpriteFont
    {
        internal SpriteFont() { }
        /// <summary>
        /// Newlines count as characters and add no height, unlike XNA, which measures each line:
        /// ab, a newline, then c gives 40 by 20.
        /// </summary>
        public Vector2 MeasureString(string text) => new Vector2(10 * text.Length, 20);
    }

    public abstract class Texture { }

    public class Texture2D : Texture
    {
        Array data;
        public Texture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, TextureUsage usage, SurfaceFormat format)
            : this(width, height) { }
        internal Texture2D(int width, int height) { Width = width; Height = height; }
        public int Width { get; }
        public int Height { get; }
        public void SetData<T>(T[] data) where T : struct => this.data = (T[])data.Clone();
        /// <summary>
        /// This gives back what the last SetData stored, cut or zero-padded to the array's length,
        /// or all zeros. A render target's texture is never drawn into, so it reads as zeros where
        /// XNA would give the rendered pixels.
        /// </summary>
        public void GetData<T>(T[] data) where T : struct
        {
            Array.Clear(data);
            if (this.data != null)
                Array.Copy(this.data, data, Math.Min(this.data.Length, data.Length));
        }
    }

    public class RenderTarget2D
    {
        readonly Texture2D texture;
        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
        {
            Width = width;
            Height = height;
            texture = new Texture2D(width, height);
        }
        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format, MultiSampleType multiSampleType, int multiSampleQuality)
            : this(graphicsDevice, width, height, numberLevels, format) { }
        public int Width { get; }
        public int Height { get; }
        public Texture2D GetTexture() => texture;
    }

    /// <summary>Answers every parameter name; has one technique with one pass.</summary>
    public class Effect
    {
        internal Effect() { CurrentTechnique = Techniques[0]; }
        public EffectParameterCollection Parameters { get; } = new EffectParameterCollection();
        public EffectTechniqueCollection Techniques { get; } = new EffectTechniqueCollection();
        public EffectTechnique CurrentTechnique { get; set; }
        public void Begin() { }
        public void Begin(SaveStateMode saveStateMode) { }
        public void End() { }
    }

    public class EffectParameterCollection
    {
        readonly Dictionary<string, EffectParameter> parameters = new Dictionary<string, EffectParameter>();
        internal EffectParameterCollection() { }
        /// <summary>
        /// An unknown name makes and keeps a new parameter instead of giving null as XNA does, and
        /// SetValue stores nothing.
        /// </summary>
        public EffectParameter this[string name]
        {
            get
            {
                lock (parameters)
                {
                    if (!parameters.TryGetValue(name, out EffectParameter p))
                        parameters[name] = p = new EffectParameter();
                    return p;
                }
            }
        }
    }

    public class EffectParameter
    {
        internal EffectParameter() { }
        public void SetValue(Matrix value) { }
        public void SetValue(Texture value) { }
        public void SetValue(Vector2 value) { }
        public void SetValue(Vector3 value) { }
        public void SetValue(Vector4 value) { }
        public void SetValue(float value) { }
        public void SetValue(int value) { }
    }

    public class EffectTechniqueCollection
    {
        readonly EffectTechnique[] techniques = { new EffectTechnique() };
        internal EffectTechniqueCollection() { }
        public EffectTechnique this[int index] => techniques[index];
    }

    public class EffectTechnique
    {
        internal EffectTechnique() { }
        public EffectPassCollection Passes { get; } = new EffectPassCollection();
    }

    public class EffectPassCollection : IEnumerable<EffectPass>
    {
        readonly EffectPass[] passes = { new EffectPass() };
        internal EffectPassCollection() { }
        public int Count => passes.Length;
        public EffectPass this[int index] => passes[index];
        public IEnumerator<EffectPass> GetEnumerator() => ((IEnumerable<EffectPass>)passes).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class EffectPass
    {
        internal EffectPass() { }
        public void Begin() { }
        public void End() { }
    }

    public class EffectPool { EffectPool() { } }

    public class BasicEffect : Effect
    {
        public BasicEffect(GraphicsDevice device, EffectPool effectPool) { }
        public void EnableDefaultLighting() { }
        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public Texture2D Texture { get; set; }
        public bool TextureEnabled { get; set; }
        public Vector3 AmbientLightColor { get; set; }
        public Vector3 DiffuseColor { get; set; }
        public bool PreferPerPixelLighting { get; set; }
        public bool FogEnabled { get; set; }
        public Vector3 FogColor { get; set; }
        public float FogStart { get; set; }
        public float FogEnd { get; set; }
    }

    /// <summary>One mesh with one part and one bone; its effect is a BasicEffect.</summary>
    public class Model
    {
        internal Model() { }
        public ModelBoneCollection Bones { get; } = new ModelBoneCollection();
        public ModelMeshCollection Meshes { get; } = new ModelMeshCollection();
        /// <summary>
        /// Every slot becomes the identity, whatever the array's length, since no bone carries a
        /// transform here.
        /// </summary>
        public void CopyAbsoluteBoneTransformsTo(Matrix[] destinationBoneTransforms) => Array.Fill(destinationBoneTransforms, Matrix.Identity);
    }

    public class ModelBoneCollection
    {
        internal ModelBoneCollection() { }
        public int Count => 1;
    }

    public class ModelBone
    {
        internal ModelBone() { }
        public int Index => 0;
    }

    public class ModelMeshCollection : IEnumerable<ModelMesh>
    {
        readonly ModelMesh[] meshes = { new ModelMesh() };
        internal ModelMeshCollection() { }
        public IEnumerator<ModelMesh> GetEnumerator() => ((IEnumerable<ModelMesh>)meshes).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ModelMesh
    {
        internal ModelMesh() { }
        public ModelBone ParentBone { get; } = new ModelBone();
        public ModelMeshPartCollection MeshParts { get; } = new ModelMeshPartCollection();
        public VertexBuffer VertexBuffer { get; } = new VertexBuffer();
        public IndexBuffer IndexBuffer { get; } = new IndexBuffer();
        public ModelEffectCollection Effects { get; } = new ModelEffectCollection();
        public void Draw() { }
    }

    public class ModelMeshPartCollection
    {
        readonly ModelMeshPart[] parts = { new ModelMeshPart() };
        internal ModelMeshPartCollection() { }
        public ModelMeshPart this[int index] => parts[index];
    }

    public class ModelMeshPart
    {
        internal ModelMeshPart() { }
        public int StreamOffset => 0;
        public int VertexStride => 0;
        public VertexDeclaration VertexDeclaration => null;
        public int BaseVertex => 0;
        public int NumVertices => 0;
        public int StartIndex => 0;
        public int PrimitiveCount => 0;
    }

    public class ModelEffectCollection : IEnumerable<Effect>
    {
        readonly Effect[] effects = { new BasicEffect(null, null) };
        internal ModelEffectCollection() { }
        public IEnumerator<Effect> GetEnumerator() => ((IEnumerable<Effect>)effects).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public struct VertexElement { }

    public class VertexDeclaration
    {
        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements) { }
    }

    public struct VertexPositionColor
    {
        public Vector3 Position;
        public Color Color;
        public static readonly VertexElement[] VertexElements = new VertexElement[2];
    }

    public struct VertexPositionColorTexture
    {
        public Vector3 Position;
        internal Color Color;
        internal Vector2 TextureCoordinate;
        public VertexPositionColorTexture(Vector3 position, Color color, Vector2 textureCoordinate)
        {
            Position = position;
            Color = color;
            TextureCoordinate = textureCoordinate;
        }
        public static readonly VertexElement[] VertexElements = new VertexElement[3];
    }

    public struct VertexPositionNormalTexture
    {
        public Vector3 Position;
        internal Vector3 Normal;
        public Vector2 TextureCoordinate;
        public VertexPositionNormalTexture(Vector3 position, Vector3 normal, Vector2 textureCoordinate)
        {
            Position = position;
            Normal = normal;
            TextureCoordinate = textureCoordinate;
        }
        public static readonly VertexElement[] VertexElements = new VertexElement[3];
    }
}

namespace Microsoft.Xna.Framework.Graphics.PackedVector { class Placeholder { } }
