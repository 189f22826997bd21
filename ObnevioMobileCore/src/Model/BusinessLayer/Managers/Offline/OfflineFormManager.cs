using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.DataAccessLayer;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Operation;
using Obnevio.Mobile.Core.Operation.FormOperation;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Offline
{
    /// <summary>
    /// Implements IOfflineFormManager. The public constructor sits alongside the Instance property,
    /// so any extra object created with new holds its own caches over the same underlying
    /// repositories.
    /// </summary>
    public class OfflineFormManager : IOfflineFormManager
    {
        private static OfflineFormManager _instance;

        /// <summary>
        /// Creates one manager on first access and returns that same object on every later access.
        /// </summary>
        public static OfflineFormManager Instance => _instance ?? (_instance = new OfflineFormManager());

        // After the form lookup table download is done, we still have process to updated the lookup models.
        // Thus we need a fake download progress to let user have a feeling that is not out yet
        // Roughly 10% of the process should be finished at this point
        const double LookupDownloadProgressRatio = 0.1;

        /// <summary>
        /// One repository per stored kind: plain offline forms, offline tasks and offline drafts,
        /// then the instance table for each of those three. Every load, save and delete in this
        /// class goes through the repository that matches the entity's runtime type.
        /// </summary>
        private readonly OfflineFormRepository _offlineFormRepository = new OfflineFormRepository();
        private readonly OfflineTaskRepository _offlineTaskRepository = new OfflineTaskRepository();
        private readonly OfflineDraftFormRepository _offlineDraftFormRepository = new OfflineDraftFormRepository();
        private readonly OfflineFormInstanceRepository _offlineFormInstanceRepository = new OfflineFormInstanceRepository();
        private readonly OfflineTaskInstanceRepository _offlineTaskInstanceRepository = new OfflineTaskInstanceRepository();
        private readonly OfflineDraftFormInstanceRepository _offlineDraftFormInstanceRepository = new OfflineDraftFormInstanceRepository();

        /// <summary>
        /// Forms, tasks and drafts all share this map, keyed by the entity's Id. Instances are
        /// attached to the entities held here, and RemoveFormInstance and SaveOfflineFormInstance
        /// look parents up in it.
        /// </summary>
        private readonly Dictionary<int, OfflineFormEntity> _offlineFormCache = new Dictionary<int, OfflineFormEntity>();
        /// <summary>
        /// Groups the same entities by FormsServerUrl, compared case-insensitively.
        /// InternalRemoveForm deletes a URL's list once it becomes empty, so the lookups and
        /// HasOfflineData can test ContainsKey before searching a list.
        /// </summary>
        private readonly Dictionary<string, List<OfflineFormEntity>> _offlineFormGroupCache = new Dictionary<string, List<OfflineFormEntity>>(StringComparer.InvariantCultureIgnoreCase);
        /// <summary>
        /// Holds every loaded or saved instance by instance Id. Submit and RemoveFormInstance find
        /// their targets here.
        /// </summary>
        private readonly Dictionary<int, FormInstanceEntity> _offlineFormInstanceCache = new Dictionary<int, FormInstanceEntity>();

        /// <summary>
        /// Maps (forms server URL, DC object) to the last download request built for it. The tuple
        /// key compares the DC with its own Equals, so a CancelMakeOffline call finds the request
        /// when it is given a DC equal to the one that started the download.
        /// </summary>
        Dictionary<Tuple<string, object>, FileCacheRequest> FileCacheRequestDictionary = new Dictionary<Tuple<string, object>, FileCacheRequest>();

        /// <summary>
        /// Counts are computed after the reload because UpdateOfflineTaskCount reads the instance
        /// cache, which is empty until ReloadFromDatabase fills it.
        /// </summary>
        public OfflineFormManager()
        {
            ReloadFromDatabase();
            UpdateOfflineTaskCount();
        }

        /// <summary>
        /// Rebuilds all three caches from the repositories. The whole rebuild runs under
        /// lock(this), so readers never see a half-filled cache.
        /// </summary>
        public void ReloadFromDatabase()
        {
            lock (this)
            {
                _offlineFormGroupCache.Clear();
                _offlineFormCache.Clear();
                _offlineFormInstanceCache.Clear();

                // Forms, tasks and drafts are read in one pass. The URL group is created before
                // the entity's data is checked, so a URL whose entities all fail to deserialize is
                // left with an empty list.
                foreach (var form in _offlineFormRepository.GetEntities().Concat(_offlineTaskRepository.GetEntities()).Concat(_offlineDraftFormRepository.GetEntities()))
                {
                    // Construct the dict
                    if (!_offlineFormGroupCache.ContainsKey(form.FormsServerUrl))
                    {
                        _offlineFormGroupCache.Add(form.FormsServerUrl, new List<OfflineFormEntity>());
                    }

                    // The form definition is deserialized only when stored JSON is present, and
                    // its lookup rules are written out again on every reload, keeping the lookup
                    // manager's copy in step with the database.
                    var materializeForm = !string.IsNullOrWhiteSpace(form.JsonForm);

                    if (materializeForm)
                    {
                        form.Form = JsonConvert.DeserializeObject<FormDC>(form.JsonForm);
                        if (form.Form?.LookUpRulesList != null)
                        {
                            // We need also to store lookup rules into separate file for injection
                            Mvx.IoCProvider.Resolve<IOfflineLookupManager>().SaveLookupRules(form.FormsServerUrl, form.FormId, form.Form.LookUpRulesList);
                        }
                    }

                    // A task is kept only when its WorkerResumeData deserializes to an object.
                    // When the result is null, the row is deleted here and the task never enters
                    // either cache.
                    if (form is OfflineTaskEntity task)
                    {
                        var wr = JsonConvert.DeserializeObject<WorkerResumeDC>(task.WorkerResumeData);
                        // Don't load invalid task because we will try to remove them later
                        if (wr != null)
                        {
                            task.WorkerResume = wr;
                            _offlineFormGroupCache[form.FormsServerUrl].Add(form);
                            _offlineFormCache[form.Id] = form;
                        }
                        else
                        {
                            _offlineTaskRepository.DeleteEntity(task.Id);
                        }

                    }
                    else if (form is OfflineDraftFormEntity draft)
                    {
                        // Same rule for drafts: DraftData must deserialize to a DraftDC, or the
                        // draft row is deleted.
                        var draftDc = JsonConvert.DeserializeObject<DraftDC>(draft.DraftData);
                        // Don't load invalid task because we will try to remove them later
                        if (draftDc != null)
                        {
                            draft.Draft = draftDc;
                            _offlineFormGroupCache[form.FormsServerUrl].Add(draft);
                            _offlineFormCache[form.Id] = draft;
                        }
                        else
                        {
                            _offlineDraftFormRepository.DeleteEntity(form.Id);
                        }
                    }
                    else
                    {
                        // Anything that is neither a task nor a draft is treated as a plain
                        // offline form, and it needs BusinessProcessData to deserialize before it
                        // is cached.
                        var bpDc = JsonConvert.DeserializeObject<BusinessProcessDC>(form.BusinessProcessData);
                        // Don't load invalid form because we will try to remove them later
                        if (bpDc != null)
                        {
                            form.BusinessProcess = bpDc;
                            _offlineFormGroupCache[form.FormsServerUrl].Add(form);
                            _offlineFormCache[form.Id] = form;
                        }
                        else
                        {
                            _offlineFormRepository.DeleteEntity(form.Id);
                        }
                    }

                }

                // Instances are attached in a second pass because they need their parent already
                // in _offlineFormCache. Instances from all three instance tables are handled the
                // same way.
                foreach (var inst in _offlineFormInstanceRepository.GetEntities().Concat(_offlineTaskInstanceRepository.GetEntities()).Concat(_offlineDraftFormInstanceRepository.GetEntities()))
                {
                    var formId = inst.OfflineFormId;
                    // Loads the stored attachment list, so Files is filled before the instance is
                    // cached or removed. InternalRemoveFormInstance needs that list to know which
                    // files to delete.
                    inst.LoadFileList();
                    // Don't trim the faked temp file existence, because we will need it for migration

                    if (_offlineFormCache.ContainsKey(formId))
                    {
                        // The instance goes into the parent's Instances list and into the instance
                        // cache. A parent dropped in the first pass sends its instances to the
                        // removal branch below.
                        _offlineFormCache[formId].Instances.Add(inst);
                        _offlineFormInstanceCache.Add(inst.Id, inst);
                    }
                    else
                    {
                        // Form is invalid, remove the instance.
                        InternalRemoveFormInstance(inst, keepFiles: false);
                    }
                }

                // Counts are refreshed once, after every instance has been attached, rather than
                // once per added instance.
                foreach (var form in _offlineFormCache.Values)
                {
                    form.UpdateInstanceCount();
                }
            }
        }

        /// <summary>
        /// Makes one task available offline in stages. The page files are downloaded first, and
        /// they drive progress from 0 to 0.9. The form metadata, with its lookup rules, is then
        /// queried, the lookup tables are refreshed over the last 0.1, the modern-form payload is
        /// fetched, and finally the task is saved. For example, 3 of 6 files reports 0.45, and a
        /// lookup progress of 0.5 reports 0.9 + 0.05 = 0.95.
        /// </summary>
        public void MakeOffline(WorkerResumeDC wrDc, string formServerUrl, SignatureDC signature, Action doneAction, Action<Error> failAction, Action<double> progressAction = null)
        {
            // A null URL falls back to the current forms server URI, which is also the key that
            // GetOfflineTask and the group cache use.
            formServerUrl = formServerUrl ?? BaseWebService.FormsServerUri.ToString();

            // Building the request also registers it in FileCacheRequestDictionary, so
            // CancelMakeOffline can cancel it while the download runs.
            FileCacheRequest request = CreateFileCacheRequest(wrDc, formServerUrl, wrDc.FormId);
            // The resource URL is later sent as the Referer of the modern-form load request.
            string refer = ((GetFormResourceWS)request.HttpRequest).BuildServerUri().ToString();

            Mvx.IoCProvider.Resolve<IFileCacheManager>().RequestFile(request, result =>
            {
                //order is important here.
                //we should still return back the file cache result, even lookup rule queries fail. 

                if (wrDc.FormId != null)
                {
                    // The query asks for all form, field, rule and lookup-rule fields, plus the
                    // resume id, so that the saved JsonForm has everything offline evaluation
                    // reads.
                    int formId = wrDc.FormId.Value;
                    var query = new GetFormWS()
                    {
                        FormId = formId,
                        FormFields = "all",
                        Fields = "all",
                        FieldFields = "all",
                        FieldRules = "all",
                        LookupRules = "all",
                        LookupRuleFields = "all",
                        WorkerResumeId = wrDc.ResumeId
                    };

                    // A failed metadata query reports the error through failAction and returns, so
                    // nothing is saved, even though the files have already been downloaded.
                    query.AddResponseCallback(wsResult =>
                    {
                        if (wsResult.HasError)
                        {
                            failAction?.Invoke(wsResult.Error);
                            return;
                        }

                        // The rules are written to the lookup manager before the entity exists, so
                        // they are already in place once the save completes.
                        if (wsResult.ResponseData.LookUpRulesList != null)
                        {
                            // We need also to store lookup rules into separate file for injection
                            Mvx.IoCProvider.Resolve<IOfflineLookupManager>().SaveLookupRules(formServerUrl, formId, wsResult.ResponseData.LookUpRulesList);
                        }

                        // The save runs in this continuation so it can capture both the file
                        // result and the form metadata, and it receives the modern payload, or
                        // null, as its argument.
                        Action<string> onInternalSaveOfflineTaskDone = modernForm =>
                        {
                            InternalSaveOfflineTaskEntity(wrDc, formServerUrl, result, wsResult.ResponseData, doneAction, modernForm, signature);
                        };
                        // With no lookup rules there are no tables to fetch. Progress jumps to 1
                        // and the chain goes straight to the modern-form step.
                        if (wsResult.ResponseData.LookUpRulesList == null || wsResult.ResponseData.LookUpRulesList.Count == 0)
                        {
                            progressAction?.Invoke(1);
                            GetModernFormResponseIfExist(wsResult.ResponseData, refer, onInternalSaveOfflineTaskDone);
                            return;
                        }
                        // The save only continues from this completion callback, and no failure
                        // callback is passed here. Lookup progress is scaled into the 0.9 to 1.0
                        // band.
                        Mvx.IoCProvider.Resolve<IOfflineLookupManager>().UpdateLookupTables(formId, wrDc.ResumeId, progress => progressAction?.Invoke(0.9 + (progress * LookupDownloadProgressRatio)), () =>
                        {
                            GetModernFormResponseIfExist(wsResult.ResponseData, refer, onInternalSaveOfflineTaskDone);
                        });
                    });

                    query.Send();
                }
                else
                {
                    InternalSaveOfflineTaskEntity(wrDc, formServerUrl, result, null, doneAction, null, signature);
                }
            }, failAction, progress =>
            {
                // Guards the division below: when TotalFiles is zero, progress is reported as 0
                // instead of dividing by zero.
                if (progress.TotalFiles == 0)
                {
                    progressAction?.Invoke(0);
                    return;
                }
                progressAction?.Invoke(progress.DownloadedFiles * 0.9 / progress.TotalFiles);
            }, forceRefresh: true);
        }

        /// <summary>
        /// For a business process, the metadata query runs before the download, because the file
        /// request needs the starting form's Id from the response. bpDc.Id.Value throws when Id is
        /// null.
        /// </summary>
        public void MakeOffline(BusinessProcessDC bpDc, string formServerUrl, SignatureDC signature, Action doneAction, Action<Error> failAction, Action<double> progressAction = null)
        {
            formServerUrl = formServerUrl ?? BaseWebService.FormsServerUri.ToString();

            var query = new GetStartingFormWS()
            {
                BusinessProcessId = bpDc.Id.Value,
                FormFields = "all",
                Fields = "all",
                FieldFields = "all",
                FieldRules = "all",
                LookupRules = "all",
                LookupRuleFields = "all"
            };

            // A query error ends the chain before any request is created, so nothing is registered
            // for cancelling.
            query.AddResponseCallback(wsResult =>
            {
                if (wsResult.HasError)
                {
                    failAction?.Invoke(wsResult.Error);
                    return;
                }

                // The request is created and registered only inside this callback, so a
                // CancelMakeOffline call made before the response arrives finds no request to
                // cancel.
                var request = CreateFileCacheRequest(bpDc, formServerUrl, wsResult.ResponseData.Id);
                string refer = ((GetFormResourceWS)request.HttpRequest).BuildServerUri().ToString();

                // Lookup rules are saved after the file download has succeeded, using the form Id
                // from the metadata response.
                Mvx.IoCProvider.Resolve<IFileCacheManager>().RequestFile(request, result =>
                {
                    //order is important here.
                    //we should still return back the file cache result, even lookup rule queries fail. 

                    if (wsResult.ResponseData.LookUpRulesList != null)
                    {
                        // We need also to store lookup rules into separate file for injection
                        Mvx.IoCProvider.Resolve<IOfflineLookupManager>().SaveLookupRules(formServerUrl, wsResult.ResponseData.Id.Value, wsResult.ResponseData.LookUpRulesList);
                    }

                    // Plain forms get only the file path, not the whole result, because their save
                    // creates no instance and needs no attachment list.
                    Action<string> onInternalSaveOfflineFormDone = modernForm =>
                    {
                        InternalSaveOfflineFormEntity(bpDc, formServerUrl, result.Path, wsResult.ResponseData, doneAction, modernForm, signature);
                    };
                    // Same shortcut as for tasks: with no rules, progress is set to 1 and the
                    // lookup-table download is skipped.
                    if (wsResult.ResponseData.LookUpRulesList == null || wsResult.ResponseData.LookUpRulesList.Count == 0)
                    {
                        progressAction?.Invoke(1);
                        GetModernFormResponseIfExist(wsResult.ResponseData, refer, onInternalSaveOfflineFormDone);
                        return;
                    }

                    // No resume id is passed, because a starting form has no worker resume.
                    Mvx.IoCProvider.Resolve<IOfflineLookupManager>().UpdateLookupTables(wsResult.ResponseData.Id.Value, null, progress => progressAction?.Invoke(0.9 + (progress * LookupDownloadProgressRatio)), () =>
                    {
                        GetModernFormResponseIfExist(wsResult.ResponseData, refer, onInternalSaveOfflineFormDone);
                    });
                }, failAction, progress =>
                {
                    if (progress.TotalFiles == 0)
                    {
                        progressAction?.Invoke(0);
                        return;
                    }
                    progressAction?.Invoke(progress.DownloadedFiles * 0.9 / progress.TotalFiles);
                }, forceRefresh: true);
            });

            query.Send();
        }

        /// <summary>
        /// Drafts follow the business-process order, querying the starting form by the draft's
        /// BusinessProcessId. Unlike the other two overloads, it passes formServerUrl on without
        /// replacing a null.
        /// </summary>
        public void MakeOffline(DraftDC dftDc, string formServerUrl, SignatureDC signature, Action doneAction, Action<Error> failAction, Action<double> progressAction = null)
        {
            var query = new GetStartingFormWS()
            {
                BusinessProcessId = dftDc.BusinessProcessId,
                FormFields = "all",
                Fields = "all",
                FieldFields = "all",
                FieldRules = "all",
                LookupRules = "all",
                LookupRuleFields = "all"
            };

            query.AddResponseCallback(wsResult =>
            {
                if (wsResult.HasError)
                {
                    failAction?.Invoke(wsResult.Error);
                    return;
                }

                // The draft request's resource path depends on whether the draft carries a
                // WorkerResume (see the DraftDC CreateFileCacheRequest).
                var request = CreateFileCacheRequest(dftDc, formServerUrl, wsResult.ResponseData.Id);
                string refer = ((GetFormResourceWS)request.HttpRequest).BuildServerUri().ToString();

                Mvx.IoCProvider.Resolve<IFileCacheManager>().RequestFile(request, result =>
                {
                    //order is important here.
                    //we should still return back the file cache result, even lookup rule queries fail. 

                    if (wsResult.ResponseData.LookUpRulesList != null)
                    {
                        // We need also to store lookup rules into separate file for injection
                        Mvx.IoCProvider.Resolve<IOfflineLookupManager>().SaveLookupRules(formServerUrl, wsResult.ResponseData.Id.Value, wsResult.ResponseData.LookUpRulesList);
                    }

                    // The draft save takes the whole file result, because the new draft instance
                    // records result.Path and the download's attachments.
                    Action<string> onInternalSaveOfflineFormDone = modernForm =>
                    {
                        InternalSaveOfflineDraftFormEntity(dftDc, formServerUrl, result, wsResult.ResponseData, doneAction, modernForm, signature);
                    };
                    if (wsResult.ResponseData.LookUpRulesList == null || wsResult.ResponseData.LookUpRulesList.Count == 0)
                    {
                        progressAction?.Invoke(1);
                        GetModernFormResponseIfExist(wsResult.ResponseData, refer, onInternalSaveOfflineFormDone);
                        return;
                    }

                    // As with business processes, the lookup refresh passes no resume id.
                    Mvx.IoCProvider.Resolve<IOfflineLookupManager>().UpdateLookupTables(wsResult.ResponseData.Id.Value, null, progress => progressAction?.Invoke(0.9 + (progress * LookupDownloadProgressRatio)), () =>
                    {
                        GetModernFormResponseIfExist(wsResult.ResponseData, refer, onInternalSaveOfflineFormDone);
                    });
                }, failAction, progress =>
                {
                    if (progress.TotalFiles == 0)
                    {
                        progressAction?.Invoke(0);
                        return;
                    }
                    progressAction?.Invoke(progress.DownloadedFiles * 0.9 / progress.TotalFiles);
                }, forceRefresh: true);
            });

            query.Send();
        }

        /// <summary>
        /// Queues one theme image for rewriting to a local FileRouter URL. An empty logo or an
        /// inline data:image URI is skipped. For logo "https:\/\/h\/a.png" with logoId "42", the
        /// escaped form is detected, the pair (original, "FileRouter\/42") is added, and the
        /// escaping of the slash follows the original text so the later Replace still matches it.
        /// </summary>
        private void updateThemeImage(ThemeImageDC theme, ref List<Tuple<string, string>> replaceList, string suffix)
        {
            if (theme == null || string.IsNullOrEmpty(theme.logo))
            {
                return;
            }

            var image = theme.logo;
            // Detection runs on the raw text: a logo containing the escaped sequence
            // backslash-slash marks the JSON as escaped, and the slashes are unescaped only for
            // the data-URI test.
            var isEncoded = image.Contains("\\/");
            if (isEncoded)
            {
                image = image.Replace("\\/", "/");
            }

            if (image.ToLower().StartsWith("data:image"))
            {
                return;
            }

            var fileName = theme.logoId;
            // Without a logoId the file name is built from the suffix, for example
            // "tmp_image_lf_forms_fhLogo", so each of the four theme slots gets a distinct name.
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = "tmp_image_lf_forms_" + suffix;
            }

            var newUrl = "FileRouter" + (isEncoded ? "\\/" : "/") + fileName;

            replaceList.Add(new Tuple<string, string>(theme.logo, newUrl));
        }

        /// <summary>
        /// Rewrites theme image URLs in a modern-form payload so they point at FileRouter. It
        /// collects replacements from every settings entry's theme first and then applies them to
        /// the whole payload text, so each occurrence of an original URL anywhere in the payload is
        /// replaced. Any parse or shape error leaves the text exactly as received.
        /// </summary>
        protected string ProcessFileRouter(string content)
        {
            try
            {
                var JTokenContent = JToken.Parse(content);
                // jsonTemplate is re-parsed from its ToString() text, which works both when it
                // holds a JSON string and when it holds an embedded object.
                var JTokenJsonTemplate = JToken.Parse((JTokenContent["jsonTemplate"]).ToString());
                var settings = (JTokenJsonTemplate["settings"]).ToObject<Dictionary<string, FormCompSettingsDC>>();
                List<Tuple<string, string>> imagesReplaceList = new List<Tuple<string, string>>();
                // All four theme slots of every settings entry are inspected, and entries whose
                // theme is null are skipped.
                foreach (var item in settings.Values)
                {
                    if (item.theme != null)
                    {
                        updateThemeImage(item.theme.fwImage, ref imagesReplaceList, "fwImage");
                        updateThemeImage(item.theme.fhLogo, ref imagesReplaceList, "fhLogo");
                        updateThemeImage(item.theme.fhImage, ref imagesReplaceList, "fhImage");
                        updateThemeImage(item.theme.fbbImage, ref imagesReplaceList, "fbbImage");
                    }
                }
                // Replacement happens on the raw string rather than on the parsed tokens, which
                // keeps the payload's original formatting and escaping.
                foreach (var item in imagesReplaceList)
                {
                    content = content.Replace(item.Item1, item.Item2);
                }
            }
            catch (Exception)
            {

            }
            return content;
        }

        /// <summary>
        /// Passes the processed modern-form payload to doneAction when the form's FormType is
        /// "modern", compared case-insensitively. For other form types, and when the load fails,
        /// doneAction receives null. The callers' saves run from doneAction, so a failed modern
        /// load still saves the entity, just without a modern payload.
        /// </summary>
        private void GetModernFormResponseIfExist(FormDC form, string referer, Action<string> doneAction)
        {
            if (string.Equals(form.FormType, "modern", StringComparison.OrdinalIgnoreCase))
            {
                var forFlockWS = new ModernFormLoadWS()
                {
                    FormId = form.Id,
                    Referer = referer,
                    ShouldShowAlert = false
                };

                // The response callback is the single continuation point: both error and success
                // end in doneAction, so the save chain always carries on once a response arrives.
                forFlockWS.AddResponseCallback(res =>
                {
                    if (res.HasError)
                    {
                        doneAction(null);
                    }
                    else
                    {
                        doneAction(ProcessFileRouter(res.ResponseData));
                    }
                });

                forFlockWS.Send();
            }
            else
            {
                doneAction(null);
            }
        }

        /// <summary>
        /// Returns the request last registered for this URL and DC, or null when none was
        /// registered.
        /// </summary>
        private FileCacheRequest GetFileCacheRequest(object dc, string formServerUrl)
        {
            var key = new Tuple<string, object>(formServerUrl, dc);
            if (FileCacheRequestDictionary.ContainsKey(key))
            {
                return FileCacheRequestDictionary[key];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// An existing entry is overwritten, so a second MakeOffline for the same DC makes the
        /// newer request the one that gets cancelled.
        /// </summary>
        private void AddFileCacheRequest(object dc, string formServerUrl, FileCacheRequest request)
        {
            var key = new Tuple<string, object>(formServerUrl, dc);
            if (FileCacheRequestDictionary.ContainsKey(key))
            {
                FileCacheRequestDictionary[key] = request;
            }
            else
            {
                FileCacheRequestDictionary.Add(key, request);
            }
        }

        /// <summary>
        /// The request found for this task is handed to the file cache manager, and a DC with no
        /// registered request passes null.
        /// </summary>
        public void CancelMakeOffline(WorkerResumeDC wrDc, string formServerUrl)
        {
            var request = GetFileCacheRequest(wrDc, formServerUrl);
            Mvx.IoCProvider.Resolve<IFileCacheManager>().CancelRequest(request);
        }

        /// <summary>
        /// Same lookup and cancel, for a business-process download.
        /// </summary>
        public void CancelMakeOffline(BusinessProcessDC bpDc, string formServerUrl)
        {
            var request = GetFileCacheRequest(bpDc, formServerUrl);
            Mvx.IoCProvider.Resolve<IFileCacheManager>().CancelRequest(request);
        }

        /// <summary>
        /// Same lookup and cancel, for a draft download.
        /// </summary>
        public void CancelMakeOffline(DraftDC draftDC, string formServerUrl)
        {
            var request = GetFileCacheRequest(draftDC, formServerUrl);
            Mvx.IoCProvider.Resolve<IFileCacheManager>().CancelRequest(request);
        }

        public event EventHandler<OfflineTaskEntity> OfflineTaskAdded;

        /// <summary>
        /// Saves a downloaded task and creates its single offline instance. A non-expired task
        /// already stored for the same resume id is removed first, instances included. The new
        /// entity is then saved, cached and given lookup-table references, and a TaskInstanceEntity
        /// carrying the download's attachments is stored. Listeners are told through the refresh
        /// message, then OfflineTaskAdded, then doneAction.
        /// </summary>
        private void InternalSaveOfflineTaskEntity(WorkerResumeDC wrDc, string formServerUrl, FileCacheManager.Result result, FormDC formDC, Action doneAction, string modernFormLoadResponse, SignatureDC signature)
        {
            var prev = GetOfflineTask(wrDc.ResumeId, formServerUrl);
            if (prev != null)
            {
                // Remove the previous old one, wait for the callback to trigger page reload
                lock (this)
                {
                    // Files are kept when the old task lives at the same path as the new download,
                    // because deleting them would remove the files just fetched.
                    InternalRemoveForm(prev, removeInstances: true, keepFiles: prev.Location == result.Path);
                }
            }

            // If it is new, save to db
            var model = new OfflineTaskEntity(formServerUrl, wrDc)
            {
                CreateTime = DateTime.UtcNow,
                Location = result.Path,
                FormId = formDC?.Id ?? default,
                JsonForm = formDC == null ? null : JsonConvert.SerializeObject(formDC),
                ModernFormLoadApiResponse = modernFormLoadResponse
            };

            // The row is written before the cache update, so the cache and the listing refresh
            // below see the stored entity.
            _offlineTaskRepository.SaveEntity(model);

            // Update cache
            lock (this)
            {
                if (!_offlineFormGroupCache.ContainsKey(model.FormsServerUrl))
                {
                    _offlineFormGroupCache.Add(model.FormsServerUrl, new List<OfflineFormEntity>());
                }

                // WorkerResume and Form are read back from the JSON just stored, so the cached
                // object matches what ReloadFromDatabase would build. From here on wrDc refers to
                // the deserialized copy.
                wrDc = JsonConvert.DeserializeObject<WorkerResumeDC>(model.WorkerResumeData);
                model.WorkerResume = wrDc;
                formDC = string.IsNullOrWhiteSpace(model.JsonForm) ? null : JsonConvert.DeserializeObject<FormDC>(model.JsonForm);
                model.Form = formDC;
                model.Signature = signature;
                _offlineFormGroupCache[model.FormsServerUrl].Add(model);
                _offlineFormCache[model.Id] = model;

            }

            // Adds one reference per distinct external database used by the form's lookup rules.
            // InternalRemoveForm releases the same ids when the entity is removed.
            if (model.Form != null)
            {
                var externalDatabaseIds = GetExternalDatabaseIds(model.Form);
                Mvx.IoCProvider.Resolve<IOfflineLookupManager>().IncrementLookupTableReference(model.FormsServerUrl, externalDatabaseIds);
            }

            var inst = TaskInstanceEntity.Create(model.Id);
            // Attachments collected by the form download operation become the instance's file
            // list, so a later removal can delete them.
            if (result.RelatedOperation is FormDownloadOperation operation)
            {
                inst.Files.AddRange(operation.Attachments);
            }
            // The draft id and the current user's Sid let GetOfflineFormInstanceFromDraftId and
            // the draft save match this instance later.
            inst.DraftId = wrDc.DraftId;
            inst.FormUserSid = Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.Sid;

            // Starting LastSyncDateOffline at the creation date means ShouldKeepDeprecatedInstance
            // counts the instance as changed only once LastModified is later than this moment.
            inst.LastSyncDateOffline = inst.CreateDate;

            // The file list is stored before the instance is saved and cached, so a reload
            // restores the same attachments.
            inst.StoreFileList();

            SaveOfflineFormInstance(inst);

            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new OfflineFormInstanceListingRefreshMessage(this));
            OfflineTaskAdded?.Invoke(this, model);

            doneAction?.Invoke();
        }

        public event EventHandler<OfflineFormEntity> OfflineFormAdded;

        /// <summary>
        /// Saves a downloaded business process. If a plain form for the same process already
        /// exists, the form metadata decides between two paths. When the server form is newer or
        /// different, the old copy is marked Expired and left in place with its instances.
        /// Otherwise the new entity replaces the old one in place and takes over its Id and
        /// instances. For example, an old CreateTime of 10:00 UTC against DateUpdated 11:00 expires
        /// the old copy, while DateUpdated 09:00 with the same FormId reuses it.
        /// </summary>
        private void InternalSaveOfflineFormEntity(BusinessProcessDC bpDc, string formServerUrl, string path, FormDC formDC, Action doneAction, string modernFormLoadResponse, SignatureDC signature)
        {
            var prev = GetOfflineForm(bpDc.Id.Value, formServerUrl);
            bool shouldKeepExistingInstances = false;
            if (prev != null)
            {
                // A missing form or DateUpdated also counts as outdated, as does a FormId that
                // differs from the stored one.
                if (formDC?.DateUpdated == null || prev.CreateTime.ToUniversalTime() < formDC.DateUpdated.Value || prev.FormId != formDC.Id)
                {
                    // An expired copy stays in the caches with its instances, so pending
                    // submissions remain reachable. GetOfflineForm and HasOfflineData skip it, so
                    // the new entity becomes the one they return.
                    prev.Expired = true;
                    _offlineFormRepository.SaveEntity(prev);
                }
                else
                {
                    shouldKeepExistingInstances = true;

                    // The old entity's row, cache entries and lookup references are dropped, but
                    // its instances survive. Files are kept when the new download reuses the same
                    // path.
                    lock (this)
                    {
                        // Remove the old one from cache table, prepare for the new one to be added back
                        InternalRemoveForm(prev, removeInstances: false, keepFiles: path == prev.Location);
                    }
                }
            }

            var model = new OfflineFormEntity(formServerUrl, bpDc.Id.Value)
            {
                BusinessProcessData = JsonConvert.SerializeObject(bpDc),
                CreateTime = DateTime.UtcNow,
                Location = path,
                FormId = formDC?.Id ?? default,
                JsonForm = formDC == null ? null : JsonConvert.SerializeObject(formDC),
                ModernFormLoadApiResponse = modernFormLoadResponse,
                Signature = signature
            };

            // If this is only a update, don't need to remove instances, reuse the old stuff
            if (shouldKeepExistingInstances)
            {
                // Taking over the old Id means the instances' OfflineFormId still points at this
                // entity after it is saved.
                model.Id = prev.Id;
                model.Instances = prev.Instances;
                model.UpdateInstanceCount();
            }

            // Unlike tasks, the signature is part of the initializer here, so it is set before the
            // row is written.
            _offlineFormRepository.SaveEntity(model);

            lock (this)
            {
                if (!_offlineFormGroupCache.ContainsKey(model.FormsServerUrl))
                {
                    _offlineFormGroupCache.Add(model.FormsServerUrl, new List<OfflineFormEntity>());
                }

                // BusinessProcess and Form are read back from the stored JSON, so the cached
                // entity looks the same as one loaded by ReloadFromDatabase.
                bpDc = JsonConvert.DeserializeObject<BusinessProcessDC>(model.BusinessProcessData);
                model.BusinessProcess = bpDc;
                formDC = string.IsNullOrWhiteSpace(model.JsonForm) ? null : JsonConvert.DeserializeObject<FormDC>(model.JsonForm);
                model.Form = formDC;
                _offlineFormGroupCache[model.FormsServerUrl].Add(model);
                _offlineFormCache[model.Id] = model;
            }

            // In the in-place path, the InternalRemoveForm call above has already released these
            // ids, so this increment restores the balance for the replacement entity.
            if(model.Form != null)
            {
                var externalDatabaseIds = GetExternalDatabaseIds(model.Form);
                Mvx.IoCProvider.Resolve<IOfflineLookupManager>().IncrementLookupTableReference(model.FormsServerUrl, externalDatabaseIds);
            }

            // No instance is created for a plain form, and only the OfflineFormAdded event is
            // raised before doneAction.
            OfflineFormAdded?.Invoke(this, model);
            doneAction?.Invoke();
        }

        /// <summary>
        /// Saves a downloaded draft. It first removes any earlier offline copy of the same draft,
        /// with its instances. It then saves and caches the new entity, removes an existing
        /// instance for the same draft id and user, and stores a fresh DraftFormInstanceEntity that
        /// records where the files are, the server creation date and the draft's name.
        /// </summary>
        private void InternalSaveOfflineDraftFormEntity(DraftDC draftDC, string formServerUrl, FileCacheManager.Result result, FormDC formDC, Action doneAction, string modernFormLoadResponse, SignatureDC signature)
        {
            var prevForm = GetOfflineDraftForm(draftDC.Id, formServerUrl);
            if (prevForm != null)
            {
                lock (this)
                {
                    // Files are kept when the previous copy sits at the same path as the new
                    // download.
                    InternalRemoveForm(prevForm, removeInstances: true, keepFiles: prevForm.Location == result.Path);
                }
            }

            // If it is new, save to db
            var model = new OfflineDraftFormEntity(formServerUrl, draftDC)
            {
                DraftData = JsonConvert.SerializeObject(draftDC),
                CreateTime = DateTime.UtcNow,
                Location = result.Path,
                FormId = formDC?.Id ?? default,
                JsonForm = formDC == null ? null : JsonConvert.SerializeObject(formDC),
                ModernFormLoadApiResponse = modernFormLoadResponse,
                Signature = signature
            };

            // The draft entity is written before the cache update, the same order as the other
            // saves.
            _offlineDraftFormRepository.SaveEntity(model);

            // Update cache
            lock (this)
            {
                if (!_offlineFormGroupCache.ContainsKey(model.FormsServerUrl))
                {
                    _offlineFormGroupCache.Add(model.FormsServerUrl, new List<OfflineFormEntity>());
                }
                // Draft and Form are rebuilt from the stored JSON, matching how ReloadFromDatabase
                // fills a cached draft.
                model.Draft = JsonConvert.DeserializeObject<DraftDC>(model.DraftData);
                model.Form = string.IsNullOrWhiteSpace(model.JsonForm) ? null : JsonConvert.DeserializeObject<FormDC>(model.JsonForm);
                _offlineFormGroupCache[model.FormsServerUrl].Add(model);
                _offlineFormCache[model.Id] = model;
            }

            // Delete the previous saved draft too, if any
            var previousDraft = GetAllOfflineFormInstances().FirstOrDefault(ins => ins.DraftId == draftDC.Id && ins.FormUserSid == Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.Sid);
            // The earlier instance is found among all cached instances of any kind, matched on
            // DraftId and the current user's Sid, so an instance stored under another entity type
            // can be removed here too.
            if (previousDraft != null)
            {
                lock (this)
                {
                    // Files are kept when the earlier instance points at the path the new download
                    // wrote to.
                    InternalRemoveFormInstance(previousDraft, keepFiles: previousDraft.Location == result.Path);
                }
            }

            // The instance links to the new entity's Id, which is why it is created only after the
            // entity has been saved and cached.
            var inst = DraftFormInstanceEntity.Create(model.Id);
            // LastSyncDateOffline records when the local copy was taken, while LastSyncDateOnline
            // takes the server's creation date of the draft.
            inst.LastSyncDateOffline = DateTime.UtcNow;
            inst.LastSyncDateOnline = draftDC.DateCreated;
            inst.Location = result.Path;
            inst.DraftId = draftDC.Id;
            inst.DisplayName = draftDC.DraftName;
            inst.FormUserSid = Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.Sid;
            if (result.RelatedOperation is FormDownloadOperation operation)
            {
                inst.Files.AddRange(operation.Attachments);
            }

            // The file list is stored before the instance is saved, so a reload restores the same
            // attachments.
            inst.StoreFileList();

            SaveOfflineFormInstance(inst);

            // Drafts raise no added event; listeners learn of the new instance through this
            // refresh message and OnOfflineFormInstanceAdd.
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new OfflineFormInstanceListingRefreshMessage(this));

            doneAction?.Invoke();
        }

        /// <summary>
        /// Clean the offline and delete the record
        /// </summary>
        public void RemoveOffline(int offlineFormId)
        {
            // Delegates to InternalRemoveFormFromSync, which may only mark the entity expired
            // instead of deleting it. An unknown id changes nothing, but the counts are still
            // recomputed.
            lock (this)
            {
                if (_offlineFormCache.ContainsKey(offlineFormId))
                {
                    var form = _offlineFormCache[offlineFormId];
                    InternalRemoveFormFromSync(form);

                    // We don't worry about cancel ongoing completion action, since the page will be reloaded anyway
                }
            }

            UpdateOfflineTaskCount();
        }

        /// <summary>
        /// Clean the offline form so we can start the process
        /// </summary>
        public void RemoveOfflineFromStartProcess(int offlineFormId)
        {
            // Unlike RemoveOffline, this path always removes the entity fully, including its
            // instances and files, whatever state those instances are in.
            lock (this)
            {
                if (_offlineFormCache.ContainsKey(offlineFormId))
                {
                    var form = _offlineFormCache[offlineFormId];
                    InternalRemoveForm(form);
                }
            }

            UpdateOfflineTaskCount();
        }

        private bool IsOfflineFormEntityHasOnlineDraft(int offlineFormId)
        {
            var draftInstances = new OfflineFormInstanceRepository().GetEntities();
            var matched = draftInstances.FirstOrDefault(instance => instance.OfflineFormId == offlineFormId && instance.Location != null);
            return matched != null;
        }

        /// <summary>
        /// Clean the offline instance and delete it, in addition, cancel all related operation and notify relevant listener that the instance is removed
        /// </summary>
        public void RemoveFormInstance(int instanceId)
        {
            // Any running upload for the instance is cancelled and unregistered before its data is
            // deleted, so its completion handler finds no registry entry.
            lock (_uploadingOperations)
            {
                // Cancel the operation
                if (_uploadingOperations.ContainsKey(instanceId))
                {
                    _uploadingOperations[instanceId].Cancel(true);
                    _uploadingOperations.Remove(instanceId);
                }
            }

            // Deletes the instance and then detaches it from its parent entity, which
            // InternalRemoveFormInstance does not do itself.
            lock (this)
            {
                if (_offlineFormInstanceCache.ContainsKey(instanceId))
                {
                    var instance = _offlineFormInstanceCache[instanceId];

                    InternalRemoveFormInstance(instance);

                    // Update the cache table
                    if (_offlineFormCache.ContainsKey(instance.OfflineFormId))
                    {
                        _offlineFormCache[instance.OfflineFormId].Instances.Remove(instance);
                        _offlineFormCache[instance.OfflineFormId].UpdateInstanceCount();

                        // A task entity is removed together with its instance, whatever its other
                        // contents. A form or draft is removed only once it is expired and has no
                        // instances left. For example, submitting the last instance of an expired
                        // process deletes the process too.
                        if (_offlineFormCache[instance.OfflineFormId] is OfflineTaskEntity || (_offlineFormCache[instance.OfflineFormId].Expired && _offlineFormCache[instance.OfflineFormId].InstanceCount == 0))
                        {
                            InternalRemoveForm(_offlineFormCache[instance.OfflineFormId]);
                        }
                    }
                }
            }

            // Counts are recomputed outside both locks, after the caches have settled.
            UpdateOfflineTaskCount();
        }

        public event EventHandler<OfflineFormEntity> OfflineFormRemoved;
        public event EventHandler<OfflineTaskEntity> OfflineTaskRemoved;
        public event EventHandler<OfflineDraftFormEntity> OfflineDraftFormRemoved;

        public event EventHandler<FormInstanceEntity> OfflineFormInstanceRemoved;

        /// <summary>
        /// Internal used to remove, everything should be removed
        /// </summary>
        /// <param name="form"></param>
        private void InternalRemoveForm(OfflineFormEntity form, bool removeInstances = true, bool keepFiles = false)
        {
            if (removeInstances)
            {
                foreach (var inst in form.Instances)
                {
                    InternalRemoveFormInstance(inst, keepFiles);
                }
                // The list is cleared after the loop, because removing items during the foreach
                // would break the enumeration.
                form.Instances.Clear();
            }

            if (_offlineFormCache.ContainsKey(form.Id))
            {
                _offlineFormCache.Remove(form.Id);
            }

            if (_offlineFormGroupCache.ContainsKey(form.FormsServerUrl) && _offlineFormGroupCache[form.FormsServerUrl].Contains(form))
            {
                _offlineFormGroupCache[form.FormsServerUrl].Remove(form);
                // An empty group is dropped, so a ContainsKey hit always means the URL has at
                // least one cached entity.
                if (_offlineFormGroupCache[form.FormsServerUrl].Count == 0)
                {
                    _offlineFormGroupCache.Remove(form.FormsServerUrl);
                }
            }


            // Runtime-type checks pick both the repository and the event, with the derived task
            // and draft types tested before the plain form case.
            if (form is OfflineTaskEntity)
            {
                _offlineTaskRepository.DeleteEntity(form.Id);
                OfflineTaskRemoved?.Invoke(this, form as OfflineTaskEntity);
            }
            else if (form is OfflineDraftFormEntity)
            {
                _offlineDraftFormRepository.DeleteEntity(form.Id);
                OfflineDraftFormRemoved?.Invoke(this, form as OfflineDraftFormEntity);
            }
            else
            {
                _offlineFormRepository.DeleteEntity(form.Id);
                OfflineFormRemoved?.Invoke(this, form);
            }

            // Files are kept when a replacement download wrote to the same location.
            if (!keepFiles)
            {
                Mvx.IoCProvider.Resolve<IFileCacheManager>().RemoveFileAtLocation(form.Location, true);
            }

            // Releases the lookup-table references taken when the entity was saved, using the same
            // id list built from the form's lookup rules.
            if(form.Form != null)
            {
                var externalDatabaseIds = GetExternalDatabaseIds(form.Form);
                Mvx.IoCProvider.Resolve<IOfflineLookupManager>().DecrementLookupTableReference(form.FormsServerUrl, externalDatabaseIds);
            }
        }

        /// <summary>
        /// Decides how much of an entity that left the server can be removed. A task or draft that
        /// has an instance edited since its last sync is kept and marked expired. A plain form is
        /// kept, expired and hidden whenever it has any instances at all. Anything else is removed
        /// completely.
        /// </summary>
        private void InternalRemoveFormFromSync(OfflineFormEntity form) {
            if (form is OfflineTaskEntity) {
                bool anyIsStillDeprecatedInstances = form.Instances.Any(i => ShouldKeepDeprecatedInstance(i));
                if (anyIsStillDeprecatedInstances) {
                    form.Expired = true;
                    _offlineTaskRepository.SaveEntity(form as OfflineTaskEntity);
                }
                else {
                    InternalRemoveForm(form);
                }
            }
            else if (form is OfflineDraftFormEntity) {
                bool anyIsStillDeprecatedInstances = form.Instances.Any(i =>ShouldKeepDeprecatedInstance(i));
                if (anyIsStillDeprecatedInstances) {
                    form.Expired = true;
                    _offlineDraftFormRepository.SaveEntity(form as OfflineDraftFormEntity);
                }
                else {
                    InternalRemoveForm(form);
                }
            }
            else {
                if (form.Instances.Count > 0) {
                    form.Expired = true;
                    form.Hidden = true;
                    _offlineFormRepository.SaveEntity(form);
                }
                else {
                    InternalRemoveForm(form);
                }
            }
        }

        private void MarkAsDeprecated(OfflineFormEntity form) {
            if (_offlineFormGroupCache.ContainsKey(form.FormsServerUrl) && _offlineFormGroupCache[form.FormsServerUrl].Contains(form)) {
                _offlineFormGroupCache[form.FormsServerUrl].Remove(form);
                if (_offlineFormGroupCache[form.FormsServerUrl].Count == 0) {
                    _offlineFormGroupCache.Remove(form.FormsServerUrl);
                }
                _offlineFormGroupCache[form.FormsServerUrl].Add(form);
            }
            _offlineFormRepository.SaveEntity(form as OfflineTaskEntity);
        }

        /// <summary>
        /// True only when both dates exist and the instance was modified after its last offline
        /// sync. For example, LastModified 14:00 with LastSyncDateOffline 12:00 gives true, equal
        /// times give false, and a missing date gives false.
        /// </summary>
        public bool ShouldKeepDeprecatedInstance(FormInstanceEntity instance) {
            DateTime? processLastUpdated = instance.LastModified;
            DateTime? lastSyncOffline = instance.LastSyncDateOffline;
            if (processLastUpdated == null || lastSyncOffline == null) {
                return false;
            }
            bool shouldKeep = processLastUpdated > lastSyncOffline;
            return shouldKeep;
        }

        /// <summary>
        /// Deletes one instance: its attachment files (unless keepFiles is set), its repository row
        /// and its cache entry. It does not touch the parent's Instances list. lock(this) is
        /// re-entrant for the same thread, so callers that already hold it can call this safely.
        /// </summary>
        private void InternalRemoveFormInstance(FormInstanceEntity instance, bool keepFiles = false)
        {
            // The log entry is written only when a logger is registered and a server URL is known,
            // because the server URL is part of every log call.
            if (Mvx.IoCProvider.CanResolve<INLogUtil>() && !string.IsNullOrEmpty(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl))
            {
                Mvx.IoCProvider.Resolve<INLogUtil>().Info(string.Format("[[Offline instance internal removed]] : {0}", instance.Id), Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl);
            }

            lock (this)
            {
                // Load then remove the file list
                instance.LoadFileList();
                if (!keepFiles)
                {
                    foreach (var file in instance.Files)
                    {
                        Mvx.IoCProvider.Resolve<IFileCacheManager>().RemoveFileAtLocation(file.LocalLocation, true);
                    }
                }

                // The derived instance types are checked before falling back to the plain form
                // instance repository.
                if (instance is TaskInstanceEntity)
                {
                    _offlineTaskInstanceRepository.DeleteEntity(instance.Id);
                    
                } else if (instance is DraftFormInstanceEntity)
                {
                    _offlineDraftFormInstanceRepository.DeleteEntity(instance.Id);
                }
                else
                {
                    _offlineFormInstanceRepository.DeleteEntity(instance.Id);
                }
                _offlineFormInstanceCache.Remove(instance.Id);

                // Both the manager-level event and the instance's own removal notification fire
                // while the lock is still held.
                OfflineFormInstanceRemoved?.Invoke(this, instance);
                instance.FireRemoved();
            }
        }

        /// <summary>
        /// Lists the distinct external database ids used by the form's lookup rules, skipping rules
        /// without one. For rules pointing at databases 5, 5 and 8 plus one rule with none, the
        /// result is [5, 8]. A null form or rule list gives an empty list.
        /// </summary>
        private List<int> GetExternalDatabaseIds(FormDC form)
        {
            List<int> externalDatabaseIds = new List<int>();
            if (form?.LookUpRulesList != null)
            {
                externalDatabaseIds.AddRange(form.LookUpRulesList.Where(r => (r.ExternalDatabase != null)).Select((LookupRuleDC rule) => rule.ExternalDatabase.Id).Distinct());
            }
            return externalDatabaseIds;
        }

        /// <summary>
        /// Whether there is any offline form available for this bp
        /// </summary>
        public bool HasOfflineData(int bpId, string formServerUrl = null)
        {
            // Tasks and expired entities are excluded, but draft entities for the same process are
            // not, unlike GetOfflineForm.
            formServerUrl = formServerUrl ?? BaseWebService.FormsServerUri.ToString();

            lock (this)
            {
                return _offlineFormGroupCache.ContainsKey(formServerUrl) && _offlineFormGroupCache[formServerUrl].Any(entity => entity.BusinessProcessId == bpId && !entity.Expired && !(entity is OfflineTaskEntity));
            }
        }

        #region Forms Repo
        /// <summary>
        /// Retrieve a cached offline form entity
        /// </summary>
        public OfflineFormEntity GetOfflineForm(int offlineFormId)
        {
            // Returns any cached kind of entity, or null when the id is not cached.
            lock (this)
            {
                if (_offlineFormCache.ContainsKey(offlineFormId))
                {
                    return _offlineFormCache[offlineFormId];
                }
                return null;
            }
        }

        /// <summary>
        /// Retrieve a cached offline form entity
        /// </summary>
        public OfflineFormEntity GetOfflineForm(int bpId, string formServerUrl)
        {
            // Returns the first non-expired plain form for the process. Expired copies kept by
            // InternalSaveOfflineFormEntity are skipped, so the current download is the one found.
            formServerUrl = formServerUrl ?? BaseWebService.FormsServerUri.ToString();

            lock (this)
            {
                if (_offlineFormGroupCache.ContainsKey(formServerUrl))
                {
                    return _offlineFormGroupCache[formServerUrl].FirstOrDefault(entity => entity.BusinessProcessId == bpId && !entity.Expired && !(entity is OfflineTaskEntity) && !(entity is OfflineDraftFormEntity));
                }

                return null;
            }
        }

        /// <summary>
        /// Retrieve a cached offline Task entity
        /// </summary>
        public OfflineFormEntity GetOfflineTask(string workerResumeId, string formServerUrl, bool ignoreExpired = true)
        {
            // With ignoreExpired left true, expired tasks are skipped. Passing false returns
            // expired ones too. The result is typed as the base entity class.
            formServerUrl = formServerUrl ?? BaseWebService.FormsServerUri.ToString();

            lock (this)
            {
                if (_offlineFormGroupCache.ContainsKey(formServerUrl))
                {
                    return _offlineFormGroupCache[formServerUrl].OfType<OfflineTaskEntity>().FirstOrDefault(entity => entity.WorkerResumeId == workerResumeId && !(entity.Expired && ignoreExpired));
                }

                return null;
            }
        }

        /// <summary>
        /// Retrieve a cached offline draftForm entity
        /// </summary>
        public OfflineDraftFormEntity GetOfflineDraftForm(int draftId, string formServerUrl)
        {
            // Drafts are matched on the deserialized Draft's Id, and no expiry filter is applied.
            formServerUrl = formServerUrl ?? BaseWebService.FormsServerUri.ToString();

            lock (this)
            {
                if (_offlineFormGroupCache.ContainsKey(formServerUrl))
                {
                    return _offlineFormGroupCache[formServerUrl].OfType<OfflineDraftFormEntity>().FirstOrDefault(entity => entity.Draft.Id == draftId);
                }

                return null;
            }
        }

        /// <summary>
        /// Retrieve a list of cached offline form entities
        /// </summary>
        public List<OfflineFormEntity> GetOfflineForms(bool showAll, string formsServerFilter = "")
        {
            // Plain forms only: tasks and drafts are filtered out.
            return GetOfflineFormEntities(entity => !(entity is OfflineTaskEntity) && !(entity is OfflineDraftFormEntity), showAll, formsServerFilter);
        }

        public List<OfflineTaskEntity> GetOfflineTasks(bool showAll, string formsServerFilter = "")
        {
            // The predicate admits only task entities, so each cast in the loop below yields a
            // task.
            var taskEntities = GetOfflineFormEntities(entity => entity is OfflineTaskEntity, showAll, formsServerFilter);
            List<OfflineTaskEntity> tasks = new List<OfflineTaskEntity>();
            foreach (var entity in taskEntities)
            {
                tasks.Add(entity as OfflineTaskEntity);
            }
            return tasks;
        }

        /// <summary>
        /// Retrieve a list of cached offline form entities
        /// </summary>
        public List<OfflineFormEntity> GetOfflineFormEntities(Predicate<OfflineFormEntity> filter, bool showAll, string formsServerFilter = "")
        {
            // With showAll set, every URL group is read and the URL filter is ignored. Otherwise a
            // blank filter means the current forms server, and only that group is read, matched
            // case-insensitively. A null predicate returns every entity in scope. The result is a
            // new list, but the entities in it are the cached objects.
            if (!showAll)
            {
                if (string.IsNullOrWhiteSpace(formsServerFilter))
                {
                    formsServerFilter = BaseWebService.FormsServerUri.ToString();
                }
            }

            lock (this)
            {
                List<OfflineFormEntity> matchedFormList = new List<OfflineFormEntity>();

                if (!showAll)
                {
                    if (_offlineFormGroupCache.ContainsKey(formsServerFilter))
                    {
                        if (filter == null)
                        {
                            matchedFormList.AddRange(_offlineFormGroupCache[formsServerFilter]);
                        }
                        else
                        {
                            matchedFormList.AddRange(_offlineFormGroupCache[formsServerFilter].Where(entity => filter(entity)));
                        }
                    }
                }
                else
                {
                    foreach (var formGroup in _offlineFormGroupCache.Values)
                    {
                        if (filter == null)
                        {
                            matchedFormList.AddRange(formGroup);
                        }
                        else
                        {
                            matchedFormList.AddRange(formGroup.Where(entity => filter(entity)));
                        }
                    }
                }
                return matchedFormList;
            }
        }
        #endregion

        #region Form Instance Repo
        /// <summary>
        /// Retrieve a cached offline form instance entity
        /// </summary>
        public FormInstanceEntity GetOfflineFormInstance(int instanceId)
        {
            // Returns null when the id is not cached.
            lock (this)
            {
                if (_offlineFormInstanceCache.ContainsKey(instanceId))
                {
                    return _offlineFormInstanceCache[instanceId];
                }
                return null;
            }
        }

        /// <summary>
        /// Retrieve a list of cached offline form instance entities
        /// </summary>
        public IEnumerable<FormInstanceEntity> GetAllOfflineFormInstances()
        {
            // The returned collection is the dictionary's own value view rather than a copy, and
            // callers enumerate it after the lock here has been released.
            lock (this)
            {
                return _offlineFormInstanceCache.Values;
            }
        }

        public event EventHandler<FormInstanceEntity> OnOfflineFormInstanceAdd;
        /// <summary>
        /// Cache a offline form instance entity
        /// </summary>
        public void SaveOfflineFormInstance(FormInstanceEntity instance)
        {
            // Writes the instance to the repository for its runtime type. It then replaces any
            // cached object with the same Id, swaps it into its parent's Instances list by Id,
            // refreshes the parent's count, recounts and raises OnOfflineFormInstanceAdd. If the
            // parent is not cached, the instance is cached but attached to nothing.
            if (instance is TaskInstanceEntity)
            {
                _offlineTaskInstanceRepository.SaveEntity(instance as TaskInstanceEntity);
            } else if (instance is DraftFormInstanceEntity)
            {
                _offlineDraftFormInstanceRepository.SaveEntity(instance as DraftFormInstanceEntity);
            }
            else
            {
                _offlineFormInstanceRepository.SaveEntity(instance);
            }

            lock (this)
            {
                // Removing before adding lets a new object replace an older one for the same Id
                // without Add throwing on a duplicate key.
                if (_offlineFormInstanceCache.ContainsKey(instance.Id))
                {
                    _offlineFormInstanceCache.Remove(instance.Id);
                }

                _offlineFormInstanceCache.Add(instance.Id, instance);

                if (_offlineFormCache.ContainsKey(instance.OfflineFormId)) { 
                    // The existing entry is matched by Id rather than by reference, so a freshly
                    // loaded copy replaces the object the parent already held.
                    var inst =_offlineFormCache[instance.OfflineFormId].Instances.Find(i => i.Id == instance.Id);  

                    if (inst != null)
                    {
                        _offlineFormCache[instance.OfflineFormId].Instances.Remove(inst);
                    }

                    _offlineFormCache[instance.OfflineFormId].Instances.Add(instance);
                    _offlineFormCache[instance.OfflineFormId].UpdateInstanceCount();
                }
            }

            if (Mvx.IoCProvider.CanResolve<INLogUtil>() && !string.IsNullOrEmpty(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl))
            {
                Mvx.IoCProvider.Resolve<INLogUtil>().Info(string.Format("[[Offline instance internal saved]] : instance id {0}", instance.Id), Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl);
            }

            // Counts depend on each instance's Validated and status flags, so they are recomputed
            // on every save.
            UpdateOfflineTaskCount();

            OnOfflineFormInstanceAdd?.Invoke(this, instance);
        }
        #endregion

        #region File Cache

        /// <summary>
        /// Builds the download request for a task page. The page is addressed by instance ID and
        /// resume id with the header removed, the request is keyed by the hash of the ResumeId and
        /// typed as an offline task, and it is registered for cancellation.
        /// </summary>
        private FileCacheRequest CreateFileCacheRequest(WorkerResumeDC workerResume, string formServerUrl, int? formId)
        {
            var resourcePath = string.Format("form/avsubmission?instanceId={0}&routingResumeId={1}&RemoveHead=true", workerResume.Instance.ID, workerResume.ResumeId);
            var request = new FileCacheRequest(workerResume.ResumeId.GetHashCode(), FileCacheType.OfflineTask, formServerUrl)
            {
                HttpRequest = new GetFormResourceWS() { ResourceRelativePath = resourcePath, FormId = formId }
            };

            AddFileCacheRequest(workerResume, formServerUrl, request);
            return request;
        }

        /// <summary>
        /// Builds the download request for a process start page. The URI-escaped FriendlyName is
        /// used when present, and the numeric process Id otherwise. For example, "My Form" becomes
        /// "My%20Form".
        /// </summary>
        private FileCacheRequest CreateFileCacheRequest(BusinessProcessDC bpDc, string formServerUrl, int? formId)
        {
            var resourcePath = string.IsNullOrWhiteSpace(bpDc.FriendlyName) ?
                bpDc.Id.Value.ToString()
                : Uri.EscapeUriString(bpDc.FriendlyName);

            // Remove trailing slash
            string path = resourcePath.TrimEnd('/');
            // The process Id is the request key, typed as an offline form, and the request is
            // registered for cancellation before being returned.
            var request = new FileCacheRequest(bpDc.Id.Value, FileCacheType.OfflineForm, formServerUrl)
            {
                HttpRequest = new GetFormResourceWS() { ResourceRelativePath = resourcePath, FormId = formId }
            };

            AddFileCacheRequest(bpDc, formServerUrl, request);

            return request;
        }

        /// <summary>
        /// A draft without a worker resume is loaded through the resume page, for example FormId 7
        /// and Id 3 give "form/resume/7/3?hideHeader=true". A draft with a worker resume uses the
        /// task submission page built from the draft Id and that ResumeId.
        /// </summary>
        private FileCacheRequest CreateFileCacheRequest(DraftDC draft, string formServerUrl, int? formId)
        {
            string resourcePath = "";
            if (draft.WorkerResume == null)
            {
                resourcePath = string.Format("form/resume/{0}/{1}?hideHeader=true", draft.FormId, draft.Id);
            }
            else
            {
                resourcePath = string.Format("form/avsubmission?instanceId={0}&routingResumeId={1}&RemoveHead=true", draft.Id, draft.WorkerResume.ResumeId);
            }

            // Draft requests use the offline task cache type and are keyed by the hash of the
            // draft Id.
            var request = new FileCacheRequest(draft.Id.GetHashCode(), FileCacheType.OfflineTask, formServerUrl)
            {
                HttpRequest = new GetFormResourceWS() { ResourceRelativePath = resourcePath, FormId = formId }
            };

            AddFileCacheRequest(draft, formServerUrl, request);
            return request;
        }

        #endregion


        #region Uploader

        /// <summary>
        /// Running uploads keyed by instance Id. The dictionary is locked on itself, separately
        /// from lock(this), and entries are removed by completion handlers, RemoveFormInstance and
        /// CancelAll.
        /// </summary>
        private readonly Dictionary<int, OfflineFormSubmissionOperation> _uploadingOperations = new Dictionary<int, OfflineFormSubmissionOperation>();

        /// <summary>
        /// True while any upload is registered.
        /// </summary>
        public bool IsUploadingForms => _uploadingOperations.Count > 0;

        /// <summary>
        /// Cancel any existing upload operation
        /// </summary>
        public void CancelAll()
        {
            // Cancels every running upload and empties the registry, so the same instances can be
            // submitted again.
            lock (_uploadingOperations)
            {
                foreach (var operation in _uploadingOperations.Values)
                {
                    operation.Cancel(true);
                }
                _uploadingOperations.Clear();
            }
        }

        /// <summary>
        /// Upload a specific form instance
        /// </summary>
        public OfflineFormSubmissionOperation Submit(int offlineFormId)
        {
            // The id is looked up both in the upload registry and in the instance cache, and both
            // are keyed by instance Id. The method returns null when an upload is already running
            // or the id is not cached.
            lock (_uploadingOperations)
            {
                if (_uploadingOperations.ContainsKey(offlineFormId))
                {
                    return null;
                }
            }

            lock (this)
            {
                if (!_offlineFormInstanceCache.ContainsKey(offlineFormId))
                {
                    return null;
                }

                return Submit(_offlineFormInstanceCache[offlineFormId]);
            }
        }

        /// <summary>
        /// Starts an upload unless the instance is already uploading or registered, in which case
        /// it returns null. On completion the registry entry is removed first. Success then removes
        /// the instance, and possibly its parent, through RemoveFormInstance and shows a toast.
        /// Failure stores the error message, saves the instance, clears Uploading and shows a
        /// failure toast.
        /// </summary>
        public OfflineFormSubmissionOperation Submit(FormInstanceEntity entity)
        {
            if (entity.IsUploadingStatus)
            {
                return null;
            }

            lock (_uploadingOperations)
            {
                if (_uploadingOperations.ContainsKey(entity.Id))
                {
                    return null;
                }
            }

            // The old error is cleared and Uploading is set before the operation starts, so status
            // checks already see the instance as uploading.
            entity.ErrorMessage = null;
            entity.Uploading = true;

            var operation = OfflineFormSubmissionOperation.Submit(entity, false);
            operation.CompleteAction = (oper) =>
            {
                var inst = oper.Instance;

                lock (_uploadingOperations)
                {
                    _uploadingOperations.Remove(inst.Id);
                }

                if (oper.Success)
                {
                    RemoveFormInstance(inst.Id);
                    Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowToast(Strings.MSG_OFFLINE_FORM_SUBMISSION_SUCCESS, ToastType.Default, ToastDuration.Short);
                }
                else
                {
                    inst.ErrorMessage = oper.Error.Message;
                    SaveOfflineFormInstance(inst);
                    entity.Uploading = false;
                    Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowToast(Strings.MSG_OFFLINE_FORM_SUBMISSION_FAIL, ToastType.Default, ToastDuration.Short);
                }
            };

            // Registration happens after the completion handler is attached, and a second Submit
            // for the same Id returns null from the check above.
            lock (_uploadingOperations)
            {
                _uploadingOperations.Add(entity.Id, operation);
            }

            return operation;
        }

        /// <summary>
        /// Starts uploads for a batch and shows a single summary toast. count tracks how many
        /// uploads are still outstanding and is shared through countLock with every completion
        /// handler. The handler that brings it back to zero picks the message. Instances that are
        /// already uploading or registered are skipped and left out of the count.
        /// </summary>
        public void Submit(List<FormInstanceEntity> entities)
        {
            int count = 0;
            int successCount = 0;
            int failCount = 0;
            object countLock = new object();

            foreach (var entity in entities)
            {
                if (entity.IsUploadingStatus)
                {
                    continue;
                }

                lock (_uploadingOperations)
                {
                    if (_uploadingOperations.ContainsKey(entity.Id))
                    {
                        continue;
                    }
                }

                lock (countLock)
                {
                    count++;
                }

                entity.ErrorMessage = null;
                entity.Uploading = true;

                var operation = OfflineFormSubmissionOperation.Submit(entity, false);
                operation.CompleteAction = (oper) =>
                {
                    var inst = oper.Instance;

                    lock (_uploadingOperations)
                    {
                        _uploadingOperations.Remove(inst.Id);
                    }

                    // Each completion handles its own instance exactly as single Submit does, but
                    // without a per-instance toast.
                    if (oper.Success)
                    {
                        RemoveFormInstance(inst.Id);
                    }
                    else
                    {
                        inst.ErrorMessage = oper.Error.Message;
                        entity.Uploading = false;
                        SaveOfflineFormInstance(inst);
                    }

                    lock (countLock)
                    {
                        count--;
                        if (oper.Success)
                        {
                            successCount++;
                        }
                        else
                        {
                            failCount++;
                        }

                        // For example, 3 started with 2 successes and 1 failure gives the success
                        // formatter with 2. A single success gives the plain success message, and
                        // 0 successes gives the failure formatter with the failure count.
                        if (count == 0)
                        {
                            // All done
                            string msg = "";
                            if (successCount == 1)
                            {
                                msg = Strings.MSG_OFFLINE_FORM_SUBMISSION_SUCCESS;
                            }
                            else if (successCount > 1)
                            {
                                msg = String.Format(Strings.MSG_OFFLINE_FORM_SUBMISSION_SUCCESS_FORMATTER, successCount);
                            }
                            else
                            {
                                msg = String.Format(Strings.MSG_OFFLINE_FORM_SUBMISSION_FAIL_FORMATTER, failCount);
                            }

                            Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowToast(msg, ToastType.Default, ToastDuration.Short);
                        }
                    }
                };
                lock (_uploadingOperations)
                {
                    _uploadingOperations.Add(entity.Id, operation);
                }
            }
        }

        public void UploadAll()
        {
            // Nothing is uploaded without form server settings or a non-blank server URL.
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings == null)
            {
                return;
            }

            string serverUrl = Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.ServerUrl;
            if (string.IsNullOrWhiteSpace(serverUrl))
            {
                return;
            }

            var formEntities = GetOfflineFormEntities(null, false, serverUrl.Trim('/') + "/");
            var validList = new List<FormInstanceEntity>();

            foreach (var form in formEntities)
            {
                if (form.Instances != null)
                {
                    // Only instances in the default or error state are picked up, which leaves
                    // those already uploading alone.
                    validList.AddRange(form.Instances.Where((instance) => (instance.IsDefaultStatus || instance.IsErrorStatus)));
                }
            }

            Submit(validList);
        }

        /// <summary>
        /// Removes local copies that the server no longer lists or whose form has changed, when the
        /// user is form-logged-in and has AutoRemoveOfflineForms on. Entities on the current forms
        /// server are checked one by one: an outdated form definition comes first, then a missing
        /// task resume id, draft id or process id, and each hit goes through RemoveOffline. Any
        /// exception is logged and stops the pass.
        /// </summary>
        public async Task RemoveOutedatedFormsAsync()
        {
            try
            {
                if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormLoggedIn || (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.AutoRemoveOfflineForms))
                {
                    return;
                }

                var bps = await GetAutoOfflineBusinessProcessesAsync();
                var tasks = await GetAutoOfflineTasksAsync();
                var drafts = await GetAutoOfflineFormsDraftsAsync(); // Retrieve all the offline drafts form the server
                var formIds = new List<int>();
                var bpIds = new List<int>();
                var draftIds = new List<int>();
                var siteIds = new List<string>();
                var allWorkerResumeIds = new List<string>();



                foreach (var bp in bps)
                {
                    bpIds.Add(bp.Id.GetValueOrDefault());
                    // formIds and siteIds grow together for processes ("") and tasks (ResumeId),
                    // so index i of siteIds belongs to formIds[i]. Draft form ids are appended
                    // last with no siteIds entry, so GetForms sends null as their resume id.
                    var firstStepAssociatedFormId = bp.GetFirstStep()?.AssociatedForm;
                    if (firstStepAssociatedFormId != null && !formIds.Contains(firstStepAssociatedFormId.Value))
                    {
                        formIds.Add(firstStepAssociatedFormId.Value);
                        siteIds.Add("");
                    }
                }

                foreach (var task in tasks)
                {
                    allWorkerResumeIds.Add(task.ResumeId);
                    if (task.FormId != null && !formIds.Contains(task.FormId.Value))
                    {
                        formIds.Add(task.FormId.Value);
                        siteIds.Add(task.ResumeId);
                    }
                }
                foreach (var draft in drafts)
                {
                    draftIds.Add(draft.Id);
                    if (draft.FormId != null && !formIds.Contains(draft.FormId.Value))
                    {
                        formIds.Add(draft.FormId.Value);
                    }
                }
                // Without any form ids there is nothing to compare, and the method returns before
                // any removal.
                if (formIds.Count == 0)
                {
                    return;
                }
                var forms = await GetForms(formIds, siteIds);
                var formsMap = new Dictionary<int, FormDC>();
                foreach (var form in forms)
                {
                    // Only forms with both an Id and a DateUpdated enter the map, since the expiry
                    // test needs both.
                    if (form.DateUpdated != null && form.Id != null)
                    {
                        formsMap[form.Id.Value] = form;
                    }
                }

                if (_offlineFormGroupCache.ContainsKey(BaseWebService.FormsServerUri.ToString()))
                {
                    // The loop works on a copy, because RemoveOffline changes the cached group
                    // list while the loop is still running.
                    var processCopy = new List<OfflineFormEntity>(_offlineFormGroupCache[BaseWebService.FormsServerUri.ToString()]);
                    foreach (var offlineForm in processCopy)
                    {
                        // The form-definition check comes first, so an outdated form is removed
                        // whatever its kind. The membership checks apply only to entities that
                        // pass it.
                        if (formsMap.ContainsKey(offlineForm.FormId) && IsFormExpired(formsMap[offlineForm.FormId], offlineForm))
                        {
                            if (Mvx.IoCProvider.CanResolve<INLogUtil>() && !string.IsNullOrEmpty(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl))
                            {
                                Mvx.IoCProvider.Resolve<INLogUtil>().Info(string.Format("[[Outdated Offline Form Removed]] : Form id {0}", offlineForm.FormId, Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl), "");
                            }
                            RemoveOffline(offlineForm.Id);
                        }
                        else if (offlineForm is OfflineTaskEntity)
                        {
                            var taskEntity = offlineForm as OfflineTaskEntity;
                            if (!allWorkerResumeIds.Contains(taskEntity.WorkerResumeId))
                            {
                                if (Mvx.IoCProvider.CanResolve<INLogUtil>() && !string.IsNullOrEmpty(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl))
                                {
                                    Mvx.IoCProvider.Resolve<INLogUtil>().Info(string.Format("[[Outdated Offline Task Removed]] : Task id {0}", taskEntity.TaskInstance?.Id), Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl);
                                }
                                RemoveOffline(offlineForm.Id);
                            }
                        }
                        else if (offlineForm is OfflineDraftFormEntity)
                        {
                            var draftEntity = offlineForm as OfflineDraftFormEntity;
                            if (!draftIds.Contains(draftEntity.DraftId))
                            {
                                if (Mvx.IoCProvider.CanResolve<INLogUtil>() && !string.IsNullOrEmpty(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl))
                                {
                                    Mvx.IoCProvider.Resolve<INLogUtil>().Info(string.Format("[[Outdated Offline Draft Removed]] : draft id {0}, offline instance id {1}", draftEntity.DraftId, draftEntity.DraftFormInstance?.Id), Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl);
                                }
                                RemoveOffline(offlineForm.Id);
                            }
                        }
                        else
                        {
                            // A plain form survives only while its process is still in the
                            // server's auto-offline list.
                            if (!bpIds.Contains(offlineForm.BusinessProcess.Id.GetValueOrDefault()))
                            {
                                if (Mvx.IoCProvider.CanResolve<INLogUtil>() && !string.IsNullOrEmpty(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl))
                                {
                                    Mvx.IoCProvider.Resolve<INLogUtil>().Info(string.Format("[[Outdated Offline Process Removed]] : form id {0}, offline form id {1}", offlineForm.FormId, offlineForm.Id), Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl);
                                }
                                RemoveOffline(offlineForm.Id);
                            }
                        }
                    }
                }
            } catch(Exception ex)
            {
                Mvx.IoCProvider.Resolve<INLogUtil>().Error(ex.Message, "");
            }
        }

        /// <summary>
        /// Outdated when the local copy predates the server's DateUpdated or was taken from a
        /// different FormId. For example, CreateTime 08:00 UTC against DateUpdated 09:00 is
        /// outdated. A null form or DateUpdated also counts as outdated.
        /// </summary>
        private bool IsFormExpired(FormDC formDC, OfflineFormEntity entity)
        {
            if (formDC != null && formDC.DateUpdated != null)
            {
                return entity.CreateTime.ToUniversalTime() < formDC.DateUpdated.Value || entity.FormId != formDC.Id;
            }
            return true;
        }

        public async Task SyncOfflineFormsAndTasks()
        {
            //user cannot be in form mode, or the auto-offline feature is not enabled
            if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormLoggedIn || !Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormsSupportAutoOffline)
            {
                // Skipped unless the user is form-logged-in and the server supports auto offline.
                return;
            }

            // Fetches the server's auto-offline processes, tasks and drafts, the local form and
            // draft instances of the current user, and the user's time zone. It expires or removes
            // tasks that left the server, then fetches the form definitions and re-downloads every
            // process, task and draft whose local copy is missing or outdated, refreshing lookup
            // tables once per form.
            try
            {
                // Retrieve all the form from server
                var bps = await GetAutoOfflineBusinessProcessesAsync();
                // Retrieve all the offnline tasks from the server
                var tasks = await GetAutoOfflineTasksAsync();
                // Retrieve all the offline drafts form the server
                var startFormsDrafts = await GetAutoOfflineFormsDraftsAsync();
                // Retrieve all the online drafts form the local device
                var offlineDraftList = _offlineFormInstanceRepository.GetEntities().Concat(_offlineDraftFormInstanceRepository.GetEntities()).Where(instance => instance.FormUserSid == Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.Sid);
                // Retrieve the user's timezone from server
                var timeZone = await GetUserTimeZone();
                // Create a list of  formIds from automatic sync tasks and form entities
                var formIds = new List<int>();
                // Create a list of bpIds from the online business processes
                var bpIds = new List<int>();
                // siteIds gets one entry for each new form id from processes and tasks, keeping it
                // index-aligned with formIds for GetForms.
                var siteIds = new List<string>();
                // This list will contain all the worker resume id for all the offline tasks. If the worker resume contained in the offline task no longer exist on the server, it will get removed.
                var allWorkerResumeIds = new List<string>();

                // Go through the list of online bp ids, and record the associated form id
                foreach (var bp in bps)
                {
                    bpIds.Add(bp.Id.GetValueOrDefault());
                    var firstStepAssociatedFormId = bp.GetFirstStep()?.AssociatedForm;
                    if (firstStepAssociatedFormId != null && !formIds.Contains(firstStepAssociatedFormId.Value))
                    {
                        formIds.Add(firstStepAssociatedFormId.Value);
                        siteIds.Add("");
                    }
                }
                // Go through the list of online tasks, we supposely would only download auto offline ones
                foreach (var task in tasks)
                {
                    allWorkerResumeIds.Add(task.ResumeId);
                    if (task.FormId != null && !formIds.Contains(task.FormId.Value))
                    {
                        formIds.Add(task.FormId.Value);
                        siteIds.Add(task.ResumeId);
                    }
                }

                // A copy of the group is iterated, because RemoveOffline can change the cached
                // list.
                if (_offlineFormGroupCache.ContainsKey(BaseWebService.FormsServerUri.ToString()))
                {
                    var processCopy = new List<OfflineFormEntity>(_offlineFormGroupCache[BaseWebService.FormsServerUri.ToString()]);
                    foreach (var offlineForm in processCopy)
                    {
                        if (offlineForm is OfflineTaskEntity)
                        {
                            var taskEntity = offlineForm as OfflineTaskEntity;
                            // A task whose resume id is gone from the server is removed only when
                            // auto-removal is enabled. Otherwise it is marked expired and kept.
                            if (!allWorkerResumeIds.Contains(taskEntity.WorkerResumeId))
                            {
                                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.AutoRemoveOfflineForms)
                                {
                                    if (Mvx.IoCProvider.CanResolve<INLogUtil>() && !string.IsNullOrEmpty(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl))
                                    {
                                        Mvx.IoCProvider.Resolve<INLogUtil>().Info(string.Format("[[Offline Task Removed]] : task {0} not found online, offline instance id {1}", taskEntity.TaskInstance?.Id, string.Join(",", taskEntity.Instances.Select((i) => i.Id))), Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl);
                                    }
                                    RemoveOffline(offlineForm.Id);
                                }
                                else
                                {
                                    offlineForm.Expired = true;
                                    _offlineTaskRepository.SaveEntity(taskEntity);
                                }
                            }
                            else if (taskEntity.Expired)
                            {
                                offlineForm.Expired = false;
                                _offlineTaskRepository.SaveEntity(taskEntity);
                            }
                        }
                    }
                }
                // Stops before the form query when no process or task references a form. Drafts
                // are not considered in this check.
                if (formIds.Count == 0)
                {
                    return;
                }

                var forms = await GetForms(formIds, siteIds);
                var formsMap = new Dictionary<int, FormDC>();
                foreach (var form in forms)
                {
                    if (form.DateUpdated != null && form.Id != null)
                    {
                        formsMap[form.Id.Value] = form;
                    }
                }

                // Collects form ids whose lookup rules and tables have already been refreshed
                // during this sync, so each form is refreshed once even when several processes,
                // tasks or drafts share it.
                var downloadResult = false;
                var updatedForms = new List<int>();

                foreach (var businessProcessDc in bps)
                {
                    var formId = businessProcessDc.GetFirstStep()?.AssociatedForm;
                    if (formId != null && formsMap.ContainsKey(formId.Value))
                    {
                        if (formsMap[formId.Value].DateUpdated != null)
                        {
                            // The local copy is looked up under the user settings' FormUrl, which
                            // is also the URL the download below saves under.
                            var offlineCopy = GetOfflineForm(businessProcessDc.Id.Value, Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormUrl);
                            if (offlineCopy != null)
                            {
                                // The download is skipped when the local copy is at least as new
                                // as DateUpdated and was taken from the same FormId, the same test
                                // IsFormExpired makes in reverse.
                                if (offlineCopy.CreateTime.ToUniversalTime() >= formsMap[formId.Value].DateUpdated.Value
                                && offlineCopy.FormId == formId.Value)
                                {
                                    continue;
                                }
                            }
                            downloadResult = await MakeOfflineAsync(businessProcessDc, Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormUrl, formsMap[formId.Value]);
                            // Lookup rules are saved even when the list is null or empty, but
                            // tables are fetched only when rules exist.
                            if (downloadResult && !updatedForms.Contains(formId.Value))
                            {
                                var form = formsMap[formId.Value];
                                Mvx.IoCProvider.Resolve<IOfflineLookupManager>().SaveLookupRules(Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormUrl, formId.Value, form.LookUpRulesList);
                                if (form.LookUpRulesList != null && form.LookUpRulesList.Count > 0)
                                {
                                    downloadResult = await Mvx.IoCProvider.Resolve<IOfflineLookupManager>().UpdateLookupTablesAsync(formId.Value, null, null);
                                }
                                updatedForms.Add(formId.Value);
                            }

                            if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                            {
                                Mvx.IoCProvider.Resolve<INLogUtil>().Info(string.Format("Form {0} {1} async download {2}", businessProcessDc.Name, businessProcessDc.Id, downloadResult ? "success" : "fail"), "");
                            }
                        }
                    }
                }

                // Tasks follow the same freshness check as processes, using non-expired task
                // copies and passing the resume id to the lookup refresh.
                foreach (var workerResumeDc in tasks)
                {
                    var formId = workerResumeDc.FormId;
                    if (formId != null && formsMap.ContainsKey(formId.Value))
                    {
                        if (formsMap[formId.Value].DateUpdated != null)
                        {
                            var offlineCopy = GetOfflineTask(workerResumeDc.ResumeId, Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormUrl, true);
                            if (offlineCopy != null)
                            {
                                if (offlineCopy.CreateTime.ToUniversalTime() >= formsMap[formId.Value].DateUpdated.Value
                                && offlineCopy.FormId == formId.Value)
                                {
                                    continue;
                                }
                            }
                            var makeOffLineErrors = await MakeOfflineAsync(workerResumeDc, Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormUrl, formsMap[formId.Value]);
                            if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                            {
                                Mvx.IoCProvider.Resolve<INLogUtil>().Info(string.Format("Task {0} {1} {2} async download {3}", workerResumeDc.StepName, workerResumeDc.Instance.BPName, workerResumeDc.Instance.ID, makeOffLineErrors == null ? "success" : "fail " + makeOffLineErrors.ToString()), "");
                            }
                            downloadResult = makeOffLineErrors == null;

                            // After a successful task download that belongs to a draft, that
                            // draft's instance gets its sync dates updated.
                            if (downloadResult)
                            {
                                if (workerResumeDc.DraftId != null)
                                {
                                    UpdateSyncDate(workerResumeDc.DraftId.Value, timeZone, startFormsDrafts);
                                }
                            }

                            if (downloadResult && !updatedForms.Contains(formId.Value))
                            {
                                var form = formsMap[formId.Value];
                                Mvx.IoCProvider.Resolve<IOfflineLookupManager>().SaveLookupRules(Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormUrl, formId.Value, form.LookUpRulesList);
                                if (form.LookUpRulesList != null && form.LookUpRulesList.Count > 0)
                                {
                                    downloadResult = await Mvx.IoCProvider.Resolve<IOfflineLookupManager>().UpdateLookupTablesAsync(formId.Value, workerResumeDc.ResumeId, null);
                                }
                                updatedForms.Add(formId.Value);
                            }
                        }
                    }
                }

                // Drafts are limited to those without a worker resume, with a known form whose
                // process is in the auto-offline list.
                foreach (var draftDC in startFormsDrafts)
                {
                    var formId = draftDC.FormId;
                    // The Where on offlineDraftList is deferred, so the filter and the Sid lookup
                    // run again on each Any call.
                    if (draftDC.WorkerResume == null && formId != null && formsMap.ContainsKey(formId.Value) && bpIds.Contains(draftDC.BusinessProcessId))
                    {
                        // Drafts that already have a local instance are not downloaded again.
                        if (!offlineDraftList.Any(draft => draft.DraftId == draftDC.Id))
                        {
                            var makeOffLineErrors = await MakeOfflineAsync(draftDC, Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormUrl, formsMap[formId.Value]);
                            if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                            {
                                Mvx.IoCProvider.Resolve<INLogUtil>().Info(string.Format("Draft {0} {1} {2} sync download {3}", draftDC.DraftName, draftDC.BusinessProcessName, draftDC.Id, makeOffLineErrors == null ? "success" : "fail " + makeOffLineErrors.ToString()), "");
                            }

                            downloadResult = makeOffLineErrors == null;
                        }

                        // Sync dates are updated from the server copy of the draft after its
                        // download.
                        if (downloadResult)
                        {
                            // Update syncDate 
                            UpdateSyncDate(draftDC.Id, timeZone, startFormsDrafts);
                        }

                        if (downloadResult && !updatedForms.Contains(formId.Value))
                        {
                            var form = formsMap[formId.Value];
                            Mvx.IoCProvider.Resolve<IOfflineLookupManager>().SaveLookupRules(Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormUrl, formId.Value, form.LookUpRulesList);
                            if (form.LookUpRulesList != null && form.LookUpRulesList.Count > 0)
                            {
                                downloadResult = await Mvx.IoCProvider.Resolve<IOfflineLookupManager>().UpdateLookupTablesAsync(formId.Value, null, null);
                            }
                            updatedForms.Add(formId.Value);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (Mvx.IoCProvider.CanResolve<IErrorReporter>())
                {
                    Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(new Error { Message = ex.Message, Source = ErrorSource.App }, null);
                }
                if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                {
                    Mvx.IoCProvider.Resolve<INLogUtil>().Error(string.Format("SyncOfflineFormsAndTasks failed: {0}", ex.Message), "");
                }
            }
        }

        /// <summary>
        /// Get all business processes with aysnc offline enabled. This call is async.
        /// </summary>
        public Task<List<BusinessProcessDC>> GetAutoOfflineBusinessProcessesAsync()
        {
            // Wraps the callback-based request in a Task, turning an error response into an empty
            // list, so an await of this Task gets a list and no exception.
            TaskCompletionSource<List<BusinessProcessDC>> taskSource = new TaskCompletionSource<List<BusinessProcessDC>>();
            var forFlockWS = new GetBusinessProcessesWS()
            {
                AccessRight = "submitter",
                IsActivated = "true",
                Offline = "onlyAutoOffline",
                Offset = 0,
                Limit = -1,
                Processes = "toplevel",
                StepFields = "all",
                ShouldShowAlert = false
            };
            forFlockWS.AddResponseCallback((response) =>
            {
                var result = response.HasError ? new List<BusinessProcessDC>() : response.ResponseData.BusinessProcessDCList;
                taskSource.SetResult(result);
            });
            forFlockWS.Send();
            return taskSource.Task;
        }

        /// <summary>
        /// This should be used for getting all the tasks for which the user has offline enabled. This call is async.
        /// </summary>
        private Task<List<WorkerResumeDC>> GetAutoOfflineTasksAsync()
        {
            // Requests every Ready worker resume that is assigned to or owned by the current user
            // and marked auto offline. An error gives an empty list.
            TaskCompletionSource<List<WorkerResumeDC>> taskSource = new TaskCompletionSource<List<WorkerResumeDC>>();
            var forFlockWS = new GetWorkerResumesWS()
            {
                FilterByAssignedUsers = "self",
                FilterByTaskOwner = "self",
                InstanceMode = "all",
                InstanceFields = "id,bpName,processId,initiator,startDate,endDate,status,title,currentStepNames,lastUpdateTime,bpId,dataAdminRights",
                Offset = 0,
                Limit = -1,
                WorkerMode = "all",
                WorkerFields = "status,instanceId,updateDate,currentPriority,updateTimeagoDate",
                WorkerStatus = "Ready",
                WorkerResumeMode = "all",
                WorkerResumeFields = "all",
                Offline = "onlyAutoOffline",
                ShouldShowAlert = false
            };
            forFlockWS.AddResponseCallback((response) =>
            {
                var result = response.HasError ? new List<WorkerResumeDC>() : response.ResponseData.WorkerResumeDCList;
                taskSource.SetResult(result);
            });
            forFlockWS.Send();
            return taskSource.Task;
        }

        /// <summary>
        /// Get the forms with the given ids
        /// </summary>
        private Task<List<FormDC>> GetForms(List<int> formIds, List<string> workerResumeIds)
        {
            // Pairs each form id with the resume id at the same index, or null past the end of the
            // list. For example, ids [10, 11, 12] with ["", "r1"] send (10, ""), (11, "r1"), (12,
            // null).
            TaskCompletionSource<List<FormDC>> taskSource = new TaskCompletionSource<List<FormDC>>();
            List<FormWorker> requestData = new List<FormWorker>();
            for (var i = 0; i < formIds.Count; i++)
            {
                requestData.Add(new FormWorker
                {
                    FormId = formIds[i].ToString(),
                    WorkerResumeId = workerResumeIds.Count > i ? workerResumeIds[i] : null
                });
            }
            var forFlockWS = new GetMultiFormWS()
            {
                RequestData = requestData,
                FormFields = "all",
                Fields = "all",
                FieldFields = "all",
                FieldRules = "all",
                LookupRules = "all",
                LookupRuleFields = "all",
                ShouldShowAlert = false
            };
            forFlockWS.AddResponseCallback((response) =>
            {
                // Both an error and a null body give an empty list.
                var result = response.HasError ? new List<FormDC>() : response.ResponseData ?? new List<FormDC>();
                taskSource.SetResult(result);
            });
            forFlockWS.Send();
            return taskSource.Task;
        }

        /// <summary>
        /// Get all forms with start form drafts that user have. This call is async
        /// </summary>
        public Task<List<DraftDC>> GetAutoOfflineFormsDraftsAsync()
        {
            // Requests the current user's drafts, with worker resume data, by Sid. The Sid can be
            // null when settings are missing, and an error gives an empty list.
            TaskCompletionSource<List<DraftDC>> taskSource = new TaskCompletionSource<List<DraftDC>>();
            var sid = Mvx.IoCProvider.Resolve<IUserSettingsManager>()?.FirstFormServerSettings?.Sid;
            var forFlockWS = new GetUserWS()
            {
                Sid = sid,
                DraftMode = "all",
                UserFields = "none",
                WorkerResumeFields = "all",
                WorkerResumeMode = "all"
            };
            forFlockWS.AddResponseCallback((response) =>
            {
                var result = response.HasError ? new List<DraftDC>() : response.ResponseData.Drafts;
                taskSource.SetResult(result);
            });
            forFlockWS.Send();
            return taskSource.Task;
        }

        /// <summary>
        /// Downloads and saves a process for the sync with no progress reporting. The signature
        /// thumbnail is awaited first, then the page files are requested, followed by the
        /// modern-form step and the save. The Task completes with true from the save's doneAction,
        /// or with false from the download failure callback.
        /// </summary>
        private async Task<bool> MakeOfflineAsync(BusinessProcessDC bpDc, string formServerUrl, FormDC formDc)
        {
            var taskSource = new TaskCompletionSource<bool>();

            FileCacheRequest request = CreateFileCacheRequest(bpDc, formServerUrl, formDc.Id);
            var refer = ((GetFormResourceWS)request.HttpRequest).BuildServerUri()?.ToString();

            var sigWS = new GetSignatureThumbnailWS() { ShouldShowAlert = false };
            var sigResult = await sigWS.SendAsync();
            SignatureDC signature = sigResult ? null : sigWS.ResponseData;

            Mvx.IoCProvider.Resolve<IFileCacheManager>().RequestFile(request, (result) =>
            {
                GetModernFormResponseIfExist(formDc, refer, (modernForm) =>
                {
                    InternalSaveOfflineFormEntity(bpDc, formServerUrl, result.Path, formDc, () =>
                    {
                        taskSource.SetResult(true);
                    }, modernForm, signature);
                });
            }, (error) =>
            {
                taskSource.SetResult(false);
            }, null, true);
            return await taskSource.Task;
        }

        /// <summary>
        /// The task version completes with null once the task is saved, or with the download's
        /// Error when the file request fails.
        /// </summary>
        public async Task<Error> MakeOfflineAsync(WorkerResumeDC workerResumeDc, string formServerUrl, FormDC formDc)
        {
            var taskSource = new TaskCompletionSource<Error>();

            FileCacheRequest request = CreateFileCacheRequest(workerResumeDc, formServerUrl, formDc.Id);
            var refer = ((GetFormResourceWS)request.HttpRequest).BuildServerUri()?.ToString();

            var sigWS = new GetSignatureThumbnailWS() { ShouldShowAlert = false };
            var sigResult = await sigWS.SendAsync();
            var signature = sigResult ? null : sigWS.ResponseData;

            Mvx.IoCProvider.Resolve<IFileCacheManager>().RequestFile(request, (result) =>
            {
                GetModernFormResponseIfExist(formDc, refer, (modernForm) =>
                {
                    InternalSaveOfflineTaskEntity(workerResumeDc, formServerUrl, result, formDc, () =>
                    {
                        taskSource.SetResult(null);
                    }, modernForm, signature);
                });
            }, (error) =>
            {
                taskSource.SetResult(error);
            }, null, true);
            return await taskSource.Task;
        }

        /// <summary>
        /// The draft version completes with null once the draft and its instance are saved, or with
        /// the download's Error.
        /// </summary>
        public async Task<Error> MakeOfflineAsync(DraftDC draftDc, string formServerUrl, FormDC formDc)
        {
            var taskSource = new TaskCompletionSource<Error>();

            FileCacheRequest request = CreateFileCacheRequest(draftDc, formServerUrl, formDc.Id);
            var refer = ((GetFormResourceWS)request.HttpRequest).BuildServerUri().ToString();

            var sigWS = new GetSignatureThumbnailWS() { ShouldShowAlert = false };
            var sigResult = await sigWS.SendAsync();
            SignatureDC signature = sigResult ? null : sigWS.ResponseData;

            Mvx.IoCProvider.Resolve<IFileCacheManager>().RequestFile(request, (result) =>
            {
                GetModernFormResponseIfExist(formDc, refer, (modernForm) =>
                {
                    InternalSaveOfflineDraftFormEntity(draftDc, formServerUrl, result, formDc, () =>
                    {
                        taskSource.SetResult(null);
                    }, modernForm, signature);
                });
            }, (error) =>
            {
                taskSource.SetResult(error);
            }, null, true);
            return await taskSource.Task;
        }

        #endregion

        #region Updated Offline Task Count & OfflineFormInstanceListingRefreshMessage Message

        /// <summary>
        /// OfflineTaskCount counts task instances that are not yet Validated.
        /// OfflineErrorInstanceCount counts instances of any kind that are Validated and in the
        /// error state.
        /// </summary>
        public int OfflineTaskCount { get; private set; } = 0;
        public int OfflineErrorInstanceCount { get; private set; } = 0;
        public event EventHandler<int> OfflineCountsUpdated;

        private void OnOfflineCountsUpdated()
        {
            // Subscribers receive only OfflineTaskCount; the error count has to be read from the
            // property.
            OfflineCountsUpdated?.Invoke(this, OfflineTaskCount);
        }

        private void UpdateOfflineTaskCount()
        {
            // Both counts are computed from the live instance cache on each call.
            OfflineTaskCount = GetAllOfflineFormInstances().OfType<TaskInstanceEntity>().Count(entity => !(entity.Validated));
            OfflineErrorInstanceCount = GetAllOfflineFormInstances().Count(entity => entity.Validated && entity.IsErrorStatus);

            OnOfflineCountsUpdated();
        }
        #endregion

        #region update sync date
        /// <summary>
        /// Copies a server draft's creation date into the matching local instance.
        /// LastSyncDateOnline takes it as given, and LastModified takes it converted into the
        /// user's time zone, which is the value ShouldKeepDeprecatedInstance compares with
        /// LastSyncDateOffline. It works through the IOfflineFormManager registered in the IoC
        /// container, and does nothing when either the instance or the online draft is missing.
        /// </summary>
        public void UpdateSyncDate(int draftId, string timezone, List<DraftDC> onlineDraftList)
        {
            var instance = Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetOfflineFormInstanceFromDraftId(draftId);
            var onlineDraft = onlineDraftList.FirstOrDefault(draft => draft.Id == draftId);
            if (instance != null && onlineDraft != null)
            {
                instance.LastSyncDateOnline = onlineDraft.DateCreated;
                instance.LastModified = Mvx.IoCProvider.Resolve<IDateTimeUtil>().GetLocalTimeWithTimeZone(onlineDraft.DateCreated.Value, timezone);
                Mvx.IoCProvider.Resolve<IOfflineFormManager>().SaveOfflineFormInstance(instance);
            }
        }
        #endregion

        /// <summary>
        /// Sets the expired flag on the instance's parent entity and saves it through the
        /// repository that matches the instance's type. Plain forms are also marked Hidden. When
        /// the flag already has the requested value, nothing is saved and no refresh message is
        /// sent.
        /// </summary>
        public void MarkAsDeprecated(FormInstanceEntity instance, bool isExpired) {
            OfflineFormEntity form = GetOfflineForm(instance.OfflineFormId);
            if (form.Expired == isExpired) {
                return;
            }
            form.Expired = isExpired;
            if (instance is DraftFormInstanceEntity) {
                _offlineDraftFormRepository.SaveEntity(form as OfflineDraftFormEntity);
            }
            else if (instance is TaskInstanceEntity) {
                _offlineTaskRepository.SaveEntity(form as OfflineTaskEntity);
            }
            else {
                form.Hidden = true;
                _offlineFormRepository.SaveEntity(form);
            }
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new OfflineFormInstanceListingRefreshMessage(this));
        }

        #region helper methods
        /// <summary>
        /// Reads the repositories directly rather than the caches, searching form, draft and then
        /// task instances, and returns the first whose DraftId and user Sid match.
        /// </summary>
        public FormInstanceEntity GetOfflineFormInstanceFromDraftId(int draftId)
        {
            var allOfflineFormInstance = _offlineFormInstanceRepository.GetEntities().Concat(_offlineDraftFormInstanceRepository.GetEntities()).Concat(_offlineTaskInstanceRepository.GetEntities());
            return allOfflineFormInstance.FirstOrDefault(instance => instance.DraftId == draftId && instance.FormUserSid == Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.Sid);
        }

        /// <summary>
        /// Returns the first stored instance of a task or draft entity, read from its repository. A
        /// plain form gives null.
        /// </summary>
        public FormInstanceEntity GetOfflineFormInstanceFromEntity(OfflineFormEntity entity)
        {
            if(entity is OfflineTaskEntity)
            {
                return _offlineTaskInstanceRepository.GetEntities().FirstOrDefault(e => e.OfflineFormId == entity.Id);
            }
            if (entity is OfflineDraftFormEntity)
            {
                return _offlineDraftFormInstanceRepository.GetEntities().FirstOrDefault(e => e.OfflineFormId == entity.Id);
            }
            return null;
        }


        /// <summary>
        /// Updates the in-memory worker resume and its serialized copy together, so a later reload
        /// deserializes the new data.
        /// </summary>
        public void UpdateOfflineTaskWR(TaskInstanceEntity instance, WorkerResumeDC newWR)
        {
            var task = instance.OfflineForm;
            task.WorkerResume = newWR;
            task.WorkerResumeData = JsonConvert.SerializeObject(newWR);
            _offlineTaskRepository.SaveEntity(task);
        }

        /// <summary>
        /// Falls back to the device's local time zone name when the settings request fails, so the
        /// returned Task always completes with a string.
        /// </summary>
        public Task<string> GetUserTimeZone()
        {
            TaskCompletionSource<string> taskSource = new TaskCompletionSource<string>();
            var forFlockWS = new GetUserSettingsWS();
            forFlockWS.AddResponseCallback((response) =>
            {
                var result = response.HasError ? TimeZoneInfo.Local.ToString() : response.ResponseData.Timezone;
                taskSource.SetResult(result);
            });
            forFlockWS.Send();
            return taskSource.Task;
        }
        #endregion

        /// <summary>
        /// Fetches the signature thumbnail first, continuing with a null signature on error, then
        /// dispatches to the overload for the DC's runtime type. An unsupported type throws from
        /// inside the response callback rather than directly from this method.
        /// </summary>
        public void MakeOffline<T>(T dc , string formServerUrl, Action doneAction, Action<Error> failAction, Action<double> progressAction = null) where T : IOfflineEntity
        {
            var sigWS = new GetSignatureThumbnailWS() { ShouldShowAlert = false };
            sigWS.AddResponseCallback((res) =>
            {
                SignatureDC signature = null;
                if (!res.HasError)
                {
                    signature = res.ResponseData;
                }
                if(dc is BusinessProcessDC)
                {
                    MakeOffline(dc as BusinessProcessDC, formServerUrl, signature, doneAction, failAction, progressAction);
                }
                else if (dc is WorkerResumeDC)
                {
                    MakeOffline(dc as WorkerResumeDC, formServerUrl, signature, doneAction, failAction, progressAction);
                }
                else if (dc is DraftDC)
                {
                    MakeOffline(dc as DraftDC, formServerUrl, signature, doneAction, failAction, progressAction);
                }
                else
                {
                    throw new Exception("Wrong type of DC to make offline");
                }
            });
            sigWS.Send();
        }
    }
}
