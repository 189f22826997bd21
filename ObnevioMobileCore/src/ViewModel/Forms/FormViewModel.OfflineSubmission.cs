/*
 * Runs the form screen's task actions and its offline form flow. Most task commands check
 * IUserSettingsManager.IsPA and act on either the PA task (PATask) or the worker resume
 * (WorkerResume), handing the work to an operation class. The embedded page reports back through
 * Notified with a JSON message whose "method" value picks the handling. Offline "submit" and
 * "moderndraft" messages both end in OfflineSubmission, which updates _offlineInstance, saves it
 * through IOfflineFormManager and may upload it at once. While offline, ShouldInterceptOfflineGet
 * answers some non-http page requests from local data.
 */
using HtmlAgilityPack;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Offline;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Network.Forms.PaForms;
using Obnevio.Mobile.Core.Operation.FormOperation;
using Obnevio.Mobile.Core.Operation.OfflineOperation;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Obnevio.Mobile.Core.ViewModel.Forms
{
    // Integrated code for Forms
    public partial class FormViewModel : ContentViewModel, IMvxViewModel<FormViewModelParameter>
    {
        /// <summary>
        /// Builds the reassign parameter around the single current task in the form the user's mode
        /// expects. PA users pass the TaskView itself. Other users pass WorkerResume serialized as
        /// a one-element JSON list. TeamOnly is copied from TeamOnlyReassignRight.
        /// </summary>
        private void ReassignTask()
        {
            FormReassignViewModelParameter reassignParameter = new FormReassignViewModelParameter() { TeamOnly = TeamOnlyReassignRight };
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
            {
                reassignParameter.PATasks = new List<TaskView>() { PATask };
            }
            else
            {
                reassignParameter.SerializedWorkResumeDCs = JsonConvert.SerializeObject(new List<WorkerResumeDC>() { WorkerResume });
            }

            NavigatePublic<FormReassignViewModel, FormReassignViewModelParameter>(reassignParameter);
        }

        public string ClaimTaskText => Strings.UI_FORM_TASK_CLAIM;
        /// <summary>
        /// Each read of a command property like this one creates a new MvxCommand around the
        /// private method.
        /// </summary>
        public ICommand ClaimTaskCommand => new MvxCommand(ClaimTask);

        private void ClaimTask()
        {
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
            {
                ClaimTaskOperation.ClaimPAtasks(new TaskView[] { PATask });
            }
            else
            {
                ClaimTaskOperation.ClaimTasks(new WorkerResumeDC[] { WorkerResume });
            }
        }

        public string UnclaimTaskText => Strings.UI_FORM_TASK_UNCLAIM;
        public ICommand UnclaimTaskCommand => new MvxCommand(UnclaimTask);

        private void UnclaimTask()
        {
            // Unlike the other task commands, unclaiming has no PA branch and always releases
            // WorkerResume.
            UnclaimTaskOperation.ReleaseTasks(new WorkerResumeDC[] { WorkerResume });
        }

        public string DiscardDraftTaskText => Strings.UI_FORM_TASK_DISCARD_DRAFT;
        public ICommand DiscardDraftTaskCommand => new MvxCommand(DiscardDraftTask);

        private void DiscardDraftTask()
        {
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
            {
                DiscardDraftsOperation.DiscardPADrafts(new List<Guid>() { PATask.Id });
            }
            else
            {
                // DraftId is nullable, so a task with no draft passes 0 as the draft id.
                DiscardDraftsOperation.DiscardDrafts(new int[] { WorkerResume.DraftId.GetValueOrDefault() });
            }
        }

        public string SaveDraftTaskText => Strings.UI_FORM_TASK_SAVE_DRAFT;
        public ICommand SaveDraftTaskCommand => new MvxCommand(SaveDraftTask);

        /// <summary>
        /// The save runs as script in the page. Offline modern forms use their own draft script,
        /// and other offline forms run the no-validation submit script. Online forms use the normal
        /// save-draft script.
        /// </summary>
        private void SaveDraftTask()
        {
            if (IsOffline)
            {
                if (IsModernForm)
                {
                    EvaluateJavascriptAction(OfflineModernFormSaveDraftJavascript);
                }
                else
                {
                    EvaluateJavascriptAction(SubmitWithoutValidationJavascript);
                }
            }
            else
            {
                EvaluateJavascriptAction(SaveDraftJavascript);
            }
        }

        public string EditDueDateTaskText => Strings.UI_EDIT_DUE_DATE;
        public ICommand EditDueDateTaskCommand => new MvxCommand(EditDueDateTask);

        private void EditDueDateTask()
        {
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
            {
                EditDueDateOperation.EditDueDate(new TaskView[] { PATask });
            }
            else
            {
                EditDueDateOperation.EditDueDate(new WorkerResumeDC[] { WorkerResume });
            }
        }

        /// <summary>
        /// Reacts only to discards that did not come from a reassignment. Worker-resume users match
        /// the message against DraftId, and PA users match it against PATask.Id. RefreshTask
        /// reloads data only for WorkerResume-type forms, so the PA branch also clears PATask's
        /// draft fields directly.
        /// </summary>
        private void DraftNotificationMessageReceived(DraftNotificationMessage message)
        {
            if (!message.TaskReassigned && message.DraftsDiscarded)
            {
                if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA && message.DraftIds != null && message.DraftIds.Contains(DraftId))
                {
                    RefreshTask();
                }
                else if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA && message.PATaskIds != null && message.PATaskIds.Contains(PATask.Id))
                {
                    RefreshTask();
                    PATask.DraftId = null;
                    PATask.DiscardDraftRight = false;
                }

                // Raised for every non-reassign discard message, whether or not it named this
                // task.
                RaisePropertyChanged(() => DiscardDraftRight);
            }

            // Independent of the check above, so it also runs for reassign messages. It passes
            // every discarded DraftId, not just this task's. PA task ids are not included.
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.AutoSyncOfflineDocuments && message.DraftsDiscarded && message.DraftIds != null)
            {
                OfflineSyncDraftOperation.OfflineSyncAsOnlineDraftChanged(message.DraftIds.ToList());
            }
        }

        /// <summary>
        /// Save and Submit messages refresh only when their ResumeIds include this screen's
        /// ResumeId. Reassign navigates back whichever tasks it names. Other types are ignored.
        /// </summary>
        private void TaskNotificationMessageReceived(TaskNotificationMessage message)
        {
            switch (message.Type)
            {
                case TaskNotiicationActionType.Save:
                case TaskNotiicationActionType.Submit: 
                    if (message.ResumeIds.Any(id => id == ResumeId))
                    {
                        RefreshTask();
                    }
                    break;
                case TaskNotiicationActionType.Reassign:
                    Back();
                    break;
            }
        }

        /// <summary>
        /// Refresh is invoked for every form type. It does nothing when no handler is attached.
        /// </summary>
        public void RefreshTask()
        {
            if (Type == FormType.WorkerResume)
            {
                RefreshWorkerResume();
            }

            Refresh?.Invoke();
        }

        /// <summary>
        /// Requests the task by ResumeId with all worker-resume fields and a chosen subset of
        /// worker and instance fields. The optional callback runs after WorkerResume has been
        /// replaced; RefreshTask passes none.
        /// </summary>
        private void RefreshWorkerResume(Action callback = null)
        {
            var get = new GetWorkerResumeWS
            {
                Id = ResumeId,
                WorkerResumeMode = "all",
                WorkerResumeFields = "all",
                WorkerMode = "all",
                WorkerFields = "status,instanceId,updateDate,currentPriority,updateTimeagoDate",
                InstanceMode = "all",
                InstanceFields = "id,bpName,processId,initiator,startDate,endDate,status,title,currentStepNames,lastUpdateTime,bpId,dataAdminRights"
            };

            // The fetched task replaces WorkerResume with its rights recalculated; the callback
            // runs only when the request succeeded.
            get.AddResponseCallback<WorkerResumeDC>((ws) =>
            {
                if (!ws.HasError)
                {
                    WorkerResume = ws.ResponseData;
                    WorkerResume.CalculateRights();

                    callback?.Invoke();
                }
            });
            get.Send();
        }

        public void OfflineSubmission(string postData, string formHtml, bool validated, string action)
        {
            InvokeOnMainThread(() => {
                // postData is a URL query string. For example, "a=1&attachmentToRemove=x1, x2"
                // yields one value that is split on commas and trimmed into "x1" and "x2". Each id
                // is then matched against a file's CacheParam, and a match has its cached file
                // deleted.
                HttpValueCollection d = HttpUtility.ParseQueryString(postData);
                if (d.ContainsKey("attachmentToRemove"))
                {
                    string[] aids = d.GetValues("attachmentToRemove");
                    if (aids != null && aids.Length > 0)
                    {
                        foreach (var aid in aids[0].Split(',').Select(h => h.Trim()))
                        {
                            FormInstanceEntity.FileInfo file = _offlineInstance.Files.FirstOrDefault(f => f.CacheParam == aid);
                            if (file != null)
                            {
                                Mvx.IoCProvider.Resolve<IFileCacheManager>().RemoveFileAtLocation(file.LocalLocation, true);
                            }
                            _offlineInstance.Files.Remove(file);
                        }
                    }
                    // The key is dropped and the string rebuilt, so the stored Data no longer
                    // carries the removal list.
                    d.Remove("attachmentToRemove");
                    postData = d.ToString();
                }

                _offlineInstance.IsModernForm = IsModernForm;

                // The file list is stored after the removals above have changed
                // _offlineInstance.Files.
                _offlineInstance.StoreFileList();
                _offlineInstance.Data = postData;
                _offlineInstance.FormInnerHtml = formHtml;
                _offlineInstance.LastModified = DateTime.UtcNow;
                _offlineInstance.Validated = validated;
                _offlineInstance.ErrorMessage = "";
                // A null, empty or blank action is stored as "Submit".
                if (string.IsNullOrWhiteSpace(action))
                {
                    action = "Submit";
                }
                _offlineInstance.Action = action;
                _offlineInstance.RaiseDisplayNameChanged();
                // The instance is saved before any upload attempt. The listing for its
                // OfflineFormId is then told to refresh.
                Mvx.IoCProvider.Resolve<IOfflineFormManager>().SaveOfflineFormInstance(_offlineInstance);
                Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new OfflineFormInstanceListingRefreshMessage(this) { OfflineFormEntityId = _offlineInstance.OfflineFormId });

                // Immediate upload needs four things: validated data, a forms login, and a first
                // form server URL that matches the form's server URL. The URLs are compared with
                // leading and trailing slashes trimmed and case ignored, so "Srv/" matches "srv".
                // A missing setting or URL makes offlineUrlBase null, and the "== true" test then
                // fails.
                string offlineUrlBase = Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings?.ServerUrl?.Trim(new char[] { '/' });
                string formServerBase = _offlineForm.FormsServerUrl.Trim(new char[] { '/' });
                if (validated && Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormLoggedIn
                    && offlineUrlBase?.Equals(formServerBase, StringComparison.CurrentCultureIgnoreCase) == true)
                {
                    // With the Wi-Fi-only setting on and no Wi-Fi, the instance stays saved but is
                    // not uploaded here.
                    if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UploadUsingWifiOnly || Mvx.IoCProvider.Resolve<IDeviceUtil>().IsWifiConnected)
                    {
                        Mvx.IoCProvider.Resolve<IOfflineFormManager>().Submit(_offlineInstance);
                    }
                }
                // The confirmation text depends only on validated, not on whether an upload was
                // started.
                if (validated)
                {
                    OfflineSubmissionText = Strings.UI_OFFLINE_SUBMISSION_SUBMITTED;
                }
                else
                {
                    OfflineSubmissionText = Strings.UI_OFFLINE_SUBMISSION_SAVED;
                }

                // When an existing offline submission is being edited, the screen goes back.
                // Otherwise it shows the confirmation panel, refreshes the bindings of the
                // action-related properties and replaces the actions with an empty list.
                if (IsEditingOfflineSubmission)
                {
                    BackCommand.Execute();
                }
                else
                {
                    ShouldShowOfflineSubmission = true;
                    RaisePropertyChanged(() => ShouldShowOfflineSubmission);
                    RaisePropertyChanged(() => SaveDraftRight);
                    RaisePropertyChanged(() => HasEntryActions);
                    RaisePropertyChanged(() => CanHaveActions);
                    SyncActions(new List<TaskAction>());
                }

                // Logging happens only after a submit-type message set Submitted. It also needs an
                // INLogUtil registration and a non-empty server URL. CanResolve keeps Resolve from
                // being called when the logger is not registered.
                if (Submitted && Mvx.IoCProvider.CanResolve<INLogUtil>() && !string.IsNullOrEmpty(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl))
                {
                    Mvx.IoCProvider.Resolve<INLogUtil>().Error($"[[Offline Form Submit]] offline draft with action {_offlineInstance.CurrentStatus} on {_offlineInstance.Id} {_offlineInstance.DisplayName} - {_offlineInstance.DetailText}", Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl);
                }
            }, true);
        }

        /// <summary>
        /// Plain auto-property, so code that changes it raises the change notification itself.
        /// </summary>
        public bool ShouldShowOfflineSubmission { get; set; }

        string _offlineSubmissionText;
        /// <summary>
        /// The setter raises a change notification on every set, even when the value is unchanged.
        /// </summary>
        public string OfflineSubmissionText
        {
            get
            {
                return _offlineSubmissionText;
            }
            set
            {
                _offlineSubmissionText = value;
                RaisePropertyChanged(() => OfflineSubmissionText);
            }
        }

        public string StartNewFormText => Strings.UI_START_A_NEW_FORM;

        /// <summary>
        /// Hides the confirmation panel and starts a fresh instance of the same offline form. It
        /// then resets Name from the new instance, clears Submitted and calls Refresh to reload the
        /// page.
        /// </summary>
        public ICommand StartNewFormCommand => new MvvmCross.Commands.MvxCommand(() => 
        {
            ShouldShowOfflineSubmission = false;
            RaisePropertyChanged(() => ShouldShowOfflineSubmission);
            _offlineInstance = FormInstanceEntity.Create(_offlineForm.Id);
            Name = _offlineInstance.DisplayName;
            Submitted = false;
            Refresh?.Invoke();
            return;
        });

        /// <summary>
        /// Does nothing once a "Recover" message has set _hasFormsRecoverButton. Otherwise it
        /// copies the HTML kept from the last "cache" message into _parameter and caches it. The
        /// returned id is kept so that "Recover" can remove that cached copy.
        /// </summary>
        public void SaveOnlineFailedForms()
        {
            if (_hasFormsRecoverButton)
            {
                return;
            }

            _parameter.CachedOnlineInnerHTML = CachedOnlineInnerHTML;
            _cachedOnlineFormId = Mvx.IoCProvider.Resolve<IOnlineCachedFormManager>().CacheOnlineForms(_parameter);
        }

        /// <summary>
        /// str is a JSON object, and its "method" value picks the branch. Input that is null or has
        /// no "method" key is ignored, as are unknown methods. Branches read their other keys with
        /// the dictionary indexer, so each expects the page to send them.
        /// </summary>
        public void Notified(string str)
        {
            var ret = Mvx.IoCProvider.Resolve<IMvxJsonConverter>().DeserializeObject<Dictionary<string, object>>(str);
            if (ret != null && ret.ContainsKey("method"))
            {
                if (ret["method"].ToString() == "generateCanvasThumbnail")
                {
                    var callback = ret["callback"].ToString();
                    var dataUrl = ret["dataUrl"].ToString();
                    // The 176 by 60 thumbnail is made off the calling thread. A null result is
                    // sent to the named page callback as an empty string.
                    Task.Run(async () =>
                    {
                        var base64 = await Mvx.IoCProvider.Resolve<IFormsUtil>().GenerateThumbnailAsync(dataUrl, 176, 60);
                        EvaluateJavascriptAction(BuildNamedCallbackScript(callback, base64 ?? ""));
                    });
                    return;
                }
                else if (ret["method"].ToString() == "submit")
                {
                    Submitted = true;
                    var postData = ret["formData"].ToString();
                    var formHtml = ret["formHtml"].ToString();
                    // Only a boxed boolean counts. Any other value, such as the string "true",
                    // gives false.
                    var validated = ret["validated"] as bool? ?? false;
                    // Here "action" is optional; OfflineSubmission turns a missing one into
                    // "Submit".
                    var action = ret.ContainsKey("action") ? ret["action"].ToString() : null;
                    OfflineSubmission(postData, formHtml, validated, action);
                    return;
                }
                else if (ret["method"].ToString() == "moderndraft")
                {
                    Submitted = true;
                    var formInfo = ret["formInfo"].ToString();
                    var formData = JsonConvert.DeserializeObject<Dictionary<string, FieldDataElement>>(ret["formData"].ToString());
                    var fielddict = JsonConvert.DeserializeObject<Dictionary<string, string>>(ret["fielddict"].ToString());
                    var action = ret["action"].ToString();
                    var uqid = ret["uqid"].ToString();
                    var collectiondict = ret["collectiondict"].ToString();
                    // Only the exact action "__SaveDraft" is stored as unvalidated.
                    bool validated = !action.Equals("__SaveDraft");
                    // The ?. covers a "comments" value that is present but null.
                    var comments = ret["comments"]?.ToString();
                    var removedfields = JsonConvert.DeserializeObject<List<string>>(ret["hiddenList"].ToString());
                    var dateDict = JsonConvert.DeserializeObject<Dictionary<string, string>>(ret["dateDict"].ToString());
                    // "validate_" messages alternate. The first one stores the rest of the action
                    // in actionRestored, for example "validate_Submit" gives "Submit", and updates
                    // the modern form info without saving. The next one finds actionRestored set,
                    // clears it and returns.
                    if (action.StartsWith("validate_"))
                    {
                        if (actionRestored != null)
                        {
                            actionRestored = null;
                            return;
                        }
                        actionRestored = action.Substring("validate_".Length);
                        updateModernFormsInfo(formInfo);
                        return;
                    }
                    // ModernFormInfo is set before OfflineSubmission saves the instance. Post data
                    // for modern forms is built by GetSubmitData, and the form HTML is passed
                    // empty.
                    _offlineInstance.ModernFormInfo = formInfo;
                    OfflineSubmission(GetSubmitData(formData, uqid, fielddict, collectiondict, comments, removedfields, dateDict), "", validated, action);
                    return;
                }
                else if (ret["method"].ToString() == "cache")
                {
                    // FormData is kept for every "cache" message. PA users restoring an online
                    // form also have it submitted straight away, with Url as the referer.
                    FormData = ret["formData"]?.ToString();

                    if (ShouldRestoreOnlineForms && Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
                    {
                        var action = ret.ContainsKey("action") ? ret["action"].ToString() : null;
                        SubmitPAFormWS submitPAFormWS = new SubmitPAFormWS() { InputCollection = new HttpValueCollection(FormData), Action = action, Referer = Url, ShouldShowAlert = true };
                        submitPAFormWS.AddResponseCallback((res) =>
                        {
                            if (!res.HasError)
                            {
                                try
                                {
                                    // A "submissionId" in the response loads the thank-you page
                                    // for PA start forms and goes back on the main thread for
                                    // other types. An "errors" entry is reported as text, and a
                                    // response with neither key is ignored. A body that is not
                                    // JSON reports the generic forms error.
                                    var resObj = JObject.Parse(res.ResponseData);
                                    if (resObj != null && resObj.ContainsKey("submissionId"))
                                    {
                                        var submissionId = resObj["submissionId"];
                                        if (Type == FormType.PAStart)
                                        {
                                            LoadUrlAction(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.PAFormsUrl + $"Form/Thankyou?pvid=" + submissionId);
                                        }
                                        else
                                        {
                                            MvxSingleton<IMvxMainThreadDispatcher>.Instance.RequestMainThreadAction(() => { Back(); });
                                        }
                                    }
                                    else if (resObj != null && resObj.ContainsKey("errors"))
                                    {
                                        var errors = resObj["errors"];
                                        Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(errors.ToString());
                                    }
                                }
                                catch (Exception)
                                {
                                    Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(Strings.MSG_UNEXPECTED_FORMS_ERROR);
                                }
                            }
                        });
                        submitPAFormWS.Send();
                    }

                    // Stored for every "cache" message and used by SaveOnlineFailedForms when an
                    // "Error" message arrives.
                    CachedOnlineInnerHTML = ret["formHtml"].ToString();
                    return;
                }
                else if (ret["method"].ToString() == "Error")
                {
                    SaveOnlineFailedForms();
                    return;
                }
                else if (ret["method"].ToString() == "Recover")
                {
                    // we are already doing the recover operation, so don't need to do that again
                    _hasFormsRecoverButton = true;
                    Mvx.IoCProvider.Resolve<IOnlineCachedFormManager>().RemoveCachedOnlineForms(_cachedOnlineFormId);
                    return;
                }
                else if (ret["method"].ToString() == "barcodeScan")
                {
                    var returnInputId = ret["returnInputId"].ToString();
                    Scan(returnInputId);
                    return;
                }
                else if (ret["method"].ToString() == "saveAsDraft")
                {
                    // Shows the rename dialog when ShowRenameDialog is set. Otherwise it runs the
                    // no-validation submit script on a background task. With no script action
                    // attached, the message is ignored.
                    if (ShowRenameDialog)
                    {
                        ShowRenameDialogWithDefaultValue(Name, true);
                        return;
                    }
                    
                    if (EvaluateJavascriptAction != null)
                    {
                        Task.Run(() =>
                        {
                            EvaluateJavascriptAction(SubmitWithoutValidationJavascript);
                        });
                        return;
                    }
                }
                else if (ret["method"].ToString() == "updateDownloadedAttachment")
                {
                    // "data" is a JSON list of attachments. A key such as "x?aid=42&y=1" yields
                    // "42", which is matched against each file's FileId. The matched file is
                    // re-pointed at the reported field, marked not uploaded and given its FileId
                    // as CacheParam, so a later "attachmentToRemove" id can find it.
                    foreach (var obj in JsonConvert.DeserializeObject<List<DownloadedAttachment>>(ret["data"].ToString()))
                    {
                        var key = obj.key;
                        var field = obj.field;
                        Regex regex = new Regex(@"aid=([^&]+)", RegexOptions.IgnoreCase);
                        Match match = regex.Match(key);
                        if (match.Success)
                        {
                            var aid = match.Groups[1].Value;
                            var file = _offlineInstance.Files.FirstOrDefault(f => f.FileId.ToString() == aid);
                            if (file != null)
                            {
                                file.Field = field;
                                file.Org = "1";
                                file.Uploaded = false;
                                file.CacheParam = file.FileId.ToString();
                            }
                        }
                    }
                }
                else if (ret["method"].ToString() == "FormsSubmitted")
                {
                    // Only records that a submit happened, which OfflineSubmission checks before
                    // logging.
                    Submitted = true;
                }
            }
        }

        /// <summary>
        /// Returns script that walks a dotted name from window. For example, "a.b.cb" resolves
        /// window.a.b and calls cb with the argument and with this bound to window.a.b. A missing
        /// part or a non-function does nothing. Both values are JSON-serialized, so they enter the
        /// script as quoted and escaped string literals.
        /// </summary>
        private static string BuildNamedCallbackScript(string callbackName, string argument)
        {
            return "(function(n,v){var o=window,p=n.split('.');for(var i=0;i<p.length-1&&o;i++){o=o[p[i]];}"
                + "var f=o&&o[p[p.length-1]];if(typeof f==='function'){f.call(o,v);}})("
                + JsonConvert.SerializeObject(callbackName) + "," + JsonConvert.SerializeObject(argument) + ")";
        }

        /// <summary>
        /// Must accept exactly the routes the out-overload answers. It is active only while offline
        /// and only for schemes not starting with "http", which excludes https too. Uri.Segments
        /// keeps trailing slashes, so "/x/form/lookup" gives "/", "x/", "form/" and "lookup", which
        /// are trimmed before comparing.
        /// </summary>
        public bool ShouldInterceptOfflineGet(Uri uri)
        {
            if (!IsOffline || uri.Scheme.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            // Matches ".../form/autopopulate", ".../form/prepopulate" and ".../form/lookup",
            // case-insensitively.
            if (uri.Segments.Length > 2 && uri.Segments[uri.Segments.Length - 2].ToLower().Trim('/') == "form")
            {
                var action = uri.Segments[uri.Segments.Length - 1].ToLower().Trim('/');
                if (action == "autopopulate" || action == "prepopulate" || action == "lookup")
                {
                    return true;
                }
            }
            if (uri.Segments.Length > 2 && uri.Segments[uri.Segments.Length - 1].ToLower().Trim('/') == "thumbnail" && uri.Segments[uri.Segments.Length - 2].ToLower().Trim('/') == "signature")
            {
                return true;
            }
            // Matches ".../modernform/<anything>/draftjson".
            if (uri.Segments.Length > 3 && uri.Segments[uri.Segments.Length - 3].ToLower().Trim('/') == "modernform" && uri.Segments[uri.Segments.Length - 1].ToLower().Trim('/') == "draftjson")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Answers the intercepted routes with JSON built from local data, and returns false with
        /// null outputs for anything else.
        /// </summary>
        public bool ShouldInterceptOfflineGet(Uri uri, out string content, out string contentType)
        {
            if (!IsOffline || uri.Scheme.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                content = null;
                contentType = null;
                return false;
            }
            if (uri.Segments.Length > 2)
            {
                if (uri.Segments[uri.Segments.Length - 2].ToLower().Trim('/') == "form")
                {
                    var lastPath = uri.Segments[uri.Segments.Length - 1].ToLower().Trim('/');
                    if (lastPath == "autopopulate")
                    {
                        List<FieldPopulation> fields = new List<FieldPopulation>();
                        var formSchema = Form;
                        if (formSchema != null)
                        {
                            try
                            {
                                // A null Form or an exception from the lookup manager leaves the
                                // list empty, so the page receives "[]".
                                fields.AddRange(Mvx.IoCProvider.Resolve<IOfflineLookupManager>().AutoPopulate(OfflineFormServerUrl, Form));
                            }
                            catch (Exception) { }
                        }
                        content = JsonConvert.SerializeObject(fields);
                        contentType = "application/json";
                        return true;
                    }
                    else if (lastPath == "lookup")
                    {
                        // "data" is passed as null when absent. ruleId stays 0 when it is missing
                        // or is not an integer.
                        var query = new HttpValueCollection(uri.Query.TrimStart('?'));
                        var payload = query.ContainsKey("data") ? query["data"] : null;
                        var ruleId = 0;
                        if (query.ContainsKey("ruleId"))
                        {
                            int.TryParse(query["ruleId"], out ruleId);
                        }

                        List<FieldPopulation> fields = new List<FieldPopulation>();
                        var formSchema = Form;
                        if (formSchema != null)
                        {
                            try
                            {
                                fields.AddRange(Mvx.IoCProvider.Resolve<IOfflineLookupManager>().Lookup(OfflineFormServerUrl, Form, ruleId, payload));
                            }
                            catch (Exception) { }
                        }
                        content = JsonConvert.SerializeObject(fields);
                        contentType = "application/json";
                        return true;
                    }
                    else if (lastPath == "prepopulate")
                    {
                        var query = new HttpValueCollection(uri.Query.TrimStart('?'));
                        var formFieldId = 0;
                        if (query.ContainsKey("fieldId"))
                        {
                            // As with ruleId, a missing or non-integer fieldId becomes 0.
                            int.TryParse(query["fieldId"], out formFieldId);
                        }

                        List<string> fields = new List<string>();
                        var formSchema = Form;
                        if (formSchema != null)
                        {
                            try
                            {
                                fields.AddRange(Mvx.IoCProvider.Resolve<IOfflineLookupManager>().PrePopulate(OfflineFormServerUrl, Form, formFieldId));
                            }
                            catch (Exception) { }
                        }
                        content = JsonConvert.SerializeObject(fields);
                        contentType = "application/json";
                        return true;
                    }
                }
                else if (uri.Segments[uri.Segments.Length - 1].ToLower().Trim('/') == "thumbnail" && uri.Segments[uri.Segments.Length - 2].ToLower().Trim('/') == "signature")
                {
                    // With no stored signature the content is an empty string, not the JSON text
                    // "null".
                    content = _offlineForm.Signature == null ? "" : JsonConvert.SerializeObject(_offlineForm.Signature);
                    contentType = "application/json";
                    return true;
                }
            }
            if (uri.Segments.Length > 3 && uri.Segments[uri.Segments.Length - 3].ToLower().Trim('/') == "modernform" && uri.Segments[uri.Segments.Length - 1].ToLower().Trim('/') == "draftjson")
            {
                // The stored load response is returned unchanged as the draft JSON.
                content = _offlineForm.ModernFormLoadApiResponse;
                contentType = "application/json";
                return true;
            }
            content = null;
            contentType = null;
            return false;
        }

        /// <summary>
        /// Uses the last path segment as the input id, so "scan/field7" scans into "field7". A
        /// trailing slash gives an empty id.
        /// </summary>
        public void ResolveScanBarcodeUrl(string url)
        {
            var substring = url.Split('/');
            if (substring.Length < 1)
            {
                return;
            }
            var returnInputId = substring.Last();
            Scan(returnInputId);
        }
    }
}
