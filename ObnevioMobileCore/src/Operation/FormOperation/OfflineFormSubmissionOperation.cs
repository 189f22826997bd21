/*
 * Submits one stored offline form instance to the server as a queued operation, chaining
 * asynchronous web calls through their response callbacks. Start loads the form page to read its
 * unique id, an autopopulate call and then one lookup call per rule and collection index replay
 * lookup rules using parent-field values parsed from the instance data, attachments then upload
 * one at a time with their cached placeholders in the data swapped for server ids, and finally the
 * form is posted. The fields below carry state between these steps: the unique id, a request
 * counter, the current rule and the current file. Fatal failures set Error, invoke CompleteAction
 * and set IsDone; the helper types parse posted field keys, hold grouped values and map the JSON
 * upload reply.
 */
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Offline;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Network.Upload;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using HtmlAgilityPack;

namespace Obnevio.Mobile.Core.Operation.FormOperation
{
    /// <summary>
    /// Start only sends the first request and returns; the operation finishes when one of the
    /// callbacks below sets IsDone.
    /// </summary>
    [BuildOwnQueue(5)]
    public class OfflineFormSubmissionOperation : ConcurrentOperation
    {
        /// <summary>
        /// Instance.Data is the encoded field string that is parsed for lookups, rewritten as
        /// attachments upload, and posted at the end.
        /// </summary>
        public FormInstanceEntity Instance { get; set; }

        /// <summary>
        /// Set only after the final post returns without a transport error and without an error
        /// page.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Holds the reason for a failure; it can be set by an upload, a lookup or the final post.
        /// </summary>
        public Model.Error Error { get; set; }

        /// <summary>
        /// When true, SubmitForm posts a draft-saving action instead of the instance's own action.
        /// </summary>
        public bool isDraft { get; set; }

        /// <summary>
        /// Filled only after a successful draft save of an instance that is neither a task nor a
        /// draft instance; otherwise it keeps its default 0.
        /// </summary>
        public int DraftId { get; set; }

        /// <summary>
        /// Invoked through OnComplete on success and on every fatal error, before IsDone is set; a
        /// canceled upload chain returns without invoking it.
        /// </summary>
        public Action<OfflineFormSubmissionOperation> CompleteAction { get; set; }

        /// <summary>
        /// Built by ParseFields, keyed by field id; CallLookup reads parent-field values from it.
        /// </summary>
        private Dictionary<int, NestedCollections> _parsedFields = new Dictionary<int, NestedCollections>();

        /// <summary>
        /// Unique id read from the form page; sent with the autopopulate, lookup and upload
        /// requests and written into the uqid field of the final post.
        /// </summary>
        private string _uqid;

        /// <summary>
        /// URI of the form page fetched in Start, sent as the referer of the final post.
        /// </summary>
        private string _referer;

        private OfflineFormEntity _formEntity;

        /// <summary>
        /// Reset to 0 before autopopulate and pre-incremented for each request, so autopopulate
        /// sends 1 and the lookups send 2, 3 and so on.
        /// </summary>
        private int _storeNumber;

        /// <summary>
        /// Position of the current rule in the form's LookUpRulesList.
        /// </summary>
        private int _lookupRuleIndex;

        /// <summary>
        /// Index into Instance.Files of the file currently being uploaded.
        /// </summary>
        private int _uploadFilePtr;

        /// <summary>
        /// Loads the instance by id from the offline form manager and queues the operation; isDraft
        /// stays false.
        /// </summary>
        public static OfflineFormSubmissionOperation Submit(int instanceId)
        {
            OfflineFormSubmissionOperation submission = new OfflineFormSubmissionOperation();
            submission.Instance = MvvmCross.Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetOfflineFormInstance(instanceId);
            submission.AddToDefaultQueue();
            return submission;
        }

        /// <summary>
        /// Queues the given instance directly, optionally as a draft save.
        /// </summary>
        public static OfflineFormSubmissionOperation Submit(FormInstanceEntity entity, bool isdraft = false)
        {
            OfflineFormSubmissionOperation submission = new OfflineFormSubmissionOperation();
            submission.Instance = entity;
            submission.isDraft = isdraft;
            submission.AddToDefaultQueue();
            return submission;
        }


