// Stand-in for UnityEngine.Texture, Texture2D and RenderTexture: real pixel arrays (origin bottom-left);
// Texture2D.EncodeToPNG writes a valid PNG file image.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal Color32[] pixels = new Color32[0];
        internal int w, h;

        public int width { get { return w; } }
        public int height { get { return h; } }

        internal void Allocate(int width, int height)
        {
            w = width;
            h = height;
            pixels = new Color32[Math.Max(0, width * height)];
        }
    }

    public class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
        /// <summary>
        /// mipmap is ignored and no mip levels are made, unlike Unity; format only decides whether
        /// EncodeToPNG writes an alpha channel.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.format = format;
            Allocate(width, height);
        }

        public Color[] GetPixels() { return Array.ConvertAll(pixels, p => (Color)p); }
        public void SetPixels(Color[] colors)
        {
            if (colors.Length != pixels.Length) throw new ArgumentException("SetPixels: array size does not match the texture.");
            for (int i = 0; i < colors.Length; i++) pixels[i] = colors[i];
        }
        /// <summary>
        /// Empty, whereas Unity uploads the pixel changes to the GPU here; in this stub the pixel
        /// array is already what GetPixels and EncodeToPNG read.
        /// </summary>
        public void Apply() { }

        // Copies a rectangle of RenderTexture.active (nothing drawn: transparent if there is none) to (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            int sx = (int)source.x, sy = (int)source.y;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int tx = destX + x, ty = destY + y, fx = sx + x, fy = sy + y;
                    if (tx < 0 || ty < 0 || tx >= w || ty >= h) continue;
                    bool inside = from != null && fx >= 0 && fy >= 0 && fx < from.width && fy < from.height;
                    pixels[ty * w + tx] = inside ? from.pixels[fy * from.width + fx] : new Color32(0, 0, 0, 0);
                }
        }

        // RGBA (or RGB for RGB24) 8-bit PNG, top row first.
        public byte[] EncodeToPNG()
        {
            bool alpha = format != TextureFormat.RGB24 && format != TextureFormat.RGB565;
            int channels = alpha ? 4 : 3;
            MemoryStream raw = new MemoryStream();
            for (int y = h - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < w; x++)
                {
                    Color32 p = pixels[y * w + x];
                    raw.WriteByte(p.r); raw.WriteByte(p.g); raw.WriteByte(p.b);
                    if (alpha) raw.WriteByte(p.a);
                }
            }
            MemoryStream zipped = new MemoryStream();
            using (ZLibStream z = new ZLibStream(zipped, CompressionLevel.Optimal, true)) raw.WriteTo(z);

            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            BigEndian(header, 0, (uint)w);
            BigEndian(header, 4, (uint)h);
            header[8] = 8;
            header[9] = (byte)(alpha ? 6 : 2);
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", zipped.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] len = new byte[4], crc = new byte[4];
            BigEndian(len, 0, (uint)data.Length);
            byte[] typeBytes = System.Text.Encoding.ASCII.GetBytes(type);
            BigEndian(crc, 0, Crc32(typeBytes, data));
            s.Write(len, 0, 4);
            s.Write(typeBytes, 0, 4);
            s.Write(data, 0, data.Length);
            s.Write(crc, 0, 4);
        }

        static void BigEndian(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static uint[] crcTable;
        static uint Crc32(byte[] a, byte[] b)
        {
            if (crcTable == null)
            {
                uint[] t = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    t[n] = c;
                }
                crcTable = t;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte[] part in new[] { a, b })
                foreach (byte x in part) crc = crcTable[(crc ^ x) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFFu;
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        /// <summary>
        /// depth and format are ignored, so every RenderTexture holds 8-bit RGBA pixels, unlike
        /// Unity, which allocates the requested format and depth buffer.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            Allocate(width, height);
        }

        /// <summary>
        /// Always makes a new texture, whereas Unity hands back a pooled one when one of matching
        /// size and format is free.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            return new RenderTexture(width, height, depthBuffer, format);
        }
        // Nothing to give back: the garbage collector owns the pixels.
        public static void ReleaseTemporary(RenderTexture temp) { }

        internal void Fill(Color32 color) { for (int i = 0; i < pixels.Length; i++) pixels[i] = color; }
    }
}
