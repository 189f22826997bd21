/*
 * Lists the business processes that can be started on a set of entries and lets the user start
 * one. MvvmCross calls Prepare with a JSON list of entry ids. Initialize then decodes the list,
 * and Refresh asks the server for startable processes, building one RowViewModel per result. At
 * most one row is tracked as expanded, in a static field shared by every instance. A row asks for
 * confirmation, sends the start request and shows the outcome; on a plain success it closes the
 * screen through its OnClose callback.
 */
using System;
using System.Collections.Generic;
using MvvmCross.ViewModels;
using Obnevio.Mobile.Core.Network;
using System.Windows.Input;
using MvvmCross.Base;
using System.Linq;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Commands;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Network.BusinessProcess;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.Resources;

namespace Obnevio.Mobile.Core.ViewModel.BusinessProcess
{
    public class BusinessProcessStartViewModel : ContentViewModel, IMvxViewModel<BusinessProcessStartViewModel.Request>
    {
        private List<RowViewModel> _bpList;
        private List<int> _entryIds;
        private string _errorString;

        /// <summary>
        /// The field is static, so it is shared across all instances of this view model. Refresh
        /// clears it, and MakeActive compares against it by reference.
        /// </summary>
        private static RowViewModel _activeBp;

        private Request _requestParameter;

        public BusinessProcessStartViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
            // Dispose must unsubscribe with this token. The close command publishes
            // BPStartCloseMessage, and this handler closes the view without checking the sender,
            // so every subscribed instance closes.
            _token = Messenger.Subscribe<BPStartCloseMessage>(BPStartCloseMessage);
        }

        public override async System.Threading.Tasks.Task Initialize()
        {
            await base.Initialize();
            OldInit();
        }

        public void OldInit()
        {
            var _jsonConverter = Mvx.IoCProvider.Resolve<IMvxJsonConverter>();
            // Prepare must run first, or _requestParameter is null here. The JSON must be an
            // integer array; for example, "[12,40]" gives entry ids 12 and 40.
            _entryIds = _jsonConverter.DeserializeObject<List<int>>(_requestParameter.EntryIdsInJsonFormat);
            Refresh();
        }

        public class Request
        {
            public string EntryIdsInJsonFormat { get; set; }
        }

        public void Prepare(BusinessProcessStartViewModel.Request requestParameter) { _requestParameter = requestParameter; }

        private void BPStartCloseMessage(BPStartCloseMessage message)
        {
            OnCloseView();
        }

        #region Pressed Implementation
        public ICommand BPStartCloseCommand
        {
            get
            {
                return new MvxCommand(() => BPStartClose());
            }
        }



        private void BPStartClose()
        {
            Messenger.Publish(new BPStartCloseMessage(this));
        }

        private MvvmCross.Plugin.Messenger.MvxSubscriptionToken _token;

