// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture and ScreenCapture (Unity engine): sizes and pixels held in memory; nothing is rendered, so what is read from the screen is black.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public enum FilterMode
    {
        Point,
        Bilinear
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    public enum RenderTextureFormat
    {
        Default = 7
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public float mipMapBias { get; set; }
    }

    public class Texture2D : Texture
    {
        private static Texture2D white, black;
        private byte[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// textureFormat and mipChain are ignored: every texture holds four bytes a pixel and
        /// encodes as RGBA, even when RGB24 is asked for.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            name = string.Empty;
            pixels = new byte[width * height * 4];
        }

        private Texture2D() : this(1, 1)
        {
        }

        public static Texture2D whiteTexture
        {
            get { return white ?? (white = Filled(Color.white)); }
        }

        public static Texture2D blackTexture
        {
            get { return black ?? (black = Filled(Color.black)); }
        }

        private static Texture2D Filled(Color color)
        {
            Texture2D t = new Texture2D(4, 4);
            for (int y = 0; y < 4; y++)
            {
                for (int x = 0; x < 4; x++)
                {
                    t.SetPixel(x, y, color);
                }
            }
            return t;
        }

        public void SetPixel(int x, int y, Color color)
        {
            // Coordinates outside the texture are dropped here; Unity clamps or repeats them
            // according to wrapMode.
            if (x < 0 || y < 0 || x >= width || y >= height)
            {
                return;
            }
            int i = (y * width + x) * 4;
            pixels[i] = ToByte(color.r);
            pixels[i + 1] = ToByte(color.g);
            pixels[i + 2] = ToByte(color.b);
            pixels[i + 3] = ToByte(color.a);
        }

        private static byte ToByte(float f)
        {
            return (byte)Math.Round(Mathf.Clamp01(f) * 255f);
        }

        /// <summary>
        /// Empty: pixels live only in the array that SetPixel already wrote, where Unity's Apply
        /// uploads them to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        /// <summary>Reads the screen (or active render texture), where nothing is drawn: opaque black.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    SetPixel(destX + x, destY + y, Color.black);
                }
            }
        }

        /// <summary>A real PNG of the pixels (8-bit RGBA, rows from the top).</summary>
        public byte[] EncodeToPNG()
        {
            using (MemoryStream raw = new MemoryStream())
            {
                using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
                {
                    for (int y = height - 1; y >= 0; y--)
                    {
                        z.WriteByte(0);
                        z.Write(pixels, y * width * 4, width * 4);
                    }
                }
                using (MemoryStream png = new MemoryStream())
                {
                    png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
                    byte[] header = new byte[13];
                    WriteInt(header, 0, width);
                    WriteInt(header, 4, height);
                    header[8] = 8;
                    header[9] = 6;
                    WriteChunk(png, "IHDR", header);
                    WriteChunk(png, "IDAT", raw.ToArray());
                    WriteChunk(png, "IEND", new byte[0]);
                    return png.ToArray();
                }
            }
        }

        /// <summary>The stand-in has no JPEG encoder: the image is given in PNG form.</summary>
        public byte[] EncodeToJPG()
        {
            return EncodeToPNG();
        }

        private static void WriteInt(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] length = new byte[4];
            WriteInt(length, 0, data.Length);
            s.Write(length, 0, 4);
            byte[] typeBytes = Encoding.ASCII.GetBytes(type);
            s.Write(typeBytes, 0, 4);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte[] part in new[] { typeBytes, data })
            {
                foreach (byte b in part)
                {
                    crc ^= b;
                    for (int k = 0; k < 8; k++)
                    {
                        crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                    }
                }
            }
            byte[] crcBytes = new byte[4];
            WriteInt(crcBytes, 0, (int)~crc);
            s.Write(crcBytes, 0, 4);
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            name = string.Empty;
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth)
        {
        }

        private RenderTexture() : this(256, 256, 0)
        {
        }

        public static RenderTexture active { get; set; }

        /// <summary>
        /// Empty: no GPU memory is held, where Unity's Release frees the texture's hardware copy.
        /// </summary>
        public void Release()
        {
        }
    }

    public static class ScreenCapture
    {
        /// <summary>Saves what the screen shows, a black image of the screen's size, as a PNG file.</summary>
        public static void CaptureScreenshot(string filename)
        {
            // The file is written at once, where Unity saves it only after the frame has rendered.
            Texture2D shot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            shot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            File.WriteAllBytes(filename, shot.EncodeToPNG());
        }
    }
}
