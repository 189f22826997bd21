/*
 * Sets up a form screen from navigation parameters, lets the user leave it, and builds the post
 * body for offline submissions. MvvmCross calls Prepare first to store the parameter, then
 * Initialize awaits the base and runs OldInit. OldInit copies the parameter onto properties, picks
 * a URL by form type and online or offline mode, loads offline form and instance entities,
 * subscribes to messages and derives UrlPrefix. Back, LoadingUrlOpened and the URL checks read
 * that state (Type, IsOffline, WorkerResume, subscription tokens), and UnsubscribeMessages
 * releases the tokens. GetSubmitData needs _offlineForm, so it only works after an offline
 * initialization.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Network;
using MvvmCross;
using MvvmCross.ViewModels;
using Obnevio.Mobile.Core.Operation.FormOperation;
using Obnevio.Mobile.Core.Resources;
using MvvmCross.Plugin.Messenger;
using System.IO;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using static Obnevio.Mobile.Core.Network.BaseWebService;

namespace Obnevio.Mobile.Core.ViewModel.Forms
{
    public partial class FormViewModel : ContentViewModel, IMvxViewModel<FormViewModelParameter>
    {
        /// <summary>
        /// MvvmCross calls this before Initialize; the parameter is only stored here and is read by
        /// OldInit.
        /// </summary>
        public void Prepare(FormViewModelParameter parameter)
        {
            _parameter = parameter;
        }

        /// <summary>
        /// OldInit runs only after the base initialization has finished, and it receives the
        /// parameter stored by Prepare.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();
            OldInit(_parameter);
        }

        /// <summary>
        /// The parameter must not be null: its properties are read directly once the optional
        /// analytics step is done.
        /// </summary>
        public void OldInit(FormViewModelParameter param)
        {
            // The OpenedForm analytics event is sent only when the server context connects to the
            // cloud and the local repository has Segment enabled.
            if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud && Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.SegmentEnabled)
            {
                var options = new Dictionary<string, object>();
                options.Add("accountId", Mvx.IoCProvider.Resolve<ISegmentService>().GroupId);
                options.Add("UserId", Mvx.IoCProvider.Resolve<ISegmentService>().UserId);
                options.Add("Type", "Both");
                options.Add("RepoId", Mvx.IoCProvider.Resolve<ISegmentService>().RepositoryId);
                options.Add("FormId", Mvx.IoCProvider.Resolve<ISegmentService>().FormId);
                options.Add("Mobile OS", BaseApp.Platform.ToString());
                var isPa = Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA;
                // "Forms Type" is "PA" when the user settings report PA forms and "Legacy"
                // otherwise.
                options.Add("Forms Type", isPa ? "PA" : "Legacy");
                Mvx.IoCProvider.Resolve<ISegmentUtil>().Track(Mvx.IoCProvider.Resolve<ISegmentService>().UserId, 
                    "OpenedForm", options, Mvx.IoCProvider.Resolve<ISegmentService>().AccessKey);
            }
            // The parameter values are copied onto properties first, because the branches below
            // and the other methods read Type, IsOffline, ResumeId, PAProcess and PATask from the
            // view model.
            ViewModelId = param.ViewModelId;
            Type = param.Type;
            MainInstanceId = param.MainInstanceId;
            ResumeId = param.ResumeId;
            SubmissionId = param.SubmissionId;
            MainInstacneJson = param.MainInstacneJson;
            WorkerResumeJson = param.WorkerResumeJson;
            SubmissionJson = param.SubmissionJson;
            Name = param.Title;
            DisableDetail = param.DisableDetail;
            FormId = param.FormId;
            DraftId = param.DraftId;
            IsOffline = param.IsOffline;
            IsHidden = param.IsHidden;
            IsFromSearchResult = param.IsFromSearchResult;
            PAProcess = param.PAProcess;
            PATask = param.PATask;
            CachedOnlineInnerHTML = param.CachedOnlineInnerHTML;
            // For PA users the forms cookies are stored before any URL is chosen or loaded.
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
            {
                Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.PAFormsCookies.StoreCookies();
            }

            // Worker resumes need their rights. These come from the JSON passed in when there is
            // some, and otherwise from a refresh.
            if (Type == FormType.WorkerResume)
            {
                if (!String.IsNullOrWhiteSpace(WorkerResumeJson))
                {
                    WorkerResume = JsonConvert.DeserializeObject<WorkerResumeDC>(WorkerResumeJson);
                    WorkerResume.CalculateRights();
                }
                else
                {
                    // When not using WR json, ensure freshness to get rights
                    RefreshWorkerResume(null);
                }
                // The draft and task subscriptions are kept as tokens so that UnsubscribeMessages
                // can release them when the screen is left.
                _draftNotificationSubscriptionToken = Messenger.Subscribe<DraftNotificationMessage>(DraftNotificationMessageReceived);
                _taskNotificationSubscriptionToken = Messenger.Subscribe<TaskNotificationMessage>(TaskNotificationMessageReceived);
            }

            // This switches on param.Type, which has just been copied into Type, so both give the
            // same case.
            switch (param.Type)
            {
                case FormType.Start:
                    // An offline start loads the stored form definition, and the web view opens
                    // the local file at the form's location.
                    if (IsOffline)
                    {
                        _offlineForm = Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetOfflineForm(param.OfflineFormId);
                        Url = Mvx.IoCProvider.Resolve<IAbsoluteFileStore>().GetUriPath(_offlineForm.Location);
                        // An OfflineInstanceId of 0 means no saved instance. Any other id means an
                        // existing offline submission is being edited, and its saved inner HTML
                        // becomes the script that restores it.
                        if (param.OfflineInstanceId != 0)
                        {
                            IsEditingOfflineSubmission = true;
                            _offlineInstance = Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetOfflineFormInstance(param.OfflineInstanceId);
                            if (_offlineInstance != null)
                            {
                                if (_offlineInstance.DisplayName != null)
                                {
                                    Name = _offlineInstance.DisplayName;
                                }
                                OfflineRestoreJavascript = RestoreFormInnerHtmlJavascript(_offlineInstance.FormInnerHtml);
                            }
                        }

                        // When no id was given or the lookup returned null, a new instance is
                        // created for the form. This guarantees _offlineInstance is set by the
                        // time LoadFileList is called further down.
                        if (_offlineInstance == null)
                        {
                            // user entered a form without restoring one. We'll make a new one
                            _offlineInstance = Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline.FormInstanceEntity.Create(_offlineForm.Id);
                        }
                        else if (_offlineInstance.IsErrorStatus)
                        {
                            // user opening error state. Let them know what was going wrong
                            InitActions.Add(() =>
                            {
                                ShowError(_offlineInstance.ErrorMessage, null);
                            });
                        }
                    }
                    else
                    {
                        Url = FormsServerUri?.ToString() + (String.IsNullOrWhiteSpace(param.FriendlyName) ? param.BusinessProcessId.ToString() : Uri.EscapeUriString(param.FriendlyName));
                        Url = Url + String.Format("?t={0}", DateTime.Now.Ticks);
                        if (!String.IsNullOrWhiteSpace(param.StartQuery))
                        {
                            Url = Url + "&" + param.StartQuery;
                        }
                    }
                    break;
                case FormType.WorkerResume:
                    // An offline worker resume needs an existing saved instance, because its
                    // properties are read without a null check.
                    if (IsOffline)
                    {
                        // here for locally saved submission
                        IsEditingOfflineSubmission = true;
                        _offlineForm = Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetOfflineForm(param.OfflineFormId);
                        _offlineInstance = Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetOfflineFormInstance(param.OfflineInstanceId);
                        if (_offlineInstance.IsErrorStatus)
                        {
                            // user opening error state. Let them know what was going wrong
                            InitActions.Add(() =>
                            {
                                ShowError(_offlineInstance.ErrorMessage, null);
                            });
                        }
                        // A restore script is built only when saved inner HTML exists, so
                        // otherwise the form opens with its own content.
                        if(!string.IsNullOrWhiteSpace(_offlineInstance.FormInnerHtml)) OfflineRestoreJavascript = RestoreFormInnerHtmlJavascript(_offlineInstance.FormInnerHtml);
                        Url = Mvx.IoCProvider.Resolve<IAbsoluteFileStore>().GetUriPath(_offlineForm.Location);
                    }
                    else
                    {
                        // An online worker resume opens the avsubmission page for the main
                        // instance and routing resume id. The ticks value makes every URL
                        // distinct.
                        Url = String.Format("{0}form/avsubmission?instanceId={1}&routingResumeId={2}&RemoveHead=true&t={3}", FormsServerUri, param.MainInstanceId, param.ResumeId, DateTime.Now.Ticks);
                    }

                    break;
                case FormType.Submission:
                    // A submission opens the same avsubmission page, keyed by submission id and
                    // not by resume id.
                    Url = String.Format("{0}form/avsubmission?instanceId={1}&submissionId={2}&RemoveHead=true&t={3}", FormsServerUri, param.MainInstanceId, param.SubmissionId, DateTime.Now.Ticks);
                    break;
                case FormType.Draft:
                    // NOTE: Interaction with a draft starterts with a call to AVSubmission, which gets a formid from the draft
                    // then a call to "resume" with the formid and the draft id

                    // but if the draft came from a task, we don't call AvSubmission so get it via avsubmission method
                    string resumeUrl;
                    // A draft without a ResumeId opens the resume page with the form id and draft
                    // id. A draft with a ResumeId uses the same avsubmission URL as an online
                    // worker resume.
                    if (String.IsNullOrWhiteSpace(ResumeId))
                    {
                        resumeUrl = String.Format("{0}form/resume/{1}/{2}?hideHeader=true&t={3}", FormsServerUri, param.FormId, param.DraftId, DateTime.Now.Ticks);
                        Url = resumeUrl;
                    }
                    else
                    {
                        Url = String.Format("{0}form/avsubmission?instanceId={1}&routingResumeId={2}&RemoveHead=true&t={3}", FormsServerUri, param.MainInstanceId, param.ResumeId, DateTime.Now.Ticks);
                    }
                    break;
                case FormType.StartDraft:
                    // Only the offline StartDraft case sets a URL, and it points to the instance's
                    // own location, not the form's.
                    if (IsOffline)
                    {
                        _offlineForm = Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetOfflineForm(param.OfflineFormId);
                        _offlineInstance = Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetOfflineFormInstance(param.OfflineInstanceId);
                        Url = Mvx.IoCProvider.Resolve<IAbsoluteFileStore>().GetUriPath(_offlineInstance.Location);
                        if(!string.IsNullOrWhiteSpace(_offlineInstance.FormInnerHtml)) OfflineRestoreJavascript = RestoreFormInnerHtmlJavascript(_offlineInstance.FormInnerHtml);
                    }
                    break;
				case FormType.PAStart:
                    // A public portal process is addressed from PublicPortalUrl. Any other PA
                    // process is addressed from the forms server URI.
                    Url = PAProcess.IsPublicPortalProcess ? PublicPortalUrl + PAProcess.Url : FormsServerUri?.ToString() + PAProcess.Url;
                    break;
                case FormType.PATask:
                    Url = FormsServerUri?.ToString() + PATask.Url;
                    // A PA task subscribes to the same task and draft notifications as a worker
                    // resume.
                    _taskNotificationSubscriptionToken = Messenger.Subscribe<TaskNotificationMessage>(TaskNotificationMessageReceived);
                    _draftNotificationSubscriptionToken = Messenger.Subscribe<DraftNotificationMessage>(DraftNotificationMessageReceived);
                    break;
            }

            // BELOW: ONLY WHEN ICIS OFFLINE
            if (param.IsOffline)
            {
                // UrlPrefix is the offline URL with its HTML file name removed. For example
                // ".../abc/index.html" gives ".../abc/". If the URL ends with neither name,
                // UrlPrefix is left unchanged.
                restoreModernFormsInfo();
                if (Url.EndsWith("index.html"))
                {
                    UrlPrefix = Url.Substring(0, Url.Length - "index.html".Length);
                }
                else if (Url.EndsWith(newHtmlFileName))
                {
                    UrlPrefix = Url.Substring(0, Url.Length - newHtmlFileName.Length);
                }
                // This reads _offlineInstance unconditionally, so every offline path must have set
                // it in the switch above.
                _offlineInstance.LoadFileList();            // update file entities
            }
            else
            {
                // Online, the prefix is simply the forms server URI.
                UrlPrefix = FormsServerUri.ToString();
            }
            // Action history access is checked last, after the type and flags it may depend on
            // have been set.
            CheckActionHistoryAccess();
        }

        /// <summary>
        /// The cached form notification is published on every back press, before the branch is
        /// chosen. After that, a saved draft leaves at once, a submitted form publishes follow-up
        /// messages and leaves, and anything else may ask for confirmation first.
        /// </summary>
        public override void Back()
        {
            var cachedFormNotificationMessage = new CachedFormNotificationMessage(this);
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(cachedFormNotificationMessage);

            // If a draft was saved.. Back presses are handled NA
            if (_draftSaved == true)
            {
                UnsubscribeMessages();
                base.Back();
            }
            else if (Submitted == true)
            {
                UnsubscribeMessages();
                if (Type == FormType.WorkerResume || Type == FormType.Draft)
                {
                    IMvxMessenger bus = Mvx.IoCProvider.Resolve<IMvxMessenger>();

                    // After a worker resume is submitted offline, only a toast is shown. Online, a
                    // toast is shown, the draft linked to the resume is discarded if its DraftId
                    // is above 0 (a null DraftId fails that test), and the next task is requested
                    // according to the AutoLoadNextTask setting.
                    if (Type == FormType.WorkerResume)
                    {
                        // clicked launch, because saves we're going to go back to the portal
                        if (IsOffline)
                        {
                            // offline submission
                            ShowToast(OfflineSubmissionText, ToastType.Default, ToastDuration.Long);
                        }
                        else
                        {
                            // online action
                            ShowToast(Strings.MSG_TASK_COMPLETE, ToastType.Default, ToastDuration.Long);

                            //delete any drafts of this that are in the same entity store (except for the new one that was created from this launch)
                            if (WorkerResume?.DraftId > 0)
                            {
                                Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new DraftNotificationMessage(this)
                                {
                                    DraftIds = new int[] { WorkerResume.DraftId.Value },
                                    DraftsDiscarded = true
                                });
                            }

                            bus.Publish(new OpenNextTaskMessage(this, ResumeId)
                            {
                                ViewModelId = ViewModelId,
                                ShouldOpenNextTask = Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.AutoLoadNextTask
                            });
                        }
                    }
                    else
                    {
                        // clicked draft, because this should've been resumed there's no need to backtrack to portal even offline
                        // delete the draft that was just submitted
                        Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new DraftNotificationMessage(this)
                        {
                            DraftIds = new int[] { DraftId },
                            DraftsDiscarded = true
                        });
                    }
                    // For both worker resumes and drafts, the main instance is refreshed after
                    // submission.
                    bus.Publish(new RefreshFormInstanceMessage(this, MainInstanceId));
                }
                else if (Type == FormType.PAStart || Type == FormType.PATask)
                {
                    // Refresh the cells in the portal since the PumpAgent may have created new jobs.
                    Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new TaskNotificationMessage(this) { Type = TaskNotiicationActionType.Refresh });
                }
                UnsubscribeMessages();
                base.Back();
            }
            else
            {
                // CANCEL (Worker Resume) startDraft or draft yes other laucn no
                if (Type == FormType.Start || Type == FormType.Draft || (Type == FormType.WorkerResume && (IsOffline || WorkerResume?.Owner?.Sid == Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.Sid)) || Type == FormType.StartDraft)
                {
                    DialogViewPresenter.ShowDialog<MessageDialogResult>(new MessageDialogViewModel()
                    {
                        Title = Strings.UI_FORM_CANCEL_TITLE,
                        Message = Strings.MSG_FORM_CANCEL_CONFIRM,
                    }, result =>
                    {
                        // The screen is left only when the dialog is not canceled. Otherwise the
                        // form stays open and keeps its subscriptions.
                        if (result.IsCanceled == false)
                        {
                            UnsubscribeMessages();
                            base.Back();
                        }
                    });
                }
                else
                {
                    UnsubscribeMessages();
                    base.Back();
                }
            }
        }

        /// <summary>
        /// The signature token is always unsubscribed. The other two tokens are checked for null
        /// and then cleared, so repeated calls skip them.
        /// </summary>
        private void UnsubscribeMessages()
        {
            Messenger.Unsubscribe<SignatureUpdateMessage>(_token);
            if (_draftNotificationSubscriptionToken != null)
            {
                Messenger.Unsubscribe<DraftNotificationMessage>(_draftNotificationSubscriptionToken);
                _draftNotificationSubscriptionToken = null;
            }

            if (_taskNotificationSubscriptionToken != null)
            {
                Messenger.Unsubscribe<TaskNotificationMessage>(_taskNotificationSubscriptionToken);
                _taskNotificationSubscriptionToken = null;
            }
        }

        /// <summary>
        /// Only worker resumes react to loading URLs. The query is expected to look like
        /// "?status=success&amp;info={json}", and anything else is ignored.
        /// </summary>
        public void LoadingUrlOpened(Uri url)
        {
            if (Type != FormType.WorkerResume)
            {
                return;
            }

            HttpValueCollection coll = Obnevio.Mobile.Core.Util.HttpUtility.ParseQueryString(url.Query);
            if (coll.ContainsKey("status") && coll["status"] == "success" && coll.ContainsKey("info"))
            {
                // The "__SaveAction" action means the task was saved, not submitted. The task is
                // refreshed, a DraftsSaved message carries the submission id and ResumeId, and
                // _draftSaved makes a later Back leave without a prompt.
                var info = JsonConvert.DeserializeObject<LoadingInfo>(coll["info"]);
                if (info.action == "__SaveAction")
                {
                    RefreshTask();
                    ShowToast(Strings.UI_TASK_SAVED, ToastType.Default, ToastDuration.Long);
                    Messenger.Publish(new DraftNotificationMessage(this) { DraftIds = new int[] { info.submissionId }, DraftsSaved = true, ResumeId = this.ResumeId });
                    Submitted = false;
                    _draftSaved = true;
                }
                else
                {
                    // Submitted is set before the back command runs, because Back reads it to
                    // choose its branch.
                    Submitted = true;
                    BackCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Returns true of uri is pointing to forms content
        /// if Offline, anything that is local to device we will load
        /// if Online, anything that originated from the base Forms URI for this account should be loaded
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public bool ShouldUseCurrentPage(Uri uri)
        {
            // A URL stays in the current page when it is forms content or, for cloud connections,
            // an ACS login page.
            if (IsFormsUrl(uri)) return true;
            if (IsACSLoginUrl(uri)) return true;
            return false;
        }

        public bool IsFormsUrl(Uri uri)
        {
            // Offline, any scheme that does not start with "http" (so neither http nor https)
            // counts as local forms content.
            if (IsOffline)
            {
                return !uri.Scheme.StartsWith("http");
            }
            else
            {
                // Online, the lower-cased URI is compared first with PublicPortalUrl and then with
                // the lower-cased forms server URI.
                if (uri.ToString().ToLower().StartsWith(PublicPortalUrl))
                {
                    return true;
                }

                if (uri.ToString().ToLower().StartsWith(FormsServerUri.ToString().ToLower()))
                {
                    return true;
                }

                // the environment URI may be configured with http while
                // some cross service calls need to be https
                if (uri.Scheme.Equals("http"))
                {
                    return uri.ToString().ToLower().Replace("http", "https").StartsWith(FormsServerUri.ToString().ToLower());
                }
                return false;
            }
        }

        public bool IsACSLoginUrl(Uri uri)
        {
            // Login pages only count for cloud connections. They are recognized by a host starting
            // with "adfs.", "acs." or "accounts.".
            return Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud &&
                (uri.Host.StartsWith("adfs.") || //ADFS
                uri.Host.StartsWith("acs.") || //Legacy ACS
                uri.Host.StartsWith("accounts.")); // New ACS
        }

        /// <summary>
        /// If the URL is a Submission (offline OR online) return true;
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public bool IsSubmissionPage(Uri uri)
        {
            // Offline, this always returns false, whatever the URI.
            if (IsOffline)
            {
                // We resolve submission through javascript
                return false;
            }
            // The leading path segments are stripped and the rest is compared with "form/submit".
            // For "/tenant/form/submit", the segments "/" and "tenant/" (8 characters) are
            // removed, leaving "form/submit". A public portal PA start also strips a third
            // segment. The comparison includes the query, so "form/submit?x=1" does not match.
            var page = (Type == FormType.PAStart && PAProcess.IsPublicPortalProcess) ? uri.PathAndQuery.Substring((uri.Segments[0] + (uri.Segments.Length > 2 ? uri.Segments[1] + uri.Segments[2] : "")).Length) : uri.PathAndQuery.Substring((uri.Segments[0] + (uri.Segments.Length > 1 ? uri.Segments[1] : "")).Length);
            if (page.ToLower() == "form/submit") return true;
            return false;
        }

        /// <summary>
        /// A value counts as checkbox data when it contains "&lt;checked&gt;…&lt;unchecked&gt;", in
        /// any case. Null or empty input gives false.
        /// </summary>
        private bool isCheckbox(string str)
        {
            if (String.IsNullOrEmpty(str))
            {
                return false;
            }
            Regex r = new Regex("<checked>(.*?)<unchecked>", RegexOptions.IgnoreCase);
            var mc = r.Match(str);
            return mc.Success;
        }

        /// <summary>
        /// Builds an application/x-www-form-urlencoded style body from the field data. _offlineForm
        /// must already be loaded, because its FormId starts the body.
        /// </summary>
        public string GetSubmitData(Dictionary<string, FieldDataElement> fieldData, string uqid, Dictionary<string, string> fieldTypeDict,
            string collectionDict, string comments, List<string> hiddenList, Dictionary<string, string> dateFormats)
        {
            // The hidden field names are joined with commas, so ["a","b"] gives "a,b" and an empty
            // list gives "". The names are not encoded.
            var hiddenIgnored = "";
            for (var i = 0; i < hiddenList.Count; i++)
            {
                if (i == 0)
                {
                    hiddenIgnored = hiddenList[i];
                }
                else
                {
                    hiddenIgnored = hiddenIgnored + "," + hiddenList[i];
                }
            }
            // Every body starts with formid, uqid and the hidden field list, followed by an empty
            // HiddenContainerIgnore and an empty __validator.
            var postData = String.Format("formid={0}&uqid={1}&HiddenFieldIgnore={2}&HiddenContainerIgnore=&__validator=",
                _offlineForm.FormId, uqid, hiddenIgnored);
            // Comments are URL-encoded before being appended.
            if (!String.IsNullOrEmpty(comments))
            {
                postData += String.Format("&comments={0}", Mvx.IoCProvider.Resolve<IStringUtil>().UrlEncode(comments));
            }
            // Fields with no type entry are encoded and appended, unless their value carries
            // checkbox markers, in which case they are skipped.
            foreach (KeyValuePair<string, FieldDataElement> data in fieldData)
            {
                try
                {
                    var val = data.Value.Data;
                    if (!fieldTypeDict.ContainsKey(data.Key))
                    {
                        // possibly radio from read only portal view
                        if (!isCheckbox(val))
                        {
                            val = Mvx.IoCProvider.Resolve<IStringUtil>().UrlEncode(val);
                            postData += String.Format("&{0}={1}", data.Key, val);
                        }
                    }
                    else
                    {
                        var fieldType = fieldTypeDict[data.Key];
                        // Attachment values are JSON lists of FileUploadInfo. An empty list sends
                        // an empty value, and when the key contains "(digits)" it also sends
                        // Empty<key> with those digits, so "File(3)" adds
                        // "&EmptyFile(3)=3&File(3)=". A non-empty list sends one pair per file,
                        // holding its SessionAttachmentId.
                        if (fieldType.Equals("doc") || fieldType.Equals("fileupload"))
                        {
                            // attachments are multivalued and need to be postadd
                            var files = JsonConvert.DeserializeObject<List<FileUploadInfo>>(val);
                            if (files == null || files.Count == 0)
                            {
                                Regex r = new Regex("\\((\\d+)\\).*?", RegexOptions.IgnoreCase);
                                var same = r.Match(data.Key);
                                if (same.Success)
                                {
                                    var res = same.Groups[1].Value;
                                    postData += String.Format("&Empty{0}={1}", data.Key, res);
                                }

                                postData += String.Format("&{0}=", data.Key);
                            }
                            else
                            {
                                foreach (var file in files)
                                {
                                    val = file.SessionAttachmentId;
                                    postData += String.Format("&{0}={1}", data.Key, Mvx.IoCProvider.Resolve<IStringUtil>().UrlEncode(val));
                                }
                            }
                            continue;
                        }
                        // A radio value of "<other>Blue" for key Color gives
                        // "&Color=_other&OtherColor=Blue". Any other value is sent encoded as it
                        // is.
                        if (fieldType.Equals("radio"))
                        {
                            // here it is either radio or checkbox you need to check
                            if (val.StartsWith("<other>"))
                            {
                                var otherValue = val.Substring("<other>".Length);
                                postData += String.Format("&{0}=_other", data.Key);
                                postData += String.Format("&Other{0}={1}", data.Key, Mvx.IoCProvider.Resolve<IStringUtil>().UrlEncode(otherValue));
                            }
                            else
                            {
                                postData += String.Format("&{0}={1}", data.Key, Mvx.IoCProvider.Resolve<IStringUtil>().UrlEncode(val));
                            }

                        }
                        else if (fieldType.Equals("checkbox"))
                        {
                            // Items between <checked> and <unchecked> are sent as one pair each,
                            // and text after <other> is sent as Other<key>. So
                            // "<checked>x,y<unchecked>z<other>w" gives K=x, K=y, K=_other and
                            // OtherK=w, and unchecked items are not sent.
                            Regex r = new Regex("<checked>(.*?)<unchecked>", RegexOptions.IgnoreCase);
                            var mc = r.Match(val);
                            if (mc.Success)
                            {
                                var keyDatas = mc.Groups[1].Value;
                                if (!String.IsNullOrEmpty(keyDatas))
                                {
                                    foreach (var d in keyDatas.Split(','))
                                    {
                                        postData += String.Format("&{0}={1}", data.Key, Mvx.IoCProvider.Resolve<IStringUtil>().UrlEncode(d));
                                    }
                                }
                            }
                            Regex r2 = new Regex("<other>(.*)", RegexOptions.IgnoreCase);
                            var mc2 = r2.Match(val);
                            if (mc2.Success)
                            {
                                postData += String.Format("&{0}=_other", data.Key);
                                postData += String.Format("&Other{0}={1}", data.Key, Mvx.IoCProvider.Resolve<IStringUtil>().UrlEncode(mc2.Groups[1].Value));
                            }

                            continue;
                        }
                        else if (fieldType.Equals("richtext"))
                        {
                            // Rich text is HTML-encoded first and then URL-encoded.
                            val = System.Web.HttpUtility.HtmlEncode(val);
                            val = Mvx.IoCProvider.Resolve<IStringUtil>().UrlEncode(val);
                            postData += String.Format("&{0}={1}", data.Key, val);
                        }
                        else if (fieldType.Equals("time"))
                        {
                            // time is DateTimePicker or DateTimePicker2 - the "Time" field type in seam forms is invalid
                            var timetemp = val.Split(' ');
                            postData += String.Format("&{0}={1}", data.Key, Mvx.IoCProvider.Resolve<IStringUtil>().UrlEncode(timetemp[0]));
                            postData += String.Format("&{0}_TimeFormatDropdownField={1}", data.Key, Mvx.IoCProvider.Resolve<IStringUtil>().UrlEncode(timetemp[1]));
                        }
                        else if (fieldType.Equals("number"))
                        {
                            // numberfields have a number format option. This could have been changed by the user from the default (there is a pickler in the portal UI)
                            decimal currentVal = decimal.Parse(val);
                            val = Mvx.IoCProvider.Resolve<IStringUtil>().UrlEncode(currentVal.ToString());
                            postData += String.Format("&{0}={1}", data.Key, val);
                        }
                        else if (fieldType.Equals("date"))
                        {
                            // date format can be changed from the pickers
                            if (dateFormats.ContainsKey(data.Key))
                            {
                                // should always exist. see .js (formatDateTime.ConvertToDotNetTimeFormat())
                                var format = dateFormats[data.Key].Replace("D", "d").Replace("Y", "y");
                                val = DateTime.Parse(val).ToString(format);
                                postData += String.Format("&{0}={1}", data.Key, val);
                                
                            }
                            else
                            {
                                val = Mvx.IoCProvider.Resolve<IStringUtil>().UrlEncode(val);
                                postData += String.Format("&{0}={1}", data.Key, val);
                            }
                        }
                        else
                        {
                            // Every other field type is sent URL-encoded.
                            val = Mvx.IoCProvider.Resolve<IStringUtil>().UrlEncode(val);
                            postData += String.Format("&{0}={1}", data.Key, val);
                        }

                    }
                }
                catch (Exception) { }
            }
            // collectionDict is a JSON object of string pairs. Each key and value is appended
            // after the fields exactly as it is.
            var cols = JsonConvert.DeserializeObject<Dictionary<string, string>>(collectionDict);
            foreach (var col in cols)
            {
                postData += String.Format("&{0}={1}", col.Key, col.Value);
            }
            return postData;

        }
    }
}
