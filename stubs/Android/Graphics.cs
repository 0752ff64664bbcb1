// Stand-in for Mono.Android's Android.Graphics on this machine: only the members that the app and
// the phone stand-in call, drawing through SkiaSharp.
using System.IO;
using System.Threading.Tasks;
using SkiaSharp;

namespace Android.Graphics
{
    public class Bitmap
    {
        public enum Config { Rgb565, Argb8888 }

        public enum CompressFormat { Jpeg, Png }

        internal readonly SKBitmap Skia;

        internal Bitmap(SKBitmap skia)
        {
            Skia = skia;
        }

        public int Width => Skia.Width;
        public int Height => Skia.Height;

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            return config == Config.Rgb565
                ? new Bitmap(new SKBitmap(width, height, SKColorType.Rgb565, SKAlphaType.Opaque))
                : new Bitmap(new SKBitmap(width, height, SKColorType.Rgba8888, SKAlphaType.Premul));
        }

        public static Bitmap CreateScaledBitmap(Bitmap source, int width, int height, bool filter)
        {
            var sampling = filter ? new SKSamplingOptions(SKFilterMode.Linear) : SKSamplingOptions.Default;
            return new Bitmap(source.Skia.Resize(new SKSizeI(width, height), sampling));
        }

        public void Recycle()
        {
            Skia.Dispose();
        }

        public Task<bool> CompressAsync(CompressFormat format, int quality, Stream stream)
        {
            var encoded = format == CompressFormat.Png ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg;
            // Encoding finishes before the call returns, so the task comes back already completed,
            // whereas Android's CompressAsync does the compression inside a task.
            return Task.FromResult(Skia.Encode(stream, encoded, quality));
        }
    }

    public static class BitmapFactory
    {
        /// <summary>
        /// As on Android, a file that is missing or is not a picture gives null.
        /// </summary>
        public static Bitmap DecodeFile(string pathName)
        {
            if (!File.Exists(pathName))
                return null;
            using (var stream = File.OpenRead(pathName))
                return DecodeStream(stream);
        }

        public static Bitmap DecodeStream(Stream stream)
        {
            using (var codec = SKCodec.Create(stream))
                return codec == null ? null : new Bitmap(SKBitmap.Decode(codec));
        }
    }

    public class Canvas
    {
        private SKCanvas skia;

        public void SetBitmap(Bitmap bitmap)
        {
            skia = new SKCanvas(bitmap.Skia);
        }

        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
        {
            // A null paint throws here, unlike Android, where the paint may be null.
            skia.DrawBitmap(bitmap.Skia, left, top, paint.Skia);
        }

        public void DrawRect(float left, float top, float right, float bottom, Paint paint)
        {
            skia.DrawRect(new SKRect(left, top, right, bottom), paint.Skia);
        }
    }

    public class Paint
    {
        public enum Style { Fill, Stroke }

        internal readonly SKPaint Skia = new SKPaint();

        /// <summary>
        /// Setters only: unlike Android's Paint, these values cannot be read back.
        /// </summary>
        public bool Dither { set => Skia.IsDither = value; }
        public Color Color { set => Skia.Color = value.Skia; }
        public float StrokeWidth { set => Skia.StrokeWidth = value; }

        public void SetStyle(Style style)
        {
            Skia.Style = style == Style.Stroke ? SKPaintStyle.Stroke : SKPaintStyle.Fill;
        }
    }

    public struct Color
    {
        internal readonly SKColor Skia;

        internal Color(SKColor skia)
        {
            Skia = skia;
        }

        public static Color GreenYellow => new Color(new SKColor(0xAD, 0xFF, 0x2F));
    }

    public class PointF
    {
        public float X;
        public float Y;
    }
}