        /// <summary>
        /// Builds the form page path in one of three ways: task forms use the routing resume,
        /// instances with a DraftId use the resume path, and others use the business process name
        /// or id.
        /// </summary>
        protected override void Start()
        {
            // fetch the form definition
            _formEntity = MvvmCross.Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetOfflineForm(Instance.OfflineFormId);
            string formContext = "";
            if (_formEntity is OfflineTaskEntity)
            {
                WorkerResumeDC resume = (_formEntity as OfflineTaskEntity).WorkerResume;
                formContext = string.Format("form/avsubmission?instanceId={0}&routingResumeId={1}&RemoveHead=true", resume.Instance.ID, resume.ResumeId);
            }
            else if (Instance.DraftId != null)
            {
                // Example: form id 88 with draft 1234 gives "form/resume/88/1234?hideHeader=true".
                formContext = string.Format("form/resume/{0}/{1}?hideHeader=true", _formEntity.FormId, Instance.DraftId);
            }
            else
            {
                BusinessProcessDC business = _formEntity.BusinessProcess;
                // A blank FriendlyName falls back to the numeric id, e.g. id 42 gives "42";
                // Id.Value throws if that id is null.
                formContext = string.IsNullOrWhiteSpace(business.FriendlyName) ? business.Id.Value.ToString() : Uri.EscapeUriString(business.FriendlyName);
            }
            // Drops trailing slashes so the relative path joins cleanly with the server base.
            formContext = formContext.TrimEnd('/');

            GetFormResourceWS formws = new GetFormResourceWS
            {
                ResourceRelativePath = formContext,
                ShouldShowAlert = false,
            };
            // Taken before sending so the final post can send the same page URI as its referer.
            _referer = formws.BuildServerUri().ToString();

            formws.AddResponseCallback((result) =>
            {
                // A failed page load ends the whole operation with the service error.
                if (result.HasError)
                {
                    Error = result.Error;
                    OnComplete();
                    IsDone = true;
                }
                else
                {

                    // Modern pages embed the id inside escaped JSON, so backslashes and spaces are
                    // stripped first; e.g. \"uniqId\" : \"a1-b2\" becomes "uniqId":"a1-b2" and the
                    // capture is a1-b2.
                    if (Instance.IsModernForm)
                    {
                        string teststr = result.ResponseData.Replace("\\", "");
                        teststr = teststr.Replace(" ", "");
                        Regex regex = new Regex("\"uniqId\":\"(.*?)\"");
                        Match match = regex.Match(teststr);
                        if (match.Success)
                        {
                            _uqid = match.Groups[1].Value;
                            StartCalllookups();
                        }
                        else
                        {
                            OnError(new Model.Error(Strings.MSG_UNEXPECTED_ERROR));
                        }
                    }
                    else
                    {
                        // Classic pages carry the id in a hidden input where name must come before
                        // value; the captured id may hold letters, digits, underscores and
                        // hyphens.
                        Regex regex = new Regex("name[\\s]*=[\\s]*\"uqid\"[\\s]+value[\\s]*=[\\s]*\"([\\d\\w-]+)\"");
                        Match match = regex.Match(result.ResponseData);
                        if (match.Success)
                        {
                            _uqid = match.Groups[1].Value;
                            StartCalllookups();
                        }
                        else
                        {
                            OnError(new Model.Error(Strings.MSG_UNEXPECTED_ERROR));
                        }
                    }
                }
            });
            formws.Send();

        }

        private void StartCalllookups()
        {
            // Without a form id or form definition there are no lookup rules to replay, so the
            // chain goes straight to attachments.
            if (_formEntity.FormId <= 0 || _formEntity.Form == null)
            {
                StartUploadAttachments();
            }
            else
            {
                _storeNumber = 0;
                AutoPopulateWS autopopulateWS = new AutoPopulateWS();
                // storeNum is 1 here because the counter was just reset.
                autopopulateWS.RequestData = new AutoPopulateRequest()
                {
                    formId = _formEntity.FormId,
                    uniqueid = _uqid,
                    storeNum = ++_storeNumber,
                };
                autopopulateWS.ShouldShowAlert = false;
                autopopulateWS.AddResponseCallback((response) =>
                {
                    // An autopopulate failure is not fatal; lookups are skipped and attachments
                    // still upload.
                    if (response.HasError)
                    {
                        StartUploadAttachments();
                    }
                    else
                    {
                        // Rules start from the first one, and fields are parsed before any lookup
                        // needs their values.
                        _lookupRuleIndex = 0;
                        ParseFields();
                        CallLookup();
                    }

                });
                autopopulateWS.Send();
            }
        }

