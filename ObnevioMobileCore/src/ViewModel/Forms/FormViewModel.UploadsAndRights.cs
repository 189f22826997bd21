using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;

#if ENT_BUILD
using ImagingSDKMobile;
#endif

using Newtonsoft.Json;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.Operation;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Util;
using MvvmCross.Commands;
using Obnevio.Mobile.Core.Network.Forms.PaForms;
using System.Linq.Expressions;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Entry = Obnevio.Mobile.Core.Model.BusinessLayer.Entry;
using Obnevio.Mobile.Core.Model;

#if OBNEVIO
using Obnevio.Mobile.Core.ViewModel.Util.NavAction;
using Obnevio.Mobile.Core.ViewController.Repository.Entries;
#endif

namespace Obnevio.Mobile.Core.ViewModel.Forms
{
    public partial class FormViewModel : ContentViewModel
    {
        #region upload functions

        private void UploadFromRepositoryEdoc(Entry document, string field, string org, string uqid, int idx)
        {
            Edoc exportedDocument = new Edoc(document, document.Entity.Extension, false, false, true);
            ExportEdocOperation.Export(exportedDocument, () => true, async () =>
            {
                string filename = exportedDocument.Filename;
                if (!filename.EndsWith("." + exportedDocument.Extension, StringComparison.OrdinalIgnoreCase))
                {
                    filename = filename + "." + exportedDocument.Extension;
                }

                FileUploadedToForms file = new FileUploadedToForms()
                {
                    Field = field,
                    Org = org,
                    Uqid = uqid,
                    Files = new List<FileInfo>()
                    {
                        new FileInfo()
                        {
                            FileId = (++_uploadFileId).ToString(),
                            FileName = filename,
                            ContentType = exportedDocument.MimeType,
                            ContentPath = exportedDocument.LocalLocation
                        }
                    }
                };
                await UploadFileToFormsAync(file, idx);
            }, false, false, 0, false, false);
        }
        
        private async void ShowCompressionDialog(FileUploadedToForms file, Action callback)
        {
            if (file == null || file.Files == null)
            {
                return;
            }
            await Task.Delay(1000);
            var progressDialogToken = DialogViewPresenter.ShowDialog(new ProgressDialogViewModel { CancelDisabled = true });
            long uncompressedBytes = 0;
            long compressedBytes = 0;
            try
            {
                foreach (var f in file.Files)
                {
                    var bytes = await _galleryProxy.RetrieveImageBinary(f.ContentPath, Compression.None, f.Degrees);
                    uncompressedBytes += bytes.Length;
                    bytes = await _galleryProxy.RetrieveImageBinary(f.ContentPath, Compression.Medium, f.Degrees);
                    compressedBytes += bytes.Length;
                }
            }
            catch (Exception ex)
            {
                if (MvvmCross.Mvx.IoCProvider.CanResolve<INLogUtil>())
                {
#pragma warning disable 0612
                    MvvmCross.Mvx.IoCProvider.Resolve<INLogUtil>().Error(ex.Message);
#pragma warning restore 0612
                }
                callback?.Invoke();
                return;
            }
            finally
            {
                DialogViewPresenter.CloseDialog(progressDialogToken);
            }
            
            var dialogViewModel = new TextDetailListPickerDialogViewModel() {
                Title = Strings.UI_PROFILE_COMPRESSION,
                Items = new List<TextDetailListPickerDialogItem>
                {
                    new TextDetailListPickerDialogItem
                    {
                        ItemId = 0,
                        ItemText = Strings.UI_HIGH_QUALITY,
                        ItemDetail = $"({uncompressedBytes.SizeSuffix()})",
                    },
                    new TextDetailListPickerDialogItem
                    {
                        ItemId = 1,
                        ItemText = Strings.UI_LOW_QUALITY,
                        ItemDetail = $"({compressedBytes.SizeSuffix()})",
                    }
                },
                ShowCancel = false
            };
            DialogViewPresenter.ShowDialog(dialogViewModel, async result =>
            {
                if (result.IsCanceled)
                {
                    return;
                }
                var compression = result.SelectedIndex == 0 ? Compression.None : Compression.Medium;
                foreach (var f in file.Files)
                {
                    var bytes = BaseApp.Platform == PlatformType.Android
                        ? await _galleryProxy.RetrieveImageBinary(f.ContentPath, compression, f.Degrees)
                        : await _galleryProxy.RetrieveImageBinary(f.ContentPath, compression, 0);
                    _fileStore.WriteFile(f.ContentPath, stream => stream.Write(bytes, 0, bytes.Length));
                }
                callback?.Invoke();
            });
        }

#endregion
        public string FilePickerTitle { get { return Strings.UI_CHOOSE_FILE; } }
        public string NewAudioText { get { return Strings.UI_RECORD_AUDIO; } }
        private async void RecordAudio(string field, string org, string uqid, int idx)
        {
            var file = await RecordAudioFunc(new FileUploadedToForms()
            {
                Field = field,
                Org = org,
                Uqid = uqid
            });
            if (file != null)
            {
                await UploadFileToFormsAync(file, idx);
            }
        }

