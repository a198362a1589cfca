// Part of the stand-in for the Unity engine: Texture, Texture2D (PNG/JPG through StbImageSharp), Sprite.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14, ETC_RGB4 = 34 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    // Pixels are kept bottom row first, as Unity does.
    public sealed class Texture2D : Texture
    {
        Color32[] px;
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// The mipChain argument is ignored and pixels are always held as Color32, whatever the
        /// format; Unity allocates storage in the given format, with mip levels when asked.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Resize(width, height);
        }
        public override int width { get => base.width; set { } }
        public override int height { get => base.height; set { } }

        bool Resize(int width, int height)
        {
            base.width = Math.Max(width, 0); base.height = Math.Max(height, 0);
            px = new Color32[base.width * base.height];
            return true;
        }

        public bool LoadImage(byte[] data) => LoadImage(data, false);
        /// <summary>
        /// markNonReadable is ignored here, so the pixels stay readable; in Unity, true frees the
        /// CPU copy and later pixel reads fail.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            ImageResult img;
            try { img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { img = null; }
            if (img == null)
            {
                // Unity shows a question-mark picture (8x8) when the bytes are not an image.
                Resize(8, 8);
                return false;
            }
            Resize(img.Width, img.Height);
            for (int y = 0; y < img.Height; y++)
                for (int x = 0; x < img.Width; x++)
                {
                    int i = ((img.Height - 1 - y) * img.Width + x) * 4;
                    px[y * img.Width + x] = new Color32(img.Data[i], img.Data[i + 1], img.Data[i + 2], img.Data[i + 3]);
                }
            return true;
        }

        byte[] TopDown()
        {
            var d = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    var c = px[y * width + x];
                    int i = ((height - 1 - y) * width + x) * 4;
                    d[i] = c.r; d[i + 1] = c.g; d[i + 2] = c.b; d[i + 3] = c.a;
                }
            return d;
        }
        public byte[] EncodeToPNG()
        {
            var ms = new MemoryStream();
            new ImageWriter().WritePng(TopDown(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
            return ms.ToArray();
        }
        public byte[] EncodeToJPG(int quality)
        {
            var ms = new MemoryStream();
            new ImageWriter().WriteJpg(TopDown(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
            return ms.ToArray();
        }

        /// <summary>
        /// Apply does nothing in this stub, and reads see SetPixel changes at once; Unity needs it
        /// to upload changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }

        // The stand-in screen is blank (black).
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    if (destX + x < width && destY + y < height) px[(destY + y) * width + destX + x] = new Color32(0, 0, 0, 255);
        }

        /// <summary>
        /// Out-of-range coordinates are always clamped here, ignoring wrapMode; Unity repeats them
        /// when wrapMode is Repeat.
        /// </summary>
        public Color GetPixel(int x, int y) => px.Length == 0 ? default(Color) : px[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        /// <summary>
        /// Returns the nearest pixel with no filtering, unlike Unity, which blends the four
        /// surrounding pixels.
        /// </summary>
        public Color GetPixelBilinear(float u, float v) => GetPixel((int)(u * width), (int)(v * height));
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) px[y * width + x] = c; }
        public Color[] GetPixels() => GetPixels(0, 0, width, height);
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = px[(y + j) * width + x + i];
            return r;
        }
        public Color32[] GetPixels32() => (Color32[])px.Clone();
        public void SetPixels(Color[] colors) => SetPixels(0, 0, width, height, colors);
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }
        public void SetPixels32(Color32[] colors) { Array.Copy(colors, px, Math.Min(colors.Length, px.Length)); }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        /// <summary>
        /// pixelsPerUnit is ignored here and not stored; Unity uses it to size the sprite in world
        /// units.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name ?? "" };
    }
}
