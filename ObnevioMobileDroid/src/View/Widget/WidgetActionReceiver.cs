/*
 * An activity started by the home-screen widget or by a data URI. It runs the app's startup and
 * then carries out the requested action. RunAppStartAsync reads the widget's action extra, or
 * failing that the intent's data string. It then either runs a WidgetViewModel command and
 * finishes, or opens a system file chooser. OnActivityResult takes the chosen file or files, works
 * out a MIME type for each, and queues an ImportEdocContext on UrlViewModel. Files ending in .lfb
 * take a separate route when the user settings report IsWSVersion1020AndUp.
 */
using Android.App;
using Android.Content;
using Android.Database;
using Android.OS;
using Android.Provider;
using Android.Util;
using Android.Widget;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Droid.Util;
using MvvmCross;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Views;
using System;
using System.IO;
using System.Threading.Tasks;
using Java.Net;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using AndroidUri = Android.Net.Uri;
using AndroidPermission = Android.Manifest.Permission;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Android.Content.PM;
using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Droid.View.Base;

namespace Obnevio.Mobile.Droid.View.Widget
{
    /// <summary>
    /// SingleInstance makes Android keep this activity alone in a task of its own.
    /// </summary>
    [Activity(Label = "Obnevio Mobile", Name = "com.obnevio.mobile.droid.view.widget.WidgetActionReceiver", LaunchMode = LaunchMode.SingleInstance, Exported = true)]
    public class WidgetActionReceiver : MvxSplashScreenActivity, IExemptActivity
    {
        public WidgetViewModel ViewModel { get; set; }
        /// <summary>
        /// Request code matched against the chooser's result in OnActivityResult.
        /// </summary>
        const int FileChooserCode = 0;
        /// <summary>
        /// Read when the instance is created: it records whether the app had already started. Every
        /// queued import gets NeedsStart set to the opposite of this value.
        /// </summary>
        private bool _useAsync = ContextManager.IsAppStarted;

        public WidgetActionReceiver() : base(Resource.Layout.test_launcher)
        {

        }

        protected override void OnCreate(Bundle bundle)
        {
            DisplayMetrics metrics = new DisplayMetrics();
            WindowManager.DefaultDisplay.GetMetrics(metrics);
            // Display metrics are passed to Setup before base.OnCreate runs.
            Setup.UpdateDisplayMetrics(metrics);
            base.OnCreate(bundle);
        }

