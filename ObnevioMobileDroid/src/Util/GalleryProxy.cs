/*
 * Reads the device's image media store into albums keyed by bucket id and keeps them in one
 * dictionary guarded by a lock. Photo selections carry across rereads by photo id. Photo bytes
 * come through the content resolver and pass through Encode, which returns them unchanged when no
 * turn or compression is asked for, and otherwise decodes them with BitmapUtil.RotateBitmap and
 * writes JPEG again. Pickers run through a fragment without a view on the current top activity,
 * and their URIs are copied into the cache before callbacks get file paths. Rotation is known only
 * for photos already read by RetrieveAlbums.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Provider;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.Service;
using Obnevio.Mobile.Core.ViewModel.Forms;
using MvvmCross;
using MvvmCross.Platforms.Android;
using Application = Android.App.Application;
using Uri = Android.Net.Uri;

namespace Obnevio.Mobile.Droid.Util
{
    /// <summary>
    /// The device's photo gallery through the media store: albums are the media store's image
    /// buckets, photos are addressed by their media store id. The albums read last are kept, so
    /// the selection made on their photos survives until it is cleared. Pictures are compressed as
    /// JPEG at quality 100 (None), 75 (Medium) or 50 (High); None hands stored bytes on as they are.
    /// </summary>
    public class GalleryProxy : IGalleryProxy
    {
        /// <summary>
        /// Each PickerFragment checks results against its own request code and ignores any other.
        /// </summary>
        private const int PhotoPickerRequestCode = 1;
        private const int FilePickerRequestCode = 2;

        /// <summary>
        /// Guards _albums and the selection state of its photos. RetrieveAlbums replaces the
        /// dictionary whole instead of changing it, so code under the lock sees either the old set
        /// or the new one.
        /// </summary>
        private readonly object _lock = new object();
        private Dictionary<int, Album> _albums = new Dictionary<int, Album>();

        private static Context AppContext => Application.Context;

        /// <summary>
        /// Reads all albums again from the media store. Photos that were selected stay selected.
        /// </summary>
        public List<Album> RetrieveAlbums()
        {
            // The media store query runs before the lock is taken, so a slow query does not block
            // the selection calls; only the transfer of selections and the swap happen under the
            // lock.
            var albums = QueryAlbums();
            lock (_lock)
            {
                // Selected ids are collected across all old albums, so a photo keeps its selection
                // even if its bucket changed. For example, photo 42 selected in old album 7 is
                // selected again wherever the reread places it.
                var selectedIds = new HashSet<int>(_albums.Values.Where(a => a.Photos != null).SelectMany(a => a.Photos).Where(p => p.IsSelected).Select(p => p.Id));
                foreach (var photo in albums.Values.SelectMany(a => a.Photos))
                {
                    // Every new photo is set, selected or not, through ChangeSelectionSecretly
                    // rather than the IsSelected setter, the same split ClearSelectedPhotos makes
                    // when notify is false.
                    photo.ChangeSelectionSecretly(selectedIds.Contains(photo.Id));
                }
                _albums = albums;
                return _albums.Values.ToList();
            }
        }

        /// <summary>
        /// The album with its photos, or null when there is no such album.
        /// </summary>
        public Album RetrieveAlbum(int albumId)
        {
            // A cache hit avoids a media store query. On a miss, one full reread, which keeps
            // selections, gives an album created since the last read a chance; if it is still
            // absent the result is null.
            lock (_lock)
            {
                if (_albums.TryGetValue(albumId, out var album))
                {
                    return album;
                }
            }

            // The lock is released before the reread, so the query does not run while it is held.
            RetrieveAlbums();
            lock (_lock)
            {
                return _albums.TryGetValue(albumId, out var album) ? album : null;
            }
        }

        /// <summary>
        /// An albumId of 0 selects across all albums, through PhotosOf. The result is a new list,
        /// built while the lock is held.
        /// </summary>
        public List<Photo> GetSelectedPhotos(int albumId)
        {
            lock (_lock)
            {
                return PhotosOf(albumId).Where(p => p.IsSelected).ToList();
            }
        }

        /// <summary>
        /// With notify the IsSelected setter is used, and without it ChangeSelectionSecretly. An
        /// albumId of 0 clears every album.
        /// </summary>
        public void ClearSelectedPhotos(int albumId, bool notify = true)
        {
            lock (_lock)
            {
                foreach (var photo in PhotosOf(albumId).Where(p => p.IsSelected))
                {
                    if (notify)
                    {
                        photo.IsSelected = false;
                    }
                    else
                    {
                        photo.ChangeSelectionSecretly(false);
                    }
                }
            }
        }

        /// <summary>
        /// The photo's bytes, turned upright when the media store records a rotation; null when
        /// the photo cannot be read.
        /// </summary>
        public byte[] RetrievePhotoBinary(int photoId, Compression compression = Compression.None)
        {
            // This is the same media store URI that QueryAlbums stores as each photo's Thumbnail.
            var uri = ContentUris.WithAppendedId(MediaStore.Images.Media.ExternalContentUri, photoId);
            byte[] bytes;
            using (var input = AppContext.ContentResolver.OpenInputStream(uri))
            {
                // A null stream is taken as an unreadable photo.
                if (input == null)
                {
                    return null;
                }
                using (var memory = new MemoryStream())
                {
                    input.CopyTo(memory);
                    bytes = memory.ToArray();
                }
            }

            // The rotation comes from the cached album data, not from the file. For a photo that
            // RetrieveAlbums has not read, degrees is 0, so only compression applies.
            var degrees = FindPhoto(photoId)?.Degrees ?? 0;
            return Encode(bytes, compression, degrees);
        }

        /// <summary>
        /// The int is cast straight to the enum. An undefined value is not None, so Encode decodes
        /// and writes the image again, and Quality gives it 100.
        /// </summary>
        public byte[] RetrievePhotoBinary(int photoId, int compression)
        {
            return RetrievePhotoBinary(photoId, (Compression)compression);
        }

        public Task<byte[]> RetrieveImageBinary(string path, Compression compression, double degrees)
        {
            // The file is read and encoded on a thread-pool task, so errors such as a missing path
            // surface through the returned task.
            return Task.Run(() => Encode(System.IO.File.ReadAllBytes(path), compression, degrees));
        }

        public Task<byte[]> GetProcessedImageData(IImageProcessingRequest page, byte[] processedImage, Compression compression)
        {
            return Task.Run(() =>
            {
                // processedImage wins over the page's file when both exist, and no rotation is
                // applied.
                var bytes = processedImage ?? System.IO.File.ReadAllBytes(page.FileLocation);
                return Encode(bytes, compression, 0);
            });
        }

        public Task<byte[]> GetProcessedImageData(IImageProcessingRequest page, byte[] processedImage, int compression)
        {
            return GetProcessedImageData(page, processedImage, (Compression)compression);
        }

        /// <summary>
        /// Opens the system picker for images. The picked images are copied into the app's cache
        /// and handed on as new document images; nothing is called when the user cancels.
        /// </summary>
        public void ShowPhotoPicker(Action<List<NewDocumentImage>> imagesPicked, bool allowMultiple = true)
        {
            // CategoryOpenable limits the picker to content that can be opened as a stream, which
            // CopyToCache needs.
            var intent = new Intent(Intent.ActionGetContent);
            intent.SetType("image/*");
            intent.AddCategory(Intent.CategoryOpenable);
            intent.PutExtra(Intent.ExtraAllowMultiple, allowMultiple);

            PickerFragment.Start(intent, PhotoPickerRequestCode, uris =>
            {
                // Null means the user canceled or there was no top activity. An OK result without
                // URIs arrives as an empty list, and imagesPicked is still called with it.
                if (uris == null)
                {
                    return;
                }

                // ToList copies every image before the callback runs, so all FileLocation paths
                // exist by then.
                var images = uris.Select(uri =>
                {
                    var name = GetDisplayName(uri);
                    return new NewDocumentImage
                    {
                        FileName = name,
                        FileLocation = CopyToCache(uri, name),
                        ContentType = AppContext.ContentResolver.GetType(uri),
                        IsFromGallery = true
                    };
                }).ToList();
                imagesPicked?.Invoke(images);
            });
        }

        /// <summary>
        /// Opens the system picker for any files; the picked files are added to request.Files
        /// (copied into the app's cache) and filesPicked runs, or canceled runs when the user backs
        /// out.
        /// </summary>
        public void ShowFilePicker(FileUploadedToForms request, Action<FileUploadedToForms> filesPicked, Action<FileUploadedToForms> canceled)
        {
            var intent = new Intent(Intent.ActionGetContent);
            intent.SetType("*/*");
            intent.AddCategory(Intent.CategoryOpenable);
            intent.PutExtra(Intent.ExtraAllowMultiple, true);

            PickerFragment.Start(intent, FilePickerRequestCode, uris =>
            {
                // Unlike the photo picker, an empty list also counts as canceled here.
                if (uris == null || uris.Count == 0)
                {
                    canceled?.Invoke(request);
                    return;
                }

                // Entries are appended, so files already in request.Files stay.
                foreach (var uri in uris)
                {
                    var name = GetDisplayName(uri);
                    request.Files.Add(new Core.ViewModel.Forms.FileInfo
                    {
                        FileName = name,
                        ContentPath = CopyToCache(uri, name),
                        ContentType = AppContext.ContentResolver.GetType(uri)
                    });
                }
                filesPicked?.Invoke(request);
            });
        }

        /// <summary>
        /// The bitmap as JPEG at the quality of the compression.
        /// </summary>
        public static byte[] RetrieveBinaryFromBitmap(Bitmap bitmap, Compression compression)
        {
            if (bitmap == null)
            {
                return null;
            }

            using (var stream = new MemoryStream())
            {
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, Quality(compression), stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// High gives 50, Medium gives 75, and None or any other value gives 100.
        /// </summary>
        private static int Quality(Compression compression)
        {
            switch (compression)
            {
                case Compression.High:
                    return 50;
                case Compression.Medium:
                    return 75;
                default:
                    return 100;
            }
        }

        /// <summary>
        /// Stored bytes without rotation or compression are handed on unchanged; otherwise the
        /// image is decoded, turned and encoded again.
        /// </summary>
        private static byte[] Encode(byte[] bytes, Compression compression, double degrees)
        {
            // Taking degrees modulo 360 makes full turns count as none: 360 or -720 gives 0. The
            // 0.01 tolerance absorbs floating error. With 90 degrees and None, the image is
            // decoded, turned and written at quality 100.
            if (bytes == null || (compression == Compression.None && Math.Abs(degrees % 360) < 0.01))
            {
                return bytes;
            }

            // When RotateBitmap yields no bitmap, the original bytes are returned untouched.
            using (var bitmap = BitmapUtil.RotateBitmap(bytes, (float)degrees, compression))
            {
                return bitmap == null ? bytes : RetrieveBinaryFromBitmap(bitmap, compression);
            }
        }

        private IEnumerable<Photo> PhotosOf(int albumId)
        {
            // An albumId of 0 matches every album. The caller must already hold _lock, because
            // this method does not take it.
            var albums = albumId == 0 ? _albums.Values : _albums.Values.Where(a => a.Id == albumId);
            return albums.Where(a => a.Photos != null).SelectMany(a => a.Photos);
        }

        private Photo FindPhoto(int photoId)
        {
            lock (_lock)
            {
                return PhotosOf(0).FirstOrDefault(p => p.Id == photoId);
            }
        }

        /// <summary>
        /// One album per media store bucket, newest photo first; an album's thumbnail is its
        /// newest photo.
        /// </summary>
        private static Dictionary<int, Album> QueryAlbums()
        {
            // Rows arrive newest first by datetaken. The first row seen for a bucket therefore
            // creates its album and becomes its thumbnail.
            var albums = new Dictionary<int, Album>();
            string[] projection =
            {
                "_id",
                "bucket_id",
                "bucket_display_name",
                "_display_name",
                "mime_type",
                "_size",
                "datetaken",
                "orientation"
            };

            // A null cursor gives an empty dictionary, which RetrieveAlbums then swaps in as the
            // whole cache.
            using (ICursor cursor = AppContext.ContentResolver.Query(MediaStore.Images.Media.ExternalContentUri, projection, null, null,
                "datetaken DESC"))
            {
                if (cursor == null)
                {
                    return albums;
                }

                while (cursor.MoveToNext())
                {
                    var id = cursor.GetInt(cursor.GetColumnIndex("_id"));
                    var bucketId = cursor.GetInt(cursor.GetColumnIndex("bucket_id"));
                    var uri = ContentUris.WithAppendedId(MediaStore.Images.Media.ExternalContentUri, id).ToString();

                    // A negative _size is clamped to 0 before the ulong cast, which would
                    // otherwise wrap. datetaken holds milliseconds since the Unix epoch and is
                    // turned into local time.
                    var photo = new Photo
                    {
                        Id = id,
                        AlbumId = bucketId,
                        Name = cursor.GetString(cursor.GetColumnIndex("_display_name")),
                        ContentType = cursor.GetString(cursor.GetColumnIndex("mime_type")),
                        Size = (ulong)Math.Max(0L, cursor.GetLong(cursor.GetColumnIndex("_size"))),
                        Date = DateTimeOffset.FromUnixTimeMilliseconds(cursor.GetLong(cursor.GetColumnIndex("datetaken"))).LocalDateTime,
                        Degrees = cursor.GetInt(cursor.GetColumnIndex("orientation")),
                        Thumbnail = uri
                    };

                    if (!albums.TryGetValue(bucketId, out var album))
                    {
                        album = new Album
                        {
                            Id = bucketId,
                            Name = cursor.GetString(cursor.GetColumnIndex("bucket_display_name")),
                            Thumbnail = uri,
                            ThumbnailImageId = id,
                            Photos = new List<Photo>()
                        };
                        albums[bucketId] = album;
                    }

                    album.Photos.Add(photo);
                    // Count is refreshed after every add, so it always equals Photos.Count.
                    album.Count = album.Photos.Count;
                }
            }

            return albums;
        }

        private static string GetDisplayName(Uri uri)
        {
            // The name comes from the provider's DisplayName column. When that is missing, the
            // URI's last path segment is used, then a random 32-digit hex string.
            using (ICursor cursor = AppContext.ContentResolver.Query(uri, new[] { OpenableColumns.DisplayName }, null, null, null))
            {
                if (cursor != null && cursor.MoveToFirst())
                {
                    var name = cursor.GetString(0);
                    if (!string.IsNullOrEmpty(name))
                    {
                        return name;
                    }
                }
            }
            return uri.LastPathSegment ?? Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Copies picked content into a fresh folder of the app's cache, keeping its name.
        /// </summary>
        private static string CopyToCache(Uri uri, string name)
        {
            // Each copy gets its own GUID folder, so two picks both named scan.jpg do not
            // overwrite each other.
            var folder = System.IO.Path.Combine(AppContext.CacheDir.AbsolutePath, "picked", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // GetFileName drops any directory part of the name, so the file lands inside the new
            // folder.
            var path = System.IO.Path.Combine(folder, System.IO.Path.GetFileName(name));

            using (var input = AppContext.ContentResolver.OpenInputStream(uri))
            using (var output = System.IO.File.Create(path))
            {
                // When no stream opens, an empty file is left behind and its path is still
                // returned.
                input?.CopyTo(output);
            }
            return path;
        }

        /// <summary>
        /// A fragment without a view, added to the current top activity, that starts a picker and
        /// receives its result: the picked content URIs, or null when the user cancels. It removes
        /// itself once the result is in.
        /// </summary>
        private class PickerFragment : Fragment
        {
            private Intent _intent;
            private int _requestCode;
            private Action<List<Uri>> _picked;

            public static void Start(Intent intent, int requestCode, Action<List<Uri>> picked)
            {
                // Without a top activity the callback gets null straight away, which callers treat
                // as canceled.
                var activity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
                if (activity == null)
                {
                    picked(null);
                    return;
                }

                var fragment = new PickerFragment { _intent = intent, _requestCode = requestCode, _picked = picked };
                // The fragment is added by tag with no container, and OnCreate then launches the
                // picker.
                activity.FragmentManager.BeginTransaction().Add(fragment, nameof(PickerFragment)).Commit();
            }

            public override void OnCreate(Android.OS.Bundle savedInstanceState)
            {
                base.OnCreate(savedInstanceState);
                StartActivityForResult(_intent, _requestCode);
            }

            public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
            {
                base.OnActivityResult(requestCode, resultCode, data);
                // Results with any other request code are ignored, and the fragment stays
                // attached.
                if (requestCode != _requestCode)
                {
                    return;
                }

                List<Uri> uris = null;
                if (resultCode == Result.Ok && data != null)
                {
                    uris = new List<Uri>();
                    // ClipData carries several picks and Data a single one. ClipData is checked
                    // first, so Data is read only when it is absent.
                    if (data.ClipData != null)
                    {
                        for (var i = 0; i < data.ClipData.ItemCount; i++)
                        {
                            uris.Add(data.ClipData.GetItemAt(i).Uri);
                        }
                    }
                    else if (data.Data != null)
                    {
                        uris.Add(data.Data);
                    }
                }

                // The fragment removes itself before the callback runs. FragmentManager is null if
                // the fragment is already detached, and then the removal is skipped.
                FragmentManager?.BeginTransaction().Remove(this).Commit();
                _picked?.Invoke(uris);
            }
        }
    }
}
