/*
 * Shows the version history of one document entry. Prepare stores the navigation parameter, and
 * Initialize copies it into EntryId, DocID, Repository and LoadPageInfo, looks up the entry's
 * metadata and subscribes to refresh messages. Each refresh sends a GetVersionHistoryWS request;
 * its callback copies the returned items into VersionInformation records, then on the main thread
 * turns them into VersionCellInfo rows in VersionHistoryList. IsLoading blocks overlapping
 * requests and drives the IsEmpty, VersionCount and ShouldShowVersionHistory flags the view binds
 * to. Leaving the screen asks for confirmation while any row is being edited.
 */
using MvvmCross.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Metadata;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;

namespace Obnevio.Mobile.Core.ViewModel.Metadata
{
    /// <summary>
    /// Navigation parameter for VersionHistoryViewModel. OldInit reads EntryId, repository and
    /// loadPageInfo from it, and EntryId also becomes the DocID sent to the service.
    /// </summary>
    public class VersionHistoryViewModelRequestParameter : ContentViewModelParameter
    {
        public string repository { get; set; }
        public int EntryId { get; set; }
        public bool loadPageInfo { get; set; }

        public Entry Entry { get; set; }
    }
    public class VersionHistoryViewModel : ContentViewModel, IMvxViewModel<VersionHistoryViewModelRequestParameter>
    {
        /// <summary>
        /// Holds the parameter from Prepare until Initialize runs, since MvvmCross calls Prepare
        /// first.
        /// </summary>
        private VersionHistoryViewModelRequestParameter _versionHistoryViewModelRequestParameter;

        /// <summary>
        /// Setting EntryId also raises a change for entry, because entry is looked up from _entryId
        /// on every read.
        /// </summary>
        public int EntryId
        {
            get
            {
                return _entryId;
            }

            set
            {
                _entryId = value;
                RaisePropertyChanged(() => EntryId);
                RaisePropertyChanged(() => entry);
            }
        }

        public string Repository { get; set; }

        public int DocID { get; set; }

        public bool LoadPageInfo { get; set; }

        /// <summary>
        /// Resolved from the entry manager on every access rather than cached, so it always follows
        /// the current _entryId.
        /// </summary>
        public Obnevio.Mobile.Core.Model.BusinessLayer.Entry entry => Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(_entryId);

        public Obnevio.Mobile.Core.Model.BusinessLayer.Metadata.Metadata Metadata => _metadata;

        /// <summary>
        /// Reloads the history each time the view appears, in addition to the load started from
        /// OldInit. A load already in progress makes the extra call return early.
        /// </summary>
        public override void ViewAppearing()
        {
            base.ViewAppearing();
            RefreshVersionHistory();
        }

        public bool VersionItemSelected { get; set; }

        public int VersionNumSelected { get; set; } = -1;

        public ObservableCollection<VersionCellInfo> VersionHistoryList { get; set; } = new ObservableCollection<VersionCellInfo>();

        public VersionHistoryViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {

        }

        public void Prepare(VersionHistoryViewModelRequestParameter parameter)
        {
            _versionHistoryViewModelRequestParameter = parameter;
        }

        /// <summary>
        /// Runs after Prepare, so the stored parameter is available to OldInit.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();
            OldInit(_versionHistoryViewModelRequestParameter);
        }