        private static async Task<FileUploadedToForms> RecordAudio(FileUploadedToForms file)
        {
            var result = await MvvmCross.Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialogAsync(new AudioRecorderDialogViewModel());
            if (result != null && !result.IsCanceled )
            {
                file.Files.Add(new FileInfo()
                {
                    ContentPath = result.Path,
                    ContentType = result.MimeType,
                    FileName = result.Filename
                });
                return file;
            }
            else
            {
                return null;
            }
        }

        private void UploadDocument(string field, string org, string uqid, int idx)
        {
            ShowFilePickerAction(new FileUploadedToForms()
            {
                Field = field,
                Org = org,
                Uqid = uqid
            }, file =>
            {
                return;
            }, async (file) => await UploadFileToFormsAync(file, idx));
        }

        public async Task UploadFileToFormsAync(FileUploadedToForms file, int idx, bool shouldCreateProgressBar = true)
        {
            if (file == null)
            {
                return;
            }
            var fieldId = file.Field?.Substring(5);

            // Update JS for in app browsing submission
            if (IsOffline)
            {
                EvaluateJavascriptAction(DisableSubmitButtonJavascript);
            }

            foreach (FileInfo f in file.Files)
            {
                if (shouldCreateProgressBar && !IsModernForm)
                {
                    EvaluateJavascriptAction(UploadProgressJavascript(file.Field, f.FileId, f.FileName));
                }


                // check to see if we should process this via offline mode
                if (IsOffline == false)
                {
                    var ws = MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA ? new PAFileUploadWS() : new FileUploadWS();
                    ws.RequestData = new Network.Upload.FileUploadRequest() { Field = fieldId, Org = file.Org, Uqid = file.Uqid, FormId = FormId, IsModernForm = IsModernForm };
                    ws.ShouldShowAlert = false;
                    ws.RequestData.Files.Add(new Network.Upload.FileUploadRequestEntry()
                    {
                        FileName = f.FileName,
                        ContentBytes = f.ContentBytes,
                        ContentPath = f.ContentPath,
                        ContentType = f.ContentType,
                        Degrees = BaseApp.Platform == PlatformType.Android ? 0 : f.Degrees
                    });
                    ws.ProgressAction = (service, entry, progress) =>
                    {
                        // calculate the progress by the bytes sent:
                        if (progress.TotalBytesToSend == null)
                        {
                            return;
                        }

                        var percent = (int)(100.0f * progress.BytesSent / progress.TotalBytesToSend);
                        //updating the progress bar:
                        if (percent > 95)
                        {
                            EvaluateJavascriptAction(DestroyUploadProgressBarJavascript(file.Field, f.FileId));
                        }
                        else
                        {
                            EvaluateJavascriptAction(UpdateUploadProgressBarJavascript(file.Field, f.FileId, percent));
                        }
                    };
                    ws.AddResponseCallback(service =>
                    {
                        if (!string.IsNullOrWhiteSpace(f.ContentPath))
                        {
                            uploadFilesCache.Add(f.ContentPath);
                        }
                        if (EvaluateJavascriptAction == null)
                        {
                            return;
                        }
                        EvaluateJavascriptAction(RemoveUploadProgressBarJavascript(file.Field, f.FileId));
                        //update the result:
                        if (!service.HasError)
                        {
                            string bodyString = "";
                            //In Paforms they just want UploadResult data to be returned hence we have different handling
                            if (MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
                            {
                                var formattedResponse = JsonConvert.DeserializeObject<FormFieldUploadResults>(service.ResponseData);
                                bodyString = UploadedAttachmentScript(formattedResponse?.data?.props?.Data, file.Field);
                            }
                            else
                            {
                                bodyString = System.Text.Encoding.UTF8.GetString(service.ResponseBody, 0, service.ResponseBody != null ? service.ResponseBody.Length : 0);
                            }

                            if (!string.IsNullOrEmpty(f.ContentPath))
                            {
                                bodyString = bodyString.Replace("href=\"about:blank(0)\"", "href=\"handlers/downloadattachment.ashx?req=DownLoad&onlinecachepath=" + MvvmCross.Mvx.IoCProvider.Resolve<IStringUtil>().UrlEncode(f.ContentPath) + "\"");
                            }
                            EvaluateJavascriptAction(InsertUploadResponseBodyJavascript(file.Field, bodyString.Replace("_blank", "_self")));
                        }

                        lock (_pendingUploadWebServiceCountLock)
                        {
                            this._pendingUploadWebServiceCount--;
                            if (this._pendingUploadWebServiceCount == 0)
                            {
                                EvaluateJavascriptAction(EnableSubmitButtonJavascript);

                                // make sure that the caption in Document Uploader has change from Uploading... to Uploaded
                                EvaluateJavascriptAction(AllUploadFinishedScript(file.Field));

                                //Only show alert if just one file was uploaded, else status will be shown
                                if (file.Files?.Count == 1 && service.HasError)
                                {
                                    service.ShouldShowAlert = true;
                                }
                            }
                        }
                    });

                    await ws.SendAsync();

                    lock (_pendingUploadWebServiceCountLock)
                    {
                        this._pendingUploadWebServiceCount++;
                        if (this._pendingUploadWebServiceCount == 1)
                        {
                            // disable the submit button while we are waiting for the first web service request to return:
                            EvaluateJavascriptAction(DisableSubmitButtonJavascript);
                        }
                    }
                }
                else
                {
                    string cacheFileParamString = Guid.NewGuid().ToString();
                    var request = new FileCacheRequest(0, FileCacheType.OfflineFormAttachment, cacheFileParamString);

                    f.Degrees = BaseApp.Platform == PlatformType.Android ? 0 : f.Degrees;
                    if (f.Degrees != 0)
                    {
                        // If its a file from the file system, lets read it from filestore
                        if (!string.IsNullOrWhiteSpace(f.ContentPath))
                        {
                            if (_fileStore?.TryReadBinaryFile(f.ContentPath, (fileStream) =>
                            {
                                try
                                {
                                    using (var memStream = new System.IO.MemoryStream())
                                    {
                                        fileStream?.CopyTo(memStream);
                                        f.ContentBytes = MvvmCross.Mvx.IoCProvider.Resolve<IImageProcessingUtil>().GetRotatedBy90(memStream.ToArray(), f.Degrees);
                                    }
                                }
                                catch (Exception)
                                {
                                }
                                return true;
                            }) != true)
                            {
                                continue;
                            }
                        }
                        // We should still handle the case if the chosen rotation results stored as ContentBytes 
                        else
                        {
                            // GetRotatedBy90 already check if its null and handle it
                            f.ContentBytes = MvvmCross.Mvx.IoCProvider.Resolve<IImageProcessingUtil>().GetRotatedBy90(f.ContentBytes, f.Degrees);
                        }
                    }

                    string path = "";
                    int size = 0;
                    if (f.ContentBytes != null && f.ContentBytes.Length > 0)
                    {
                        path = (await MvvmCross.Mvx.IoCProvider.Resolve<IFileCacheManager>().StoreFileWithContentAsync(request, f.ContentBytes, f.FileName))?.Path;
                        size = f.ContentBytes.Length;
                    }
                    else
                    {
                        path = (await MvvmCross.Mvx.IoCProvider.Resolve<IFileCacheManager>().StoreFileWithStreamAsync(request, outputStream =>
                        {
                            using (var fs = MvvmCross.Mvx.IoCProvider.Resolve<ISecureFileStore>().OpenRead(f.ContentPath))
                            {
                                fs?.CopyTo(outputStream);
                                size = (int)(fs?.Length ?? 0);
                            }
                        }, f.FileName))?.Path;
                    }

                    _offlineInstance?.Files?.Add(new FormInstanceEntity.FileInfo()
                    {
                        Field = file.Field,
                        Org = file.Org,
                        LocalLocation = path,
                        Filename = f.FileName,
                        ContentType = f.ContentType,
                        FileSize = size,
                        CacheParam = cacheFileParamString
                    });

                    var encodedFileName = System.Net.WebUtility.HtmlEncode(f.FileName);

                    // to display the data after upload file completed
                    if (IsModernForm)
                    {
                        // The following HTML and CSS are taken from an online working FormsAdmin
                        var htmlString = "<tr _ngcontent-tin-c86=\"\" class=\"uploaded-file with-bottom-line ng-star-inserted\" aid=\"" + cacheFileParamString + "\"><td _ngcontent-tin-c86=\"\" class=\"file-name-td\"><svg _ngcontent-tin-c86=\"\" xmlns=\"http://www.w3.org/2000/svg\" class=\"valid-file-icon ng-star-inserted\"><use _ngcontent-tin-c86=\"\" xmlns=\"http://www.w3.org/2000/svg\" href=\"lib-icons.svg#check-circle-outline\"></use></svg><a _ngcontent-tin-c86=\"\" download=\"\" class=\"ellipsis ng-star-inserted\" title=\"download.png\" sizeLimit = " + size.ToString() + " href=\"handlers/downloadattachment.ashx?req=DownLoad&offlineid=" + cacheFileParamString + "\">" + encodedFileName + "</a></td><td _ngcontent-tin-c86=\"\" class=\"file-size-td\"><div _ngcontent-tin-c86=\"\" filesizeinbytes=\"file.sizeLimit\" class=\"file-size\" title=\"" + (size.ToString().FormatFileSize()) + "\">" + (size.ToString().FormatFileSize()) + "</div></td><td _ngcontent-tin-c86=\"\" class=\"delete-file-td ng-star-inserted\" onclick=\"return this.parentNode.remove();\"><a _ngcontent-tin-c86=\"\" title=\"Remove\" class=\"delete-file\">Remove</a></td></tr>";
                        try
                        {
                            EvaluateJavascriptAction(InsertModernFormUploadResponseBodyJavascript(file.Field, htmlString, idx));
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else
                    {
                        EvaluateJavascriptAction(RemoveUploadProgressBarJavascript(file.Field, f.FileId));
                        var htmlString = "<tr aid=\"" + cacheFileParamString + "\"><td><a target=\"_self\" title=\"" + encodedFileName + "\" class='ellipsis' href=\"handlers/downloadattachment.ashx?req=DownLoad&offlineid=" + cacheFileParamString + "\">" + encodedFileName + "</a></td><td><div>" + (size.ToString().FormatFileSize()) + "</div><input type=\"hidden\" id=\"File_Field" + fieldId + "\" name=\"File_Field" + fieldId + "\" value=\"" + cacheFileParamString + "\"/></td><td class='delCell'><div class=\"file-del selectable lfi-times\" aid=\"" + cacheFileParamString + "\">&times;</div></td></tr>";
                        EvaluateJavascriptAction(InsertUploadResponseBodyJavascript(file.Field, htmlString));
                    }
                }

            }

            if (IsOffline)
            {
                EvaluateJavascriptAction(EnableSubmitButtonJavascript);
                EvaluateJavascriptAction(AllUploadFinishedScript(file.Field));
            }
        }
        
        public bool CanShowInformation
        {
            get
            {
                return _hasInformation && _hasInformationRight;
            }
        }

        private bool _hasInformation
        {
            get
            {
                return !IsOffline && (Type == FormType.WorkerResume || Type == FormType.Instance || Type == FormType.Submission) && DisableDetail == false;
            }
        }

        private bool _hasInformationRight
        {
            get
            {
                if (!MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormsVersion1044AndUp)
                {
                    return true;
                }
                else
                {
                    return _hasActionHistoryAccess;
                }
            }
        }

        public ICommand ShowInformationCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    NavigatePublic<InstanceInformationViewModel, InstanceInformationViewModelParameter>(new InstanceInformationViewModelParameter
                    {
                        InstanceId = MainInstanceId,
                        Type = Type,
                        WorkerResumeJson = WorkerResume == null ? null : JsonConvert.SerializeObject(WorkerResume),
                        MainInstacneJson = MainInstacneJson,
                        SubmissionJson = SubmissionJson,
                        CurrentSubmissionId = SubmissionId,
                        CurrentResumeId = ResumeId,
                        RequestBy = this.GetType().Name
                    });
                });
            }
        }