        /// <summary>
        /// Cleared first so a rerun does not merge values twice; keys the parser does not recognize
        /// are skipped, and several keys of the same field id are merged into one
        /// NestedCollections.
        /// </summary>
        private void ParseFields()
        {
            _parsedFields.Clear();
            HttpValueCollection fieldValues = new HttpValueCollection(Instance.Data);
            FormsFieldParser fieldParser = new FormsFieldParser();

            foreach (var fieldValue in fieldValues)
            {
                ParsedFieldValue parsedFieldValue = fieldParser.GetParsedFieldValue(fieldValue.Key);
                if (parsedFieldValue != null)
                {
                    if (_parsedFields.ContainsKey(parsedFieldValue.FieldId))
                    {
                        _parsedFields[parsedFieldValue.FieldId].InsertFieldValue(parsedFieldValue, fieldValue.Value);
                    }

                    else
                    {
                        _parsedFields.Add(parsedFieldValue.FieldId, new NestedCollections(parsedFieldValue, fieldValue.Value));
                    }
                }
            }
        }

        /// <summary>
        /// Walks the rules by recursion; when the list is null or exhausted the chain moves on to
        /// attachments.
        /// </summary>
        private void CallLookup()
        {
            if (_formEntity.Form.LookUpRulesList == null || _lookupRuleIndex >= _formEntity.Form.LookUpRulesList.Count)
            {
                StartUploadAttachments();
                return;
            }

            LookupRuleDC lookupRule = _formEntity.Form.LookUpRulesList[_lookupRuleIndex];
            // Only parent fields with an id above 0 can supply a value.
            List<LookupPopulatedParentFieldDC> parentFields = 
                lookupRule.PopulatedParentFieldList.Where((field) => field.ParentField > 0).ToList();

            // A rule with no usable parent field sends no request and the next rule is tried.
            if (parentFields.Count == 0)
            {
                _lookupRuleIndex++;
                CallLookup();
                return;
            }
            else
            {
                // Union of the collection-index keys of all parent fields present in the parsed
                // data, without duplicates and in first-seen order; e.g. field 12 with keys A and
                // B plus field 15 with key B gives A, B. An empty list makes the overload below
                // move straight to the next rule.
                List<string> nestedIndices = (from field in parentFields 
                                              from x in (_parsedFields.ContainsKey(field.ParentField.Value) ? _parsedFields[field.ParentField.Value].Keys.ToList() : new List<string>()) 
                                              select x).Distinct().ToList();
                
                CallLookup(lookupRule.LookupRuleID, parentFields, nestedIndices, 0);
            }
        }

