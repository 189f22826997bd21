/*
 * Saves exported bytes as a .lfb file in the public Downloads folder and opens a share chooser for
 * it. The delegate from GetExportAction picks a free file name, asking the user before renaming,
 * writes the file and wraps it in a FileProvider URI. It then stores the success and failure
 * callbacks with the file path in the static actiondeictionary under an unused request code. That
 * code is passed to StartActivityForResult, so the activity result can be matched back to the
 * stored entry.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Webkit;
using AndroidX.Core.Content;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
namespace Obnevio.Mobile.Droid.Util
{
    public class ExportAction
    {
        public Action Success;
        public Action Failure;
        public String path;
    }
    public class ExportBriefCaseAction : Core.Util.IExportBriefCaseAction
    {
        private Action Success;
        private Action Failure;
        private String path;
        /// <summary>
        /// Static and shared by all instances; this class only adds entries, keyed by request code.
        /// </summary>
        public static Dictionary<int, ExportAction> actiondeictionary = new Dictionary<int, ExportAction>();

        public Action<string, string, byte[], string, Action, Action, string> GetExportAction()
        {
            // The async lambda becomes an async void Action. The caller regains control at the
            // first await and cannot await the export, so errors reach it only through the failure
            // callback.
            return async (filetoken, name, content, downloadTempFilePath, success, failure, title) =>
            {

                try
                {
                    // The callbacks are kept in instance fields, so a later export through the
                    // same instance replaces them.
                    Success = success;
                    Failure = failure;
                    Intent _fileChooserIntent = new Intent(Intent.ActionSend);
                    _fileChooserIntent.SetType("*/*");
                    string baseUrl = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath;
                    var filePath = System.IO.Path.Combine(baseUrl, name);
                    // With name "report" and report.lfb present, the loop probes report(2).lfb,
                    // report(3).lfb and so on, then offers the first free name in a confirmation
                    // dialog.
                    if (System.IO.File.Exists(filePath + ".lfb"))
                    {
                        var index = 2;
                        while (System.IO.File.Exists(filePath + "(" + index.ToString() + ").lfb"))
                        {
                            index = index + 1;
                        }
                        filePath = filePath + "(" + index.ToString() + ")";
                        var dialogViewPresenter = Mvx.IoCProvider.Resolve<IDialogViewPresenter>();
                        var result = await dialogViewPresenter.ShowDialogAsync<MessageDialogResult>(new MessageDialogViewModel()
                        {
                            Title = BaseApp.GetString("UI_WARNING", ""),
                            Message = name + ".lfb already exists under Downloads folder. Do you want to rename it as" + name + "(" + index.ToString() + ").lfb",
                            ShowOK = true,
                            ShowCancel = true,

                        }, null);
                        // On cancel, Failure runs and the renamed file is neither written nor
                        // shared.
                        if (result.IsCanceled)
                        {
                            Failure();
                            return;
                        }
                    }
                    // Written only once any rename is settled. WriteAllBytes replaces an existing
                    // file of the same name.
                    File.WriteAllBytes(filePath + ".lfb", content);
                    path = filePath + ".lfb";
                    Java.IO.File file = new Java.IO.File(path);
                    // The package name is used as the FileProvider authority. If no provider
                    // matches it or the path, GetUriForFile throws and the catch below reports the
                    // error.
                    var value = FileProvider.GetUriForFile(Application.Context, Application.Context.PackageName, file);
                    _fileChooserIntent.PutExtra(Intent.ExtraStream, value);
                    _fileChooserIntent.PutExtra("PATH", value.ToString());
                    int requestCode = 3;
                    // Starts at 3 and takes the first unused code. With 3 and 4 taken it picks 5.
                    // The bound of count + 4 covers count + 1 codes, so at least one free code is
                    // always in range and Add does not hit a duplicate.
                    while (requestCode < ExportBriefCaseAction.actiondeictionary.Count + 4)
                    {
                        if (ExportBriefCaseAction.actiondeictionary.ContainsKey(requestCode))
                        {
                            requestCode = requestCode + 1;
                            continue;
                        }
                        else
                        {
                            break;
                        }
                    }
                    ExportBriefCaseAction.actiondeictionary.Add(requestCode, new ExportAction { path = "file://" + path, Success = Success, Failure = Failure });
                    Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>().Activity.StartActivityForResult(Intent.CreateChooser(_fileChooserIntent, ""), requestCode);

                }
                catch (Exception ex)
                {
                    var dialogViewPresenter = Mvx.IoCProvider.Resolve<IDialogViewPresenter>();
                    dialogViewPresenter.ShowDialog<MessageDialogResult>(new MessageDialogViewModel()
                    {
                        Title = "Warning",
                        Message = ex.Message,
                        ShowOK = true,
                    }, Ignore);
                    // Runs after the warning dialog is shown but not awaited, for any failure,
                    // including a failed write or dialog.
                    Failure();
                }

                void Ignore(MessageDialogResult ignore)
                {
                    return;
                }
            };
        }


    }
}
