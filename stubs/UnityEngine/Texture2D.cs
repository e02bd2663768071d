// Stand-in for Unity's UnityEngine.Texture2D: RGB pixels in memory, ReadPixels of the screen (blank here: the
// camera's plain background colour), and EncodeToPNG giving a real PNG file.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3 }

    public class Texture2D : Texture
    {
        /// <summary>Nothing is drawn, so every screen pixel has the camera's background colour (Unity's default).</summary>
        static readonly byte[] ScreenColour = { 49, 77, 121 };

        readonly int width, height;
        readonly byte[] pixels;   // RGB, bottom row first

        /// <summary>
        /// The format and mipmap arguments are ignored here: every pixel takes three RGB bytes and
        /// no mip levels are kept, whereas Unity's Texture2D uses the given format and builds mip
        /// levels when mipmap is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 3];
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int tx = destX + x, ty = destY + y;
                    if (tx < 0 || ty < 0 || tx >= width || ty >= height) continue;
                    Array.Copy(ScreenColour, 0, pixels, (ty * width + tx) * 3, 3);
                }
        }

        /// <summary>Would upload the pixels to the GPU; there is none.</summary>
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
                for (int y = height - 1; y >= 0; y--)
                {
                    z.WriteByte(0);
                    z.Write(pixels, y * width * 3, width * 3);
                }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new byte[13];
            BigEndian(header, 0, (uint)width);
            BigEndian(header, 4, (uint)height);
            header[8] = 8;   // bits per channel
            header[9] = 2;   // RGB
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var buf = new byte[12 + data.Length];
            BigEndian(buf, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) buf[4 + i] = (byte)type[i];
            data.CopyTo(buf, 8);
            BigEndian(buf, 8 + data.Length, Crc32(buf, 4, 4 + data.Length));
            s.Write(buf, 0, buf.Length);
        }

        static void BigEndian(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static uint Crc32(byte[] b, int start, int count)
        {
            uint crc = 0xFFFFFFFF;
            for (int i = start; i < start + count; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            return ~crc;
        }
    }
}
