// Stand-in for ThinkGeo.Core (not the vendor's library): images and canvases. No renderer: a canvas
// records what it is asked to draw on, and an image saves as a plain white PNG of its size (or the
// bytes it was loaded from).
using System;
using System.IO;
using System.IO.Compression;

namespace ThinkGeo.Core
{
    public enum GeoImageFormat
    {
        Png
    }

    public class GeoImage
    {
        private readonly byte[] sourceBytes;

        public GeoImage(Stream imageStream)
        {
            using var buffer = new MemoryStream();
            imageStream.CopyTo(buffer);
            sourceBytes = buffer.ToArray();
        }

        public GeoImage(int width, int height)
        {
            if (width <= 0 || height <= 0)
                throw new ArgumentOutOfRangeException(nameof(width), "An image needs a positive width and height.");
            Width = width;
            Height = height;
        }

        internal int Width { get; }

        internal int Height { get; }

        public void Save(string filePath, GeoImageFormat imageFormat, int quality)
        {
            File.WriteAllBytes(filePath, sourceBytes ?? BlankPng(Width, Height));
        }

        private static byte[] BlankPng(int width, int height)
        {
            using var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            WriteBigEndian(header, 0, (uint)width);
            WriteBigEndian(header, 4, (uint)height);
            header[8] = 8; // bit depth
            header[9] = 2; // truecolour RGB
            WriteChunk(png, "IHDR", header);

            using var raw = new MemoryStream();
            using (var zlib = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                var row = new byte[1 + width * 3];
                Array.Fill(row, (byte)255, 1, width * 3);
                for (int y = 0; y < height; y++)
                    zlib.Write(row);
            }
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            var typeBytes = System.Text.Encoding.ASCII.GetBytes(type);
            var length = new byte[4];
            WriteBigEndian(length, 0, (uint)data.Length);
            stream.Write(length);
            stream.Write(typeBytes);
            stream.Write(data);
            uint crc = Crc(Crc(0xFFFFFFFF, typeBytes), data) ^ 0xFFFFFFFF;
            var crcBytes = new byte[4];
            WriteBigEndian(crcBytes, 0, crc);
            stream.Write(crcBytes);
        }

        private static uint Crc(uint crc, byte[] data)
        {
            foreach (byte b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            return crc;
        }

        private static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }
    }

    /// <summary>A label placed while drawing.</summary>
    public class SimpleCandidate
    {
    }

    public abstract class GeoCanvas
    {
        public float ScaleFactor { get; set; } = 1;

        internal bool IsDrawing { get; private set; }

        internal GeoImage Image { get; private set; }

        internal RectangleShape CurrentWorldExtent { get; private set; }

        internal GeographyUnit MapUnit { get; private set; }

        public void BeginDrawing(GeoImage nativeImage, RectangleShape worldExtent, GeographyUnit drawingMapUnit)
        {
            Image = nativeImage;
            CurrentWorldExtent = worldExtent;
            MapUnit = drawingMapUnit;
            IsDrawing = true;
        }

        public void EndDrawing()
        {
            IsDrawing = false;
        }
    }

    public class SkiaGeoCanvas : GeoCanvas
    {
    }
}