        /// <summary>
        /// Unsubscribing with the constructor's token stops this instance from reacting to later
        /// close messages.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            Messenger.Unsubscribe<BPStartCloseMessage>(_token);
        }
        #endregion

        #region Properties

        public List<int> EntryIds => _entryIds;

        public string Title
        {
            get
            {
                return Strings.UI_START_PROCESS;
            }
        }

        /// <summary>
        /// A null list means still loading. The getter hides null behind an empty list, while
        /// Initialized and Loading read the raw field. The setter notifies every dependent property
        /// so bindings switch from loading to content.
        /// </summary>
        public List<RowViewModel> BpList
        {
            get
            {
                return _bpList ?? (new List<RowViewModel>());
            }
            set
            {
                _bpList = value;
                RaisePropertyChanged(() => Initialized);
                RaisePropertyChanged(() => Loading);
                RaisePropertyChanged(() => BpList);
                RaisePropertyChanged(() => ShouldShowContent);
            }
        }

        public string ErrorString
        {
            get
            {
                return _errorString ?? "";
            }
            set
            {
                _errorString = value;
                RaisePropertyChanged(() => ErrorString);
                RaisePropertyChanged(() => HasError);
                RaisePropertyChanged(() => ShouldShowContent);
            }
        }
        public bool HasError
        {
            get
            {
                return !string.IsNullOrWhiteSpace(_errorString);
            }
        }

        /// <summary>
        /// Content shows only once a list exists and no message is set. After the
        /// no-startable-process result, both an empty list and an error exist, so the content stays
        /// hidden.
        /// </summary>
        public bool ShouldShowContent
        {
            get
            {
                return Initialized
                    && !HasError;
            }
        }

        public bool Initialized
        {
            get
            {
                return _bpList != null;
            }
        }

        public bool Loading
        {
            get
            {
                return !Initialized;
            }
        }
        #endregion

        /// <summary>
        /// Represents one startable process row. It copies the process fields, keeps the entry ids
        /// to start the process on, and serves as its own progress indicator for the start request.
        /// </summary>
        public class RowViewModel : BaseViewModel, IExpandable, IWebServiceIndicator
        {
            private bool _isFavorite;
            private bool _expanded;
            public List<int> EntryIds { get; private set; }
            public string Name { get; private set; }
            public string Instructions { get; private set; }
            public int Id { get; private set; }
            public bool IsRetired { get; private set; }
            public bool IsDisabled { get; private set; }
            public int IconIndex { get; private set; }
            public bool CanStart { get; private set; }
            public bool CanView { get; private set; }
            public bool HasInstruction { get; private set; }
            /// <summary>
            /// The owning screen must set this before a start can succeed with an empty reply,
            /// because DoStartBp calls it directly.
            /// </summary>
            public Action OnClose { get; set; }

            public bool IsFavorite
            {
                get
                {
                    return _isFavorite;
                }
                set
                {
                    // Setting the same value sends no request. A change is stored first and then
                    // sent to the server.
                    if (_isFavorite == value) return;
                    _isFavorite = value;

                    AddOrRemoveFavorite();
                }
            }

            public bool Expanded
            {
                get
                {
                    return _expanded;
                }
                set
                {
                    SetExpanded(value);
                }
            }

            /// <summary>
            /// When silent is true, only the field changes and no Expanded notification is raised.
            /// EntryClickSilentCommand reaches this with silent set through MakeActive.
            /// </summary>
            public void SetExpanded(bool expanded, bool silent = false)
            {
                _expanded = expanded;
                if (!silent)
                {
                    RaisePropertyChanged(() => Expanded);
                }
            }

            // Command
            public string StartBpLabel
            {
                get
                {
                    return Strings.UI_START_BP_TITLE;
                }
            }

            public ICommand StartBpCommand
            {
                get
                {
                    return new MvxCommand(() => StartBp());
                }
            }

            public RowViewModel(Model.BusinessLayer.BusinessProcess.BusinessProcess businessProcess, List<int> entryIds)
            {
                this.EntryIds = entryIds;
                this.Name = businessProcess.Name;
                this.Instructions = businessProcess.Instructions;
                this.Id = businessProcess.Id;
                this._isFavorite = businessProcess.IsFavorite;
                this.IsRetired = businessProcess.IsRetired;
                this.IsDisabled = businessProcess.IsDisabled;
                this.IconIndex = businessProcess.IconIndex;
                this.CanStart = businessProcess.CanStart;
                this.CanView = businessProcess.CanView;
                this.HasInstruction = Instructions.Length > 0;
            }

            /// <summary>
            /// Holds the id of the open progress dialog and is empty when none is shown. It is
            /// separate from the outer class's subscription token.
            /// </summary>
            private string _token = string.Empty;

            /// <summary>
            /// Only a confirmation result that is not canceled leads to DoStartBp.
            /// </summary>
            private void StartBp()
            {
                var message = new MessageDialogViewModel()
                {
                    Title = Strings.UI_START_BP_TITLE,
                    Message = string.Format(Strings.UI_START_BP_MESSAGE_FORMATTER, this.Name)
                };
                DialogViewPresenter.ShowDialog(message, (result) =>
                {
                    if (!result.IsCanceled)
                    {
                        DoStartBp();
                    }
                });
            }

            /// <summary>
            /// The service's own alert is turned off, and the callback reports the outcome itself.
            /// An empty or whitespace reply counts as plain success: a toast is shown, then OnClose
            /// runs. Any other reply text is shown in a dialog without cancel, and the screen stays
            /// open. Both success paths publish RefreshBPMessage with the entry ids. An error shows
            /// the server's message, formatted with the process name.
            /// </summary>
            private void DoStartBp()
            {
                var request = new StartProcessWS()
                {
                    RequestData = new StartProcessRequest()
                    {
                        entryIDs = this.EntryIds,
                        entryPages = new List<int>(),
                        processId = this.Id
                    },
                    ShouldShowAlert = false
                };
                // Registers this row as the request's indicator, so its StartIndicating and
                // StopIndicating show and close the progress dialog.
                request.AddIndicator(this);
                request.AddResponseCallback((result) =>
                {
                    if (!result.HasError)
                    {
                        if (string.IsNullOrWhiteSpace(result.ResponseData))
                        {
                            ShowToast(Strings.UI_START_BP_SUCCESS_MESSAGE, ToastType.Confirm);
                            this.OnClose();
                        }
                        else
                        {
                            var message = new MessageDialogViewModel()
                            {
                                Title = string.Format(Strings.UI_START_BP_RESULT_TITLE_FORMATTER, Name),
                                Message = result.ResponseData,
                                CancelDisabled = true
                            };
                            DialogViewPresenter.ShowDialog<MessageDialogResult>(message, null);
                        }
                        Messenger.Publish(new RefreshBPMessage(this) { EntryIds = this.EntryIds });
                    }
                    else
                    {
                        ShowError(string.Format(Strings.UI_START_BP_ERROR_FORMATTER, Name, result.Error.Message));
                    }
                });
                request.Send();
            }

            /// <summary>
            /// IsFavorite already holds the new value when this runs. On failure, the field is
            /// reset directly rather than through the setter, so no second request goes out. For
            /// example, switching favorite on sends the add request, and if it fails, _isFavorite
            /// returns to false and the change is raised.
            /// </summary>
            private void AddOrRemoveFavorite()
            {
                var request = new FavoriteProcessRequest()
                {
                    processId = this.Id
                };
                if (IsFavorite)
                {
                    var addRequest = new AddFavoriteProcessWS()
                    {
                        RequestData = request
                    };

                    addRequest.AddResponseCallback((response) =>
                    {
                        if (!response.HasError)
                        {
                            return;
                        }
                        _isFavorite = false;
                        RaisePropertyChanged(() => IsFavorite);
                    });
                    addRequest.Send();
                }
                else
                {
                    var removeRequest = new RemoveFavoriteProcessWS()
                    {
                        RequestData = request
                    };

                    removeRequest.AddResponseCallback((response) =>
                    {
                        if (!response.HasError)
                        {
                            return;
                        }
                        _isFavorite = true;
                        RaisePropertyChanged(() => IsFavorite);
                    });
                    removeRequest.Send();
                }
            }

            #region Indicaor
            /// <summary>
            /// The returned dialog id is kept so StopIndicating can close that exact dialog and
            /// reset _token to empty.
            /// </summary>
            public void StartIndicating(IWebService ws)
            {
                _token = DialogViewPresenter.ShowDialog(
                    new ProgressDialogViewModel()
                    {
                        Title = string.Format(Strings.UI_START_BP_RESULT_TITLE_FORMATTER, Name),
                        Message = string.Empty,
                        CancelDisabled = false
                    }, null);
            }

            public void StopIndicating(IWebService ws)
            {
                CloseDialog(_token);
                _token = string.Empty;
            }

            #endregion
        }

        /// <summary>
        /// Clearing the list first makes the screen report Loading until the callback sets BpList.
        /// If the add-on lacks the business-process feature, no request is sent, and the result is
        /// an empty list with the version message.
        /// </summary>
        private void Refresh()
        {
            BpList = null;
            _activeBp = null;
            if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonHasBPFeature)
            {
                ErrorString = Strings.MSG_BP_VERSION_TOO_LOW;
                BpList = new List<RowViewModel>();
                return;
            }
            ErrorString = string.Empty;

            var webService = new GetStartableProcessesWS()
            {
                RequestData = new GetStartableProcessesRequest()
                {
                    entryIDs = _entryIds,
                    entryPages = new List<int>(),
                    listingID = string.Empty,
                    isFolder = 1,
                    includeRetiredFavorites = true,
                }
            };
            webService.AddResponseCallback((wsResult) =>
            {
                // A failed request shows the empty list and its message, as an empty reply does.
                if (!wsResult.HasError && wsResult.ResponseData != null && wsResult.ResponseData.Count > 0)
                {
                    // Sorting uses the process type's default comparison before rows are built, so
                    // row order follows that comparison.
                    wsResult.ResponseData.Sort();
                    var dataSource = wsResult.ResponseData.Select(bp =>
                   {
                       // Every row shares the same entry id list and gets an OnClose that
                       // navigates back from this screen.
                       var vm = new RowViewModel(bp, _entryIds)
                       {
                           OnClose = () => Back()
                       };
                       return vm;
                   }).ToList();

                    // Expands the first row that can start, or else the first row. This branch
                    // only runs with a non-empty list, so dataSource[0] exists. The row is
                    // expanded before BpList is assigned and bound.
                    MakeActive(dataSource.FirstOrDefault(vm => vm.CanStart) ?? dataSource[0]);
                    BpList = dataSource;
                }
                else
                {
                    BpList = new List<RowViewModel>();
                    ErrorString = Strings.MSG_NO_STARTABLE_BP;
                }
            });
            webService.Send();
        }

        public ICommand EntryClickCommand
        {
            get
            {
                return new MvxCommand<RowViewModel>(vm => MakeActive(vm));
            }
        }

        /// <summary>
        /// Works like EntryClickCommand but raises no Expanded notifications.
        /// </summary>
        public ICommand EntryClickSilentCommand
        {
            get
            {
                return new MvxCommand<RowViewModel>(vm => MakeActive(vm, true));
            }
        }

        /// <summary>
        /// Tapping the already active row does nothing, so a row can't be collapsed this way.
        /// Otherwise the previous row collapses, the new one expands, and it becomes the active
        /// row.
        /// </summary>
        private void MakeActive(RowViewModel rvm, bool silent = false)
        {
            if (_activeBp == rvm) return;
            if (_activeBp != null)
            {
                _activeBp.SetExpanded(false, silent);
            }
            rvm.SetExpanded(true, silent);
            _activeBp = rvm;
        }

    }
}