        /// <summary>
        /// Sends one lookup per nested index in sequence, each from the previous one's callback;
        /// after the last index it advances to the next rule.
        /// </summary>
        private void CallLookup(int lookupId, List<LookupPopulatedParentFieldDC> parentFields, List<string> nestedIndices, int indiceIndex)
        {
            if (indiceIndex >= nestedIndices.Count)
            {
                _lookupRuleIndex++;
                CallLookup();
                return;
            }
            // Maps each parent field id joined with the index to that field's value in group 0,
            // e.g. field 12 with index "(1)" gives key "12(1)"; parent fields lacking that index
            // or a group 0 value are left out.
            Dictionary<string, string> garbage = new Dictionary<string, string>();
            string index = nestedIndices[indiceIndex];
            foreach (var field in parentFields)
            {
                if (field.ParentField > 0 && _parsedFields.ContainsKey(field.ParentField.Value) && _parsedFields[field.ParentField.Value].ContainsKey(index) && _parsedFields[field.ParentField.Value][index]._values.ContainsKey(0))
                {
                    string value = _parsedFields[field.ParentField.Value][index]._values[0];
                    string key = "" + field.ParentField.Value + index;
                    garbage[key] = value;
                }
                
            }

            LookupWS lookupWS = new LookupWS();
            lookupWS.RequestData= new LookupRequest()
            {
                data = JsonConvert.SerializeObject(garbage),
                formId = _formEntity.FormId,
                ruleId = lookupId,
                startEvent = false,
                storeNum = ++_storeNumber,
                uniqueid = _uqid,
            };
            lookupWS.ShouldShowAlert = false;
            lookupWS.AddResponseCallback((response) =>
            {
                // Errors whose message carries this tag count as a lookup that merely found
                // nothing, and the chain continues; any other error ends the operation.
                string lookupFailTag = "[LFF378-Lookupfailed]";
                if (response.HasError && !response.Error.Message.Contains(lookupFailTag))
                {
                    OnError(response.Error);
                    return;
                }
                CallLookup(lookupId, parentFields, nestedIndices, indiceIndex + 1);
            });
            lookupWS.Send();
        }
    
        /// <summary>
        /// Resets the file pointer and reloads the form definition before the uploads and the final
        /// post use it.
        /// </summary>
        private void StartUploadAttachments()
        {
            _uploadFilePtr = 0;
            _formEntity = MvvmCross.Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetOfflineForm(Instance.OfflineFormId);
            UploadNextFile();
        }

