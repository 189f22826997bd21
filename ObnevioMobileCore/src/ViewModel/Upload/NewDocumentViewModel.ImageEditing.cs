/*
 * Handles image editing while a new document is being built: it detects changes against saved
 * images, shows progress while the document is created, and runs the color conversion, cropping
 * and signature steps on the current page or e-document. Each editing step switches ViewMode into
 * a sub-mode and records the page's ProcessingOption in _lastImageProcessingOption on entry or
 * confirmation. Cancel paths restore that value. Most steps build the page option as ColorOption |
 * CroppingOption, so color and crop choices combine as flags and are split back apart with
 * ColorMask and CroppedMask. After a change, ReloadPageImage redraws the page. Cloud-connected
 * users with analytics enabled also send a Segment event naming the chosen option.
 */
namespace Obnevio.Mobile.Core.ViewModel.Upload
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Input;
    using MvvmCross;
    using MvvmCross.Commands;
    using MvvmCross.Plugin.Messenger;
    using Model.BusinessLayer.Document;
    using Model.BusinessLayer.Gallery;
    using Model.BusinessLayer.Managers.Interfaces;
    using Model.BusinessLayer.Upload;
    using Resources;
    using Util;
    using Core;
    using ViewModel.Forms;
    using ViewModel.Dialog;
    public partial class NewDocumentViewModel : ContentViewModel
    {
        #region new document progress dialog

        /// <summary>
        /// Returns true when the given list differs from Images. The first pass flags an image
        /// whose id is not in Images, or whose number, orientation or processing option differs, or
        /// whose matching old image has a burned signature. The second pass flags ids in Images
        /// that are missing from the given list. Example: Images has ids {1,2} and the list has
        /// only {1} with equal fields; the first pass finds nothing, the second finds 2 missing, so
        /// the result is true.
        /// </summary>
        private bool CheckImageDiffs(List<NewDocumentImage> images)
        {
            // A null list on either side reports "no change" rather than a difference.
            if (Images == null || images == null)
            {
                return false;
            }
            for (var i = 0; i < images.Count; i++)
            {
                NewDocumentImage image = images[i];
                NewDocumentImage imageOld = Images.FirstOrDefault((m) =>
                {
                    return m.ImageId == image.ImageId;
                });

                // A burned signature on the old copy counts as a change even when every other
                // compared field matches.
                if (imageOld == null || imageOld.ImageNumber != image.ImageNumber || imageOld.Orientation != image.Orientation ||
                    imageOld.ProcessingOption != image.ProcessingOption || (imageOld.IsSignatureBurned) == true)
                {
                    return true;
                }
            }
            // The first loop only walks the new list, so removed images are caught only by this
            // second pass.
            foreach (NewDocumentImage image in Images)
            {
                NewDocumentImage imageNew = images.FirstOrDefault((i) => { return i.ImageId == image.ImageId; });
                if (imageNew == null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when the document name no longer matches the stored offline file's name, the images
        /// differ from the active new document's saved images, or the e-document was altered. The
        /// checks short-circuit in that order. If there is no active new document, the
        /// null-conditional passes null, and CheckImageDiffs treats that as unchanged.
        /// </summary>
        private bool IsLocalFileChanged
        {
            get
            {
                return (
                    DocumentName != _offlineFileManager.GetFile(Request.OfflineFileId).Name
                    || CheckImageDiffs(_newDocumentManager.ActiveNewDocument?.SavedImages)
                    || IsLocalEdocChanged
                    );
            }
        }

        /// <summary>
        /// Counts only when HasEdoc is set; then either a burned signature or modified PDF text
        /// marks the e-document as changed.
        /// </summary>
        private bool IsLocalEdocChanged
        {
            get
            {
                return HasEdoc && ( Edoc.IsSignatureBurned || Edoc.IsPdfTextModified);
            }
        }

        /// <summary>
        /// Must be paired with StopIndicating. Both branch on _newDocument.HasEdoc, so that flag
        /// must not change between the two calls, or the other kind of dialog would be closed.
        /// </summary>
        private void StartIndicating()
        {
            if (_newDocument.HasEdoc)
            {
                this.OpenEdocProgressDialog();
            }
            else
            {
                // The returned token is kept so StopIndicating can close this exact dialog.
                _token = ShowProgressDialog(Strings.UI_CREATING_DOCUMENT, Strings.MSG_PLEASE_WAIT, null, false);
            }
        }

        private void StopIndicating()
        {
            if (_newDocument.HasEdoc)
            {
                this.CloseEdocProgressDialog();
            }
            else
            {
                CloseDialog(_token);
                // Clearing the token after closing keeps a stale handle from being closed a second
                // time.
                _token = null;
            }
        }
        #endregion
        #region convert color

        /// <summary>
        /// Enters the color sub-mode and syncs the three radio flags with ColorOption. It clears
        /// them all, then sets only the one that matches. A ColorOption outside the three listed
        /// cases leaves none selected. Each read of the property returns a new command instance.
        /// </summary>
        public ICommand ConvertColorCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    IsOriginalColorSelected = IsGrayColorSelected = IsBlackAndWhiteColorSelected = false;
                    switch (ColorOption)
                    {
                        case ImageProcessingOption.None:
                            IsOriginalColorSelected = true;
                            break;
                        case ImageProcessingOption.Gray:
                            IsGrayColorSelected = true;
                            break;
                        case ImageProcessingOption.Bitonal:
                            IsBlackAndWhiteColorSelected = true;
                            break;
                    }
                    this.ViewMode = Mode.ConvertColor;
                });
            }
        }

        public ICommand DoCroppingCommand
        {
            get
            {
                return new MvxCommand(this.DoCropping);
            }
        }

        public ICommand OpenSignaturePadCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    this.OpenSignaturePad();
                });
            }
        }

        /// <summary>
        /// Resets both color and crop choices to None, so the page option becomes None | None. It
        /// then runs DoneCommand. Cropping points and signatures are not touched here.
        /// </summary>
        public ICommand CancelAllChangesCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    ColorOption = ImageProcessingOption.None;
                    CroppingOption = ImageProcessingOption.None;
                    CurrentPage.ProcessingOption = ColorOption | CroppingOption;
                    DoneCommand.Execute(null);
                });
            }
        }

        /// <summary>
        /// Plain backing store with no change notification; bindings see the selection through the
        /// Is*ColorSelected flags.
        /// </summary>
        public ImageProcessingOption ColorOption
        {
            get { return _colorOption; }
            set
            {
                _colorOption = value;
            }
        }

        public string OriginalColorText => Strings.UI_ORIGINAL;

        public string GreyColorText => Strings.UI_GREY;

        public string BlackAndWhiteColorText => Strings.UI_BLACK_AND_WHITE;

        public bool IsOriginalColorSelected
        {
            get { return _isOriginalColorSelected; }
            set
            {
                _isOriginalColorSelected = value;
                RaisePropertyChanged(() => IsOriginalColorSelected);
            }
        }

        public bool IsGrayColorSelected
        {
            get { return _isGrayColorSelected; }
            set
            {
                _isGrayColorSelected = value;
                RaisePropertyChanged(() => IsGrayColorSelected);
            }
        }

        public bool IsBlackAndWhiteColorSelected
        {
            get { return _isBlackAndWhiteColorSelected; }
            set
            {
                _isBlackAndWhiteColorSelected = value;
                RaisePropertyChanged(() => IsBlackAndWhiteColorSelected);
            }
        }

        public ICommand ConvertToOriginalColorCommand
        {
            get
            {
                return new MvxCommand(this.ConvertToOriginalColor);
            }
        }

        public ICommand ConvertToGreyColorCommand
        {
            get
            {
                return new MvxCommand(this.ConvertToGreyColor);
            }
        }

        public ICommand ConvertToBlackAndWhiteColorCommand
        {
            get
            {
                return new MvxCommand(this.ConvertToBlackAndWhiteColor);
            }
        }

        /// <summary>
        /// Makes the current combined option the baseline that later color or crop cancels go back
        /// to.
        /// </summary>
        public ICommand ConfirmConvertColorCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    this.ViewMode = Mode.Edit;
                    _lastImageProcessingOption = CurrentPage.ProcessingOption;
                });
            }
        }

        /// <summary>
        /// Restores the baseline last recorded by a confirm or by DoCropping. Entering color mode
        /// does not record one, so this returns to whatever was confirmed most recently.
        /// </summary>
        public ICommand CancelConvertColorCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    this.ViewMode = Mode.Edit;
                    // ColorOption receives only the ColorMask bits of the baseline. The page, on
                    // the next line, gets the full value with its crop bits included.
                    ColorOption = (_lastImageProcessingOption & ImageProcessingOption.ColorMask);
                    CurrentPage.ProcessingOption = _lastImageProcessingOption;
                    this.ReloadPageImage(CurrentPage);
                });
            }
        }

        /// <summary>
        /// The three Convert methods follow one pattern: select one radio flag, set ColorOption, OR
        /// it with the current CroppingOption so an existing crop is kept, reload the page, then
        /// track. Example: with CroppingOption ManualCropped, choosing grey gives Gray |
        /// ManualCropped.
        /// </summary>
        protected virtual void ConvertToOriginalColor()
        {
            IsOriginalColorSelected = true;
            IsGrayColorSelected = IsBlackAndWhiteColorSelected = false;
            ColorOption = ImageProcessingOption.None;
            CurrentPage.ProcessingOption = ColorOption | CroppingOption;
            this.ReloadPageImage(CurrentPage);

            // Analytics are sent only when connected to the cloud and Segment is enabled for the
            // user. The properties carry the group id as accountId, the user id, and an option
            // label. Every editing option shares the event name SetImageProcessingOptions.
            if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud &&
                    Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.SegmentEnabled)
            {

                IDictionary<string, object> properties = new Dictionary<string, object> { { "accountId", Mvx.IoCProvider.Resolve<ISegmentService>().GroupId }, { "UserId", Mvx.IoCProvider.Resolve<ISegmentService>().UserId }, { "Option", "ConvertedToOriginalColor" } };
                Mvx.IoCProvider.Resolve<ISegmentUtil>().Track(Mvx.IoCProvider.Resolve<ISegmentService>().UserId, "SetImageProcessingOptions", properties, Mvx.IoCProvider.Resolve<ISegmentService>().AccessKey);

            }
        }

        protected virtual void ConvertToGreyColor()
        {
            IsGrayColorSelected = true;
            IsOriginalColorSelected = IsBlackAndWhiteColorSelected = false;
            ColorOption = ImageProcessingOption.Gray;
            CurrentPage.ProcessingOption = ColorOption | CroppingOption;
            this.ReloadPageImage(CurrentPage);

            if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud &&
                        Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.SegmentEnabled)
            {

                IDictionary<string, object> properties = new Dictionary<string, object> { { "accountId", Mvx.IoCProvider.Resolve<ISegmentService>().GroupId }, { "UserId", Mvx.IoCProvider.Resolve<ISegmentService>().UserId }, { "Option", "ConvertedToGreyColor" } };
                Mvx.IoCProvider.Resolve<ISegmentUtil>().Track(Mvx.IoCProvider.Resolve<ISegmentService>().UserId, "SetImageProcessingOptions", properties, Mvx.IoCProvider.Resolve<ISegmentService>().AccessKey);

            }
        }

        protected virtual void ConvertToBlackAndWhiteColor()
        {
            IsBlackAndWhiteColorSelected = true;
            IsOriginalColorSelected = IsGrayColorSelected = false;
            ColorOption = ImageProcessingOption.Bitonal;
            CurrentPage.ProcessingOption = ColorOption | CroppingOption;
            this.ReloadPageImage(CurrentPage);

            if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud &&
                        Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.SegmentEnabled)
            {

                IDictionary<string, object> properties = new Dictionary<string, object> { { "accountId", Mvx.IoCProvider.Resolve<ISegmentService>().GroupId }, { "UserId", Mvx.IoCProvider.Resolve<ISegmentService>().UserId }, { "Option", "ConvertedToBlackAndWhiteColor" } };
                Mvx.IoCProvider.Resolve<ISegmentUtil>().Track(Mvx.IoCProvider.Resolve<ISegmentService>().UserId, "SetImageProcessingOptions", properties, Mvx.IoCProvider.Resolve<ISegmentService>().AccessKey);

            }
        }
        #endregion

        #region do cropping

        /// <summary>
        /// Starting a crop clears the page's signatures. If any exist, the user is warned first,
        /// and a canceled dialog returns with nothing changed. Otherwise the signatures are
        /// cleared, crop mode opens, the current option and cropping points are captured for
        /// CancelCropping, and manual cropping starts at once.
        /// </summary>
        protected virtual async void DoCropping()
        {
            if (CurrentPage.Image.Signatures.Count > 0)
            {
                MessageDialogResult result = await this.DialogViewPresenter.ShowDialogAsync<MessageDialogResult>(
                    new MessageDialogViewModel()
                    {
                        Title = Strings.UI_WARNING,
                        Message = Strings.MSG_CROPPING_CLEAR_SIGNATURE_WARNING
                    }, null);
                if (result.IsCanceled)
                {
                    return;
                }
                else
                {
                    CurrentPage.Image.Signatures.Clear();
                }
            }
            this.ViewMode = Mode.Cropping;
            IsOriginalCroppingSelected = IsAutoCroppingSelected = IsBlackAndWhiteColorSelected = false;
            _lastImageProcessingOption = CurrentPage.ProcessingOption;
            // ToArray takes a separate snapshot, so point edits made during cropping do not change
            // what CancelCropping restores.
            _lastCroppingPoints = CurrentPage.Image.CroppingPoints.ToArray();
            // Starts manual cropping right away so the crop area is shown as soon as the mode
            // opens.
            this.DoManualCroppingCommand.Execute(null);
        }

        public ImageProcessingOption CroppingOption
        {
            get { return _croppingOption; }
            set
            {
                _croppingOption = value;
            }
        }

        public string NoCroppingText => Strings.UI_REVERT;

        public string AutoCroppingText => Strings.UI_AUTO_CROPPING;

        public string ManuallyCroppingText => Strings.UI_MANUALLY_CROPPING;

        public string GridText => Strings.UI_GRID;

        public string GridOffText => Strings.UI_GRIDOFF;

        public bool IsOriginalCroppingSelected
        {
            get { return _isOriginalCroppingSelected; }
            set
            {
                _isOriginalCroppingSelected = value;
                RaisePropertyChanged(() => IsOriginalCroppingSelected);
            }
        }

        public bool IsAutoCroppingSelected
        {
            get { return _isAutoCroppingSelected; }
            set
            {
                _isAutoCroppingSelected = value;
                RaisePropertyChanged(() => IsAutoCroppingSelected);
            }
        }

        public bool IsManuallyCroppingSelected
        {
            get { return _isManuallyCroppingSelected; }
            set
            {
                _isManuallyCroppingSelected = value;
                RaisePropertyChanged(() => IsManuallyCroppingSelected);
            }
        }

        public bool ShouldShowGrid
        {
            get { return _shouldShowGrid; }
            set
            {
                _shouldShowGrid = value;
                RaisePropertyChanged(() => ShouldShowGrid);
            }
        }

        /// <summary>
        /// Keeps the crop flag at None while points are being edited, so the page renders uncropped
        /// with the crop area overlaid. Default points are created only when the page does not hold
        /// exactly four. The reload waits for that to finish, so the area draws with valid points.
        /// </summary>
        public ICommand DoManualCroppingCommand
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    IsManuallyCroppingSelected = true;
                    IsOriginalCroppingSelected = IsAutoCroppingSelected = false;
                    CurrentPage.ShouldShowCroppingArea = true;
                    CroppingOption = ImageProcessingOption.None;
                    CurrentPage.ProcessingOption = ColorOption | CroppingOption;
                    if (CurrentPage.Image.CroppingPoints.Count != 4)
                    {
                        await CurrentPage.Image.InitCroppingPoints();
                    }
                    this.ReloadPageImage(CurrentPage);
                });
            }
        }

        protected virtual void DoManualCropping()
        {

        }

        /// <summary>
        /// Unlike manual cropping, this always reinitializes the points, which discards any
        /// user-moved corners. The crop area stays visible and the crop flag stays None.
        /// </summary>
        public ICommand NoCroppingCommand
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    IsOriginalCroppingSelected = true;
                    IsAutoCroppingSelected = IsManuallyCroppingSelected = false;
                    await CurrentPage.Image.InitCroppingPoints();
                    CurrentPage.ShouldShowCroppingArea = true;
                    CroppingOption = ImageProcessingOption.None;
                    CurrentPage.ProcessingOption = ColorOption | CroppingOption;
                    this.ReloadPageImage(CurrentPage);
                });
            }
        }

        /// <summary>
        /// Tracks the crop, then commits ManualCropped into the page option and makes the result
        /// the new baseline. It also hides the crop area and grid on the page before redrawing.
        /// </summary>
        public ICommand ConfirmCroppingCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud &&
                        Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.SegmentEnabled)
                    {

                        IDictionary<string, object> properties = new Dictionary<string, object> { { "accountId", Mvx.IoCProvider.Resolve<ISegmentService>().GroupId }, { "UserId", Mvx.IoCProvider.Resolve<ISegmentService>().UserId }, { "Option", "Cropped" } };
                        Mvx.IoCProvider.Resolve<ISegmentUtil>().Track(Mvx.IoCProvider.Resolve<ISegmentService>().UserId, "SetImageProcessingOptions", properties, Mvx.IoCProvider.Resolve<ISegmentService>().AccessKey);

                    }
                    this.ViewMode = Mode.Edit;
                    CroppingOption = ImageProcessingOption.ManualCropped;
                    CurrentPage.ProcessingOption = ColorOption | CroppingOption;
                    _lastImageProcessingOption = CurrentPage.ProcessingOption;
                    CurrentPage.ShouldShowCroppingArea = false;
                    CurrentPage.ShouldShowGrid = false;
                    this.ReloadPageImage(CurrentPage);
                });
            }
        }

        public ICommand CancelCroppingCommand
        {
            get
            {
                return new MvxCommand(this.CancelCropping);
            }
        }

        /// <summary>
        /// Flips the view model's flag and the page's flag separately. They stay in step only if
        /// they were equal beforehand.
        /// </summary>
        public ICommand ShowGridCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    ShouldShowGrid = !ShouldShowGrid;
                    CurrentPage.ShouldShowGrid = !CurrentPage.ShouldShowGrid;
                });
            }
        }

        /// <summary>
        /// Reads through to the current page. The setter shows the area only while
        /// ShouldShowCroppingToolbar is also true.
        /// </summary>
        public bool ShouldShowCroppingArea
        {
            get
            {
                return CurrentPage.ShouldShowCroppingArea;
            }
            set
            {
                CurrentPage.ShouldShowCroppingArea = ShouldShowCroppingToolbar & value;
                CurrentPage.ProcessingOption = CurrentPage.ProcessingOption;
            }
        }
        /// <summary>
        /// Restores the state captured by DoCropping: crop bits through CroppedMask, the full
        /// baseline option, and the snapshot of points rebuilt one by one. Signatures cleared on
        /// entering crop mode are not brought back. It depends on DoCropping having set
        /// _lastCroppingPoints first.
        /// </summary>
        protected virtual void CancelCropping()
        {
            CurrentPage.ShouldShowCroppingArea = false;
            CurrentPage.ShouldShowGrid = false;
            CroppingOption = _lastImageProcessingOption & ImageProcessingOption.CroppedMask;
            CurrentPage.ProcessingOption = _lastImageProcessingOption;
            CurrentPage.Image.ClearAllCroppingPoints();
            foreach (Tuple<int, int> p in _lastCroppingPoints)
            {
                CurrentPage.Image.AddCroppingPoint(p.Item1, p.Item2);
            }
            this.ReloadPageImage(CurrentPage);
            this.ViewMode = Mode.Edit;
        }
        #endregion

        #region signatures

        /// <summary>
        /// Deselects the previous signature before selecting the new one, so a change through this
        /// property leaves only one flagged. Null just clears the selection. It also notifies the
        /// delete button, whose visibility depends on this value.
        /// </summary>
        public Signature CurrentSignature
        {
            get { return _currentSignature; }
            set
            {
                if (_currentSignature != null)
                {
                    _currentSignature.IsSelected = false;
                }
                _currentSignature = value;
                if (_currentSignature != null)
                {
                    _currentSignature.IsSelected = true;
                }
                base.RaisePropertyChanged(() => ShouldShowSignatureDeleteButton);
            }
        }

        public ICommand SelectSignatureCommand
        {
            get
            {
                return new MvxCommand<Signature>((Signature signature) =>
                {
                    this.CurrentSignature = signature;
                });
            }
        }

        /// <summary>
        /// Signature commands act on the e-document when HasEdoc is set, and on the current page
        /// image otherwise.
        /// </summary>
        public ISignatureContainer SignatureContainer
        {
            get
            {
                return this.HasEdoc ? this.Edoc : this.CurrentPage.Image;
            }
        }

        public bool ShouldShowSignatureButton
        {
            get
            {
                return this.CanBeSigned;
            }
        }

        public bool ShouldShowEdocOptionsButton
        {
            get
            {
                if (HasEdoc)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Hidden when the container that SignatureContainer would pick is missing; otherwise shown
        /// only while a signature is selected.
        /// </summary>
        public bool ShouldShowSignatureDeleteButton
        {
            get
            {
                if ((HasEdoc && Edoc == null) ||
                    (!HasEdoc && (CurrentPage == null || CurrentPage.Image == null)))
                {
                    return false;
                }
                return CurrentSignature != null;
            }
        }

        /// <summary>
        /// Removes the selected signature from the active container and then clears the selection,
        /// which also refreshes the delete button.
        /// </summary>
        public ICommand DeleteSignatureCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    ISignatureContainer signatureContainer = this.SignatureContainer;
                    if (CurrentSignature != null)
                    {
                        signatureContainer.Signatures.Remove(CurrentSignature);
                    }
                    CurrentSignature = null;
                });
            }
        }
        /// <summary>
        /// Tracks the signing, then marks every unsaved signature as saved, so a later
        /// CancelSignatureCommand keeps them. The selection is cleared first so no signature stays
        /// flagged when the view returns to normal mode.
        /// </summary>
        public ICommand ConfirmSignatureCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud &&
                        Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.SegmentEnabled)
                    {

                        IDictionary<string, object> properties = new Dictionary<string, object> { { "accountId", Mvx.IoCProvider.Resolve<ISegmentService>().GroupId }, { "UserId", Mvx.IoCProvider.Resolve<ISegmentService>().UserId }, { "Option", "Siginture" } };
                        Mvx.IoCProvider.Resolve<ISegmentUtil>().Track(Mvx.IoCProvider.Resolve<ISegmentService>().UserId, "SetImageProcessingOptions", properties, Mvx.IoCProvider.Resolve<ISegmentService>().AccessKey);
                    }
                    // For an e-document, it tells the uploader that the document is no longer
                    // unchanged, but only when an uploader exists.
                    if(HasEdoc && _newDocument.Uploader != null)
                    {
                        this._newDocument.Uploader.EdocUnchanged = false;
                    }
                    ISignatureContainer signatureContainer = this.SignatureContainer;
                    CurrentSignature = null;
                    foreach (Signature signature in signatureContainer.Signatures)
                    {
                        if (!signature.IsSaved)
                        {
                            signature.IsSaved = true;
                        }
                    }
                    this.ViewMode = Mode.Normal;
                });
            }
        }
        /// <summary>
        /// Discards only signatures added since the last confirm, because saved ones are kept.
        /// </summary>
        public ICommand CancelSignatureCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    ISignatureContainer signatureContainer = this.SignatureContainer;
                    CurrentSignature = null;
                    // The loop walks a copy, so removing items does not change the collection
                    // while it is being enumerated.
                    Signature[] array = signatureContainer.Signatures.ToArray();
                    for (int index = 0; index < array.Length; ++index)
                    {
                        Signature signature = array[index];
                        if (!signature.IsSaved)
                        {
                            signatureContainer.Signatures.Remove(signature);
                        }
                    }
                    this.ViewMode = Mode.Normal;
                });
            }
        }

        /// <summary>
        /// Switches to signature mode before navigating to the signature pad with an empty
        /// parameter object. On iOS it also turns on usePageView and raises a change notification
        /// for it.
        /// </summary>
        public void OpenSignaturePad()
        {
            this.ViewMode = Mode.Signature;
            NavigatePublic<SignatureViewModel, SignatureViewModelParameter>(new SignatureViewModelParameter(), null);
            if (BaseApp.Platform == PlatformType.iOS)
            {
                usePageView = true;
                RaisePropertyChanged(() => usePageView);
            }
        }

        #endregion
    }
}
