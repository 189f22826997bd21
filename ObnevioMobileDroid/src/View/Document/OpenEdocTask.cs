/*
 * Opens or shares locally stored documents and images with other apps. Each path first copies the
 * file to external storage through IExternalFileStore and turns it into a FileProvider content URI
 * with the package name as authority. It then builds a view or send intent and lists the matching
 * activities sorted by app label, leaving out this app. Every target gets read permission on the
 * URIs, and a chooser starts with the last target as its main intent and the others as initial
 * intents. A failed copy is reported through IErrorReporter and aborts. When no app matches,
 * MimeTypeUtil shows an error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidX.Core.Content;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.Util;
using Java.IO;
using Android.Webkit;
using Android.Net;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.ViewModel.Document;
using MvvmCross.Platforms.Android;
using Org.Json;
using Environment = Android.OS.Environment;
using Obnevio.Mobile.Core.ViewModel.Dialog;

namespace Obnevio.Mobile.Droid.View.Document
{
    public class OpenEdocTask : MvxAndroidTask, IOpenEdocTask
    {
        /// <summary>
        /// Both services are resolved from the MvvmCross IoC container when the task is
        /// constructed, so they must be registered first.
        /// </summary>
        IExternalFileStore _externalFileStore = MvvmCross.Mvx.IoCProvider.Resolve<IExternalFileStore>();
        IErrorReporter _errorReporter = MvvmCross.Mvx.IoCProvider.Resolve<IErrorReporter>();

        public void Open(Edoc edoc)
        {
            string filename = edoc.Filename;

            // Appends the extension only when missing: "report" with "pdf" becomes "report.pdf",
            // while "report.pdf" stays as is.
            if (!filename.EndsWith("." + edoc.Extension))
            {
                filename = filename + "." + edoc.Extension;
            }

            OpenByDetail(edoc.MimeType, edoc.Extension, edoc.LocalLocation, filename, edoc.IsEncrypted, edoc.Iv, edoc.IsOffline, edoc.Entry);
        }

        public void OpenByDetail(string mimeType, string extension, string url, string filename, bool isEncrypted, string iv, bool offline = false, Entry entry = null)
        {
            // Leading dots are stripped first, so ".pdf" and "pdf" both turn "a" into "a.pdf".
            extension = extension.TrimStart('.');

            if (!filename.EndsWith("." + extension))
            {
                filename = filename + "." + extension;
            }

            // Builds an ACTION_VIEW chooser. Null means the error was already shown or reported,
            // so nothing is started.
            Intent intent = GetIntentByDetail(mimeType, extension, url, filename, isEncrypted, iv, false);

            if (intent != null)
            {
                StartActivity(intent);
            }
        }

        public void Share(Edoc edoc, bool dialogPoppedUp)
        {
            string filename = edoc.Filename;
            if (!filename.EndsWith("." + edoc.Extension))
            {
                filename = filename + "." + edoc.Extension;
            }
            ShareByDetail(edoc.MimeType, edoc.Extension, edoc.LocalLocation, filename, edoc.IsEncrypted, edoc.Iv, dialogPoppedUp);
        }

        public void ShareByDetail(string mimeType, string extension, string url, string filename, bool isEncrypted, string iv, bool dialogPoppedUp, string content = null)
        {
            extension = extension.TrimStart('.');

            if (!filename.EndsWith("." + extension))
            {
                filename = filename + "." + extension;
            }
            // Same flow as OpenByDetail, but with ACTION_SEND and the URI in EXTRA_STREAM.
            Intent intent = GetIntentByDetail(mimeType, extension, url, filename, isEncrypted, iv, true);
            if (intent != null)
            {
                StartActivity(intent);
            }
        }

        public bool CanShareMultipleDocuments { get { return true; }  }
        /// <summary>
        /// Each file name is used as given, with no extension appended. The first failed copy
        /// reports its message and stops, so nothing is shared.
        /// </summary>
        public void ShareMultipleEdocs(List<Edoc> edocs)
        {
            List<Android.Net.Uri> fileUris = new List<Android.Net.Uri>();
            foreach (Edoc edoc in edocs)
            {
                if (!_externalFileStore.TryCopyEdocFromLocalToExternal(edoc.LocalLocation, edoc.Filename, edoc.IsEncrypted, edoc.Iv, true, out string failureMessage))
                {
                    _errorReporter.ReportError(failureMessage);
                    return;
                }
                Java.IO.File fileWithinMyDir = GetFileToShare(edoc.Filename);
                Android.Net.Uri uri = FileProvider.GetUriForFile(Android.App.Application.Context, Android.App.Application.Context.PackageName, fileWithinMyDir);
                fileUris.Add(uri);
            }

            Intent preIntent = new Intent(Intent.ActionSendMultiple);
            preIntent.SetFlags(ActivityFlags.NewTask);
            preIntent.SetType("*/*");
            preIntent.PutParcelableArrayListExtra(Intent.ExtraStream, fileUris.Select(i => i as IParcelable).ToList());
            // One copy of the intent per installed handler, pinned to that package and ordered by
            // app label; this app's own package is excluded.
            List<Intent> targetShareIntents = Android.App.Application.Context.PackageManager.QueryIntentActivities(preIntent, PackageInfoFlags.MatchDefaultOnly).OrderBy(info => Android.App.Application.Context.PackageManager.GetApplicationLabel(info.ActivityInfo.ApplicationInfo)).Select(appInfo => appInfo.ActivityInfo.PackageName).Where(packageName => packageName != Android.App.Application.Context.PackageName).Select(packageName => new Intent(preIntent).SetPackage(packageName)).ToList();
            if (!targetShareIntents.Any())
            {
                MimeTypeUtil.ShowNoAppCanOpenError();
                return;
            }

            // FileProvider URIs are unreadable to other apps without a grant, so every target
            // package gets read access to every URI.
            foreach (Intent intent in targetShareIntents)
            {
                foreach (Android.Net.Uri fileUri in fileUris)
                {
                    Android.App.Application.Context.GrantUriPermission(intent.Package, fileUri, ActivityFlags.GrantReadUriPermission);
                }
            }
            // The last target in label order becomes the chooser's main intent and is removed from
            // the list passed as initial intents, so it is not offered twice. With apps A, B and
            // C, C is the main intent and A and B are extras.
            Intent chooserIntent = targetShareIntents.Last();
            targetShareIntents.Remove(chooserIntent);

            Intent share = Intent.CreateChooser(chooserIntent, BaseApp.GetString("UI_SHARE_EDOC_WITH"));
            Intent Fshare = share.PutExtra(Intent.ExtraInitialIntents, targetShareIntents.ToArray());

            StartActivity(Fshare);
        }

        /// <summary>
        /// When the MIME type is empty, it is derived from the extension. If that also fails, or
        /// the copy fails, or no app matches, the result is null. Otherwise it is a chooser intent
        /// titled for open or share.
        /// </summary>
        public Intent GetIntentByDetail(string mimeType, string extension, string url, string filename, bool isEncrypted, string iv, bool isShare)
        {
            if (string.IsNullOrWhiteSpace(mimeType))
            {
                mimeType = MimeTypeUtil.GetMimeType(extension);
                if (string.IsNullOrWhiteSpace(mimeType))
                {
                    MimeTypeUtil.ShowNoAppCanOpenError();
                    return null;
                }
            }

            if (!_externalFileStore.TryCopyEdocFromLocalToExternal(url, filename, isEncrypted, iv, true, out string failureMessage))
            {
                _errorReporter.ReportError(failureMessage);
                return null;
            }
            Java.IO.File fileWithinMyDir = GetFileToShare(filename);
            Android.Net.Uri uri = FileProvider.GetUriForFile(Android.App.Application.Context, Android.App.Application.Context.PackageName, fileWithinMyDir);

            Intent preIntent = new Intent(isShare ? Intent.ActionSend : Intent.ActionView);
            preIntent.SetFlags(ActivityFlags.NewTask);
            // Send puts the URI in EXTRA_STREAM with a separate type. View uses SetDataAndType,
            // because setting data alone would clear the type.
            if (isShare)
            {
                preIntent.SetType(mimeType);
                preIntent.PutExtra(Intent.ExtraStream, uri);
            }
            else
            {
                preIntent.SetDataAndType(uri, mimeType);
            }

            List<Intent> targetShareIntents = Android.App.Application.Context.PackageManager.QueryIntentActivities(preIntent, PackageInfoFlags.MatchDefaultOnly).OrderBy(info => Android.App.Application.Context.PackageManager.GetApplicationLabel(info.ActivityInfo.ApplicationInfo)).Select(appInfo => appInfo.ActivityInfo.PackageName).Where(packageName => packageName != Android.App.Application.Context.PackageName).Select(packageName => new Intent(preIntent).SetPackage(packageName)).ToList();

            if (!targetShareIntents.Any())
            {
                MimeTypeUtil.ShowNoAppCanOpenError();
                return null;
            }
            foreach (Intent intent in targetShareIntents)
            {
                Android.App.Application.Context.GrantUriPermission(intent.Package, uri, ActivityFlags.GrantReadUriPermission);
            }
            Intent chooserIntent = targetShareIntents.Last();
            targetShareIntents.Remove(chooserIntent);

            Intent share = Intent.CreateChooser(chooserIntent, BaseApp.GetString(isShare ? "UI_SHARE_EDOC_WITH" : "UI_OPEN_EDOC_WITH"));
            return share.PutExtra(Intent.ExtraInitialIntents, targetShareIntents.ToArray());
        }

        /// <summary>
        /// A null list returns silently. Files are named from the base name and index, so "scan"
        /// with two images gives "scan(0).jpg" and "scan(1).jpg". They are copied with encryption
        /// off and an empty IV, then shared as image/jpeg.
        /// </summary>
        public void ShareMultipleImages(List<Core.Model.BusinessLayer.Contracts.Offline.ImageEntity> images, string name)
        {
            if(images == null)
            {
                return;
            }
            List<Android.Net.Uri> fileUris = new List<Android.Net.Uri>();
            for (int i = 0; i < images.Count; i++)
            {
                string filen = $"{name}({i}).jpg";
                if (!_externalFileStore.TryCopyEdocFromLocalToExternal(images[i].FullPath, filen, false, string.Empty, true, out string failureMessage))
                {
                    _errorReporter.ReportError(failureMessage);
                    return;
                }
                Java.IO.File fileWithinMyDir = GetFileToShare(filen);
                Android.Net.Uri uri = FileProvider.GetUriForFile(Android.App.Application.Context, Android.App.Application.Context.PackageName, fileWithinMyDir);
                fileUris.Add(uri);
            }

            Intent preIntent = new Intent(Intent.ActionSendMultiple);
            preIntent.SetFlags(ActivityFlags.NewTask);
            preIntent.SetType("image/jpeg");
            preIntent.PutParcelableArrayListExtra(Intent.ExtraStream, fileUris.Select(i => i as IParcelable).ToList());
            List<Intent> targetShareIntents = Android.App.Application.Context.PackageManager.QueryIntentActivities(preIntent, PackageInfoFlags.MatchDefaultOnly).OrderBy(info => Android.App.Application.Context.PackageManager.GetApplicationLabel(info.ActivityInfo.ApplicationInfo)).Select(appInfo => appInfo.ActivityInfo.PackageName).Where(packageName => packageName != Android.App.Application.Context.PackageName).Select(packageName => new Intent(preIntent).SetPackage(packageName)).ToList();
            if (!targetShareIntents.Any())
            {
                MimeTypeUtil.ShowNoAppCanOpenError();
                return;
            }

            foreach (Intent intent in targetShareIntents)
            {
                foreach (Android.Net.Uri fileUri in fileUris)
                {
                    Android.App.Application.Context.GrantUriPermission(intent.Package, fileUri, ActivityFlags.GrantReadUriPermission);
                }
            }
            Intent chooserIntent = targetShareIntents.Last();
            targetShareIntents.Remove(chooserIntent);

            Intent share = Intent.CreateChooser(chooserIntent, BaseApp.GetString("UI_SHARE_EDOC_WITH"));
            Intent Fshare = share.PutExtra(Intent.ExtraInitialIntents, targetShareIntents.ToArray());

            StartActivity(Fshare);
        }

        /// <summary>
        /// When the File built from the store's native path has a different name than requested,
        /// the path is URI-decoded and the file renamed to the decoded path. That decoded File is
        /// returned whatever RenameTo reports.
        /// </summary>
        private Java.IO.File GetFileToShare(string filename)
        {
            Java.IO.File fileWithinMyDir = new Java.IO.File(_externalFileStore.NativePath(filename));
            if (!fileWithinMyDir.Name.Equals(filename))
            {
                Java.IO.File newFileName = new Java.IO.File(Android.Net.Uri.Decode(_externalFileStore.NativePath(filename)));
                fileWithinMyDir.RenameTo(newFileName);
                return newFileName;
            }
            return fileWithinMyDir;
        }
    }
}
