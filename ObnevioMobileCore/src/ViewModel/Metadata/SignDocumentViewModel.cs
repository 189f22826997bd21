/*
 * Drives a signing dialog for one or more documents: it loads the entries, lets the user pick a
 * certificate and a signature image, and then signs every entry in one operation. Prepare stores
 * the navigation request and Initialize hands it to OldInit. OldInit resolves the entries and
 * requests the existing signature thumbprints, then the signing settings in a nested callback,
 * while it restores the last image and certificate from local settings. The Certificate setter
 * combines the thumbprint set with Version to decide which countersign and remove-previous options
 * appear. Images from the signature pad, camera, gallery or platform picker are fitted into a
 * 192x96 box before Sign runs the operation and returns.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Signing;
using Obnevio.Mobile.Core.Operation.SigningOperation;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Service;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Forms;
using Obnevio.Mobile.Core.ViewModel.Upload;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.File;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Obnevio.Mobile.Core.ViewModel.Metadata
{
    public class SignDocumentViewModel : ContentViewModel, IMvxViewModel<SignDocumentViewModel.Request>
    {
        #region Data Members

        /// <summary>
        /// Documents resolved from entryIds; an empty array when the request carried no ID JSON, so
        /// Title, Message and Sign never see null from OldInit.
        /// </summary>
        public Entry[] Entries { get; set; }
        /// <summary>
        /// Passed straight to the signing operation; the countersign default applies only when it
        /// is 0, and both options can be shown only when it is 0 or less.
        /// </summary>
        public int Version { get; set; }

        /// <summary>
        /// Kept so Dispose can unsubscribe the same handler that OldInit registered.
        /// </summary>
        private MvxSubscriptionToken _messageToken;

        /// <summary>
        /// Deserialized IDs, also sent to the thumbprint request and published in
        /// RefreshSignMessage after a successful sign; null when the request had no JSON.
        /// </summary>
        public int[] entryIds;
        private Request _request;
        /// <summary>
        /// The image bounding box is 192 wide by 96 high; when the image is turned a quarter turn
        /// the two limits swap roles in the size checks and in Resize.
        /// </summary>
        public const int ImageMaxWidth = 192;
        public const int ImageMaxHeight = 96;
        private byte[] _imageBytes;
        /// <summary>
        /// Correlation ID for the pending SignatureViewModel navigation; null when no drawn
        /// signature is awaited, so stray SignatureUpdateMessages are ignored.
        /// </summary>
        private string _sigVmId;
        /// <summary>
        /// Thumbprints of the signatures already on the entries, as returned by the server; stays
        /// null until the first response, and the Certificate setter skips its option logic while
        /// it is null.
        /// </summary>
        private List<string> _signaturesThumbprintSet;
        private CertificateInfo _certificate;
        private bool _shouldShowCountersign;
        private bool _shouldCountersign;
        private bool _shouldShowRemovePrevious;
        private bool _shouldRemovePrevious;

        #endregion

        #region Constructor

        public SignDocumentViewModel(IMvxNavigationService navigationService = null)
            : base(navigationService)
        {
        }

        #endregion

        #region Lifecycle

        /// <summary>
        /// MvvmCross calls this before Initialize; it only stores the request so that OldInit can
        /// read it once base initialization has finished.
        /// </summary>
        public void Prepare(SignDocumentViewModel.Request parameter)
        {
            this._request = parameter;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            this.OldInit(this._request);
        }

        public void OldInit(Request request)
        {
            // A null EntryIdsJson leaves entryIds null, so the thumbprint request below is sent
            // with null docIDs.
            this.entryIds = request.EntryIdsJson == null ? null : JsonConvert.DeserializeObject<int[]>(request.EntryIdsJson);
            // Each ID is looked up on its own through IEntryManager, and the results keep the
            // order of the JSON array.
            this.Entries = this.entryIds?.Select((id) => Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(id)).ToArray() ?? new Entry[0];
            this.Version = request.Version;
            // Subscribed before any signature navigation can start, so a reply from the signature
            // pad always reaches HandleSignatureUpdateMessage.
            this._messageToken = this.Messenger.Subscribe<SignatureUpdateMessage>(HandleSignatureUpdateMessage);
            // One progress dialog covers both chained requests; it is closed on the first error or
            // when the settings response arrives.
            var loadingToken = this.ShowProgressDialog("", "", null, true);
            GetSignatureThumbprintSetWS sendThumb = new GetSignatureThumbprintSetWS()
            {
                RequestData = new GetSignatureThumbprintSetRequest()
                {
                    docIDs = this.entryIds
                },
                ShouldShowAlert = false
            };
            // The settings request is created and sent only inside this callback, so it runs only
            // after the thumbprint set has loaded without error.
            sendThumb.AddResponseCallback((response) =>
            {
                if (response.HasError)
                {
                    // The dialog must close before the error is shown; ShowErrorAndClose then
                    // leaves the view once the error is dismissed.
                    this.CloseDialog(loadingToken);
                    this.ShowErrorAndClose(response.Error.Message);
                    return;
                }
                this._signaturesThumbprintSet = response.ResponseData;
                if (this.Certificate != null)
                {
                    // Assigning the property to itself reruns the setter, which now sees the
                    // thumbprint set and recomputes the visibility flags. This runs before the
                    // settings response, so that response then overwrites ShouldCountersign and
                    // ShouldRemovePrevious.
                    this.Certificate = this.Certificate;
                }

                GetSigningDialogSettingsKeys getSettings = new GetSigningDialogSettingsKeys()
                {
                    ShouldShowAlert = false
                };
                getSettings.AddResponseCallback((response2) =>
                {
                    this.CloseDialog(loadingToken);
                    if (response2.HasError)
                    {
                        this.ShowErrorAndClose(response2.Error.Message);
                        return;
                    }
                    // Only the exact string "1" counts as on; a missing key or any other value
                    // gives false. Countersign is checked by default only for Version 0. These
                    // lines set the checked state only and leave the visibility flags from the
                    // Certificate setter untouched.
                    if (response2.ResponseData.ContainsKey("[SETTINGS]SignExistingSignatures")
                        && string.Equals(response2.ResponseData["[SETTINGS]SignExistingSignatures"], "1"))
                    {
                        this.ShouldCountersign = this.Version == 0;
                    }
                    else
                    {
                        this.ShouldCountersign = false;
                    }

                    // Same "1" rule as above; here the default does not depend on Version.
                    if (response2.ResponseData.ContainsKey("[SETTINGS]RemoveExistingSignatures")
                        && string.Equals(response2.ResponseData["[SETTINGS]RemoveExistingSignatures"], "1"))
                    {
                        this.ShouldRemovePrevious = true;
                        return;
                    }

                    this.ShouldRemovePrevious = false;
                    return;
                });
                getSettings.Send();
                return;
            });
            // Sent without waiting, so the image and certificate restore below runs while the
            // requests are in flight.
            sendThumb.Send();


            // The last used signature image is stored as Base64; Convert.FromBase64String throws
            // FormatException if the stored text is not valid Base64.
            var imageDataBase64 = Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.LastUsedSignitureImageData;

            if (!string.IsNullOrWhiteSpace(imageDataBase64))
            {
                this.ImageBytes = Convert.FromBase64String(imageDataBase64);
            }

            var certificateHandle = Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.LastUsedCertificateHandle;
            if (!string.IsNullOrWhiteSpace(certificateHandle))
            {
                // The remembered certificate is restored asynchronously. If it arrives before the
                // thumbprint set has loaded, its options are worked out once the set arrives.
                Mvx.IoCProvider.Resolve<ISecurityUtil>().GetCertificate(certificateHandle).ContinueWith(task =>
                {
                    // The continuation runs when the lookup finishes, which can be before or after
                    // the thumbprint set arrives. A null result leaves Certificate unset, and if
                    // the task faulted, reading Result throws inside the continuation and
                    // Certificate is left unchanged.
                    if (task.Result != null)
                    {
                        this.Certificate = task.Result;
                    }
                });
            }
        }
        /// <summary>
        /// Runs BackCommand from the error dialog's callback, so the view closes only after the
        /// user dismisses the message.
        /// </summary>
        private void ShowErrorAndClose(string error)
        {
            ShowError(error, result =>
            {
                this.BackCommand.Execute(null);
            });
        }
        /// <summary>
        /// Nulling the token after unsubscribing makes a second Dispose call skip the unsubscribe.
        /// </summary>
        public override void Dispose()
        {
            if (this._messageToken != null)
            {
                this.Messenger.Unsubscribe<SignatureUpdateMessage>(this._messageToken);
                this._messageToken = null;
            }

            base.Dispose();
        }

        #endregion

        #region Header

        public string Title
        {
            get
            {
                // More than one entry gives the counted title, for example "[12,15]" yields 2; one
                // entry or none gives the plain digital-signature title.
                if (this.Entries?.Length > 1)
                {
                    return string.Format(Strings.UI_SIGN_X_DOCUMENT, this.Entries.Length);
                }
                return Strings.UI_DIGITAL_SIGNATURE;
            }
        }

        public string Message
        {
            get
            {
                if (this.Entries?.Length > 1)
                {
                    return Strings.UI_MULTIPLE_DOCUMENTS_SELECTED;
                }

                // With zero entries the single-document text is still used, formatted with an
                // empty name.
                return string.Format(Strings.UI_SINGLE_DOCUMENT_SELECTED_FORMATTER, this.Entries != null && this.Entries.Length > 0 ? this.Entries[0].Entity.Name : "");
            }
        }
        #endregion

        #region Image

        public string ImageTitle => Strings.UI_IMAGE;

        public string UploadTitle => Strings.UI_UPLOAD;

        public string RemoveTitle => Strings.UI_REMOVE;

        /// <summary>
        /// The setter also raises HasImageSet, because that property is derived from these bytes
        /// and has no notification of its own.
        /// </summary>
        public byte[] ImageBytes
        {
            get
            {
                return _imageBytes;
            }
            set
            {
                _imageBytes = value;
                RaisePropertyChanged(() => ImageBytes);
                RaisePropertyChanged(() => HasImageSet);
            }
        }

        public bool HasImageSet => ImageBytes != null && ImageBytes.Length > 0;

        public string MimeType { get; set; }
        /// <summary>
        /// Each command property builds a new MvxCommand every time it is read.
        /// </summary>
        public ICommand UploadCommand => new MvxCommand(Upload);

        public ICommand RemoveCommand => new MvxCommand(Remove);

        public ICommand UploadSignatureCommand => new MvxCommand(UploadSignature);
        public ICommand UploadCameraCommand => new MvxCommand(UploadCamera);
        public ICommand UploadImageCommand => new MvxCommand(UploadImage);

        public ICommand UploadImageGalleryCommand => new MvxCommand(UploadImageGallery);

        /// <summary>
        /// Builds the upload menu. Windows gets no platform picker item and gets a camera item only
        /// when the device reports a camera. ItemId values are only 0 or 1 and do not pick the
        /// action, because the chosen item's own command is executed.
        /// </summary>
        public void Upload()
        {
            var uploadList = new List<MenuListPickerDialogItem>();
            uploadList.Add(new MenuListPickerDialogItem() { ItemId = 0, ItemText = Strings.UI_SIGNING_UPLOAD_SIGNATURE, ItemCommand = this.UploadSignatureCommand });
            if (BaseApp.Platform != PlatformType.Windows)
            {
                uploadList.Add(new MenuListPickerDialogItem() { ItemId = 0, ItemText = Strings.UI_UPLOAD, ItemCommand = this.UploadImageCommand });
            }
            uploadList.Add(new MenuListPickerDialogItem() { ItemId = 0, ItemText = Strings.UI_UPLOAD_IMAGE, ItemCommand = this.UploadImageGalleryCommand });

            if (BaseApp.Platform == PlatformType.Windows && Mvx.IoCProvider.Resolve<IDeviceUtil>().HasCamera)
            {
                uploadList.Add(new MenuListPickerDialogItem() { ItemId = 1, ItemText = Strings.UI_NEW_CAMERA, ItemCommand = this.UploadCameraCommand });
            }
            this.DialogViewPresenter.ShowDialog(new MenuListPickerDialogViewModel()
            {
                Title = this.UploadTitle,
                Items = uploadList
            },
            result =>
            {
                if (result != null && !result.IsCanceled)
                {
                    result.SelectedItem.ItemCommand.Execute(null);
                }
            });
        }

        /// <summary>
        /// A fresh GUID on each request means that only the message answering the latest
        /// signature-pad navigation is accepted.
        /// </summary>
        public void UploadSignature()
        {
            this._sigVmId = Guid.NewGuid().ToString();
            this.NavigatePublic<SignatureViewModel, SignatureViewModelParameter>(new SignatureViewModelParameter() { ReturnBytesData = true, Id = this._sigVmId }, null);
        }

        /// <summary>
        /// Uses only the first signature in the message and shrinks it into the 192x96 box.
        /// Clearing _sigVmId afterwards makes later messages with the same ID fall through the
        /// check.
        /// </summary>
        public async void HandleSignatureUpdateMessage(SignatureUpdateMessage message)
        {
            if (this._sigVmId != null && message.Id == this._sigVmId)
            {
                var bytes = message.Signatures[0].Data;
                this.ImageBytes = await Mvx.IoCProvider.Resolve<IImageProcessingUtil>().ResizeAsync(bytes, ImageMaxWidth, ImageMaxHeight);

                this.MimeType = "image/png";
                this._sigVmId = null;
            }
        }

        /// <summary>
        /// StartUploadingFileToFormsAction is static, so this assignment replaces any callback set
        /// earlier; whichever of camera or gallery was opened last receives the file. Only the
        /// first file is used.
        /// </summary>
        public void UploadCamera()
        {
            NewDocumentViewModelRequest.StartUploadingFileToFormsAction = file =>
            {
                if (file?.Files != null && file.Files.Count > 0)
                {
                    this.CheckAndUseImageFile(file.Files[0]);
                }
            };

            // Navigation to the camera is passed to EnsureCameraPermission rather than started
            // directly.
            EnsureCameraPermission(() => this.NavigatePublic<CameraViewModel, NewDocumentViewModelRequest>(new NewDocumentViewModelRequest() { IsFromForms = true, ShouldSingleSelect = true }, null));
        }

        /// <summary>
        /// Same static callback pattern as UploadCamera, but it opens the album list without a
        /// permission step.
        /// </summary>
        public void UploadImageGallery()
        {
            NewDocumentViewModelRequest.StartUploadingFileToFormsAction = (FileUploadedToForms file) =>
            {
                if (file?.Files != null && file.Files.Count > 0)
                {
                    this.CheckAndUseImageFile(file.Files[0]);
                }
            };
            this.NavigatePublic<AlbumListViewModel, NewDocumentViewModelRequest>(new NewDocumentViewModelRequest() { ShouldSingleSelect = true, IsFromForms = true }, null);
        }
        /// <summary>
        /// Platform specific 
        /// </summary>
        public Action<Action<string>> PickSinglePhoto { get; set; }
        /// <summary>
        /// A platform-supplied PickSinglePhoto delegate takes precedence over IGalleryProxy. The
        /// try/catch covers only exceptions thrown while starting the picker, not those raised
        /// later in its callbacks.
        /// </summary>
        public void UploadImage()
        {
            try
            {
                if (this.PickSinglePhoto != null)
                {
                    this.PickSinglePhoto((path) => this.CheckAndUseImageFile(new Forms.FileInfo() { ContentPath = path }));
                }
                else
                {
                    Mvx.IoCProvider.Resolve<IGalleryProxy>().ShowPhotoPicker((List<NewDocumentImage> images) =>
                    {
                        if (images.Count > 0)
                        {
                            this.CheckAndUseImageFile(new Forms.FileInfo() { ContentPath = images[0].FileLocation, FileName = images[0].FileName });
                        }
                    }, false);
                }
            }
            catch (Exception ex)
            {
                this.ShowError(ex.Message, null);
            }
        }
        /// <summary>
        /// Central path for every picked or captured file. Example without rotation: an 800x400
        /// image exceeds 192, so scale = min(192/800, 96/400) = 0.24 and the prompt offers 192x96.
        /// With Degrees 90 and a stored width of 400 and height of 800, the height is compared with
        /// 192 and the same 0.24 scale is used, and the message shows the displayed size 192x96.
        /// </summary>
        private async void CheckAndUseImageFile(Forms.FileInfo file)
        {
            try
            {
                int width = 0;
                int height = 0;
                // Dimensions come from in-memory bytes when present, otherwise from the file at
                // ContentPath.
                if (file.ContentBytes != null)
                {
                    var size = await Mvx.IoCProvider.Resolve<IImageProcessingUtil>().GetImageSizeAsync(file.ContentBytes);
                    width = size.Item1;
                    height = size.Item2;
                }
                else
                {
                    var size = await Mvx.IoCProvider.Resolve<IImageProcessingUtil>().GetImageSizeAsync(file.ContentPath);
                    width = size.Item1;
                    height = size.Item2;
                }
                // True for 90 and 270, where the displayed width and height are the stored ones
                // swapped; false for 0 and 180.
                bool needsRotate = file.Degrees % 180 == 90;
                double scale = 1;
                bool needShrink = false;

                if (needsRotate)
                {
                    if (height > ImageMaxWidth || width > ImageMaxHeight)
                    {
                        scale = Math.Min((double)ImageMaxWidth / height, (double)ImageMaxHeight / width);
                        needShrink = true;
                    }
                }
                else
                {
                    if (width > ImageMaxWidth || height > ImageMaxHeight)
                    {
                        scale = Math.Min((double)ImageMaxWidth / width, (double)ImageMaxHeight / height);
                        needShrink = true;
                    }
                }

                if (needShrink)
                {
                    var message = "";
                    if (needsRotate)
                    {
                        message = string.Format(Strings.UI_RESIZE_IMAGE_MESSAGE_FORMATTER, (int)(height * scale), (int)(width * scale));
                    }
                    else
                    {
                        message = string.Format(Strings.UI_RESIZE_IMAGE_MESSAGE_FORMATTER, (int)(width * scale), (int)(height * scale));
                    }
                    if (BaseApp.Platform == PlatformType.Android)
                    {
                        // waiting for transition
                        await Task.Delay(1000);
                    }
                    // The awaited task completes only after the user accepts the resize prompt;
                    // the result is PNG bytes, resized and then rotated.
                    this.ImageBytes = await this.PromptToResizeFile(file, message);
                    this.MimeType = "image/png";
                }
                else
                {
                    // No shrinking is needed, so the image is only rotated; the file's own content
                    // type is kept only when no quarter turn was applied.
                    this.ImageBytes = await this.Rotate(file);
                    this.MimeType = needsRotate ? "image/png" : file.ContentType;
                }
            }
            catch (Exception ex)
            {
                this.ShowError(ex.Message, null);
            }
            finally
            {
                // Deletes the temporary file at ContentPath once it has been read, whether the
                // read succeeded or threw.
                if (!string.IsNullOrWhiteSpace(file.ContentPath))
                {
                    Mvx.IoCProvider.Resolve<IFileCacheManager>().RemoveFileAtLocation(file.ContentPath, true);
                }
            }
        }
        /// <summary>
        /// Wraps the callback-based message dialog in a Task through TaskCompletionSource. On
        /// accept, the resized bytes are stored on file.ContentBytes so that Rotate works from
        /// those bytes instead of rereading the original file from its path.
        /// </summary>
        private Task<byte[]> PromptToResizeFile(Forms.FileInfo file, string message)
        {
            var taskComplete = new TaskCompletionSource<byte[]>();
            this.ShowMessageDialog(Strings.UI_RESIZE_IMAGE, message, async (result) =>
            {
                if (!result.IsCanceled)
                {
                    var newImage = await this.Resize(file);
                    file.ContentBytes = newImage;
                    taskComplete.SetResult(await this.Rotate(file));
                }
            }, true);
            return taskComplete.Task;
        }

        /// <summary>
        /// For a quarter turn the bounds are passed as 96 wide by 192 high, because the image is
        /// rotated afterwards. For example, a stored 400x800 image becomes 96x192 here and then
        /// 192x96 after Rotate.
        /// </summary>
        private Task<byte[]> Resize(Forms.FileInfo file)
        {
            if (file.Degrees % 180 == 90)
            {
                if (file.ContentBytes != null)
                {
                    return Mvx.IoCProvider.Resolve<IImageProcessingUtil>().ResizeAsync(file.ContentBytes, ImageMaxHeight, ImageMaxWidth);
                }
                else
                {
                    return Mvx.IoCProvider.Resolve<IImageProcessingUtil>().ResizeAsync(file.ContentPath, ImageMaxHeight, ImageMaxWidth);
                }
            }
            else
            {
                if (file.ContentBytes != null)
                {
                    return Mvx.IoCProvider.Resolve<IImageProcessingUtil>().ResizeAsync(file.ContentBytes, ImageMaxWidth, ImageMaxHeight);
                }
                else
                {
                    return Mvx.IoCProvider.Resolve<IImageProcessingUtil>().ResizeAsync(file.ContentPath, ImageMaxWidth, ImageMaxHeight);
                }
            }
        }

        /// <summary>
        /// Produces the final bytes either from ContentBytes or by reading ContentPath through
        /// IMvxFileStore. Any angle that is not a multiple of 360 is passed to GetRotatedBy90 as
        /// Degrees modulo 360; otherwise the bytes are returned unrotated.
        /// </summary>
        private Task<byte[]> Rotate(Forms.FileInfo file)
        {
            var tcs = new TaskCompletionSource<byte[]>();
            if (file.ContentBytes != null)
            {
                if (file.Degrees % 360 != 0)
                {
                    tcs.SetResult(Mvx.IoCProvider.Resolve<IImageProcessingUtil>().GetRotatedBy90(file.ContentBytes, file.Degrees % 360));
                }
                else
                {
                    tcs.SetResult(file.ContentBytes);
                }
            }
            else
            {
                Mvx.IoCProvider.Resolve<IMvxFileStore>().TryReadBinaryFile(file.ContentPath, (fileStream) =>
                {
                    using (var memoryStream = new MemoryStream())
                    {
                        fileStream.CopyTo(memoryStream);
                        memoryStream.Seek(0, SeekOrigin.Begin);
                        if (file.Degrees % 360 != 0)
                        {
                            tcs.SetResult(Mvx.IoCProvider.Resolve<IImageProcessingUtil>().GetRotatedBy90(memoryStream.ToArray(), file.Degrees % 360));
                        }
                        else
                        {
                            tcs.SetResult(memoryStream.ToArray());
                        }
                    }
                    return true;
                });
            }
            return tcs.Task;
        }
        /// <summary>
        /// Clears only the bytes; MimeType keeps its last value, and Sign then passes null image
        /// data.
        /// </summary>
        public void Remove()
        {
            this.ImageBytes = null;
        }

        #endregion

        #region Certificate
        /// <summary>
        /// Setting the certificate updates SignedBy and IssuedBy and recomputes the option flags.
        /// Null hides and clears all four flags. With a known thumbprint set, remove-previous is
        /// offered only when this certificate already signed, and countersign is offered only when
        /// another signer's thumbprint is present, both requiring Version of 0 or less.
        /// </summary>
        public CertificateInfo Certificate
        {
            get
            {
                return this._certificate;
            }
            set
            {
                this._certificate = value;
                RaisePropertyChanged(() => Certificate);
                RaisePropertyChanged(() => SignedBy);
                RaisePropertyChanged(() => IssuedBy);
                if (this._certificate == null)
                {
                    this.ShouldShowCountersign = false;
                    this.ShouldCountersign = false;
                    this.ShouldShowRemovePrevious = false;
                    this.ShouldRemovePrevious = false;
                }
                else if (this._signaturesThumbprintSet != null)
                {
                    // Uppercased because Contains on the next line is a case-sensitive list
                    // lookup, while the All check below ignores case.
                    var thumbprint = this._certificate.Thumbprint.ToUpper();
                    this.ShouldShowRemovePrevious = this._signaturesThumbprintSet.Contains(thumbprint) && this.Version <= 0;
                    if (!this.ShouldShowRemovePrevious)
                    {
                        this.ShouldRemovePrevious = false;
                    }

                    // All is true on an empty set, so documents with no signatures hide
                    // countersign. Example: with set {A, B} and certificate A at Version 0, both
                    // options show; with {A} only, countersign is hidden and remove-previous
                    // shows.
                    if (this._signaturesThumbprintSet.All(thumb => thumb.Equals(thumbprint, StringComparison.OrdinalIgnoreCase)))
                    {
                        this.ShouldShowCountersign = false;
                        this.ShouldCountersign = false;
                    }
                    else
                    {
                        this.ShouldShowCountersign = this._signaturesThumbprintSet.Count >= 1 && this.Version <= 0;
                    }
                }
            }
        }

        public string CertificateTitle => Strings.UI_CERTIFICATE;

        public string SignedByTitle => Strings.UI_SIGNED_BY;

        public string SignedBy => this.Certificate?.IssuedToName;

        public string IssuedByTitle => Strings.UI_ISSUED_BY;

        public string IssuedBy => this.Certificate?.IssuedByName;

        public string SelectCertificateTitle => Strings.UI_SELECT;

        public ICommand SelectCertificateCommand => new MvxCommand(SelectCertificate);
        /// <summary>
        /// Exceptions from the picker are swallowed, leaving the current certificate in place; a
        /// null result clears the certificate and all of its option flags through the setter.
        /// </summary>
        public async void SelectCertificate()
        {
            try
            {
                this.Certificate = await Mvx.IoCProvider.Resolve<ISecurityUtil>().PickCertificate();
            }
            catch (Exception)
            {

            }
        }
        #endregion

        #region Reason

        public string ReasonTitle => Strings.UI_REASON;
        public string Reason { get; set; }

        #endregion

        #region Countersign

        public string CountersignTitle => Strings.UI_COUNTERSIGN_EXISTING_SIGNATURE;
        public bool ShouldShowCountersign
        {
            get
            {
                return this._shouldShowCountersign;
            }
            set
            {
                this._shouldShowCountersign = value;
                RaisePropertyChanged(() => ShouldShowCountersign);
            }
        }

        public bool ShouldCountersign
        {
            get
            {
                return this._shouldCountersign;
            }
            set
            {
                this._shouldCountersign = value;
                RaisePropertyChanged(() => ShouldCountersign);
            }
        }

        /// <summary>
        /// Flips the checked state only; visibility stays under the control of the Certificate
        /// setter.
        /// </summary>
        public ICommand ToggleCountersignCommand
        {
            get
            {
                return new MvxCommand(() => this.ShouldCountersign = !this.ShouldCountersign);
            }
        }
        public string RemovePreviousTitle => Strings.UI_REMOVE_MY_PREVIOUS_SIGNATURE;
        public bool ShouldShowRemovePrevious
        {
            get
            {
                return this._shouldShowRemovePrevious;
            }
            set
            {
                this._shouldShowRemovePrevious = value;
                RaisePropertyChanged(() => ShouldShowRemovePrevious);
            }
        }
        public bool ShouldRemovePrevious
        {
            get
            {
                return this._shouldRemovePrevious;
            }
            set
            {
                this._shouldRemovePrevious = value;
                RaisePropertyChanged(() => ShouldRemovePrevious);
            }
        }
        public ICommand ToggleRemovePreviousCommand
        {
            get
            {
                return new MvxCommand(() => this.ShouldRemovePrevious = !this.ShouldRemovePrevious);
            }
        }
        #endregion

        #region Sign

        public ICommand SignCommand => new MvxCommand(this.Sign);

        /// <summary>
        /// Without a certificate the user gets a prompt and nothing is sent. Otherwise the current
        /// toggles are saved first, then the signing operation runs with all the collected state.
        /// Analytics are tracked only for cloud connections with Segment enabled. On success a
        /// refresh message with entryIds is published and the view closes; on failure the view
        /// stays open.
        /// </summary>
        public async void Sign()
        {
            if (Certificate == null)
            {
                this.ShowMessageDialog(Strings.NO_CERTIFICATE_SELECTED_PROMPT_2, Strings.NO_CERTIFICATE_SELECTED_PROMPT_1);
                return;
            }
            else
            {
                this.UpdateUserSettings();

                var loadingToken = this.ShowProgressDialog("", "", null, true);
                // Receives the image bytes and MimeType exactly as they stand, which may be null
                // if no image was chosen or the image was removed.
                SignDocumentsOperation op = SignDocumentsOperation.SignDocuments(this.Entries.ToList(), this.Version, this.Certificate, this.ImageBytes, this.MimeType, this.Reason, this.ShouldCountersign, this.ShouldRemovePrevious);
                await op.WaitUntilFinished();

                if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud && Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.SegmentEnabled)
                {
                    IDictionary<string, object> segmentProps = new Dictionary<string, object>();
                    segmentProps.Add("accountId", Mvx.IoCProvider.Resolve<ISegmentService>().GroupId);
                    segmentProps.Add("UserId", Mvx.IoCProvider.Resolve<ISegmentService>().UserId);
                    segmentProps.Add("RepoName", Mvx.IoCProvider.Resolve<ISegmentService>().RepositoryId);
                    segmentProps.Add("FormName", Mvx.IoCProvider.Resolve<ISegmentService>().FormId);
                    Mvx.IoCProvider.Resolve<ISegmentUtil>().Track(Mvx.IoCProvider.Resolve<ISegmentService>().UserId, "SignedDocument", segmentProps, Mvx.IoCProvider.Resolve<ISegmentService>().AccessKey);
                }

                this.CloseDialog(loadingToken);
                if (op.Succeed)
                {
                    Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new RefreshSignMessage(this) { EntryIds = this.entryIds });
                    this.BackCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Sends the current countersign and remove-previous choices to the server as
        /// signing-dialog settings. It is fire-and-forget, with alerts off and no response
        /// callback, so signing does not wait for it or learn whether it failed.
        /// </summary>
        private void UpdateUserSettings()
        {
            SetSigningDialogSettingsKeysWS ws = new SetSigningDialogSettingsKeysWS()
            {
                RequestData = new SetSigningDialogSettingsKeysRequest()
                {
                    signExistingSigs = this.ShouldCountersign,
                    removeExistingSigs = this.ShouldRemovePrevious
                },
                ShouldShowAlert = false
            };

            ws.Send();
        }
        #endregion

        /// <summary>
        /// Navigation parameter: the entry IDs travel as a JSON integer array string, such as
        /// "[12,15]", together with the version to sign.
        /// </summary>
        public class Request
        {
            public string EntryIdsJson { get; set; }
            public int Version { get; set; }
        }
    }
}
