// Part of the Android stand-in: Android.Graphics bitmaps, handed on to SkiaSharp for decoding,
// transforming and PNG encoding.
using System;
using System.IO;
using System.Threading.Tasks;
using SkiaSharp;

namespace Android.Graphics
{
    public class Bitmap
    {
        public enum CompressFormat { Jpeg, Png, Webp }

        internal SKBitmap Native { get; private set; }
        internal Bitmap(SKBitmap native) { Native = native; }

        public int Width => Native.Width;
        public int Height => Native.Height;

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            var skFormat = format == CompressFormat.Png ? SKEncodedImageFormat.Png : format == CompressFormat.Jpeg ? SKEncodedImageFormat.Jpeg : SKEncodedImageFormat.Webp;
            using (var data = Native.Encode(skFormat, quality))
            {
                if (data == null)
                    return false;
                data.SaveTo(stream);
                return true;
            }
        }

        public Task<bool> CompressAsync(CompressFormat format, int quality, Stream stream) => Task.FromResult(Compress(format, quality, stream));

        public void Recycle()
        {
            Native?.Dispose();
            Native = null;
        }

        /// <summary>The source rectangle mapped through the matrix, moved to the origin, bilinear when filter is set.</summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            // There is no shortcut for an identity matrix over the whole source: a new bitmap is
            // always drawn, where Android may return the immutable source bitmap itself.
            var matrix = m?.Native ?? SKMatrix.Identity;
            var bounds = matrix.MapRect(new SKRect(0, 0, width, height));
            int outWidth = (int)Math.Round(bounds.Width), outHeight = (int)Math.Round(bounds.Height);
            var result = new SKBitmap(new SKImageInfo(outWidth, outHeight, source.Native.ColorType, source.Native.AlphaType));
            using (var canvas = new SKCanvas(result))
            using (var image = SKImage.FromBitmap(source.Native))
            {
                canvas.Clear(SKColors.Transparent);
                canvas.SetMatrix(matrix.PostConcat(SKMatrix.CreateTranslation(-bounds.Left, -bounds.Top)));
                var sampling = filter ? new SKSamplingOptions(SKFilterMode.Linear) : new SKSamplingOptions(SKFilterMode.Nearest);
                canvas.DrawImage(image, new SKRect(x, y, x + width, y + height), new SKRect(0, 0, width, height), sampling);
            }
            return new Bitmap(result);
        }
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeFile(string pathName)
        {
            var native = File.Exists(pathName) ? SKBitmap.Decode(pathName) : null;
            return native == null ? null : new Bitmap(native);
        }

        public static Task<Bitmap> DecodeFileAsync(string pathName) => Task.FromResult(DecodeFile(pathName));

        public static Task<Bitmap> DecodeByteArrayAsync(byte[] data, int offset, int length)
        {
            var native = SKBitmap.Decode(new ReadOnlySpan<byte>(data, offset, length));
            return Task.FromResult(native == null ? null : new Bitmap(native));
        }
    }

    /// <summary>Android's 3x3 matrix: Post* operations apply after what the matrix already does.</summary>
    public class Matrix
    {
        internal SKMatrix Native { get; private set; } = SKMatrix.Identity;

        public bool IsIdentity => Native.IsIdentity;
        public void SetScale(float sx, float sy) => Native = SKMatrix.CreateScale(sx, sy);
        public bool PostScale(float sx, float sy) { Native = Native.PostConcat(SKMatrix.CreateScale(sx, sy)); return true; }
        public bool PostRotate(float degrees) { Native = Native.PostConcat(SKMatrix.CreateRotationDegrees(degrees)); return true; }
    }
}