        /// <summary>
        /// Copies the parameter into the bound properties and then picks metadata. For a positive
        /// EntryId it uses the metadata manager's cached entry if one exists, else it builds new
        /// Metadata with FETCH_VERSIONS. For an EntryId of 0 or less it builds one only while an
        /// active new document exists. With no metadata it stops before subscribing or loading.
        /// </summary>
        public void OldInit(VersionHistoryViewModelRequestParameter param)
        {
            EntryId = param.EntryId;
            Repository = param.repository;
            // DocID takes the same value as EntryId. It is the id sent in the request and matched
            // against refresh messages.
            DocID = param.EntryId;
            LoadPageInfo = param.loadPageInfo;

            if (param.EntryId > 0)
            {
                _entry = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(param.EntryId);
                if (Mvx.IoCProvider.Resolve<IMetadataManager>().MetadataCache.ContainsKey(param.EntryId))
                {
                    _metadata = Mvx.IoCProvider.Resolve<IMetadataManager>().MetadataCache[param.EntryId];
                }
                else
                {
                    _metadata = new Obnevio.Mobile.Core.Model.BusinessLayer.Metadata.Metadata(_entry, MetadataFlags.FETCH_VERSIONS);
                }
            }
            else if (Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument != null)
            {
                _metadata = new Obnevio.Mobile.Core.Model.BusinessLayer.Metadata.Metadata(_entry, MetadataFlags.FETCH_VERSIONS);
            }
            if (_metadata == null) return;

            // The token is kept in _refreshToken so Dispose can unsubscribe it.
            _refreshToken = Mvx.IoCProvider.Resolve<IMvxMessenger>().Subscribe<RefreshVersionHistoryMessage>(HandleRefreshVersionHistoryMessage);
            RefreshVersionHistory();
        }

        /// <summary>
        /// Unsubscribes once and clears the token, so a second Dispose does not unsubscribe again.
        /// </summary>
        public override void Dispose()
        {
            if (_refreshToken != null)
            {
                this.Messenger.Unsubscribe<RefreshVersionHistoryMessage>(_refreshToken);
                _refreshToken = null;
            }
            base.Dispose();
        }

        private MvxSubscriptionToken _refreshToken;

        /// <summary>
        /// Navigates back only when ConfirmToCloseAsync returns true.
        /// </summary>
        public override async void Back()
        {
            if (await ConfirmToCloseAsync())
            {
                base.Back();
            }
        }

        /// <summary>
        /// True while any row is in edit mode. For example, three rows with the second one editing
        /// gives true.
        /// </summary>
        public override bool HasUnSavedData
        {
            get
            {
                if (VersionHistoryList != null)
                {
                    return VersionHistoryList.Any(v => v.IsEditing);
                }
                return false;
            }
        }

        /// <summary>
        /// With no row editing it returns true at once. Otherwise it shows the cancel dialog. A
        /// cancelled dialog keeps the screen open, while confirming runs the first editing row's
        /// CancelCommand before returning true.
        /// </summary>
        public override async Task<bool> ConfirmToCloseAsync()
        {
            if (!HasUnSavedData)
            {
                return true;
            }

            MessageDialogResult msgResult = await this.DialogViewPresenter.ShowDialogAsync<MessageDialogResult>(new MessageDialogViewModel()
            {
                Title = Resources.Strings.UI_METADATA_CANCEL_TITLE,
                Message = Resources.Strings.MSG_METADATA_CANCEL,
            });

            if (msgResult.IsCanceled)
                return false;

            VersionHistoryList.FirstOrDefault(v => v.IsEditing)?.CancelCommand.Execute(null);
            return true;
        }

        /// <summary>
        /// A new MvxCommand is created on each read. Each cell gets one in GetVersionHistoryCell,
        /// so a cell can trigger a reload.
        /// </summary>
        public ICommand RefreshCommand =>
        new MvxCommand(
        () => { RefreshVersionHistory(); });

        /// <summary>
        /// Ignores messages for other documents. For example, with DocID 42 it reloads only on a
        /// message whose DocumentId is 42.
        /// </summary>
        void HandleRefreshVersionHistoryMessage(RefreshVersionHistoryMessage message)
        {
            if (DocID == message.DocumentId)
            {
                RefreshVersionHistory();
            }
        }

        bool _isLoading = false;

