// Stand-in for Xamarin.Essentials' Screenshot on Android (Xamarin.Essentials): nothing is drawn
// here, so the capture is a blank PNG of the screen's size.
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using Android.App;

namespace Xamarin.Essentials
{
    public static class Screenshot
    {
        public static Task<IScreenshotResult> CaptureAsync()
        {
            var metrics = Application.Context.Resources.DisplayMetrics;
            return Task.FromResult<IScreenshotResult>(new ScreenshotResult(metrics.WidthPixels, metrics.HeightPixels));
        }
    }

    public interface IScreenshotResult
    {
        Task<Stream> OpenReadAsync();
    }

    internal class ScreenshotResult : IScreenshotResult
    {
        private readonly int width;
        private readonly int height;

        public ScreenshotResult(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>A white 8-bit grey PNG: signature, IHDR, one zlib IDAT, IEND.</summary>
        public Task<Stream> OpenReadAsync()
        {
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            WriteChunk(png, "IHDR", BigEndian(width), BigEndian(height), new byte[] { 8, 0, 0, 0, 0 });

            var row = new byte[width + 1];
            for (int i = 1; i < row.Length; i++)
                row[i] = 255;
            var raw = new MemoryStream();
            for (int y = 0; y < height; y++)
                raw.Write(row, 0, row.Length);
            var zlib = new MemoryStream();
            zlib.WriteByte(0x78);
            zlib.WriteByte(0x9C);
            using (var deflate = new DeflateStream(zlib, CompressionLevel.Optimal, true))
                raw.WriteTo(deflate);
            uint a = 1, b = 0;
            foreach (var x in raw.ToArray())
            {
                a = (a + x) % 65521;
                b = (b + a) % 65521;
            }
            zlib.Write(BigEndian((int)((b << 16) | a)), 0, 4);
            WriteChunk(png, "IDAT", zlib.ToArray());
            WriteChunk(png, "IEND");
            png.Position = 0;
            return Task.FromResult<Stream>(png);
        }

        private static byte[] BigEndian(int value) => new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };

        private static void WriteChunk(Stream png, string type, params byte[][] parts)
        {
            var data = new MemoryStream();
            foreach (var c in type)
                data.WriteByte((byte)c);
            foreach (var part in parts)
                data.Write(part, 0, part.Length);
            var bytes = data.ToArray();
            png.Write(BigEndian(bytes.Length - 4), 0, 4);
            png.Write(bytes, 0, bytes.Length);
            uint crc = 0xFFFFFFFF;
            foreach (var x in bytes)
            {
                crc ^= x;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            png.Write(BigEndian((int)~crc), 0, 4);
        }
    }
}
