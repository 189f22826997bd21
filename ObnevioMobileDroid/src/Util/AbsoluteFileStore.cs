using Android.App;
using Android.Content;
using Java.IO;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Util;
using MvvmCross.Plugin.File;
using MvvmCross;
using MvvmCross.Platforms.Android;
using Stream = System.IO.Stream;
using System;
using System.Threading.Tasks;
using Android.Net;
using Android.Database;
using Android.Provider;
using System.IO;
using Uri = Android.Net.Uri;

namespace Obnevio.Mobile.Droid.Util
{
    public class AbsoluteFileStore : MvxIoFileStoreBase, IAbsoluteFileStore
    {
        public AbsoluteFileStore() : base(true, Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>().ApplicationContext.FilesDir.Path)
        {
        }

        protected override string AppendPath(string path)
        {
            Uri uri = Uri.Parse(path);

            // For the Xamarin Android file picker, we have to encode everything except for content:// and file:// schemed
            // paths before appending to the final path.
            if (string.IsNullOrWhiteSpace(uri.Scheme) && !path.StartsWith("/"))
            {
                // Only relative names are placed under the files directory and URL-encoded; they
                // then start with '/' and become file URIs below.
                path = ExtensionUtil.EncodePathToUrl(base.AppendPath(path));
            }

            // Absolute paths are turned into file:// URIs.
            if (path.StartsWith("/"))
            {
                path = "file://" + path;
            }

            return path;
        }

        public override bool Exists(string path)
        {
            Uri uri = Uri.Parse(AppendPath(path));

            // Only file and content schemes are handled; any other scheme counts as missing.
            if (uri.Scheme == "file")
            {
                Java.IO.File file = new Java.IO.File(uri.Path);
                return file.Exists();
            }
            else if (uri.Scheme == "content")
            {
                // do not use file.exists as the underlying directory may be unavailable
                // to the application - however it does look like Android allows an
                // inputstream to be opened on the file if we know the URL anyway

                return true;
            }
            return false;
        }

        public override Stream OpenRead(string path)
        {
            if (!Exists(path))
            {
                return null;
            }

            try
            {
                return Application.Context.ContentResolver.OpenInputStream(Uri.Parse(AppendPath(path)));
            }
            catch (Exception exception)
            {
                // A missing file gives null, the same as a failed Exists check; other errors are
                // rethrown.
                if (exception is Java.IO.FileNotFoundException)
                {
                    return null;
                }

                throw;
            }
        }

        protected override bool TryReadFileCommon(string path, Func<Stream, bool> streamAction)
        {
            if (!Exists(path))
            {
                return false;
            }

            try
            {
                // HUGE WORKAROUND: Android's ContentProviderClient doesn't implement a Seek method. This essentially makes
                // it so we can't read OfflineEntryItem or OfflineSettings using ContentResolver/ContentProvider,
                // since we need Seek to support SQLitePCL database open.
                //
                // Instead of dealing with a Seek-less implementation, we'll cache individual file contents and
                // open them individually. This is entirely viable if we don't deal with large files offline.
                using (Stream stream = Application.Context.ContentResolver.OpenInputStream(Uri.Parse(AppendPath(path))))
                {
                    using (var memStream = new MemoryStream())
                    {
                        // The whole file is buffered in memory so that streamAction gets a
                        // seekable stream; memory use grows with file size.
                        stream.CopyTo(memStream);
                        memStream.Seek(0, SeekOrigin.Begin);
                        return streamAction(memStream);
                    }
                }
            }
            catch (Exception exception)
            {
                // Denied access to a content URI is treated as not found here; the async version
                // treats only FileNotFoundException that way.
                if (exception is Java.IO.FileNotFoundException || exception is Java.Lang.SecurityException)
                {
                    return false;
                }

                throw;
            }
        }

        protected override async Task<bool> TryReadFileCommonAsync(string path, Func<Stream, Task<bool>> streamAction)
        {
            if (!Exists(path))
            {
                return false;
            }

            try
            {
                // HUGE WORKAROUND: Android's ContentProviderClient doesn't implement a Seek method. This essentially makes
                // it so we can't read OfflineEntryItem or OfflineSettings using ContentResolver/ContentProvider,
                // since we need Seek to support SQLitePCL database open.
                //
                // Instead of dealing with a Seek-less implementation, we'll cache individual file contents and
                // open them individually. This is entirely viable if we don't deal with large files offline.
                using (Stream stream = Application.Context.ContentResolver.OpenInputStream(Uri.Parse(AppendPath(path))))
                {
                    using (var memStream = new MemoryStream())
                    {
                        // The stream is still copied synchronously even though this method is
                        // async.
                        stream.CopyTo(memStream);
                        memStream.Seek(0, SeekOrigin.Begin);
                        return await streamAction(memStream);
                    }
                }
            }
            catch (Exception exception)
            {
                if (exception is Java.IO.FileNotFoundException)
                {
                    return false;
                }

                throw;
            }
        }

        public string GetFileName(string path)
        {
            path = AppendPath(path);

            Uri androidUri = Uri.Parse(path);
            string uriPath;

            if (androidUri.Scheme == "content")
            {
                ICursor returnCursor = null;
                try
                {
                    returnCursor = Application.Context.ContentResolver.Query(androidUri, null, null, null, null);
                    int nameIndex = returnCursor.GetColumnIndexOrThrow(OpenableColumns.DisplayName);

                    // An empty cursor or blank display name falls back to the last path segment
                    // below.
                    if (returnCursor.MoveToFirst())
                    {
                        string filename = returnCursor.GetString(nameIndex);

                        if (!string.IsNullOrWhiteSpace(filename))
                        {
                            return filename;
                        }
                    }
                }
                catch (Exception ex) { if (Mvx.IoCProvider.CanResolve<INLogUtil>()) { Mvx.IoCProvider.Resolve<INLogUtil>().Error(ex.Message, ""); } }
                finally { returnCursor?.Close(); }
            }

            // For file URIs, and when the content query fails, the name comes from the URI path; a
            // failed decode leaves it encoded.
            uriPath = androidUri.LastPathSegment;
            try
            {
                uriPath = Mvx.IoCProvider.Resolve<IStringUtil>().UrlDecode(uriPath);
            }
            catch (Exception ex) { if (Mvx.IoCProvider.CanResolve<INLogUtil>()) { Mvx.IoCProvider.Resolve<INLogUtil>().Error(ex.Message, ""); } }

            return uriPath.Trim();
        }

        public string GetUriPath(string path)
        {
            return NativePath(path);
        }
    }
}