        public void CheckActionHistoryAccess()
        {
            if (!_hasInformation || !MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormsVersion1044AndUp)
            {
                return;
            }

            int? stepId = null;
            int processId = -1;

            if (Type == FormType.WorkerResume && WorkerResume != null)
            {
                stepId = WorkerResume.StepId;
                if (WorkerResume.WorkerInstance != null && WorkerResume.WorkerInstance.Step != null)
                {
                    processId = WorkerResume.WorkerInstance.Step.ProcessId;
                }
            }
            else if (Type == FormType.Submission && !String.IsNullOrEmpty(SubmissionJson))
            {
                SubmissionDC submission = JsonConvert.DeserializeObject<SubmissionDC>(SubmissionJson);
                stepId = submission.StepId ?? submission.Step.Id; // WF after 10.0 dont have stepid and cannot be null as its required, its safe to fallback with step.id

                if (submission.Step != null)
                {
                    processId = submission.Step.ProcessId;
                }
            }

            if (stepId != null)
            {
                var ws = new GetActionHistoryAccessWS()
                {
                    StepId = stepId,
                    InstanceId = MainInstanceId,
                    ProcessId = processId
                };
                ws.AddResponseCallback(wsResult =>
                {
                    if (!wsResult.HasError)
                    {
                        _hasActionHistoryAccess = wsResult.ResponseData.ActionHistoryAccess;
                        RaisePropertyChanged(() => CanShowInformation);
                    }
                });
                ws.Send();
            }
        }

