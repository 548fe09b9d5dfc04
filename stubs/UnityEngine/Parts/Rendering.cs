// Stand-in for Unity's renderers, materials, textures, shaders and fonts (nothing is drawn).
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;
    }

    public class Shader : Object { }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class Font : Object { }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    // Holds no pixels: there is no frame buffer to read, so every image is blank (black).
    public class Texture2D : Texture
    {
        public TextureFormat format;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
        }

        /// <summary>
        /// Empty, unlike Unity, which copies pixels from the active render target here. Apply,
        /// which would upload them, is empty too.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }
        public void Apply(bool updateMipmaps = true) { }

        // A valid PNG of the texture's size: 8-bit RGB (RGBA if the format has alpha), all zero.
        public byte[] EncodeToPNG()
        {
            bool alpha = format == TextureFormat.RGBA32 || format == TextureFormat.ARGB32 || format == TextureFormat.Alpha8;
            int channels = alpha ? 4 : 3;
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });

            var header = new MemoryStream();
            WriteInt(header, width);
            WriteInt(header, height);
            header.Write(new byte[] { 8, (byte)(alpha ? 6 : 2), 0, 0, 0 });
            Chunk(png, "IHDR", header.ToArray());

            var data = new MemoryStream();
            using (var z = new ZLibStream(data, CompressionLevel.Optimal, true))
            {
                byte[] row = new byte[1 + width * channels]; // filter byte 0, then the pixels
                for (int y = 0; y < height; y++) z.Write(row, 0, row.Length);
            }
            Chunk(png, "IDAT", data.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] body)
        {
            byte[] typeBytes = Encoding.ASCII.GetBytes(type);
            WriteInt(s, body.Length);
            s.Write(typeBytes);
            s.Write(body);
            uint crc = Crc32(Crc32(0xFFFFFFFFu, typeBytes), body) ^ 0xFFFFFFFFu;
            WriteInt(s, (int)crc);
        }

        static void WriteInt(Stream s, int v) =>
            s.Write(new byte[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v });

        static uint Crc32(uint crc, byte[] bytes)
        {
            foreach (byte b in bytes)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            return crc;
        }
    }
}
