using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

using Android.Graphics;
using Android.Net;

using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.Util;

using Math = System.Math;
using Uri = Android.Net.Uri;

using Application = Android.App.Application;

namespace Obnevio.Mobile.Droid.Util
{
	/// <summary>
	/// Utility class used to decode, complress, and rotate Bitmaps.
	/// </summary>
	public class BitmapUtil : IBitmapUtil
	{
		/// <summary>
		/// Default width to request when decoding a Bitmap image's byte array.
		/// </summary>
		public const int DefaultRequestWidth = 1024;
		/// <summary>
		/// Default height to request when decoding a Bitmap image's byte array.
		/// </summary>
		public const int DefaultRequestHeight = 768;

		#region IBitmapUtil Implementation

		/// <summary>
		/// Returns the given byte array without rotating it.
		/// </summary>
		/// <param name="bytes">The Bitmap image represented as a byte array.</param>
		/// <param name="angle">The requested angle, in degrees.</param>
		/// <returns>Returns the originally given byte[].</returns>
		public Task<byte[]> Rotate(byte[] bytes, int angle)
		{
			// Task.Run keeps IBitmapUtil's asynchronous contract even though no work is done.
			Task<byte[]> task = Task.Run(() =>
			{
				return bytes;
			});

			return task;
		}
		/// <summary>
		/// Returns the given byte array without rotating it.
		/// </summary>
		/// <param name="bytes">The Bitmap image represented as a byte array.</param>
		/// <param name="angle">The requested angle, in degrees.</param>
		/// <param name="crop">Whether or not the image should be cropped.</param>
		/// <returns>Returns the originally given byte[].</returns>
		public Task<byte[]> RotateFree(byte[] bytes, double angle, bool crop = true)
		{
			Task<byte[]> task = Task.Run(() =>
			{
				return bytes;
			});

			return task;
		}

		#endregion

		public static Bitmap DecodeSampledBitmapFromUri(Uri url, int reqWidth = DefaultRequestWidth, int reqHeight = DefaultRequestHeight)
		{
			BitmapFactory.Options options = new BitmapFactory.Options
			{
				InJustDecodeBounds = true
			};

			// The first pass only reads the bounds. The stream is opened again for the real decode
			// because the first pass has already consumed it.
			BitmapFactory.DecodeStream(Application.Context.ContentResolver.OpenInputStream(url), null, options);
			options.InSampleSize = CalculateInSampleSize(options, reqWidth, reqHeight);
			options.InPurgeable = true;
			options.InJustDecodeBounds = false;
			return BitmapFactory.DecodeStream(Application.Context.ContentResolver.OpenInputStream(url), null, options);
		}

		/// <summary>
		/// Creates a compressed Bitmap, using the specified dimensions, from the given byte array.
		/// <para>
		/// Note that the resulting Bitmap may not have the given dimensions due to re-sizing to conserve memory.
		/// </para>
		/// </summary>
		/// <param name="bytes">The Bitmap image to decode and compress represented as a byte array.</param>
		/// <param name="reqWidth">The desired width of the resulting Bitmap.</param>
		/// <param name="reqHeight">The desired height of the resulting Bitmap.</param>
		/// <returns>Returns a scaled and compressed Bitmap from the given byte array.</returns>
		public static Bitmap DecodeSampledBitmapFromByteArray(byte[] bytes, int reqWidth = DefaultRequestWidth, int reqHeight = DefaultRequestHeight)
		{
			BitmapFactory.Options options = new BitmapFactory.Options
			{
				InJustDecodeBounds = true
			};

			BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length, options);

			// Only negative sizes fall back to the defaults; zero is passed through unchanged.
			if (reqWidth < 0)
			{
				reqWidth = DefaultRequestWidth;
			}
			if (reqHeight < 0)
			{
				reqHeight = DefaultRequestHeight;
			}

