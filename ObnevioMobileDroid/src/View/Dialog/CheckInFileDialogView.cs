/*
 * Lets the user pick one file through the system chooser and works out its display name and MIME
 * type. It then copies the file's bytes into the app's file cache and passes the name, the cached
 * path and the type to the view model. A button click launches the chooser, and OnActivityResult
 * handles the picked URI. The type is found first from the content provider's columns, then from
 * the MediaStore URI prefix or a ".pdf" suffix. CopyFileToLocal reads the file and stores it
 * through IFileCacheManager, and GetMinExtension picks the stored extension.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Database;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Droid.Util;
using Obnevio.Mobile.Droid.View.Base;
using Obnevio.Mobile.Droid.View.Document;
using Android.Runtime;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Util;
using Microsoft.AppCenter.Crashes;
using MvvmCross;
using MvvmCross.Plugin.File;

namespace Obnevio.Mobile.Droid.View.Dialog
{
    public class CheckInFileDialogView : BaseDialogView<CheckInFileDialogViewModel, CheckInFileDialogResult>
    {
        protected override int DialogResource => Resource.Layout.checkin_file_dialog_view;

        Intent _fileChooserIntent;
        /// <summary>
        /// Request code that tells this chooser's result apart from others in OnActivityResult.
        /// </summary>
        private const int FileChooserCode = 8;

        protected override void OnContentViewSet()
        {
            var button = DialogContentView.FindViewById<Button>(Resource.Id.fileChooserButton);
            button.Click += Button_Click;
        }

        private void Button_Click(object sender, EventArgs e)
        {
            // The intent is built once and reused on later clicks. It allows a single file of any
            // type, restricted to openable content so the bytes can be read.
            if (_fileChooserIntent == null)
            {
                _fileChooserIntent = new Intent(Intent.ActionGetContent);
                _fileChooserIntent.SetType("*/*");
                _fileChooserIntent.PutExtra(Intent.ExtraAllowMultiple, false);
                _fileChooserIntent.AddCategory(Intent.CategoryOpenable);
            }

            StartActivityForResult(Intent.CreateChooser(_fileChooserIntent, ""), FileChooserCode);
        }

        public override async void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            // -1 is the Android RESULT_OK value; cancelled or foreign results skip straight to the
            // base call.
            if (requestCode == FileChooserCode && resultCode == -1)
            {
                var type = data.Type;
                // Provisional name taken from the URI string; the provider's display name replaces
                // it when the query below succeeds.
                var name = Mvx.IoCProvider.Resolve<IAbsoluteFileStore>().GetFileName(data.DataString);

                // The provider is queried only when the returned intent carries no type. Any
                // exception there is swallowed, leaving name and type unchanged.
                if (string.IsNullOrWhiteSpace(type))
                {
                    try
                    {
                        using (ICursor cursor = Android.App.Application.Context.ContentResolver.Query(data.Data, null, null, null, null))
                        {
                            int nameIndex = cursor.GetColumnIndex(IOpenableColumns.DisplayName);

                            if (cursor.MoveToFirst() &&  nameIndex >= 0)
                            {
                                name = cursor.GetString(nameIndex);
                                // A ".lfb" display name, matched case-insensitively, sets the
                                // literal type "lfb" instead of reading the provider's mime_type
                                // column.
                                if (cursor.GetString(nameIndex).ToLower().EndsWith(".lfb"))
                                {
                                    type = "lfb";
                                }
                                else
                                {
                                    int mimeTypeIndex = cursor.GetColumnIndex("mime_type");
                                    if (cursor.MoveToFirst() && mimeTypeIndex >= 0)
                                    {
                                        type = cursor.GetString(mimeTypeIndex);
                                    }
                                }
                            }
                            cursor.Close();
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
                if (string.IsNullOrWhiteSpace(type))
                {
                    if (data.DataString.StartsWith(MediaStore.Images.Media.ExternalContentUri.ToString()) || data.DataString.StartsWith(MediaStore.Images.Media.InternalContentUri.ToString()))
                    {
                        type = "image/*";
                    }
                    else if (data.DataString.StartsWith(MediaStore.Audio.Media.ExternalContentUri.ToString()) || data.DataString.StartsWith(MediaStore.Audio.Media.InternalContentUri.ToString()))
                    {
                        type = "audio/*";
                    }
                    else if (data.DataString.StartsWith(MediaStore.Video.Media.ExternalContentUri.ToString()) || data.DataString.StartsWith(MediaStore.Video.Media.InternalContentUri.ToString()))
                    {
                        type = "video/*";
                    }
                    else if (data.DataString.ToLower().EndsWith(".pdf"))
                    {
                        type = "application/pdf";
                    }
                    else
                    {
                        type = "application/*";

                    }
                }
                if (string.IsNullOrWhiteSpace(type))
                {
                    type = UrlUtil.GetMimeType(data.Data);
                }

                ViewModel.FileName = name;
                // Receives an empty string when the copy fails. FileName is already set before
                // this await, and type is set only after it.
                ViewModel.filePath = await CopyFileToLocal(data.DataString, type, name);
                ViewModel.type = type;

                ViewModel.RaisePropertyChanged();

            }

            // The base handler runs for every result, including this dialog's own request code.
            base.OnActivityResult(requestCode, resultCode, data);

        }



        /// <summary>
        /// Reads the whole file into memory, stores it as a plain cache entry and returns the
        /// stored path. Paths starting with "_Caches" are read through IMvxFileStore, and all
        /// others through IAbsoluteFileStore. Any failure, including an unreadable file or a null
        /// name, returns an empty string instead of throwing.
        /// </summary>
        private async Task<string> CopyFileToLocal(string path, string mimeType, string fileName)
        {
            try
            {
                var minExtension = GetMinExtension(fileName, mimeType);

                IMvxFileStore fileStore = Mvx.IoCProvider.Resolve<IAbsoluteFileStore>();

                if (path.StartsWith("_Caches"))
                {
                    fileStore = Mvx.IoCProvider.Resolve<IMvxFileStore>();
                }

                if (!fileStore.TryReadBinaryFile(path, out var buffer))
                {
                    throw new Exception("MSG_FILE_DOES_NOT_EXIST");
                }

                var request = new Core.Model.BusinessLayer.Managers.FileCacheRequest(0, FileCacheType.Plain, fileName) { Extension = minExtension };
                var manager = Mvx.IoCProvider.Resolve<IFileCacheManager>();
                var file = await manager.StoreFileWithContentAsync(request, buffer, fileName);
                return file.Path;

            }
            catch (Exception)
            {

                return string.Empty;
            }
        }

        /// <summary>
        /// The name's own extension wins whenever it is non-empty; the MIME-derived one is used
        /// only when the name has none. Examples: "report.PDF" gives "PDF", "a.tar.gz" gives "gz",
        /// and "scan" with "image/jpeg" gives whatever MimeTypeUtil maps that type to.
        /// </summary>
        private string GetMinExtension(string fileName, string mimeType)
        {
            string mimeExtension = string.Empty;

            if (!string.IsNullOrEmpty(mimeType))
            {
                mimeExtension = MimeTypeUtil.GetExtension(mimeType);
            }

            string nameExtension = string.Empty;

            if (fileName.Contains("."))
            {
                nameExtension = fileName.Substring(fileName.LastIndexOf(".", StringComparison.Ordinal) + 1);
            }

            if (!string.IsNullOrEmpty(mimeExtension))
            {
                if (!string.IsNullOrEmpty(nameExtension))
                {
                    return nameExtension;
                }
                return mimeExtension;
            }
            return nameExtension;
        }

        /// <summary>
        /// After the base builds the dialog, the "noImport" radio button is checked, so the dialog
        /// opens with that option selected.
        /// </summary>
        public override Android.App.Dialog OnCreateDialog(Bundle savedState)
        {
            var dialog = base.OnCreateDialog(savedState);
            var noImportRadioButton = DialogContentView.FindViewById<RadioButton>(Resource.Id.noImport);
            noImportRadioButton.Checked = true;

            return dialog;
        }
    }
}