        public bool ReassignRight
        {
            get
            {
                return !IsOffline && ((WorkerResume?.ReassignRight ?? false) || (PATask?.ReassignRight ?? false));
            }
        }

        public bool TeamOnlyReassignRight
        {
            get
            {
                return !IsOffline && ((WorkerResume?.TeamOnlyReassignRight ?? false) || (PATask?.TeamOnlyReassignRight ?? false));
            }
        }

        public bool UnclaimRight
        {
            get
            {
                return !IsOffline && ((WorkerResume?.UnclaimRight ?? false) || (PATask?.UnclaimRight ?? false));
            }
        }

        public bool ClaimRight
        {
            get
            {
                return !IsOffline && ((WorkerResume?.ClaimRight ?? false) || (PATask?.ClaimRight ?? false));
            }
        }

        public bool SaveDraftRight
        {
            get
            {
                return !IsOffline
                    ? ((WorkerResume?.SaveDraftRight ?? false) || (PATask?.SaveDraftRight ?? false))
                    : Type == FormType.WorkerResume && !ShouldShowOfflineSubmission;
            }
        }

        public bool DiscardDraftRight
        {
            get
            {
                return !IsOffline && ((WorkerResume?.DiscardDraftRight ?? false) || ((PATask?.DiscardDraftRight ?? false) && PATask.InstanceStatus != null));
            }
        }

