// Stand-in for the Unity engine: cameras (a render clears its target to backgroundColor), renderers, materials, textures, meshes, sprites.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Png;
using SixLabors.ImageSharp.PixelFormats;

namespace UnityEngine
{
    /// <summary>
    /// Cameras map screen pixels to rays and back with a pinhole projection sized by their target.
    /// Target gives either a RenderTexture's own pixels or one shared screen buffer, which is
    /// reallocated and cleared when Screen changes size. Textures keep Color32 arrays that
    /// ReadPixels, EncodeToPNG and LoadImage fill or read, using ImageSharp for the image formats.
    /// </summary>
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        private static Color32[] sScreen = new Color32[0];
        private static int sScreenW, sScreenH;

        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        /// <summary>Vertical, in degrees.</summary>
        public float fieldOfView = 60f;
        public float depth;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0f);
        public RenderTexture targetTexture;

        /// <summary>The first enabled camera on an active scene object tagged "MainCamera".</summary>
        public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); } }

        /// <summary>Screen point in pixels (origin bottom left); the ray starts on the near plane.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Target(targetTexture, out int w, out int h);
            float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            var d = new Vector3((2 * position.x / w - 1) * t * w / h, (2 * position.y / h - 1) * t, 1);
            Quaternion r = transform.rotation;
            return new Ray(transform.position + r * (d * nearClipPlane), r * d);
        }

        /// <summary>Pixels (origin bottom left); z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Target(targetTexture, out int w, out int h);
            float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((l.x / (l.z * t * w / h) + 1) * 0.5f * w, (l.y / (l.z * t) + 1) * 0.5f * h, l.z);
        }

        public void Render()
        {
            // A Skybox camera clears to backgroundColor here, where Unity draws the skybox; no
            // geometry is ever drawn.
            if (clearFlags != CameraClearFlags.Skybox && clearFlags != CameraClearFlags.SolidColor) return;
            Array.Fill(Target(targetTexture, out _, out _), (Color32)backgroundColor);
        }

        /// <summary>Called by the player loop once a frame: every enabled camera in the scene renders, by depth.</summary>
        internal static void RenderAll()
        {
            foreach (Camera c in FindObjectsOfType<Camera>().Where(c => c.enabled).OrderBy(c => c.depth).ToArray())
                c.Render();
        }

        /// <summary>The pixels of a render target: the texture, or (when null) the screen, sized as Screen.</summary>
        internal static Color32[] Target(RenderTexture rt, out int w, out int h)
        {
            if (rt != null)
            {
                w = rt.width;
                h = rt.height;
                return rt.mPixels;
            }
            w = Screen.width;
            h = Screen.height;
            if (w != sScreenW || h != sScreenH)
            {
                sScreen = new Color32[w * h];
                sScreenW = w;
                sScreenH = h;
            }
            return sScreen;
        }
    }

    public class Renderer : Component
    {
        [NonSerialized] private Material mInstance;

        public bool enabled = true;
        public Material sharedMaterial;

        /// <summary>On first access a copy of sharedMaterial owned by this renderer, which then becomes its sharedMaterial.</summary>
        public Material material
        {
            get
            {
                if (sharedMaterial != null && sharedMaterial != mInstance)
                {
                    mInstance = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
                    sharedMaterial = mInstance;
                }
                return sharedMaterial;
            }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public sealed class Sprite : Object
    {
        private Vector2 mPivot;

        private Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>In pixels from the rect's bottom left corner, as Unity's (Create takes it normalized, 0..1).</summary>
        public Vector2 pivot { get { return new Vector2(mPivot.x * rect.width, mPivot.y * rect.height); } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, mPivot = pivot };
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> mColors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> mFloats = new Dictionary<string, float>();
        private readonly Dictionary<string, Texture> mTextures = new Dictionary<string, Texture>();

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            mColors = new Dictionary<string, Color>(source.mColors);
            mFloats = new Dictionary<string, float>(source.mFloats);
            mTextures = new Dictionary<string, Texture>(source.mTextures);
        }

        public Shader shader { get; set; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetColor(string name, Color value) { mColors[name] = value; }

        public Color GetColor(string name) { return mColors.TryGetValue(name, out Color c) ? c : default(Color); }

        public void SetFloat(string name, float value) { mFloats[name] = value; }

        public void SetTexture(string name, Texture value) { mTextures[name] = value; }

        public Texture GetTexture(string name) { return mTextures.TryGetValue(name, out Texture t) ? t : null; }
    }

    public sealed class Shader : Object
    {
        private Shader() { }

        /// <summary>The stand-in has every shader: a Shader of that name.</summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        /// <summary>Row by row from the bottom, as Unity's.</summary>
        internal Color32[] mPixels;
        private int mWidth, mHeight;

        internal Texture(int width, int height) { Resize(width, height); }

        public int width { get { return mWidth; } }
        public int height { get { return mHeight; } }

        internal void Resize(int width, int height)
        {
            mWidth = width;
            mHeight = height;
            mPixels = new Color32[width * height];
        }
    }

    public class Texture2D : Texture
    {
        private TextureFormat mFormat;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : base(width, height)
        {
            mFormat = textureFormat;
        }

        public Color GetPixel(int x, int y)
        {
            // Out-of-range coordinates are always clamped, where Unity clamps or repeats them by
            // the texture's wrap mode.
            return mPixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        }

        /// <summary>Copies from RenderTexture.active, or the screen when that is null; source in pixels from the bottom left.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            Color32[] src = Camera.Target(RenderTexture.active, out int sw, out int sh);
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                    // Pixels outside the source or destination are skipped silently, where Unity
                    // reports an error for reads out of bounds.
                    if (sx < 0 || sy < 0 || sx >= sw || sy >= sh || dx < 0 || dy < 0 || dx >= width || dy >= height) continue;
                    Color32 c = src[sy * sw + sx];
                    if (mFormat == TextureFormat.RGB24) c.a = 255;
                    mPixels[dy * width + dx] = c;
                }
            }
        }

        public void Apply() { }

        /// <summary>
        /// The pixels and format stay as they are, where Unity converts the texture to a compressed
        /// format.
        /// </summary>
        public void Compress(bool highQuality) { }

        public byte[] EncodeToPNG()
        {
            using (var image = new Image<Rgba32>(width, height))
            using (var stream = new MemoryStream())
            {
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        Color32 c = mPixels[(height - 1 - y) * width + x];
                        image[x, y] = new Rgba32(c.r, c.g, c.b, c.a);
                    }
                }
                image.SaveAsPng(stream, new PngEncoder { ColorType = mFormat == TextureFormat.RGB24 ? PngColorType.Rgb : PngColorType.RgbWithAlpha });
                return stream.ToArray();
            }
        }

        /// <summary>Decodes PNG or JPG data into this texture, which takes the image's size; false when the data is no image.</summary>
        public bool LoadImage(byte[] data)
        {
            Image<Rgba32> image;
            try { image = Image.Load<Rgba32>(data); }
            catch (Exception) { return false; }
            using (image)
            {
                Resize(image.Width, image.Height);
                mFormat = TextureFormat.RGBA32;
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        Rgba32 p = image[x, y];
                        mPixels[(height - 1 - y) * width + x] = new Color32(p.R, p.G, p.B, p.A);
                    }
                }
            }
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : base(width, height) { }

        public static RenderTexture active { get; set; }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];
        public Vector2[] uv2 = new Vector2[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            triangles = new int[0];
            uv = new Vector2[0];
            uv2 = new Vector2[0];
        }

        /// <summary>
        /// Nothing is computed, unlike Unity; this Mesh has no normals or bounds to hold the
        /// results.
        /// </summary>
        public void RecalculateNormals() { }

        public void RecalculateBounds() { }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; private set; }
    }
}