        protected override async Task RunAppStartAsync(Bundle bundle)
        {
            await base.RunAppStartAsync(bundle);
            // A new WidgetViewModel is created for each launch, only after base startup has
            // completed.
            ViewModel = new WidgetViewModel();

            //handle widget intent
            switch (Intent.GetStringExtra(WidgetService.ExtraAction))
            {
                case WidgetService.NewCameraAction:
                    ViewModel.NewCameraCommand.Execute(null);
                    Finish();
                    break;
                case WidgetService.NewEdocAction:
                    // The chooser accepts any openable content and also offers sound recording as
                    // an extra initial choice. The activity is not finished here, because
                    // OnActivityResult finishes it when the chooser returns.
                    Intent getIntent = new Intent(Intent.ActionGetContent);
                    getIntent.SetType("*/*");
                    getIntent.AddCategory(Intent.CategoryOpenable);
                    try
                    {
                        Intent chooserIntent = Intent.CreateChooser(getIntent, ViewModel.NewEdocTitle);
                        Intent sound = new Intent(MediaStore.Audio.Media.RecordSoundAction);
                        chooserIntent.PutExtra(Intent.ExtraInitialIntents, new IParcelable[] { sound });
                        StartActivityForResult(chooserIntent, FileChooserCode);
                    }
                    catch (Exception ex)
                    {
                        // Only the exception's message is reported.
                        Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(ex.Message);
                    }
                    break;
                case WidgetService.NewPhotoAction:
                    ViewModel.NewPhotoCommand.Execute(null);
                    Finish();
                    break;
                default:
                    switch (Intent.DataString)
                    {
                        case "add_camera":
                            ViewModel.NewCameraCommand.Execute(null);
                            Finish();
                            break;
                        case "add_image":
                            ViewModel.NewPhotoCommand.Execute(null);
                            Finish();
                            break;
                        case "add_document":
                            // Same chooser setup as in the NewEdocAction case above.
                            Intent getContentsIntent = new Intent(Intent.ActionGetContent);
                            getContentsIntent.SetType("*/*");
                            getContentsIntent.AddCategory(Intent.CategoryOpenable);
                            try
                            {
                                Intent chooserIntent = Intent.CreateChooser(getContentsIntent, ViewModel.NewEdocTitle);
                                Intent sound = new Intent(MediaStore.Audio.Media.RecordSoundAction);
                                chooserIntent.PutExtra(Intent.ExtraInitialIntents, new IParcelable[] { sound });
                                StartActivityForResult(chooserIntent, FileChooserCode);
                            }
                            catch (Exception ex)
                            {
                                Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(ex.Message);
                            }
                            break;
                        case "offline":
                            ViewModel.OpenOfflineCommand.Execute(null);
                            Finish();
                            break;
                        case "start_process":
                            ViewModel.OpenOnlineFormsCommand.Execute(null);
                            Finish();
                            break;
                        default:
                            Finish();
                            break;
                    }
                    break;
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Any result other than a successful chooser result skips straight to the base call
            // and Finish at the end.
            if (requestCode == FileChooserCode && resultCode == Result.Ok)
            {
                // Given to every queued import. When run, it starts AutoCloseView as a new task.
                Action bringAppToFrontAction = () =>
                {
                    var intent = new Intent(this, typeof(AutoCloseView));
                    intent.SetFlags(ActivityFlags.NewTask);
                    StartActivity(intent);
                };

                // ClipData is read only on API 16 and above. When it is null, the result is
                // handled as a single file in data.Data; otherwise each clip item is handled as a
                // file.
                ClipData clipData = (int)Build.VERSION.SdkInt >= 16 ? data.ClipData : null;
                if (clipData == null)
                {
                    // The type starts as the intent's own type and is then refined. A display name
                    // ending in .lfb gives "lfb"; otherwise the provider's mime_type column is
                    // used. When there is no cursor, the URI's last path segment is checked for
                    // .lfb instead.
                    string type = data.Type;

                    try
                    {
                        ICursor actualFileCursor = Android.App.Application.Context.ContentResolver.Query(data.Data, null, null, null, null);
                        if (actualFileCursor != null)
                        {
                            int actualFileIndex = actualFileCursor.GetColumnIndex(OpenableColumns.DisplayName);
                            // If the display-name column is missing or the cursor is empty, the
                            // type is left as it was.
                            if (actualFileCursor.MoveToFirst() && actualFileIndex >= 0)
                            {
                                if (actualFileCursor.GetString(actualFileIndex).ToLower().EndsWith(".lfb"))
                                {
                                    type = "lfb";
                                }
                                else
                                {
                                    actualFileIndex = actualFileCursor.GetColumnIndex("mime_type");
                                    if (actualFileCursor.MoveToFirst() && actualFileIndex >= 0)
                                    {
                                        type = actualFileCursor.GetString(actualFileIndex);
                                    }
                                }
                            }

                            actualFileCursor.Close();
                        }
                        else
                        {
                            if (data.Data.LastPathSegment.ToLower().EndsWith(".lfb"))
                            {
                                type = "lfb";
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }

                    if (string.IsNullOrWhiteSpace(type))
                    {
                        type = data.Type;
                    }

                    if (string.IsNullOrWhiteSpace(type))
                    {
                        if (data.DataString.StartsWith(MediaStore.Images.Media.ExternalContentUri.ToString())
                            || data.DataString.StartsWith(MediaStore.Images.Media.InternalContentUri.ToString()))
                            type = "image/*";
                        else if (data.DataString.StartsWith(MediaStore.Audio.Media.ExternalContentUri.ToString())
                            || data.DataString.StartsWith(MediaStore.Audio.Media.InternalContentUri.ToString()))
                            type = "audio/*";
                        else if (data.DataString.StartsWith(MediaStore.Video.Media.ExternalContentUri.ToString())
                            || data.DataString.StartsWith(MediaStore.Video.Media.InternalContentUri.ToString()))
                            type = "video/*";
                        else if (data.DataString.ToLower().EndsWith(".pdf"))
                        {
                            type = "application/pdf";
                        }
                        else
                            type = "application/*";
                    }

                    if (string.IsNullOrWhiteSpace(type))
                    {
                        type = Util.UrlUtil.GetMimeType(data.Data);
                    }

                    // With IsWSVersion1020AndUp set, an .lfb file is queued under the root entry
                    // as application/octet-stream with the login state attached, and the generic
                    // import below is skipped.
                    if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1020AndUp)
                    {
                        if (type == "lfb" || data.DataString.ToLower().EndsWith(".lfb"))
                        {
                            type = "application/octet-stream";
                            Mvx.IoCProvider.Resolve<ITaskManager>().AddPrepareNum();

                            UrlViewModel.Queue(new ImportEdocContext()
                            {
                                FileName = "",
                                Path = data.DataString,
                                ParentId = Mvx.IoCProvider.Resolve<IContextManager>().RootEntry.Entity.EntryID,
                                MimeType = type,
                                IsLoggedIn = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn,
                                BringAppToFrontAction = bringAppToFrontAction,
                                NeedsStart = !_useAsync
                            });
                            // Because this path returns early, the base call and Finish happen
                            // here instead of at the end of the method.
                            base.OnActivityResult(requestCode, resultCode, data);
                            Finish();
                            return;
                        }
                    }

                    // When logged in, a non-image file increases the task manager's prepare count
                    // before it is queued. When logged out, the import uses ParentId 0 and sets
                    // ShowRootListingView.
                    if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn)
                    {
                        if (!MimeTypeUtil.IsImage(type))
                        {
                            Mvx.IoCProvider.Resolve<ITaskManager>().AddPrepareNum();
                        }

                        UrlViewModel.Queue(new ImportEdocContext() { BringAppToFrontAction = bringAppToFrontAction, NeedsStart = !_useAsync, Type = ImportContextType.Edoc, Path = data.DataString, MimeType = type, LastModified = UrlUtil.GetLastModified(data.Data) });
                    }
                    else
                    {
                        UrlViewModel.Queue(new ImportEdocContext() { BringAppToFrontAction = bringAppToFrontAction, NeedsStart = !_useAsync, Type = ImportContextType.Edoc, ParentId = 0, Path = data.DataString, MimeType = type, LastModified = UrlUtil.GetLastModified(data.Data), ShowRootListingView = true });
                    }
                }
                else
                {
                    // Two passes over the clip items. The first pass counts the files that will
                    // take the generic import route; the second pass queues every file.
                    int totalFiles = 0;
                    for (int i = 0; i < clipData.ItemCount; i++)
                    {
                        AndroidUri uri = clipData.GetItemAt(i).Uri;
                        // The type always starts empty here, so the cursor lookup below always
                        // runs.
                        string type = "";
                        if (string.IsNullOrWhiteSpace(type))
                        {
                            try
                            {
                                ICursor actualFileCursor = Android.App.Application.Context.ContentResolver.Query(uri, null, null, null, null);
                                if (actualFileCursor != null)
                                {
                                    int actualFileIndex = actualFileCursor.GetColumnIndex(OpenableColumns.DisplayName);
                                    if (actualFileCursor != null && actualFileCursor.MoveToFirst())
                                    {
                                        string suggestedFilename = actualFileCursor.GetString(actualFileIndex);
                                    }
                                    if (actualFileCursor.MoveToFirst() && actualFileIndex >= 0)
                                    {
                                        if (actualFileCursor.GetString(actualFileIndex).ToLower().EndsWith(".lfb"))
                                        {
                                            type = "lfb";
                                        }
                                        else
                                        {
                                            actualFileIndex = actualFileCursor.GetColumnIndex("mime_type");
                                            if (actualFileCursor.MoveToFirst() && actualFileIndex >= 0)
                                            {
                                                type = actualFileCursor.GetString(actualFileIndex);
                                            }
                                        }
                                    }

                                    actualFileCursor.Close();
                                }
                                else
                                {
                                    if (uri.LastPathSegment.ToLower().EndsWith(".lfb"))
                                    {
                                        type = "lfb";
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }

                        // Unlike the single-file path, there are no MediaStore or .pdf fallbacks
                        // here. UrlUtil.GetMimeType decides any type the cursor did not supply.
                        if (string.IsNullOrWhiteSpace(type))
                        {
                            type = Util.UrlUtil.GetMimeType(uri);
                        }

                        // A file is counted unless IsWSVersion1020AndUp is set and the file is an
                        // .lfb by type or by path. For example, three files of which one is .lfb,
                        // with the setting on, give totalFiles = 2.
                        if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1020AndUp ||
                            (type != "lfb" && !uri.Path.ToLower().EndsWith(".lfb")))
                        {
                            totalFiles++;
                        }
                    }

                    // The second pass repeats the same type detection for each item, so it
                    // classifies each file as the first pass did, as long as the provider answers
                    // the same way.
                    for (int i = 0; i < clipData.ItemCount; i++)
                    {
                        AndroidUri uri = clipData.GetItemAt(i).Uri;
                        string type = "";
                        if (string.IsNullOrWhiteSpace(type))
                        {
                            try
                            {
                                ICursor actualFileCursor = Android.App.Application.Context.ContentResolver.Query(uri, null, null, null, null);
                                if (actualFileCursor != null)
                                {
                                    int actualFileIndex = actualFileCursor.GetColumnIndex(OpenableColumns.DisplayName);
                                    if (actualFileCursor.MoveToFirst() && actualFileIndex >= 0)
                                    {
                                        if (actualFileCursor.GetString(actualFileIndex).ToLower().EndsWith(".lfb"))
                                        {
                                            type = "lfb";
                                        }
                                        else
                                        {
                                            actualFileIndex = actualFileCursor.GetColumnIndex("mime_type");
                                            if (actualFileCursor.MoveToFirst() && actualFileIndex >= 0)
                                            {
                                                type = actualFileCursor.GetString(actualFileIndex);
                                            }
                                        }
                                    }

                                    actualFileCursor.Close();
                                }
                                else
                                {
                                    if (uri.LastPathSegment.ToLower().EndsWith(".lfb"))
                                    {
                                        type = "lfb";
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }

                        if (string.IsNullOrWhiteSpace(type))
                        {
                            type = Util.UrlUtil.GetMimeType(uri);
                        }

                        if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1020AndUp)
                        {
                            if (type == "lfb" || uri.Path.ToLower().EndsWith(".lfb"))
                            {
                                type = "application/octet-stream";
                                Mvx.IoCProvider.Resolve<ITaskManager>().AddPrepareNum();

                                // The path is rebuilt from the URI's scheme and its encoded
                                // scheme-specific part.
                                UrlViewModel.Queue(new ImportEdocContext()
                                {
                                    FileName = "",
                                    Path = uri.Scheme + ":" + uri.EncodedSchemeSpecificPart,
                                    ParentId = Mvx.IoCProvider.Resolve<IContextManager>().RootEntry.Entity.EntryID,
                                    MimeType = type,
                                    IsLoggedIn = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn,
                                    BringAppToFrontAction = bringAppToFrontAction,
                                    NeedsStart = !_useAsync,
                                    MultiRequest = totalFiles
                                });

                                // Only the first file queued carries the count, whether it is .lfb
                                // or not; every later file gets MultiRequest 0. For example, with
                                // [x.lfb, a.pdf, b.jpg] and the count at 2, x.lfb carries 2, and
                                // a.pdf and b.jpg carry 0.
                                totalFiles = 0;
                                continue;
                            }
                        }


                        // Here the prepare count increases only when the user is logged in and the
                        // type is not an image. These contexts set no ParentId and no login state.
                        if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn && !MimeTypeUtil.IsImage(type))
                        {
                            Mvx.IoCProvider.Resolve<ITaskManager>().AddPrepareNum();
                        }

                        UrlViewModel.Queue(new ImportEdocContext() { Path = uri.Scheme + ":" + uri.EncodedSchemeSpecificPart, MimeType = type, LastModified = UrlUtil.GetLastModified(uri), Type = ImportContextType.Edoc, BringAppToFrontAction = bringAppToFrontAction, NeedsStart = !_useAsync, MultiRequest = totalFiles });
                        totalFiles = 0;
                    }


                }

            }

            // Reached for every result except the single-file .lfb case, which has already
            // returned.
            base.OnActivityResult(requestCode, resultCode, data);

            Finish();

        }

    }
}