        /// <summary>
        /// Uploads one file per call and recurses from the response callback; a canceled operation
        /// stops here without OnComplete or IsDone.
        /// </summary>
        private void UploadNextFile()
        {
            // make sure everything is good to go before uploading files
            if (IsCanceled)
            {
                return;
            }
            // Past the last file, the form itself is posted.
            if (_uploadFilePtr >= Instance.Files.Count)
            {
                SubmitForm();
                return;
            }
            else if (Instance.Files[_uploadFilePtr].Uploaded == true)
            {
                _uploadFilePtr++;
                UploadNextFile();
                return;
            }

            Network.Forms.FileUploadWS fileUploadWS = new Network.Forms.FileUploadWS();
            // The field name loses its "File_" prefix, e.g. "File_Field7" becomes "Field7";
            // Substring throws for names shorter than the prefix.
            fileUploadWS.RequestData = new FileUploadRequest()
            {
                Field = Instance.Files[_uploadFilePtr].Field.Substring("File_".Length),
                Org = Instance.Files[_uploadFilePtr].Org,
                Uqid = _uqid,
                FormId = _formEntity.FormId,
                IsModernForm = Instance.IsModernForm,
            };
            fileUploadWS.ShouldShowAlert = false;
            fileUploadWS.RequestData.Files.Add(new FileUploadRequestEntry()
            {
                FileName = Instance.Files[_uploadFilePtr].Filename,
                ContentPath = Instance.Files[_uploadFilePtr].LocalLocation,
                ContentType = Instance.Files[_uploadFilePtr].ContentType,
            });
            fileUploadWS.AddResponseCallback((service) =>
            {
                // Any upload error ends the whole operation; later files are not tried.
                if (service.HasError)
                {
                    Error = service.Error;
                    if (MvvmCross.Mvx.IoCProvider.CanResolve<INLogUtil>())
                        MvvmCross.Mvx.IoCProvider.Resolve<INLogUtil>().Error($"[[Offline Form Submit]] attachment {Instance.Files[_uploadFilePtr].Filename} submitted failed on {Instance.Id} {Instance.DisplayName} - {Instance.DetailText}: {Error}");
                    OnComplete();
                    IsDone = true;
                    return;
                }

                if (!Instance.IsModernForm)
                {
                    // Classic servers answer with markup holding aid="digits"; e.g. aid="5531"
                    // yields file id 5531.
                    Regex regex = new Regex("aid=\"(\\d+)\"");
                    Match match = regex.Match(service.ResponseData);
                    if (match.Success)
                    {
                        long fileId = 0;
                        if (long.TryParse(match.Groups[1].Value, out fileId))
                        {
                            if (MvvmCross.Mvx.IoCProvider.CanResolve<INLogUtil>())
                                MvvmCross.Mvx.IoCProvider.Resolve<INLogUtil>().Error($"[[Offline Form Submit]] attachment {Instance.Files[_uploadFilePtr].Filename} submitted succeed on {Instance.Id} {Instance.DisplayName} - {Instance.DetailText}");
                            Instance.Files[_uploadFilePtr].FileId = fileId;
                            // Every escaped occurrence of the file's cache placeholder in Data is
                            // replaced by the escaped server id, so the final post refers to the
                            // uploaded attachment.
                            Instance.Data = Instance.Data.Replace(Uri.EscapeDataString(Instance.Files[_uploadFilePtr].CacheParam), Uri.EscapeDataString(fileId.ToString()));
                            _uploadFilePtr++;
                            UploadNextFile();
                        }
                        else
                        {
                            if (MvvmCross.Mvx.IoCProvider.CanResolve<INLogUtil>())
                                MvvmCross.Mvx.IoCProvider.Resolve<INLogUtil>().Error($"[[Offline Form Submit]] attachment {Instance.Files[_uploadFilePtr].Filename} submitted failed on {Instance.Id} {Instance.DisplayName} - {Instance.DetailText}: Get aid failed");
                            Error = new Model.Error(Strings.MSG_UNEXPECTED_ERROR);
                            OnComplete();
                            IsDone = true;
                        }
                    }
                    else
                    {
                        // A reply without an aid attribute is treated as a failed upload.
                        if (MvvmCross.Mvx.IoCProvider.CanResolve<INLogUtil>())
                            MvvmCross.Mvx.IoCProvider.Resolve<INLogUtil>().Error($"[[Offline Form Submit]] attachment {Instance.Files[_uploadFilePtr].Filename} submitted failed on {Instance.Id} {Instance.DisplayName} - {Instance.DetailText}: Get aid failed");
                        Error = new Model.Error(Strings.MSG_UNEXPECTED_ERROR);
                        OnComplete();
                        IsDone = true;
                    }
                }
                else
                {
                    try
                    {

                        // Modern servers answer with JSON decoded as UTF-8; only the first entry
                        // of uploadedFiles is read.
                        FileUploadResponseDC fileResponse = JsonConvert.DeserializeObject<FileUploadResponseDC>(Encoding.UTF8.GetString(service.ResponseBody, 0, service.ResponseBody.Length));

                        long fileId = 0;

                        // The parse result is ignored: a non-numeric id leaves FileId at 0 while
                        // Data still receives the raw id string.
                        long.TryParse(fileResponse.UploadedFiles[0].SessionAttachmentId, out fileId);

                        Instance.Files[_uploadFilePtr].FileId = fileId;
                        Instance.Data = Instance.Data.Replace(Uri.EscapeDataString(Instance.Files[_uploadFilePtr].CacheParam), Uri.EscapeDataString(fileResponse.UploadedFiles[0].SessionAttachmentId));
                        _uploadFilePtr++;
                        UploadNextFile();
                    }
                    catch(Exception)
                    {
                        if (MvvmCross.Mvx.IoCProvider.CanResolve<INLogUtil>())
                            MvvmCross.Mvx.IoCProvider.Resolve<INLogUtil>().Error($"[[Offline Form Submit]] attachment {Instance.Files[_uploadFilePtr].Filename} submitted failed on {Instance.Id} {Instance.DisplayName} - {Instance.DetailText}: Get aid failed");
                        Error = new Model.Error(Strings.MSG_UNEXPECTED_ERROR);
                        OnComplete();
                        IsDone = true;
                    }
                }
            });
            fileUploadWS.Send();
        }
        
