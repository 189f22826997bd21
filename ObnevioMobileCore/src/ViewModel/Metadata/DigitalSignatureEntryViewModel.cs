/*
 * Backs one signature row. It exposes display text and visibility flags for a DigitalSignature,
 * loads the signature's image through the file cache, holds validation results handed in by the
 * parent list, and deletes the signature through a web service. Extra certificate details are
 * fetched once, on the first expand, by ToggleDetailCommand and copied into Signature. After that,
 * expanding and collapsing only flips ShouldShowDetail. Every detail getter depends on
 * ShouldShowDetail, so its setter raises change notifications for all of them and then calls
 * RefreshTableAction so the view can redraw the row.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Network.Signing;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.File;
using System;
using System.Windows.Input;
namespace Obnevio.Mobile.Core.ViewModel.Metadata
{
    public class DigitalSignatureEntryViewModel : ContentViewModel
    {
        private string _timeStamp;

        /// <summary>
        /// Entry the signature belongs to. Its Entity.EntryID is the DocumentId in the delete and
        /// detail requests and the key into the metadata cache.
        /// </summary>
        public Entry Entry { get; }

        /// <summary>
        /// Shared model that this view model writes into: downloaded image bytes and fetched detail
        /// fields are stored back on it.
        /// </summary>
        public DigitalSignature Signature { get; }

        /// <summary>
        /// Need to set to update UITableView from view
        /// </summary>
        public Action<DigitalSignatureEntryViewModel> RefreshTableAction { get; set; }

        /// <summary>
        /// Set once after a successful detail fetch. From then on, toggling only flips visibility
        /// and sends no request.
        /// </summary>
        private bool _detailDownloaded = false;
        private bool _shouldShowDetail = false;
        public DigitalSignatureEntryViewModel(Entry entry, DigitalSignature signature)
        {
            Entry = entry;
            Signature = signature;

            // Starts the image download at construction, so each row begins fetching as soon as
            // the parent list builds it.
            LoadImageFromRequest();
        }

        #region Signer

        public string SignedByText => Strings.UI_SIGNED_BY;
        public bool ShouldShowSigner => !string.IsNullOrWhiteSpace(Signature?.SignerName);

        #endregion Signer

        #region Timestamp

        public bool ShouldShowTimestamp => Signature?.Timestamp != null;
        /// <summary>
        /// Unlike ShouldShowTimestamp, this reads Signature without a null-conditional. It converts
        /// the value to local time before the resolved IDateTimeUtil formats it.
        /// </summary>
        public string TimestampString => Mvx.IoCProvider.Resolve<IDateTimeUtil>().FormatDateTime(Signature.Timestamp.ToLocalTime());

        #endregion Timestamp

        #region Reason

        public string ReasonText => Strings.UI_REASON;
        public bool ShouldShowComments => !string.IsNullOrWhiteSpace(Signature?.Comments);

        #endregion Reason

        #region Version

        public string VersionText => Strings.UI_VERSION;

        /// <summary>
        /// Null when hidden; otherwise the version number as text, e.g. 3 gives "3".
        /// </summary>
        public string VersionString => ShouldShowVersion ? Signature?.DocumentVersion.ToString() : null;

        /// <summary>
        /// With a null Signature the lifted comparison is null &gt; 0, which evaluates to false.
        /// </summary>
        public bool ShouldShowVersion => (Signature?.DocumentVersion > 0);
        #endregion Version

        #region Image

        public byte[] ImageData => Signature?.ImageData;
        /// <summary>
        /// A null Signature or a null HasImage counts as no image.
        /// </summary>
        public bool HasImage => (Signature?.HasImage ?? false);
        public string NoImageText => Strings.UI_NO_IMAGE;

        /// <summary>
        /// Returns at once when bytes are already present or no request exists, so after a
        /// successful load a further call sends nothing. Otherwise the cache manager is asked for
        /// the file, and the callback reads it from the returned path. If the read fails, ImageData
        /// stays null and no notification is raised.
        /// </summary>
        public void LoadImageFromRequest()
        {
            if (Signature.ImageData != null || Signature.ImageRequest == null)
                return;

            Mvx.IoCProvider.Resolve<IFileCacheManager>().RequestFile(Signature.ImageRequest, (result) =>
            {
                IMvxFileStore fileStore = Mvx.IoCProvider.Resolve<IMvxFileStore>();

                if (fileStore.TryReadBinaryFile(result.Path, out byte[] image))
                {
                    Signature.ImageData = image;
                    // The notification goes through InvokeOnMainThread, so bindings are updated on
                    // the UI thread whatever thread the callback runs on.
                    InvokeOnMainThread(() =>
                    {
                        RaisePropertyChanged(() => ImageData);
                    }, true);
                }
            });
        }

        #endregion Image

        #region Validate

        // validate digital signature
        public DigitalSignatureValidationResults ValidationResults { get; private set; } = null;
        public string InvalidText => Strings.UI_INVALID;

        /// <summary>
        /// Until results arrive, both IsSignatureValid and IsSignatureInvalid are false, which
        /// gives the view a third, neutral state before validation.
        /// </summary>
        public bool IsSignatureValid => ValidationResults != null && ValidationResults.IsSignatureValid;
        public bool IsSignatureInvalid => ValidationResults != null && !ValidationResults.IsSignatureValid;

        public string ValidationMessage => ValidationResults?.ValidationMessage;

        /// <summary>
        /// Called by the parent list after a validation request. It raises all three derived
        /// properties, since none of them stores its own value.
        /// </summary>
        public void SetValidationResult(DigitalSignatureValidationResults validationResults)
        {
            ValidationResults = validationResults;
            RaisePropertyChanged(() => IsSignatureValid);
            RaisePropertyChanged(() => IsSignatureInvalid);
            RaisePropertyChanged(() => ValidationMessage);
        }

        #endregion Validate

        #region Delete

        /// <summary>
        /// Resolved from user settings on every read, not cached.
        /// </summary>
        public bool CanDelete => Mvx.IoCProvider.Resolve<IUserSettingsManager>().HasFeature(Model.BusinessLayer.Contracts.FeatureRight.Delete);
        /// <summary>
        /// A new command instance is created on each read of this property.
        /// </summary>
        public ICommand DeleteCommand => new MvxCommand(() =>
        {
            ShowMessageDialog(Strings.UI_CONFIRM, Strings.UI_DELETE_SIGNATURE_PROMPT, async (result) =>
            {
                if (result.IsCanceled)
                    return;

                string token = ShowProgressDialog();

                DeleteSignatureByIdWS deleteSignature = new DeleteSignatureByIdWS
                {
                    RequestData = new DeleteSignatureByIdRequest()
                    {
                        DocumentId = Entry.Entity.EntryID,
                        SignatureId = Signature.SignatureId
                    }
                };

                bool hasError = await deleteSignature.SendAsync();

                // The progress dialog is closed before the result is checked, so it also closes on
                // error.
                CloseDialog(token);

                // Stops silently on a transport error or a false response: no toast and no list
                // refresh.
                if (hasError || deleteSignature.ResponseData== false)
                    return;

                ShowToast(Strings.MSG_SIGNATURE_DELETED, ToastType.Delete, ToastDuration.Long);

                // Tells listeners for this document to reload signatures; this row is not removed
                // from the parent collection here.
                Messenger.Publish(new RefreshSignatureListMessage(this)
                {
                    DocumentId = Entry.Entity.EntryID
                });

                // Only metadata that is already cached is told to refetch its digital signature
                // data; nothing is created when the entry is not cached.
                if (Mvx.IoCProvider.Resolve<IMetadataManager>().MetadataCache.ContainsKey(Entry.Entity.EntryID))
                {
                    Mvx.IoCProvider.Resolve<IMetadataManager>().MetadataCache[Entry.Entity.EntryID].UpdateEntryMetadata(Network.Metadata.MetadataFlags.FETCH_DIGITALSIGNATURE);
                }
            });
        });

        #endregion Delete

        #region ShowDetails

        public string ShowDetailText => ShouldShowDetail ? Strings.UI_SHOW_LESS_DETAILS : Strings.UI_SHOW_MORE_DETAILS;

        public bool ShouldShowDetail
        {
            get => _shouldShowDetail;
            // Every detail getter below reads ShouldShowDetail, so each one is re-raised here.
            // RefreshTableAction then lets the view update the row; the parent turns it into the
            // row index.
            set
            {
                _shouldShowDetail = value;
                RaisePropertyChanged(() => ShouldShowDetail);
                RaisePropertyChanged(() => ShowDetailText);
                RaisePropertyChanged(() => ShouldShowCounterSigns);
                RaisePropertyChanged(() => ShouldShowCounterSignedBy);
                RaisePropertyChanged(() => ShouldShowIssuedToOrganization);
                RaisePropertyChanged(() => ShouldShowIssuedByOrganization);
                RaisePropertyChanged(() => ShouldShowIssuedOn);
                RaisePropertyChanged(() => ShouldShowExpiresOn);
                RaisePropertyChanged(() => ShouldShowProtocolName);
                RaisePropertyChanged(() => ShouldShowCounterSigns);
                RaisePropertyChanged(() => ShouldShowKeySize);
                RaisePropertyChanged(() => ShouldShowFingerprint);
                RaisePropertyChanged(() => CounterSignedBy);
                RaisePropertyChanged(() => CounterSigns);
                RaisePropertyChanged(() => IssuedToOrganization);
                RaisePropertyChanged(() => IssuedByOrganization);
                RaisePropertyChanged(() => IssuedOn);
                RaisePropertyChanged(() => ExpiresOn);
                RaisePropertyChanged(() => ProtocolName);
                RaisePropertyChanged(() => KeySizeString);
                RaisePropertyChanged(() => Fingerprint);
                RefreshTableAction?.Invoke(this);
            }
        }

        /// <summary>
        /// If the row is expanded or details were already fetched, only visibility flips. Otherwise
        /// the first expand fetches the details. On error the row stays collapsed and
        /// _detailDownloaded stays false, so the next tap tries again.
        /// </summary>
        public ICommand ToggleDetailCommand => new MvxCommand(async () =>
        {

            if (ShouldShowDetail || _detailDownloaded)
            {
                ShouldShowDetail = !ShouldShowDetail;
            }
            else
            {
                string token = ShowProgressDialog();

                GetSignatureInfoWS getSignatureInfo = new GetSignatureInfoWS
                {
                    RequestData = new GetSignatureInfoRequest()
                    {
                        DocumentId = Entry.Entity.EntryID,
                        SignatureId = Signature.SignatureId
                    }
                };

                bool hasError = await getSignatureInfo.SendAsync();

                CloseDialog(token);

                if (!hasError)
                {
                    _detailDownloaded = true;
                    GetSignatureInfoResponse serviceResult = getSignatureInfo.ResponseData;
                    // Copies both the counter-sign info lists and their certificate lists, plus
                    // issuer, subject, validity dates, protocol and key size, into the shared
                    // Signature.
                    Signature.CounterSignedBy = serviceResult.CounterSignedBy;
                    Signature.CounterSigns = serviceResult.CounterSigns;
                    Signature.CounterSignedByCertificates = serviceResult.CountersignedBy;
                    Signature.CounterSignsCertificates = serviceResult.Countersigns;
                    Signature.IssuedToOrganization = serviceResult.IssuedToOrganization;
                    Signature.SubjectInformation = serviceResult.SubjectInformation;
                    Signature.IssuedByOrganization = serviceResult.IssuedByOrganization;
                    Signature.IssuedOn = serviceResult.IssuedOn;
                    Signature.ExpiresOn = serviceResult.ExpiresOn;
                    Signature.ProtocolName = serviceResult.ProtocolName;
                    Signature.KeySize = serviceResult.KeySize;

                    // Set last, so the detail notifications fire only after every field holds the
                    // fetched value.
                    ShouldShowDetail = true;
                }
            }
        });

        #endregion showdetails

        #region counterSigns

        public bool HasCounterSigns => Signature?.CounterSigns?.Count > 0;
        public bool ShouldShowCounterSigns => ShouldShowDetail && HasCounterSigns;
        public string CounterSignsText => Strings.UI_COUNTERSIGNS;
        /// <summary>
        /// Hidden lists return null rather than an empty list.
        /// </summary>
        public System.Collections.Generic.List<CounterSignInfo> CounterSigns => ShouldShowCounterSigns ? Signature?.CounterSigns : null;

        #endregion counterSigns

        #region counterSignedBy

        public bool HasCounterSignedBy => Signature?.CounterSignedBy?.Count > 0;
        public bool ShouldShowCounterSignedBy => ShouldShowDetail && HasCounterSignedBy;
        public string CounterSignedByText => Strings.UI_COUNTERSIGNED_BY_PROMPT;
        public System.Collections.Generic.List<CounterSignInfo> CounterSignedBy => ShouldShowCounterSignedBy ? Signature?.CounterSignedBy : null;

        #endregion counterSignedBy

        #region issuedToOrganization

        public bool ShouldShowIssuedToOrganization => ShouldShowDetail && !string.IsNullOrWhiteSpace(Signature?.IssuedToOrganization);
        public string IssuedToText => Strings.UI_ISSUED_TO;
        /// <summary>
        /// Hidden string details return an empty string, which clears bound labels when the row
        /// collapses.
        /// </summary>
        public string IssuedToOrganization => ShouldShowIssuedToOrganization ? Signature?.IssuedToOrganization : "";

        #endregion issuedToOrganization

        #region issuedByOrganization

        public bool ShouldShowIssuedByOrganization => ShouldShowDetail && !string.IsNullOrWhiteSpace(Signature?.IssuedByOrganization);
        public string IssuedByText => Strings.UI_ISSUED_BY;
        public string IssuedByOrganization => ShouldShowIssuedByOrganization ? Signature?.IssuedByOrganization : "";

        #endregion issuedByOrganization

        #region issuedOn

        public bool ShouldShowIssuedOn => ShouldShowDetail && !string.IsNullOrWhiteSpace(Signature?.IssuedOn);
        public string IssuedOnText => Strings.UI_VALID_FROM;
        public string IssuedOn => ShouldShowIssuedOn ? (Signature?.IssuedOn) : "";

        #endregion issuedOn

        #region expiresOn

        public bool ShouldShowExpiresOn => ShouldShowDetail && !string.IsNullOrWhiteSpace(Signature?.ExpiresOn);
        public string ExpiresOn => ShouldShowExpiresOn ? (Signature?.ExpiresOn) : "";
        public string ExpiresOnText => Strings.UI_VALID_TO;

        #endregion expiresOn

        #region Protocol

        public bool ShouldShowProtocolName => ShouldShowDetail && !string.IsNullOrWhiteSpace(Signature?.ProtocolName);
        public string ProtocolText => Strings.UI_ALGORITHM;
        public string ProtocolName => ShouldShowProtocolName ? (Signature?.ProtocolName) : "";

        #endregion Protocol

        #region keySize

        public bool ShouldShowKeySize => ShouldShowDetail && Signature?.KeySize > 0;
        public string KeySizeText => Strings.UI_KEY_SIZE;
        /// <summary>
        /// A null Signature or KeySize makes the comparison false; a key size of 2048 is shown as
        /// "2048".
        /// </summary>
        public string KeySizeString => ShouldShowKeySize ? Signature?.KeySize.ToString() : "";

        #endregion

        #region Fingerprint

        /// <summary>
        /// CertThumb is not among the fields ToggleDetailCommand copies, so the fingerprint comes
        /// from Signature as it was constructed.
        /// </summary>
        public bool ShouldShowFingerprint => ShouldShowDetail && !string.IsNullOrWhiteSpace(Signature?.CertThumb);
        public string FingerprintText => Strings.UI_THUMBPRINT;
        public string Fingerprint => ShouldShowFingerprint ? (Signature?.CertThumb) : "";

        #endregion
    }
}