        public bool EditDueDateRight
        {
            get
            {
                return !IsOffline && ((WorkerResume?.EditDueDateRight ?? false) || (PATask?.EditDueDateRight ?? false));
            }
        }

        public bool HasEntryActions
        {
            get
            {
                return ReassignRight || UnclaimRight || ClaimRight || EditDueDateRight || DiscardDraftRight || SaveDraftRight;
            }
        }

        public bool CanHaveActions
        {
            get
            {
                return ((IsOffline || MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormsVersion100AndUp) && IsWorkerResume || Type == FormType.PATask) && HasEntryActions;
            }
        }

        public bool IsWorkerResume
        {
            get
            {
                return Type == FormType.WorkerResume;
            }
        }

        private void NotifyRightsChange()
        {
            RaisePropertyChanged(() => ReassignRight);
            RaisePropertyChanged(() => TeamOnlyReassignRight);
            RaisePropertyChanged(() => UnclaimRight);
            RaisePropertyChanged(() => ClaimRight);
            RaisePropertyChanged(() => EditDueDateRight);
            RaisePropertyChanged(() => SaveDraftRight);
            RaisePropertyChanged(() => DiscardDraftRight);
            RaisePropertyChanged(() => CanHaveActions);
        }

        public ICommand MoreMenuCommand
        {
            get { return new MvxCommand(MoreMenu); }
        }