        private void SubmitForm()
        {
            // The uqid field is overwritten or added so the post matches the session of the page
            // read in Start.
            HttpValueCollection collections = new HttpValueCollection(Instance.Data);
            if (collections.ContainsKey("uqid"))
            {
                collections["uqid"] = _uqid;
            }
            else
            {
                collections.Add(new HttpValue("uqid", _uqid));
            }
            // The draft name is overwritten only when the data already has that field; it is never
            // added.
            if (collections.ContainsKey("tfa_draftname"))
            {
                collections["tfa_draftname"] = Instance.DisplayName;
            }
            // Without an explicit action the post uses "Submit"; drafts use one action for plain
            // instances and another for task or draft instances.
            string action = Instance.Action ?? "Submit";
            if (isDraft)
            {
                if (!(Instance is TaskInstanceEntity) && !(Instance is DraftFormInstanceEntity))
                {
                    action = "__SaveDraft";
                }
                else
                {
                    action = "__SaveAction";
                }
            }
            SubmitFormWS submitFormWS = new SubmitFormWS
            {
                InputCollection = collections,
                Action = action,
                Referer = _referer,
                ShouldShowAlert = false
            };
            submitFormWS.AddResponseCallback((response) =>
            {
                // An error whose message contains this text is cleared, so the response then goes
                // through the same error-page check as a success.
                if (response.HasError && response.Error.Message.Contains("Java.Net.URLConnectionInvoker"))
                {
                    response.HasError = false;
                }
                if (!response.HasError)
                {

                    // A response without a transport error can still be an error page; a non-null
                    // result turns it into a failure.
                    Model.Error err = GenerateFormsSubmissionErrorString(response.ResponseData);
                    if (err != null)
                    {
                        response.HasError = true;
                        Error = err;
                        if (MvvmCross.Mvx.IoCProvider.CanResolve<INLogUtil>())
                            MvvmCross.Mvx.IoCProvider.Resolve<INLogUtil>().Error($"[[Offline Form Submit]] Offline form submission failed on {Instance.Id} {Instance.DisplayName} - {Instance.DetailText}: {Error}");
                    }
                    else
                    {
                        if (MvvmCross.Mvx.IoCProvider.CanResolve<INLogUtil>())
                            MvvmCross.Mvx.IoCProvider.Resolve<INLogUtil>().Info($"[[Offline Form Submit]] Offline Forms Submitted suecced on {Instance.Id} {Instance.DisplayName} - {Instance.DetailText}");
                        Success = true;
                        // Listeners refresh the listing of this offline form; task forms also
                        // refresh their instance, by the resume instance id or 0, and trigger a
                        // poll.
                        MvvmCross.Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new OfflineFormInstanceListingRefreshMessage(this) { OfflineFormEntityId = Instance.OfflineFormId });
                        if (_formEntity is OfflineTaskEntity)
                        {
                            MvvmCross.Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new RefreshFormInstanceMessage(this, (_formEntity as OfflineTaskEntity).WorkerResume?.Instance?.ID ?? default(int)));
                            MvvmCross.Mvx.IoCProvider.Resolve<IFormManager>().Poll(null);
                        }
                        if (isDraft && !(Instance is DraftFormInstanceEntity) && !(Instance is TaskInstanceEntity))
                        {
                            // Reads the draft id from a resume link in the response, ignoring
                            // case; e.g. "Forms//form/resume/88/1234" gives DraftId 1234. If no
                            // link is found DraftId is left unchanged.
                            Regex regex = new Regex("Forms//form/resume/([\\d]+)/([\\d]+)", RegexOptions.IgnoreCase);
                            Match match = regex.Match(response.ResponseData);
                            if (match.Success)
                            {
                                DraftId = int.Parse(match.Groups[2].Value);
                            }
                        }
                    }
                }
                else
                {
                    Error = response.Error;
                    if (MvvmCross.Mvx.IoCProvider.CanResolve<INLogUtil>())
                        MvvmCross.Mvx.IoCProvider.Resolve<INLogUtil>().Error($"[[Offline Form Submit]] Offline form submission failed on {Instance.Id} {Instance.DisplayName} - {Instance.DetailText}: {Error}");
                }
                // Every path through this callback ends the operation here, whether it succeeded
                // or failed.
                OnComplete();
                IsDone = true;
            });
            submitFormWS.Send();
        }

        /// <summary>
        /// Shared ending for failures: records the error, notifies, then marks the operation done.
        /// </summary>
        private void OnError(Model.Error err)
        {
            Error = err;
            OnComplete();
            IsDone = true;
        }

        private void OnComplete()
        {
            CompleteAction?.Invoke(this);
        }

        /// <summary>
        /// Returns null unless the page has a div whose class contains err_page and a non-blank
        /// paragraph whose class contains lf-body-1. The paragraph query starts with //, so it
        /// searches the whole document, not only that div.
        /// </summary>
        private Model.Error GenerateFormsSubmissionErrorString(string response)
        {
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(response);
            Model.Error err = null;
            var root = doc.DocumentNode;
            if (root != null)
            {
                var errDivNode = root.SelectSingleNode("//div[contains(@class,'err_page')]");
                if (errDivNode != null)
                {
                    var errNode = errDivNode.SelectSingleNode("//p[contains(@class,'lf-body-1')]");
                    if (!string.IsNullOrWhiteSpace(errNode?.InnerText))
                    {
                        err = new Model.Error(errNode.InnerText.Replace("<br>", "\n\n"));
                        // Tagged with the Forms source so callers can tell a form-reported error
                        // from a transport error.
                        err.Source = ErrorSource.Forms;
                    }
                }
            }
            
            return err;
        }
    }

    /// <summary>
    /// Newtonsoft honours the DataMember names, so JSON keys such as "uploadedFiles" map to these
    /// properties.
    /// </summary>
    [Serializable]
    [DataContract(Name = "fileUploadResponseDC", Namespace = "")]

    public class FileUploadResponseDC
    {
        [DataMember(Name = "uploadedFiles")]
        public FileUploadInfo[] UploadedFiles { get; set; }
    }
    [Serializable]
    [DataContract(Name = "fileUploadInfo", Namespace = "")]

    public class FileUploadInfo
    {
        [DataMember(Name = "uploadSuccess")]
        public bool UploadSuccess { get; set; }

        [DataMember(Name = "fileName")]
        public String FileName { get; set; }

        [DataMember(Name = "downloadLink")]
        public String DownloadLink { get; set; }

        [DataMember(Name = "sizeLimit")]
        public String SizeLimit { get; set; }

        /// <summary>
        /// The only member read by the upload step; it is parsed as a long and written into the
        /// form data.
        /// </summary>
        [DataMember(Name = "sessionAttachmentId")]
        public String SessionAttachmentId { get; set; }

        [DataMember(Name = "showPreview")]
        public bool ShowPreview { get; set; }

        [DataMember(Name = "uploadWidth")]
        public String UploadWidth { get; set; }

        [DataMember(Name = "pdfHeight")]
        public String PdfHeight { get; set; }

        [DataMember(Name = "errorMessage")]
        public String ErrorMessage { get; set; }
    }


    /// <summary>
    /// Result of parsing one posted field key into id, collection indices and sub-input order.
    /// </summary>
    public class ParsedFieldValue
    {
        /// <summary>
        /// Raw run of parenthesised indices from the key, e.g. "(2)(1)"; empty when the key has
        /// none.
        /// </summary>
        public string NestedCollectionIndices;
        public int FieldId;
        /// <summary>
        /// Tells apart sub-inputs of one field: 0 for a plain value, otherwise set by the prefix or
        /// suffix rules in GetParsedFieldValue.
        /// </summary>
        public int FieldOrder;
        /// <summary>
        /// The same indices as numbers, e.g. [2, 1]; empty when the key has none.
        /// </summary>
        public List<int> ParsedCollectionIndices;

        public ParsedFieldValue()
        {
            ParsedCollectionIndices = new List<int>();
        }
    }

    public class FormsFieldParser
    {
        /// <summary>
        /// Matches a prefix, the digits of the field id, any number of "(n)" groups, and an
        /// optional "_DSGn" or "_TimeFormatDropdownField" suffix; it is anchored only at the start,
        /// so trailing text is allowed. On success there are always six groups, counting the whole
        /// match.
        /// </summary>
        private static Regex fieldMatch = new Regex(@"^(OtherField|File_Field|Field|DateTimeField|DateTime12Field)(\d+)((?:\(\d+\))*)(?:_((?:DSG(\d+))|TimeFormatDropdownField))?");
        /// <summary>
        /// Each match captures the number inside one "(n)" group.
        /// </summary>
        private static Regex CollectionIndexMatch = new Regex(@"(?:\((\d+)\))+?");
        public ParsedFieldValue GetParsedFieldValue(string fieldToParse)
        {
            Match matchGroups = fieldMatch.Match(fieldToParse);

            ParsedFieldValue parsedFieldValue = new ParsedFieldValue();

            if (matchGroups.Success && matchGroups.Groups.Count == 6)
            {
                // If the id overflows an int, FieldId becomes 0 and the object is still returned
                // with its defaults rather than null.
                if (int.TryParse(matchGroups.Groups[2].Value, out parsedFieldValue.FieldId))
                {
                    if (!string.IsNullOrEmpty(matchGroups.Groups[3].Value))
                    {
                        MatchCollection matchList = CollectionIndexMatch.Matches(matchGroups.Groups[3].Value);
                        // An index of 0 or one that overflows an int throws, and nothing in this
                        // file catches it, so it also escapes ParseFields.
                        parsedFieldValue.ParsedCollectionIndices = matchList.Cast<Match>().Select(m => {
                            int temp;
                            if (int.TryParse(m.Groups[1].Value, out temp) && temp > 0)
                            {
                                return temp;
                            }
                            else
                            {
                                throw new Exception();
                            }
                        }).ToList();
                    }

                    // Group 3 is never null; it holds the empty string when the key has no
                    // indices.
                    parsedFieldValue.NestedCollectionIndices = matchGroups.Groups[3] != null && matchGroups.Groups[3].Value != null ? matchGroups.Groups[3].Value : "";

                    // The checks run in order, so the OtherField and DateTimeField prefixes take
                    // order 1 regardless of any suffix.
                    if (matchGroups.Groups[1].Value == "OtherField")
                    {
                        parsedFieldValue.FieldOrder = 1;
                    }
                    else if (matchGroups.Groups[1].Value == "DateTimeField")
                    {
                        parsedFieldValue.FieldOrder = 1;
                    }
                    else if (matchGroups.Groups[5] != null && int.TryParse(matchGroups.Groups[5].Value, out parsedFieldValue.FieldOrder))
                    {
                        // if the regex is successfully parsed to get the field order, do nothing
                    }
                    else if (matchGroups.Groups[1].Value == "DateTime12Field" && matchGroups.Groups[4] != null && matchGroups.Groups[4].Value == "TimeFormatDropdownField")
                    {
                        // A DateTime12Field key with the time-format suffix takes order 2, e.g.
                        // "DateTime12Field5_TimeFormatDropdownField".
                        parsedFieldValue.FieldOrder = 2;
                    }
                    else if (matchGroups.Groups[4] != null && matchGroups.Groups[4].Value == "TimeFormatDropdownField")
                    {
                        // The time-format suffix on any other prefix, such as Field or File_Field,
                        // takes order 1.
                        parsedFieldValue.FieldOrder = 1;
                    }
                    else
                    {
                        // A key with no suffix and a Field or File_Field prefix, e.g. "Field12",
                        // takes order 0.
                        parsedFieldValue.FieldOrder = 0;
                    }
                }

                return parsedFieldValue;
            }

            // Keys that don't match the pattern, such as "uqid", return null and are skipped by
            // ParseFields.
            return null;
        }
    }

    /// <summary>
    /// Holds values keyed by group id; the first value stored for a group wins and later values for
    /// it are ignored.
    /// </summary>
    public class FieldValueObject
    {
        public Dictionary<int, string> _values;
        /// <summary>
        /// Guards AddValue only; reads of the public _values dictionary take no lock.
        /// </summary>
        private object _lock;

        /// <summary>
        /// Starts the dictionary with the given group's value, so a new object always has one
        /// entry.
        /// </summary>
        public FieldValueObject(int fieldGroupId, string value)
        {
            _values = new Dictionary<int, string>();
            _lock = new object();
            AddValue(fieldGroupId, value);
        }

        public void AddValue(int fieldGroupId, string value)
        {
            lock(_lock)
            {
                if (!_values.ContainsKey(fieldGroupId))
                {
                    _values.Add(fieldGroupId, value);
                }
            }
        }
    }
}
