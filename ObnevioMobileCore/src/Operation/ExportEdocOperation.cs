/*
 * Exports an edoc to a local file and opens it in another app, optionally recording it as a
 * checked-out copy. Start optionally refreshes entry info online, then ConfirmSize obtains edoc
 * info (from the offline store when offline, falling back to the service) and GetEdocInfoReceived
 * rejects empty documents and records audit reasons before OpenEdoc requests the file through the
 * file cache. Each step and both cache callbacks return early once IsClosed is set, so closing the
 * operation stops it at the next step. The Export factory queues the operation immediately, so it
 * runs even when offline.
 */
using System;
using System.Collections.Generic;
using MvvmCross;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel;

namespace Obnevio.Mobile.Core.Operation
{

    [ConcurrentOperation.BuildOwnQueue(1)]
    public partial class ExportEdocOperation : ConcurrentOperation
    {
        
        /// <summary>
        /// Resolved when the operation is constructed, so the IoC container must already hold an
        /// IFileCacheManager.
        /// </summary>
        private readonly IFileCacheManager _fileCacheManager = Mvx.IoCProvider.Resolve<IFileCacheManager>();

        public Edoc Edoc { get; private set; }
        public Func<bool> ShouldShowLocal { get; private set; }
        public Action ShowLocalAction { get; private set; }
        public Action<Error> FailAction { get; set; }
        public bool OfflineMode { get; set; }
        public bool UseShare { get; set; }
        public bool IsClosed;

        Dictionary<string, object> _auditReasons;
        long _edocSize;
        public bool CheckOut { get; set; }
        int _versionNum;
        /// <summary>
        /// The setter writes through to Edoc.VersionNum, so Edoc must be assigned first; in
        /// Export's initializer Edoc comes before VersionNum for that reason.
        /// </summary>
        public int VersionNum
        {
            get
            {
                return _versionNum;
            }
            set
            {
                _versionNum = value;
                Edoc.VersionNum = _versionNum;
            }
        }
        public static ExportEdocOperation Export(Edoc edoc, Func<bool> shouldShowLocal = null, Action showLocalAction = null, bool offline = false, bool isClosed = false, int version = 0, bool useShare = false, bool checkout = false)
        {
            var operation = new ExportEdocOperation
            {
                Edoc = edoc,
                ShowLocalAction = showLocalAction,
                ShouldShowLocal = shouldShowLocal,
                OfflineMode = offline,
                IsClosed = isClosed,
                UseShare = useShare,
                CheckOut = checkout,
                VersionNum = version
            };
            operation.AddToDefaultQueue();//we add to queue first so we can open an edoc offline
            return operation;
        }

        protected override void Start()
        {
            if (IsClosed)
            {
                return;
            }
            if (!OfflineMode)
            {
                // Sent only when online, without alert; this operation does not use its response,
                // and the size check follows regardless.
                var entryInfoService = new GetEntryInfoWS
                {
                    RequestData = new GetEntryInfoRequest { entryIds = new List<int> { Edoc.Entry.Entity.EntryID } },
                    ShouldUseAsync = false,
                    ShouldShowAlert = false
                };
                entryInfoService.AddResponseCallback(response => { });
                entryInfoService.Send();
            }
            ConfirmSize();//make sure edoc is not zero
        }

        void ConfirmSize()
        {
            if (IsClosed)
            {
                return;
            }
            var service = new GetEdocInfoWS
            {
                RequestData = new GetEdocInfoRequest { entryId = Edoc.Entry.Entity.EntryID, version = Edoc.VersionNum },
                ShouldShowAlert = false
            };
            // Offline, locally stored edoc info is used when present; when it is null the service
            // is called as if online.
            if (OfflineMode)
            {
                service.ResponseData = Mvx.IoCProvider.Resolve<IOfflineManager>().GetEdocInfo(Edoc.Entry);
                if (service.ResponseData == null)
                {
                    service.AddResponseCallback(GetEdocInfoReceived);
                    service.Send();
                    return;
                }
                else
                {
                    GetEdocInfoReceived(service);
                    return;
                }
            }
            service.AddResponseCallback(GetEdocInfoReceived);
            service.Send();
        }