        public string ContextMenuTitle { get { return Strings.UI_DOC_MORE_OPTIONS; } }
        public string CancelText { get { return Strings.UI_CLOSE; } }

        public virtual void MoreMenu()
        {
            MvvmCross.Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog(new MenuListPickerDialogViewModel()
            {
                Title = ContextMenuTitle,
                Items = AvailableMenuItems(),
                CancelText = CancelText
            }, result =>
            {
                if (result != null && !result.IsCanceled)
                {
                    result.SelectedItem.ItemCommand.Execute(null);
                }
            });
        }

        public List<MenuListPickerDialogItem> AvailableMenuItems()
        {
            var items = new List<MenuListPickerDialogItem>();
            if (ClaimRight)
            {
                items.Add(new MenuListPickerDialogItem()
                {
                    ItemCommand = ClaimTaskCommand,
                    ItemText = ClaimTaskText
                });
            }
            if (UnclaimRight)
            {
                items.Add(new MenuListPickerDialogItem()
                {
                    ItemCommand = UnclaimTaskCommand,
                    ItemText = UnclaimTaskText
                });
            }
            if (ReassignRight)
            {
                items.Add(new MenuListPickerDialogItem()
                {
                    ItemCommand = ReassignTaskCommand,
                    ItemText = ReassignTaskText
                });
            }
            if (EditDueDateRight)
            {
                items.Add(new MenuListPickerDialogItem()
                {
                    ItemCommand = EditDueDateTaskCommand,
                    ItemText = EditDueDateTaskText
                });
            }
            if (SaveDraftRight)
            {
                items.Add(new MenuListPickerDialogItem()
                {
                    ItemCommand = SaveDraftTaskCommand,
                    ItemText = SaveDraftTaskText
                });
            }
            if (DiscardDraftRight)
            {
                items.Add(new MenuListPickerDialogItem()
                {
                    ItemCommand = DiscardDraftTaskCommand,
                    ItemText = DiscardDraftTaskText
                });
            }
            return items;
        }

        public string ReassignTaskText { get { return Strings.UI_REASSIGN_TASK; } }
        public ICommand ReassignTaskCommand
        {
            get { return new MvxCommand(() => ReassignTask()); }
        }
    }
}