        /// <summary>
        /// Starts an asynchronous load. A call made while IsLoading is true returns without
        /// sending, so overlapping refreshes collapse into the one already running. The old
        /// VersionInfoList is emptied, but the visible rows stay until the response rebuilds them.
        /// </summary>
        private void RefreshVersionHistory()
        {
            if (VersionInfoList == null)
            {
                VersionInfoList = new List<VersionInformation>();
            }
            if(IsLoading)
            {
                return;
            }

            // Set before sending so a second call returns early. The response callback clears it
            // on both the success and the error path.
            IsLoading = true;
            VersionInfoList.Clear();

            GetVersionHistoryWS webService = new GetVersionHistoryWS()
            {
                RequestData = new GetVersionHistoryRequest()
                {
                    repository = Repository,
                    docID = DocID,
                    loadPageInfo = LoadPageInfo,
                    metadataFlags = 16
                }
            };
            // The callback is registered before Send so the response reaches
            // GetVersionHistoryReceived.
            webService.AddResponseCallback(GetVersionHistoryReceived);
            webService.Send();
        }

        /// <summary>
        /// On error it drops VersionInfoList, leaves the current rows in place and only clears
        /// IsLoading. On success it rebuilds VersionInfoList field by field from the response
        /// items, then switches to the main thread to update the bound collection and flags.
        /// </summary>
        private void GetVersionHistoryReceived(IWebService<GetVersionHistoryResponseItem[]> response)
        {
            if (response.HasError)
            {
                VersionInfoList = null;
                InvokeOnMainThread(() => { this.IsLoading = false; });
                return;
            }

            VersionInfoList = new List<VersionInformation>();

            foreach (var versionInfoResponse in response.ResponseData)
            {
                var versionInfo = new VersionInformation()
                {
                    VersionNumber = versionInfoResponse.VersionNumber,
                    CreatorName = versionInfoResponse.CreatorName,
                    CreateDate = versionInfoResponse.CreateDate,
                    FriendlyCreateDate = versionInfoResponse.FriendlyCreateDate,
                    Labels = versionInfoResponse.Labels,
                    Comment = versionInfoResponse.Comment,
                    Signatures = versionInfoResponse.Signatures,
                    VersioningChangesString = versionInfoResponse.VersioningChangesString,
                    IsDeleted = versionInfoResponse.IsDeleted,
                    SignatureCount = versionInfoResponse.SignatureCount,
                    ImagePages = versionInfoResponse.ImagePages,
                    TextPages = versionInfoResponse.TextPages,
                    HasEDocFile = versionInfoResponse.HasEDocFile,
                    EdocExt = versionInfoResponse.EdocExt
                };
                VersionInfoList.Add(versionInfo);
            }
            // Order matters here. Rows are built before IsLoading turns false, so IsEmpty and
            // VersionCount, which the IsLoading setter raises again, see the new count.
            // ShouldShowVersionHistory is raised last because the setter does not raise it.
            InvokeOnMainThread(() =>
            {
                GetVersionHistoryCell();
                RaisePropertyChanged(() => IsEmpty);
                this.IsLoading = false;
                RaisePropertyChanged(() => ShouldShowVersionHistory);
            });

        }

        public string EmptyString => Resources.Strings.UI_EMPTY_VERSION_HISTORY;

        public string Title => Resources.Strings.UI_VERSION_HISTORY;