        void GetEdocInfoReceived(IWebService<GetEdocInfoResponse> response)
        {
            if (IsClosed)
            {
                return;
            }
            if (!response.HasError)
            {
                // A zero size ends the operation with an error unless PrintLfImages is set.
                if (!Edoc.PrintLfImages && response.ResponseData.size == 0)
                {
                    ShowError(Strings.MSG_NO_EDOC);
                    IsDone = true;
                    return;
                }

                _auditReasons = response.ResponseData.reasons;
                _edocSize = response.ResponseData.size;

                // Inverts the reasons map into value-to-key, so {"Audit": "3"} becomes {3:
                // "Audit"}; each value must parse as an int and be distinct, since int.Parse and
                // Add throw otherwise.
                if (_auditReasons != null && _auditReasons.Count > 0)
                {
                    Edoc.ExportReasons = new Dictionary<int, string>(_auditReasons.Count);
                    foreach (var item in _auditReasons)
                    {
                        Edoc.ExportReasons.Add(int.Parse(item.Value.ToString()), item.Key);
                    }
                }

                OpenEdoc();
            }
            else
            {
                ShowError(response.Error.Message);
                IsDone = true;
            }
        }

        void OpenEdoc()
        {
            if (IsClosed)
            {
                return;
            }
            var edocToExport = Edoc;

            // Apply the edoc extension to the Edoc object
            Edoc.SetExtension(OfflineMode ? Edoc.Entry.Entity.LFImageEdocExtension ?? Edoc.Entry.Entity.Extension : Edoc.Entry.Entity.Extension);

            // If we can open the file in office online, finish the operation early
            if (Edoc.IsOfficeOnlineSupported)
            {
                IsDone = true;
                return;
            }

            // RWSExporting is true only while the request is read, then reset, so the flag affects
            // just the request built here.
            edocToExport.RWSExporting = true;
            FileCacheRequest request = CheckOut ? edocToExport.CheckOutRequest : edocToExport.EdocRequest;
            edocToExport.RWSExporting = false;

            _fileCacheManager.RequestFile(request,
                result =>
                {
                    if (IsClosed)
                    {
                        return;
                    }
                    Edoc.LocalLocation = result.Path;

                    Edoc.IsSavedExternal = result.IsExternal;
                    var fileName = Mvx.IoCProvider.Resolve<IAbsoluteFileStore>().GetFileName(Edoc.LocalLocation);
                    Edoc.Filename = fileName;

                    if (ShowLocalAction != null)
                    {
                        ShowLocalAction();
                    }

                    // Opens externally only when no ShouldShowLocal check is given or it returns
                    // false; that requires offline mode, or the Export feature with exports not
                    // disabled.
                    if (ShouldShowLocal == null || !ShouldShowLocal())
                    {
                        if (OfflineMode || Mvx.IoCProvider.Resolve<IUserSettingsManager>().HasFeature(Model.BusinessLayer.Contracts.FeatureRight.Export) && !Mvx.IoCProvider.Resolve<IUserSettingsManager>().DisableExports)
                        {
                            // A checked-out export records path, name, extension and id under the
                            // repository name; CheckInEntryOperation reads this record back on
                            // Windows pads.
                            if (CheckOut)
                            {
                                var info = new COFileinfo
                                {
                                    Path = result.Path,
                                    Name = Edoc.Filename,
                                    ContentType = Edoc.Extension,
                                    ID = Edoc.EntryId
                                };
                                Mvx.IoCProvider.Resolve<IAppDataUtil>().AddOrUpdateFileInfo(Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName, info);
                            }
                            EdocOperation.OpenEdocInAnotherAppOperation.OpenEdocInAnotherApp(Edoc, UseShare);
                        }
                        else
                        {
                            ShowError(Strings.MSG_VIEW_EDOC_PERMISSION_DENIED);
                        }
                    }
                    IsDone = true;
                },
                e =>
                {
                    if (IsClosed)
                    {
                        return;
                    }
                    // On cache failure the caller's FailAction runs first, then the operation is
                    // canceled and marked done.
                    if (FailAction != null)
                    {
                        FailAction(e);
                    }
                    Cancel(true);
                    IsDone = true;
                },
                null,
                true);
        }
    }



}