			options.InSampleSize = CalculateInSampleSize(options, reqWidth, reqHeight);
			options.InPurgeable = true;
			options.InJustDecodeBounds = false;
			return BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length, options);
		}
		/// <summary>
		/// Calculates the sample size used to scale the dimensions of a Bitmap.
		/// </summary>
		/// <param name="options">Options used to scale a BitmapFactory.</param>
		/// <param name="reqWidth">The desired width of the Bitmap to scale.</param>
		/// <param name="reqHeight">The desired height of the Bitmap to scale.</param>
		/// <returns>Returns the sample size for scaling a Bitmap.</returns>
		public static int CalculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
		{
			int height = options.OutHeight;
			int width = options.OutWidth;
			int inSampleSize = 1;
			if (height > reqHeight || width > reqWidth)
			{
				// log2 of the ratio, rounded up, gives a power-of-two exponent. For example,
				// 2048x1536 against 1024x768 gives a ratio of 2 on both sides, an exponent of 1,
				// and an inSampleSize of 2.
				double heightRatio = Math.Ceiling(Math.Log(height / (double)reqHeight, 2));
				double widthRatio = Math.Ceiling(Math.Log(width / (double)reqWidth, 2));
				// A dimension already below the request gives a negative log. Without clamping, 2
				// to that power would be a fraction that truncates to 0.
				if (heightRatio < 0.0) heightRatio = 0.0;
				if (widthRatio < 0.0) widthRatio = 0.0;

				// Choose the smallest ratio as inSampleSize value, this will guarantee
				// a final image with both dimensions larger than or equal to the
				// requested height and width.
				inSampleSize = (int)(heightRatio < widthRatio ? Math.Pow(2, heightRatio) : Math.Pow(2, widthRatio));
			}

			return inSampleSize;

		}
		/// <summary>
		/// Keeps halving until both dimensions fit. For example, 3000x2000 against 1024x768 halves
		/// to 1500x1000, then to 750x500, and returns 4.
		/// </summary>
		public static int CalculateJustAboveInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
		{
			int height = options.OutHeight;
			int width = options.OutWidth;
			int inSampleSize = 1;
			if (height > reqHeight || width > reqWidth)
			{
				do
				{
					inSampleSize *= 2;
					height /= 2;
					width /= 2;

				} while (height > reqHeight || width > reqWidth);
			}

			return inSampleSize;
		}

		public static Bitmap TryDecodeSampledBitmapFromUri(Uri url)
		{
			return TryDecodeSampledBitmapFromUri(url, out int _, out int _);
		}
		/// <summary>
		/// Decodes a bitmap from the given URI into a sampled bitmap where the size of the bitmap is limited by the given height and width.
		/// <para>
		/// The height and width of the bitmap may not be exactly as specified in order to maintain the aspect ratio of the bitmap.
		/// The method will return the original bitmap if there is not enough memory to create a downsampled bitmap.
		/// </para>
		/// </summary>
		/// <param name="url">The uri of the bitmap to decode.</param>
		/// <param name="origWidth">The original width of the bitmap.</param>
		/// <param name="origHeight">The original height of the bitmap.</param>
		/// <returns>Returns a sampled bitmap with the limits specified by the parameters. 
		/// Returns null in case of failure to decode.</returns>
		public static Bitmap TryDecodeSampledBitmapFromUri(Uri url, out int origWidth, out int origHeight)
		{
			return InternalTryDecodeSampledBitmap(options => BitmapFactory.DecodeStream(Application.Context.ContentResolver.OpenInputStream(url), null, options), out origWidth, out origHeight);
		}

		public static Bitmap TryDecodeSampledBitmapFromBytes(byte[] bytes)
		{
			return TryDecodeSampledBitmapFromBytes(bytes, out int _, out int _);
		}
		/// <summary>
		/// Decodes a bitmap of the given byte array into a sampled bitmap where the size of the bitmap is limited by the given height and width.
		/// <para>
		/// The height and width of the bitmap may not be exactly as specified in order to maintain the aspect ratio of the bitmap.
		/// The method will return the original bitmap if there is not enough memory to create a downsampled bitmap.
		/// </para>
		/// </summary>
		/// <param name="bytes">The bitmap to decode as a byte array.</param>
		/// <param name="origWidth">The original width of the bitmap.</param>
		/// <param name="origHeight">The original height of the bitmap.</param>
		/// <returns>Returns a sampled bitmap with the limits specified by the parameters. 
		/// Returns null in case of failure to decode.</returns>
		public static Bitmap TryDecodeSampledBitmapFromBytes(byte[] bytes, out int origWidth, out int origHeight)
		{
			return InternalTryDecodeSampledBitmap(options => BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length, options), out origWidth, out origHeight);
		}
		
		/// <summary>
		/// Rotates the given byte array by the angle required to return it to its original orientation.
		/// </summary>
		/// <param name="bytes">The bitmap image to rotate represented as a byte array</param>
		/// <param name="orientation">The orientation of the bitmap.</param>
		/// <param name="compression">Compression to use when re-compressing the newly rotated Bitmap image.</param>
		/// <returns>Returns a decompressed Bitmap with the given byte array rotated to its original orientation.</returns>
		public static Bitmap RotateBitmap(byte[] bytes, ImageOrientation orientation, Compression compression = Compression.Maximum)
		{
			return RotateBitmap(bytes, ConvertImageOrientationToDegrees(orientation), compression);
		}
		/// <summary>
		/// Rotates the given byte array by the given angle.
		/// </summary>
		/// <param name="bytes">The bitmap image to rotate represented as a byte array.</param>
		/// <param name="degrees">The angle by which to rotate the given bitmap image.</param>
		/// <param name="compression">Compression to use when re-compressing the newly rotated Bitmap image.</param>
		/// <returns>Returns a decompressed Bitmap with the given byte array rotated by the given angle.</returns>
		public static Bitmap RotateBitmap(byte[] bytes, float degrees, Compression compression = Compression.Maximum)
		{
			if (bytes == null)
			{
				return null;
			}

			// A null result from the sampled decode passes through and comes back as null.
			return RotateBitmap(TryDecodeSampledBitmapFromBytes(bytes), degrees, compression);
		}
		/// <summary>
		/// Rotates the given Bitmap by the angle required to return the Bitmap to its original orientation.
		/// </summary>
		/// <param name="bitmap">The Bitmap image to rotate.</param>
		/// <param name="orientation">The original image orientation to return the Bitmap to.</param>
		/// <returns>Returns a decompressed Bitmap that has been rotated to its original orientation.</returns>
		public static Bitmap RotateBitmap(Bitmap bitmap, ImageOrientation orientation)
		{
			return RotateBitmap(bitmap, ConvertImageOrientationToDegrees(orientation), Compression.Maximum);
		}
		/// <summary>
		/// Rotates the given Bitmap by the given angle.
		/// </summary>
		/// <param name="bitmap">The Bitmap image to rotate.</param>
		/// <param name="degrees">The angle by which to rotate the given Bitmap image, in degrees.</param>
		/// <param name="compression">Compression to use when re-compressing the newly rotated Bitmap image.</param>
		/// <returns>Returns a decompressed Bitmap with the given Bitmap rotated by the given angle.</returns>
		public static Bitmap RotateBitmap(Bitmap bitmap, float degrees, Compression compression = Compression.Maximum)
		{
			if (bitmap == null)
			{
				return null;
			}

			using (Matrix matrix = new Matrix())
			{
				matrix.PostRotate(degrees);
				// Filtering smooths the result when the angle is not a multiple of 90.
				Bitmap rotatedBitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, /*filter:*/ true);
				try
				{
					// The rotated image is compressed and then decoded again through the sampled
					// decoder, so a new bitmap is returned. The input bitmap is not recycled here,
					// and the rotated temporary is disposed once its bytes are taken.
					return TryDecodeSampledBitmapFromBytes(GalleryProxy.RetrieveBinaryFromBitmap(rotatedBitmap, compression));
				}
				finally
				{
					if (!ReferenceEquals(rotatedBitmap, bitmap) && !rotatedBitmap.Equals(bitmap))
					{
						rotatedBitmap.Dispose();
					}
				}
			}
		}
		/// <summary>
		/// Gets a byte[] containing the given Bitmap in the specified compression format.
		/// </summary>
		/// <param name="bitmap">Bitmap to compress.</param>
		/// <param name="compressFormat">The compression format to use.</param>
		/// <returns>Returns a byte[] containing the given Bitmap in the specified compression format.</returns>
		public static byte[] GetBytes(Bitmap bitmap, Bitmap.CompressFormat compressFormat)
		{
			if (bitmap == null)
			{
				return null;
			}

			using (var stream = new MemoryStream())
			{
				bitmap.Compress(compressFormat, 100, stream); //File extension not being matched with file extension will not impact the output.
				return stream.ToArray();
			}
		}
		/// <summary>
		/// Gets a byte[] containing the given Bitmap in the specified compression format.
		/// </summary>
		/// <param name="bitmap">Bitmap to compress.</param>
		/// <param name="compressFormat">The compression format to use.</param>
		/// <returns>Returns a byte[] containing the given Bitmap in the specified compression format.</returns>
		public static async Task<byte[]> GetBytesAsync(Bitmap bitmap, Bitmap.CompressFormat compressFormat)
		{
			if (bitmap == null)
			{
				return null;
			}

			using (var memoryStream = new MemoryStream())
			{
				await bitmap.CompressAsync(compressFormat, 100, memoryStream); //File extension not being matched with file extension will not impact the output.
				return memoryStream.ToArray();
			}
		}
		/// <summary>
		/// First reads only the dimensions. It then retries the full decode with InSampleSize 1, 2,
		/// 3 and so on up to 32, each time the device runs out of memory. Returns null once all 32
		/// attempts fail. origWidth and origHeight always hold the unscaled size.
		/// </summary>
		private static Bitmap InternalTryDecodeSampledBitmap(Func<BitmapFactory.Options, Bitmap> getBitmap, out int origWidth, out int origHeight)
		{
			BitmapFactory.Options options = new BitmapFactory.Options
			{
				InJustDecodeBounds = true // to get the height and width of the original bitmap.
			};

			// With InJustDecodeBounds set, this call fills OutWidth and OutHeight and returns no
			// bitmap. getBitmap runs once per attempt, so the URI overload reopens the stream each
			// time.
			getBitmap(options);

			origWidth = options.OutWidth;
			origHeight = options.OutHeight;

			options.InPurgeable = true;
			options.InJustDecodeBounds = false;

			const int limit = 32;

			options.InSampleSize = 1;
			while (options.InSampleSize <= limit)
			{
				try
				{
					return getBitmap(options);
				}
				catch (Java.Lang.OutOfMemoryError)
				{
					// The logged size is the original divided by the sample size that just failed.
					// For example, 4000x3000 at size 2 logs 2000x1500.
					Debug.WriteLine("The original bitmap dimension was too large for the device to handle. Reducing bitmap size to " + origWidth / options.InSampleSize + "x" + origHeight / options.InSampleSize + "...");
				}

				options.InSampleSize += 1;
			}

			Debug.WriteLine("The device doesn't have enough memory to decode this bitmap");
			return null;
		}

		/// <summary>
		/// Converts a given ImageOrientation to the angle in degrees by which to rotate the Android Bitmap.
		/// </summary>
		/// <param name="orientation">The contract ImageOrientation.</param>
		/// <returns>Returns the angle by degrees (a float), which the Android Bitmap should be rotated by.</returns>
		public static float ConvertImageOrientationToDegrees(ImageOrientation orientation)
		{
			// Mirrored orientations are only rotated; no flip is applied. TopLeft and any unlisted
			// value give 0.
			switch (orientation)
			{
				case ImageOrientation.Right:
				case ImageOrientation.RightMirrored:
					return 90;
				case ImageOrientation.Down:
				case ImageOrientation.DownMirrored:
					return 180;
				case ImageOrientation.Left:
				case ImageOrientation.LeftMirrored:
					return 270;
				default:
					return 0;
			}
		}
	}
}
