/*
 * Lists the digital signatures of one entry and offers validate and sign actions. Navigation hands
 * a parameter to Prepare. Initialize then resolves the Entry, picks its Metadata (the cached one,
 * a newly built one, or the active new document's), subscribes to its Refreshed event and calls
 * Refresh. Refresh requests the entry's signatures from the server and wraps each in a
 * DigitalSignatureEntryViewModel, whose row callback is turned into its index in Signatures.
 * Validate sends every listed signature id in one request and hands each returned result to its
 * row; Dispose removes the Refreshed handler.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Network.Metadata;
using Obnevio.Mobile.Core.Network.Signing;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Obnevio.Mobile.Core.ViewModel.Metadata
{
    public class DigitalSignatureViewModel : ContentViewModel, IMvxViewModel<DigitalSignatureViewModelRequestParameter>
    {
        /// <summary>
        /// Stored by Prepare and read by Initialize, so Prepare has to run first.
        /// </summary>
        private DigitalSignatureViewModelRequestParameter _digitalSignatureViewModelRequestParameter;

        public Entry Entry { get; set; }

        /// <summary>
        /// Receives a row index from a child row, or -1 after validation.
        /// </summary>
        public Action<int> RefreshTableAction { get; set; }

        public ObservableCollection<DigitalSignatureEntryViewModel> Signatures { get; set; } = new ObservableCollection<DigitalSignatureEntryViewModel>();
        public DigitalSignatureViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
        }

        /// <summary>
        /// Supplies VersionNum for the enable flags and the Refreshed event this view model listens
        /// to.
        /// </summary>
        private Model.BusinessLayer.Metadata.Metadata _metadata;
        public void Prepare(DigitalSignatureViewModelRequestParameter parameter)
        {
            _digitalSignatureViewModelRequestParameter = parameter;
        }

        public override async Task Initialize()
        {
            await  base.Initialize();
            OldInit(_digitalSignatureViewModelRequestParameter);
        }
        public void OldInit(DigitalSignatureViewModelRequestParameter param)
        {
            Entry = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(param.EntryId);
            if (param.EntryId > 0)
            {
                Entry = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(param.EntryId);
                // A cached metadata object is reused and its form logic values are reloaded; the
                // returned task is not awaited.
                if (Mvx.IoCProvider.Resolve<IMetadataManager>().MetadataCache.ContainsKey(param.EntryId))
                {
                    _metadata = Mvx.IoCProvider.Resolve<IMetadataManager>().MetadataCache[param.EntryId];
                    _metadata.Fields.ReloadAllFormLogicValuesAsync();
                }
                else
                {
                    // create our own metadata object
                    _metadata = new Model.BusinessLayer.Metadata.Metadata(Entry, MetadataFlags.FETCH_FIELDS | MetadataFlags.FETCH_TAGS | MetadataFlags.FETCH_PROPERTIES | MetadataFlags.FETCH_DIGITALSIGNATURE);
                }
            }
            else if(Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument!=null)
            {
                // With no positive entry id, the metadata of the document currently being created
                // is used instead.
                _metadata = Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument.Metadata;
            }

            // This subscription pairs with the unsubscribe in Dispose.
            _metadata.Refreshed += MetadataRefreshed;
            Refresh();
        }
        #region lifecycle

        public override void Dispose()
        {
            // Null when OldInit never assigned it, so the check avoids dereferencing it before
            // removing the handler.
            if (_metadata != null)
                _metadata.Refreshed -= MetadataRefreshed;
            base.Dispose();
        }

        #endregion

        public string Title => Strings.UI_SIGNATURE;

        #region Loading

        private bool _isLoading;
        /// <summary>
        /// IsEmpty and CanValidate are derived from IsLoading, so both are raised along with it.
        /// </summary>
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                RaisePropertyChanged(() => IsLoading);
                RaisePropertyChanged(() => IsEmpty);
                RaisePropertyChanged(() => CanValidate);
            }
        }

        public string EmptyString => Strings.UI_EMPTY_SIGNATURE;
        /// <summary>
        /// Stays false during loading, so the empty message does not flash while the list is
        /// cleared and refetched.
        /// </summary>
        public bool IsEmpty => !IsLoading && Signatures.Count == 0;

        #endregion Loading

        #region refresh

        /// <summary>
        /// On a metadata error, the error is shown and the page navigates back once it is
        /// dismissed. Only MetadataUpdateEventArgs trigger a reload, and Refresh is queued to the
        /// main thread because it changes the bound collection.
        /// </summary>
        public void MetadataRefreshed(object sender, EventArgs e)
        {
            if (_metadata.HasError)
            {
                ShowError(_metadata.Error, (result) => { Back(); });
                return;
            }
            if (!(e is MetadataUpdateEventArgs))
            {
                return;
            }
            Mvx.IoCProvider.Resolve<IMvxMainThreadDispatcher>().RequestMainThreadAction(Refresh);
        }

        public async void Refresh()
        {
            // Guards against overlapping reloads: a call made while one is in flight returns
            // without doing anything.
            if (IsLoading)
                return;

            IsLoading = true;
            // Cleared before the request, so the list is empty while loading and stays empty if
            // the request fails.
            Signatures.Clear();

            GetEntryMetadataWS getEntryMetadata = new GetEntryMetadataWS
            {
                RequestData = new GetEntryMetadataRequest()
                {
                    entryID = Entry.Entity.EntryID,
                    flags = 32
                }
            };

            bool hasError = await getEntryMetadata.SendAsync();

            // Reset before the error check, so the loading state also ends on failure.
            IsLoading = false;

            if (hasError)
                return;

            foreach (DigitalSignatureInfo serviceSignature in getEntryMetadata.ResponseData.DigitalSignatures.Signatures)
            {
                DigitalSignatureEntryViewModel sig = new DigitalSignatureEntryViewModel(Entry, new DigitalSignature(serviceSignature, Entry.Entity.EntryID))
                {
                    RefreshTableAction = (model) =>
                    {
                        // Turns the child callback into a row index; IndexOf gives -1 if the row
                        // is no longer in the collection.
                        RefreshTableAction?.Invoke(Signatures.IndexOf(model));
                    }
                };
                Signatures.Add(sig);
            }

            // Adding to the collection does not raise these derived properties, so they are raised
            // once after the loop.
            RaisePropertyChanged(() => IsEmpty);
            RaisePropertyChanged(() => CanValidate);
            RaisePropertyChanged(() => SignEabled);
            RaisePropertyChanged(() => ValiadateEnabled);

        }

        #endregion Refresh

        #region validate

        public string ValidateText => Strings.UI_VALIDATE;

        /// <summary>
        /// True only when the metadata's VersionNum is 0; SignEabled uses the same test.
        /// </summary>
        public bool ValiadateEnabled => _metadata.VersionNum == 0;
        public ICommand ValidateCommand => new MvxCommand(Validate);

        public bool CanValidate => !IsLoading && !IsEmpty;

        /// <summary>
        /// Rows whose id is missing from the response keep their earlier result. The table callback
        /// receives -1 whether or not the request failed.
        /// </summary>
        private async void Validate()
        {
            string token = ShowProgressDialog();

            VerifySignaturesBySigListByVersionWS wsObj = new VerifySignaturesBySigListByVersionWS()
            {
                RequestData = new VerifySignaturesBySigListByVersionRequest()
                {
                    DocumentId = Entry.Entity.EntryID,
                    SignatureList = Signatures.Select(sig => sig.Signature.SignatureId).ToArray(),
                    CompareToLatestVersion = true
                }
            };

            bool hasError = await wsObj.SendAsync();

            CloseDialog(token);

            if (!hasError)
            {
                foreach (var sigVM in Signatures)
                {
                    if (wsObj.ResponseData.ContainsKey(sigVM.Signature.SignatureId))
                    {
                        sigVM.SetValidationResult(new DigitalSignatureValidationResults(wsObj.ResponseData[sigVM.Signature.SignatureId]));
                    }
                }
            }

            RefreshTableAction?.Invoke(-1);
        }

        #endregion validate

        #region sign

        /// <summary>
        /// Read-only when user settings say so, or when the entry is checked out and IsOwner is
        /// false.
        /// </summary>
        public bool IsReadonly => Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsReadOnly || (Entry.Entity.IsCheckedOut && !Entry.Entity.IsOwner);

        /// <summary>
        /// All six conditions must hold; any single false one disables signing.
        /// </summary>
        public bool CanSign => BaseApp.SupportPickCertificate
                        && Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportDigitalSignature
                        && Mvx.IoCProvider.Resolve<IUserSettingsManager>().ServerHasDigitalSignature
                        && !IsReadonly
                        && Entry.Entity.IsDocument
                        && Entry.CanReadEntry;

        public bool SignEabled => _metadata.VersionNum == 0;
        public string SignText => Strings.UI_SIGN;
        public ICommand SignCommand => new MvxCommand(Sign);

        private void Sign()
        {
            // The single entry id is sent as a JSON array, e.g. 42 becomes "[42]".
            NavigatePublic<SignDocumentViewModel, SignDocumentViewModel.Request>(new SignDocumentViewModel.Request
            {
                EntryIdsJson = JsonConvert.SerializeObject(new int[] { Entry.Entity.EntryID }),
            });
        }

        #endregion sign
    }
}
