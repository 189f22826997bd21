using Android.Database;
using Android.OS;
using Android.Provider;
using System;
using Android.Net;
using Android.Media;
using Java.IO;
using Java.Net;
using WPath = System.IO.Path;
using System.Text;

namespace Obnevio.Mobile.Droid.Util
{
	public class UrlUtil
	{
		/// <summary>
		/// Gets the MIME type of a URL. For https, http, and file, it uses file name extension.
		/// For file and content, it returns a wildcard subtype of some common types if unknown so it
		/// can be registered as a handler.
		/// </summary>
		/// <returns>The mime type.</returns>
		/// <param name="url">URL.</param>
		public static string GetMimeType(Android.Net.Uri url)
		{
			ICursor cursor = null;
			try
			{
				// Any failure here, including a null cursor or denied access, is swallowed and
				// falls through to guessing from the URL text.
				cursor = Android.App.Application.Context.ContentResolver.Query(url, null, null, null, null);
				int mimeTypeColumn = cursor.GetColumnIndex(MediaStore.MediaColumns.MimeType);
				if (cursor.MoveToFirst() && mimeTypeColumn >= 0)
				{
					return cursor.GetString(mimeTypeColumn);
				}
			}
			catch (Exception)
			{

			}
			finally
			{
				cursor?.Close();
			}

			// Only reached when the provider gives no MIME type; MediaStore prefixes take
			// precedence over the .pdf check.
			string urlString = url.ToString();
			if (urlString.StartsWith(MediaStore.Images.Media.ExternalContentUri.ToString()) || urlString.StartsWith(MediaStore.Images.Media.InternalContentUri.ToString()))
			{
				return "image/*";
			}
			else if (urlString.StartsWith(MediaStore.Audio.Media.ExternalContentUri.ToString()) || urlString.StartsWith(MediaStore.Audio.Media.InternalContentUri.ToString()))
			{
				return "audio/*";
			}
			else if (urlString.StartsWith(MediaStore.Video.Media.ExternalContentUri.ToString()) || urlString.StartsWith(MediaStore.Video.Media.InternalContentUri.ToString()))
			{
				return "video/*";
			}
			else if (urlString.ToLower().EndsWith(".pdf"))
			{
				return "application/pdf";
			}

			return "application/*";
		}

		/// <summary>
		/// Returns the last date modified of a file. Returns null if it not available.
		/// </summary>
		/// <returns>The last modified.</returns>
		/// <param name="url">URL.</param>
		public static DateTime? GetLastModified(Android.Net.Uri url)
		{
			string urlString = url.ToString();
			if (url.Scheme == "content")
			{
				string timestampColumn = "last_modified";
				int timestampMultiplier = 1;
				if (urlString.StartsWith(MediaStore.Images.Media.ExternalContentUri.ToString()) || urlString.StartsWith(MediaStore.Images.Media.InternalContentUri.ToString()) ||
					urlString.StartsWith(MediaStore.Audio.Media.ExternalContentUri.ToString()) || urlString.StartsWith(MediaStore.Audio.Media.InternalContentUri.ToString()) ||
					urlString.StartsWith(MediaStore.Video.Media.ExternalContentUri.ToString()) || urlString.StartsWith(MediaStore.Video.Media.InternalContentUri.ToString()))
				{
					timestampColumn = MediaStore.MediaColumns.DateModified;
					timestampMultiplier = 1000; // this is given in seconds and we want it in milliseconds
				}
				ICursor cursor = null;
				try
				{
					cursor = Android.App.Application.Context.ContentResolver.Query(url, null, null, null, null);
					int timestampColumnIndex = cursor.GetColumnIndex(timestampColumn);
					if (cursor.MoveToFirst() && timestampColumnIndex >= 0)
					{
						long timestampColumnValue = cursor.GetLong(timestampColumnIndex);
						// Zero or negative values are retried as a date string; a parse failure is
						// caught and the method returns null.
						if (timestampColumnValue > 0)
						{
							DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
							// For MediaStore, a stored 1,600,000,000 seconds becomes
							// 1,600,000,000,000 ms after the epoch.
							return epoch.AddMilliseconds(timestampColumnValue * timestampMultiplier);
						}
						else
						{
							return DateTime.Parse(cursor.GetString(timestampColumnIndex));
						}
					}
				}
				catch (Exception)
				{

				}
				finally
				{
					cursor?.Close();
				}
			}
			else if (url.Scheme == "file")
			{
				// Outside any try, so a malformed URI throws to the caller. A missing file reports
				// 0, giving the epoch rather than null.
				Java.IO.File file = new Java.IO.File(new Java.Net.URI(urlString));
				DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
				return epoch.AddMilliseconds(file.LastModified());
			}
			return null;
		}
	}
}
