/*
 * Scales images to a requested size and turns them upright from their EXIF orientation. It works
 * on files, where the result overwrites the file, and on byte arrays, where the result is
 * returned. Every public method decodes a bitmap, lets processImage build the transformed copy,
 * recycles the decoded original and writes the copy out as PNG. processImage returns null when the
 * image could not be decoded or needs no change. In that case the caller falls back to the
 * untouched input: the file is left as it is, its bytes are read back, or the given array is
 * returned.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Media;
using BELMEZA.Scan.Interfaces;

namespace BELMEZA.Scan
{
	public class MediaService : IMediaService
  {
		public void ResizeImage(string fullPath, float width, float height)
		{
      Bitmap originalImage = BitmapFactory.DecodeFile(fullPath);
      Bitmap resizedImage = processImage(originalImage, fullPath, width, height);
      originalImage?.Recycle();

      if (resizedImage != null)
      {
				// FileMode.Create truncates the file, so it is replaced by PNG data whatever its
				// former format was.
				using (FileStream fs = new FileStream(fullPath, FileMode.Create))
				{
					resizedImage.Compress(Bitmap.CompressFormat.Png, 100, fs);
					resizedImage.Recycle();
				}
			}
		}

		public async Task ResizeImageAsync(string fullPath, float width, float height)
		{
			Bitmap originalImage = await BitmapFactory.DecodeFileAsync(fullPath);
			Bitmap resizedImage = processImage(originalImage, fullPath, width, height);
			originalImage?.Recycle();

			if (resizedImage != null)
			{
				using (FileStream fs = new FileStream(fullPath, FileMode.Create))
				{
					await resizedImage.CompressAsync(Bitmap.CompressFormat.Png, 100, fs);
					resizedImage.Recycle();
				}
			}
		}

		public byte[] GetImageBytes(string fullPath, float width = 0.0F, float height = 0.0F)
    {
			Bitmap originalImage = BitmapFactory.DecodeFile(fullPath);
			Bitmap resizedImage = processImage(originalImage, fullPath, width, height);
			originalImage?.Recycle();

			if (resizedImage == null)
			{
				// An image that could not be decoded, or one needing no change, comes back as the
				// file's own bytes.
				return File.ReadAllBytes(fullPath);
			}

			using (MemoryStream ms = new MemoryStream())
			{
				resizedImage.Compress(Bitmap.CompressFormat.Png, 100, ms);
				resizedImage.Recycle();
				return ms.ToArray();
			}
		}

		public async Task<byte[]> GetImageBytesAsync(string fullPath, float width = 0.0F, float height = 0.0F)
		{
			Bitmap originalImage = await BitmapFactory.DecodeFileAsync(fullPath);
			Bitmap resizedImage = processImage(originalImage, fullPath, width, height);
			originalImage?.Recycle();

			if (resizedImage == null)
			{
				return await File.ReadAllBytesAsync(fullPath);
			}

			using (MemoryStream ms = new MemoryStream())
			{
				await resizedImage.CompressAsync(Bitmap.CompressFormat.Png, 100, ms);
				resizedImage.Recycle();
				return ms.ToArray();
			}
		}

		public async Task<byte[]> ResizeImageAsync(byte[] unscaledImage, float width = 0.0f, float height = 0.0f)
		{
			Bitmap originalImage = await BitmapFactory.DecodeByteArrayAsync(unscaledImage, 0, unscaledImage.Length);
			// Without a path no EXIF orientation is read, so byte arrays are only scaled.
			Bitmap resizedImage = processImage(originalImage, null, width, height);
			originalImage?.Recycle();

			if (resizedImage == null)
			{
				return unscaledImage;
			}

			using (MemoryStream ms = new MemoryStream())
			{
				await resizedImage.CompressAsync(Bitmap.CompressFormat.Png, 100, ms);
				resizedImage.Recycle();
				return ms.ToArray();
			}
		}

		/// <summary>
		/// Returns a new transformed bitmap, or null when the image is null or would come out
		/// unchanged. A zero width or height means that side keeps its stored size.
		/// </summary>
		private Bitmap processImage(Bitmap originalImage, string fullPath, float width = 0.0F, float height = 0.0F)
		{
			if (originalImage == null)
      {
				return null;
      }

			int rotation = 0;
			int originalHeight = originalImage.Height;
			int originalWidth = originalImage.Width;

			// Android considers "orientation" changes to modify the stored width/height. The portrait
			// orientation of default image orientation. 1:N, 2:FlipH, 3:180, 4:180 FlipH, 5:90 FlipH, 6:90, 7:270 FlipH, 8:270 
			if (fullPath != null)
			{
				using (ExifInterface exif = new ExifInterface(fullPath))
				{
					// Files without an orientation tag read as Undefined (0), which the checks
					// below treat like Normal.
					rotation = exif?.GetAttributeInt(ExifInterface.TagOrientation, (int)Android.Media.Orientation.Undefined) ?? 0;
				}
			}
			// Orientations 5 to 8 turn the image a quarter turn, so the requested sides are
			// swapped to match the stored, unturned pixels.
			if (rotation >= 5 && rotation <= 8)
			{
				float temp = width;
				width = height;
				height = temp;
			}
			// Zero sizes are filled only now, from the image as stored, so a size that was not asked
			// for keeps it.
			if (width == 0.0F)
      {
				width = originalWidth;
			}
			if (height == 0.0F)
      {
				height = originalHeight;
			}
			if (originalWidth == width && originalHeight == height && rotation <= (int)Android.Media.Orientation.Normal)
			{
				return null;
			}

			Matrix matrix = new Matrix();
			float scale;
			// One scale factor keeps the aspect ratio, taken from the longer stored side. For
			// example, 4000x3000 asked at 800 wide gives 800/4000 = 0.2, an 800x600 result.
			if (originalHeight > originalWidth)
			{
				scale = height / originalHeight;
			}
			else
			{
				scale = width / originalWidth;
			}
			matrix.SetScale(scale, scale);

			switch (rotation)
			{
				case (int)Android.Media.Orientation.FlipHorizontal:
					matrix.PostScale(-1.0f, 1.0f);
					break;
				case (int)Android.Media.Orientation.Rotate180:
					matrix.PostRotate(180.0f);
					break;
				case (int)Android.Media.Orientation.FlipVertical:
					matrix.PostRotate(180.0f);
					matrix.PostScale(-1.0f, 1.0f);
					break;
				case (int)Android.Media.Orientation.Transpose:
					matrix.PostRotate(90.0f);
					matrix.PostScale(-1.0f, 1.0f);
					break;
				case (int)Android.Media.Orientation.Rotate90:
					matrix.PostRotate(90.0f);
					break;
				case (int)Android.Media.Orientation.Transverse:
					matrix.PostRotate(-90.0f);
					matrix.PostScale(-1.0f, 1.0f);
					break;
				case (int)Android.Media.Orientation.Rotate270:
					matrix.PostRotate(-90.0f);
					break;
			}

			// A scale of 1 with no flip or turn needs no new bitmap. For example, 4000x3000 asked
			// at 4000x2000 with orientation 1 gives a scale of 1.
			if (matrix.IsIdentity)
			{
				return null;
			}

			return Bitmap.CreateBitmap(originalImage, 0, 0, originalWidth, originalHeight, matrix, true);
		}
	}
}