        /// <summary>
        /// True only after loading ends with at least one row. For example, 0 rows or a load in
        /// progress hides the list.
        /// </summary>
        public bool ShouldShowVersionHistory => !IsLoading && VersionHistoryList != null && VersionHistoryList.Count != 0;


        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                _isLoading = value;
                RaisePropertyChanged(()=>IsLoading);
                RaisePropertyChanged(() => IsEmpty);
                RaisePropertyChanged(() => VersionCount);
            }
        }
        /// <summary>
        /// False during a load even with no rows, so the empty message is not shown while the
        /// request runs.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return !IsLoading && (VersionHistoryList == null || VersionHistoryList.Count == 0);
            }
        }

        /// <summary>
        /// Returns 0 when IsEmpty. During a load IsEmpty is false, so it reports the rows currently
        /// shown, for example 3 old rows while a refresh runs.
        /// </summary>
        public int VersionCount
        {
            get
            {
                if(IsEmpty)
                {
                    return 0;
                }
                return VersionHistoryList.Count;
            }
        }

        public Func<bool> IsRightPanel { get; set; }

        /// <summary>
        /// Plain record of one response item, kept between the service callback and cell building.
        /// </summary>
        public class VersionInformation
        {
            public int VersionNumber;
            public string CreatorName;
            public DateTime CreateDate;
            public string FriendlyCreateDate;
            public string Labels;
            public string Comment;
            public string Signatures;
            public string VersioningChangesString;
            public bool IsDeleted;
            public int SignatureCount;
            public int ImagePages;
            public int TextPages;
            public long HasEDocFile;
            public string EdocExt;
        }

        /// <summary>
        /// Filled by the response callback and set to null on error. RefreshVersionHistory
        /// recreates it when it is null.
        /// </summary>
        private List<VersionInformation> VersionInfoList { get; set; }


        private int _entryId;
        private Obnevio.Mobile.Core.Model.BusinessLayer.Entry _entry;
        private Obnevio.Mobile.Core.Model.BusinessLayer.Metadata.Metadata _metadata;

        /// <summary>
        /// Rebuilds VersionHistoryList from VersionInfoList. The list is cleared first, so with no
        /// data the screen shows no rows. Only the first item in response order gets LatestVersion
        /// true, because the flag is reset after the first cell.
        /// </summary>
        private void GetVersionHistoryCell()
        {
            VersionHistoryList.Clear();
            if (VersionInfoList == null || VersionInfoList.Count < 1)
            {
                RaisePropertyChanged(() => IsEmpty);
                return;
            }

            bool isLastestVersion = true;
            foreach (var versioninfo in VersionInfoList)
            {
                // Each optional field is shown only when it is non-empty: null or "" hides the
                // date, creator, comment, label and changes, and a VersionNumber of 0 or less
                // hides the title. SuperViewBack lets a cell close this screen through Back, which
                // asks for confirmation first.
                VersionCellInfo cell = new VersionCellInfo()
                {
                    entry = entry,
                    Metadata = _metadata,
                    EntryId = EntryId,
                    DocId = DocID,
                    LatestVersion = isLastestVersion,
                    VersionNumber = versioninfo.VersionNumber,
                    VersionNumText = string.Format(Resources.Strings.UI_VERSION_LABEL, versioninfo.VersionNumber),
                    ShouldShowVersionTitle = versioninfo.VersionNumber > 0,

                    VersionDate = versioninfo.FriendlyCreateDate,
                    ShouldShowVersionDate = !(versioninfo.FriendlyCreateDate == null || versioninfo.FriendlyCreateDate.Length < 1),

                    Creator = versioninfo.CreatorName,
                    ShouldShowCreator = !(versioninfo.CreatorName == null || versioninfo.CreatorName.Length < 1),

                    Comment = versioninfo.Comment,
                    ShouldShowComment = !(versioninfo.Comment == null || versioninfo.Comment.Length < 1),

                    Label = versioninfo.Labels,
                    ShouldShowLabel = !(versioninfo.Labels == null || versioninfo.Labels.Length < 1),

                    RefreshVersionHistoryList = RefreshCommand,
                    IsEditing = false,

                    ShouldShowChanges = versioninfo.VersioningChangesString != null && versioninfo.VersioningChangesString.Length > 0,
                    Changes = versioninfo.VersioningChangesString,
                    IsRightPanel = IsRightPanel,
                    SuperViewBack = () => { this.Back(); },
                };
                VersionHistoryList.Add(cell);

                isLastestVersion = false;
            }
        }



        /// <summary>
        /// Reads from entry, which is looked up by _entryId each time.
        /// </summary>
        public bool ShouldShowMoreMenu
        {
            get
            {
                return entry.CanModifyContents;
            }
        }
    }

}
