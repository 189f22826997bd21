/*
 * Works out which document toolbar and annotation actions are visible, and switches the document
 * between image, text and edoc views. Most flags are getters computed from SelectedAnnotationInfo,
 * CurrentAnnotationMode, _mode and _document, with no stored values, so bound views only update
 * after RaiseAnnotationActions or RefreshToolbar raises change notifications for them. Setting
 * Mode to Image or Text applies the change at once to every page in _pages and activates the
 * current page. Setting it to Edoc only starts a PDF streaming request or an export operation.
 * Their callbacks later assign _mode directly and refresh the toolbar. The streaming path shares
 * _dialogToken, _ignorePdfPassword and firsttimecheck with ShowPasswordDialog, so that only one
 * password prompt is open at a time and a cancelled prompt is not shown again.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Edoc;
using Obnevio.Mobile.Core.Operation;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Listing;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Core.ViewModel.Document
{
    public partial class DocumentViewModel:
        ContentViewModel,
        IClipboardSource,
        IBaseEntryClipboardSource<EntryListing, Obnevio.Mobile.Core.Model.BusinessLayer.Entry, EntryEntity>,
        IMvxViewModel<DocumentViewModelParameter>
    {
        /// <summary>
        /// The bar shows only in TextViewEdit mode, and only when the selection cannot be edited
        /// with the normal actions. With no selection, IsSelectedAnnotationTypeSupported is false,
        /// so the bar shows. With a supported selection, the bar shows only if UserCanChange is
        /// exactly false. A null UserCanChange does not equal false, so it leaves the bar hidden.
        /// </summary>
        public bool ShouldShowCreateTextAnnotationBar
        {
            get { return CurrentAnnotationMode == AnnotationMode.TextViewEdit && (!IsSelectedAnnotationTypeSupported || SelectedAnnotationInfo?.UserCanChange == false); }
        }

        public bool ShouldShowAnnotationBar
        {
            get { return CurrentAnnotationMode != AnnotationMode.None; }
        }

        /// <summary>
        /// Uses the same test as ShouldShowAnnotationBar: any annotation mode other than None
        /// counts as editing.
        /// </summary>
        public bool IsEditingAnnotation
        {
            get
            {
                return CurrentAnnotationMode != AnnotationMode.None;
            }
        }

        public bool IsSelectedAnnotationTypeSupported
        {
            get
            {
                // Returns false when nothing is selected. AnnotationType.None counts as supported.
                // Highlight is not in this list, so a selected highlight is reported as
                // unsupported, although ShouldShowAnnotationEditColorAction still offers it a
                // colour action.
                return SelectedAnnotationInfo != null && (SelectedAnnotationInfo.Type == AnnotationType.Note || SelectedAnnotationInfo.Type == AnnotationType.Stamp || SelectedAnnotationInfo.Type == AnnotationType.FreeHand || SelectedAnnotationInfo.Type == AnnotationType.Attachment || SelectedAnnotationInfo.Type == AnnotationType.None || SelectedAnnotationInfo.Type == AnnotationType.Redaction || SelectedAnnotationInfo.Type == AnnotationType.Underline || SelectedAnnotationInfo.Type == AnnotationType.Strikeout || SelectedAnnotationInfo.Type == AnnotationType.Rectangle || SelectedAnnotationInfo.Type == AnnotationType.TextBox || SelectedAnnotationInfo.Type == AnnotationType.Callout || SelectedAnnotationInfo.Type == AnnotationType.Polyline || SelectedAnnotationInfo.Type == AnnotationType.Line || SelectedAnnotationInfo.Type == AnnotationType.Bitmap);
            }
        }

        /// <summary>
        /// Unselect the annotation
        /// </summary>
        public ICommand UnSelectAnnotationCommand {
            get {
                // Each read of the property builds a new command. Clearing the selection goes
                // through the SelectedAnnotationInfo setter rather than the backing field.
                return new MvxCommand(() =>
                {
                    SelectedAnnotationInfo = null;
                });
            }
        }

        public bool CanCreateBlockAnnotation { get
            {
                // The settings manager is resolved on every read, so the value follows the current
                // setting. No change notification for this property is raised in this file.
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportCreateTextModeAnnotation;
            }
        }

        #region Annototion Actions Properties
        public bool ShouldShowAnnotationEditColorAction
        {
            get
            {
                // Uses the null-conditional operator, so no selection gives a null type and
                // matches nothing. While creating freehand, the colour action is offered even with
                // no selection. For example, FreehandCreate with a null selection returns true.
                return SelectedAnnotationInfo?.Type == AnnotationType.Note ||
                    SelectedAnnotationInfo?.Type == AnnotationType.Stamp ||
                    SelectedAnnotationInfo?.Type == AnnotationType.FreeHand ||
                    SelectedAnnotationInfo?.Type == AnnotationType.Highlight ||
                    SelectedAnnotationInfo?.Type == AnnotationType.Redaction ||
                    SelectedAnnotationInfo?.Type == AnnotationType.Underline ||
                    SelectedAnnotationInfo?.Type == AnnotationType.Strikeout ||
                    CurrentAnnotationMode == AnnotationMode.FreehandCreate;
            }
        }

        public bool ShouldShowAnnotationEditFillColorAction
        {
            get
            {
                // Shape-like types take a fill colour instead of the single colour of the types
                // above. The border colour action below uses exactly the same five types.
                return SelectedAnnotationInfo?.Type == AnnotationType.Rectangle ||
                    SelectedAnnotationInfo?.Type == AnnotationType.TextBox ||
                    SelectedAnnotationInfo?.Type == AnnotationType.Callout ||
                    SelectedAnnotationInfo?.Type == AnnotationType.Polyline ||
                    SelectedAnnotationInfo?.Type == AnnotationType.Line;
            }
        }

        public bool ShouldShowAnnotationEditBorderColorAction
        {
            get
            {
                return SelectedAnnotationInfo?.Type == AnnotationType.Rectangle ||
                    SelectedAnnotationInfo?.Type == AnnotationType.TextBox ||
                    SelectedAnnotationInfo?.Type == AnnotationType.Callout ||
                    SelectedAnnotationInfo?.Type == AnnotationType.Polyline ||
                    SelectedAnnotationInfo?.Type == AnnotationType.Line;
            }
        }

        public bool ShouldShowRotateAnnotationAction
        {
            get
            {
                // Rotation is offered only for underline and strikeout, and is hidden in text
                // view. A selected underline gives true in Image mode and false in Text mode.
                return (SelectedAnnotationInfo?.Type == AnnotationType.Underline ||
                   SelectedAnnotationInfo?.Type == AnnotationType.Strikeout)
                    && Mode != DocumentViewMode.Text;
            }
        }

        public bool ShouldShowAnnotationEditWidthAction
        {
            get
            {
                // FreeHand and the shape types take a line width. The width action also appears
                // while drawing a new freehand stroke, before anything is selected.
                return SelectedAnnotationInfo?.Type == AnnotationType.FreeHand ||
                    SelectedAnnotationInfo?.Type == AnnotationType.Rectangle ||
                    SelectedAnnotationInfo?.Type == AnnotationType.TextBox ||
                    SelectedAnnotationInfo?.Type == AnnotationType.Callout ||
                    SelectedAnnotationInfo?.Type == AnnotationType.Polyline ||
                    SelectedAnnotationInfo?.Type == AnnotationType.Line ||
                    CurrentAnnotationMode == AnnotationMode.FreehandCreate;
            }
        }
        public bool ShouldShowAnnotationEditOpacityAction
        {
            get
            {
                // Decided by the capability interface of MoreInfoObject rather than by annotation
                // type, so any type whose extra info carries opacity qualifies. Freehand creation
                // also qualifies.
                return SelectedAnnotationInfo?.MoreInfoObject is IAnnotationMoreInfoHasOpacity
                    || CurrentAnnotationMode == AnnotationMode.FreehandCreate;
            }
        }
        public bool ShouldShowAnnotationEditPosAction
        {
            get
            {
                // Only lines and callouts expose editable positions.
                return
                    SelectedAnnotationInfo?.Type == AnnotationType.Line
                    || SelectedAnnotationInfo?.Type == AnnotationType.Callout;
            }
        }
        public bool ShouldShowAnnotationEditTextAction
        {
            get
            {
                // A null selection makes the type test false, so the text action is hidden.
                return SelectedAnnotationInfo?.MoreInfoObject is IAnnotationMoreInfoHasText;
            }
        }

        public bool ShouldShowAnnotationDeleteAction
        {
            get
            {
                return SelectedAnnotationInfo != null;
            }
        }

        public bool ShouldShowAnnotationDownloadAction
        {
            get
            {
                // Both the addon setting and a filename on the extra info are required. An
                // attachment whose MoreInfoObject lacks IAnnotationMoreInfoHasFilename shows no
                // download action.
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportDownloadAttachment && SelectedAnnotationInfo?.MoreInfoObject is IAnnotationMoreInfoHasFilename;
            }
        }

        public void RaiseAnnotationActions()
        {
            // None of these flags has a stored value. Call this after the selection or the
            // annotation mode changes, otherwise bound buttons keep their previous visibility.
            RaisePropertyChanged(() => ShouldShowAnnotationEditColorAction);
            RaisePropertyChanged(() => ShouldShowAnnotationEditFillColorAction);
            RaisePropertyChanged(() => ShouldShowAnnotationEditBorderColorAction);
            RaisePropertyChanged(() => ShouldShowRotateAnnotationAction);
            RaisePropertyChanged(() => ShouldShowAnnotationEditWidthAction);
            RaisePropertyChanged(() => ShouldShowAnnotationEditOpacityAction);
            RaisePropertyChanged(() => ShouldShowAnnotationEditPosAction);
            RaisePropertyChanged(() => ShouldShowAnnotationEditTextAction);
            RaisePropertyChanged(() => ShouldShowAnnotationDeleteAction);
            RaisePropertyChanged(() => ShouldShowAnnotationDownloadAction);
        }
        #endregion

        #region Properties

        public Obnevio.Mobile.Core.Model.BusinessLayer.Document.Document Document
        {
            // Returns the field as it is, so the result is null until a document is set.
            get { return _document; }
        }
        
        /// <summary>
        /// View mode (Image or Text)
        /// </summary>
        public DocumentViewMode Mode
        {
            get { return _mode; }
            set
            {
                // Image and Text take effect immediately. The Edoc branch does not assign _mode
                // here; the streaming or export callbacks assign it once the edoc is ready.
                if (value != DocumentViewMode.Edoc)
                {
                    // The mode is stored before the page check, so a mode chosen before any page
                    // view models exist is still remembered.
                    _mode = value;

                    // With no page view models this returns early, which skips page activation,
                    // RefreshToolbar and the annotation-panel close at the end of the setter.
                    if (_documentPageViewModelList.Count == 0)
                    {
                        return;
                    }

                    // Pages are updated inside lock(_pages), so any other code that locks _pages
                    // cannot change the collection while this loop runs.
                    lock (_pages)
                    {
                        foreach (var page in _pages.Values)
                        {
                            page.Mode = _mode;
                        }
                    }

                    // Falls back to the first page. If there are no pages the setter returns with
                    // the pages updated but nothing activated or refreshed.
                    if (CurrentPage == null)
                    {
                        if (NumPages > 0)
                        {
                            CurrentPage = Pages[0];
                        }
                        else
                        {
                            return;
                        }
                    }

                    // Mode reads back _mode, which was just assigned, so this tests the new value.
                    if (Mode == DocumentViewMode.Image)
                    {
                        CurrentPage.ActivateImage();
                    }
                    else
                    {
                        CurrentPage.ActivateText();

                        // CanEditText depends on Text mode, so it is raised here. In Image mode it
                        // is refreshed only indirectly, through the Mode notification in
                        // RefreshToolbar.
                        RaisePropertyChanged(() => CanEditText);
                    }

                    RefreshToolbar();
                }
                else
                {
                    // CanViewEdoc is the same as HasEdoc. Without an edoc an error is shown and
                    // _mode stays unchanged.
                    if (!CanViewEdoc)
                    {
                        ShowError(Strings.MSG_VIEW_EDOC_PERMISSION_DENIED);
                    }
                    else
                    {

                        // A new Edoc replaces the document's current one on every switch to Edoc
                        // mode. Encryption is requested when the document is offline or when the
                        // user setting asks for it.
                        var edoc = _document.Edoc = new Edoc(_document.Entry, string.Empty, _document.OfflineMode || Mvx.IoCProvider.Resolve<IUserSettingsManager>().EncryptEdoc, _document.OfflineMode, true);
                        
                        // Chooses between server-side PDF streaming and the export download path.
                        // Both finish asynchronously.
                        if (IsPdfStreaming)
                        {
                            PDFStreamWS webservice = new PDFStreamWS();
                            // The first request carries no password. ShowPasswordDialog later
                            // repeats it with step 2 and the text the user typed.
                            webservice.RequestData = new PDFStreamRequest()
                            {
                                docId = _document.Entry.Entity.EntryID,
                                versionNum = _document.VersionNumber,
                                repoName = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName,
                                step = 1
                            };
                            // The response has three outcomes: a reported error, a password
                            // prompt, or success, which switches the view.
                            webservice.AddResponseCallback(response =>
                            {
                                if (response.HasError)
                                {
                                    Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(response.Error.Message);
                                }
                                else if (response.ResponseData.IsPasswdProtected)
                                {
                                    // _ignorePdfPassword is set once the user cancels the dialog.
                                    // After that, a protected file only reports the bad-password
                                    // message and never prompts again.
                                    if (!_ignorePdfPassword)
                                    {
                                        // A non-empty _dialogToken means a password dialog is
                                        // already open. In that case the response is dropped, so
                                        // two prompts never stack.
                                        if (string.IsNullOrWhiteSpace(_dialogToken))
                                        {
                                            // The first prompt opens the dialog directly. Any
                                            // later one first reports the bad-password message and
                                            // opens the dialog from that report's callback. The
                                            // flag is cleared after either case.
                                            if (firsttimecheck)
                                            {
                                                ShowPasswordDialog();
                                            }
                                            else
                                            {
                                                Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(BaseApp.GetString("MSG_PDF_BAD_PASSWORD"), _ => { ShowPasswordDialog(); });
                                            }
                                            firsttimecheck = false;
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(BaseApp.GetString("MSG_PDF_BAD_PASSWORD"));
                                    }
                                }
                                else
                                {
                                    // Extension and stream path are set before _mode changes, so
                                    // views reacting to the Edoc notification see a complete
                                    // object.
                                    _document.Edoc.SetExtension(_document.Entry.Entity.Extension);
                                    _document.Edoc.PDFStreamPath = response.ResponseData.LinearizedFilePath;

                                    // The field is assigned directly rather than through Mode,
                                    // which would build another Edoc and send another request.
                                    _mode = DocumentViewMode.Edoc;
                                    RaisePropertyChanged(() => Edoc);
                                    RefreshToolbar();
                                }
                            });
                            webservice.Send();
                           
                        }
                        else
                        {
                            //First time visiting this entry
                            //or retry after being offline
                            // The export downloads and checks the Edoc made above: a request on
                            // another thread can replace _document.Edoc before its type is known.
                            _exportEdocOperation = ExportEdocOperation.Export(
                                edoc,
                                () => { return IsFromSearchResult || (CanViewEdoc && edoc.CanViewLocally); },
                                () => { }, _document.OfflineMode, _isExportClosed, _document.VersionNumber);
                            // On completion the view switches to Edoc the same way as the
                            // streaming success path.
                            _exportEdocOperation.OperationCompleted += (sender, args) =>
                            {
                                _mode = DocumentViewMode.Edoc;
                                RaisePropertyChanged(() => Edoc);
                                RefreshToolbar();
                            };

                            _exportEdocOperation.OperationCanceled += (sender, args) =>
                            {
                                // Go back to parent folder instead of opening edoc in streaming.
                                // This can happen from click on retry and then cancel.
                                if (HasEdoc && !HasImage && !HasText && !_isExportClosed)
                                {
                                    Back();
                                }
                            };
                        }
                    }
                }

                // Runs after both branches unless an early return fired. In the Edoc branch _mode
                // is not yet updated here, so this test sees the previous mode.
                if (Mode != DocumentViewMode.Image) CloseAnnotationPanelAction?.Invoke();
            }
        }

        /// <summary>
        /// Prompts for the PDF password and sends the step 2 request with it. A correct password
        /// stores it on the edoc and switches the view to Edoc. A wrong one reopens this dialog,
        /// and the loop continues until success or cancel. Cancelling sets _ignorePdfPassword. The
        /// returned token is kept in _dialogToken, which the Mode setter checks to avoid opening a
        /// second dialog.
        /// </summary>
        void ShowPasswordDialog()
        {
            TextboxDialogViewModel parameter = new TextboxDialogViewModel()
            {
                Message = BaseApp.GetString("UI_PDF_REQUIRE_PASSWORD"),
                Title = BaseApp.GetString("UI_PDF_REQUIRE_PASSWORD_TITLE"),
                Hint = BaseApp.GetString("UI_PASSWORD"),
                Type = TextboxType.Password
            };
            _dialogToken = Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog<TextboxDialogResult>(parameter, result =>
            {
                if (!result.IsCanceled)
                {
                    PDFStreamWS webservice = new PDFStreamWS();
                    webservice.RequestData = new PDFStreamRequest()
                    {
                        docId = _document.Entry.Entity.EntryID,
                        versionNum = _document.VersionNumber,
                        repoName = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName,
                        step = 2,
                        pdfPassword = result.Text
                    };

                    webservice.AddResponseCallback(response =>
                    {
                        if (response.HasError)
                        {
                            Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(response.Error.Message);
                            return;
                        }

                        if (response.ResponseData.IsPasswordCorrect)
                        {
                            // The password is stored on the edoc before the view switches, so the
                            // viewer that opens PDFStreamPath has it available.
                            _document.Edoc.PdfPassword = result.Text;
                            _document.Edoc.PDFStreamPath = response.ResponseData.LinearizedFilePath;
                            _document.Edoc.SetExtension(_document.Entry.Entity.Extension);

                            _mode = DocumentViewMode.Edoc;
                            RaisePropertyChanged(() => Edoc);
                            RefreshToolbar();
                        }
                        else
                        {
                            // Each wrong password opens a fresh dialog, which stores its own token
                            // in _dialogToken.
                            ShowPasswordDialog();
                        }
                    });
                    webservice.Send();
                }
                else
                {
                    // After a cancel, later step 1 responses for protected files only report an
                    // error instead of prompting.
                    _ignorePdfPassword = true;
                }
                // Cleared in both branches once the dialog result has been handled. This happens
                // right after Send, not after the response arrives.
                _dialogToken = string.Empty;
            });
        }

        /// <summary>
        /// Refresh states of toolbar buttons
        /// </summary>
        public void RefreshToolbar()
        {
            // Covers the toolbar flags that depend on mode, document and settings, including Mode
            // itself. The streaming and export callbacks assign _mode directly and rely on this
            // call to notify Mode bindings.
            RaisePropertyChanged(() => IsShowingEdoc);
            RaisePropertyChanged(() => ShowMargins);
            RaisePropertyChanged(() => CurrentPageString);
            RaisePropertyChanged(() => CanAnnotation);
            RaisePropertyChanged(() => CanModifyAnnotation);
            RaisePropertyChanged(() => CanShowFallbackAnnotationList);
            RaisePropertyChanged(() => CanBP);
            RaisePropertyChanged(() => CanMetadata);
            RaisePropertyChanged(() => CanViewProperty);
            RaisePropertyChanged(() => CanTags);
            RaisePropertyChanged(() => CanSwitchMode);
            RaisePropertyChanged(() => CanDelete);
            RaisePropertyChanged(() => CanRotate);
            RaisePropertyChanged(() => CanMove);
            RaisePropertyChanged(() => CanEdit);
            RaisePropertyChanged(() => CanShare);
            RaisePropertyChanged(() => CanEmail);
            RaisePropertyChanged(() => CanSecureShare);
            RaisePropertyChanged(() => CanPrint);
            RaisePropertyChanged(() => CanShareOrEmail);
            RaisePropertyChanged(() => CanMakeOffline);
            RaisePropertyChanged(() => CanJumpPages);
            RaisePropertyChanged(() => ShouldShowFloatBar);
            RaisePropertyChanged(() => ShouldShowPageNumber);
            RaisePropertyChanged(() => ShouldShowBurnOnAnnotationToggle);
            RaisePropertyChanged(() => HasVersioned);
            RaisePropertyChanged(() => Mode);
            RaisePropertyChanged(() => ShouldShowPdfEditButton);
            RaisePropertyChanged(() => ShouldShowPdfSaveButton);
            RaisePropertyChanged(() => CanAddSignature);
        }

        /// <summary>
        /// Check if it's valid to show directions
        /// </summary>
        public bool ShowDirections
        {
            get
            {
                // A zero latitude or longitude is treated as no location. Latitude 0 with
                // longitude 10 returns false, as does a missing entry or entity.
                return _document != null && _document.Entry != null && _document.Entry.Entity != null &&
                        _document.Entry.Entity.Latitude != 0 && _document.Entry.Entity.Longitude != 0;
            }
        }

        /// <summary>
        /// Check if thumbnails has been show
        /// </summary>
        public bool ShowThumbnails
        {
            get { return _showThumbnails; }
            set
            {
                // Notifications are raised even when the value is unchanged. The
                // burn-on-annotation toggle is raised too, so its binding re-reads whenever
                // thumbnails are shown or hidden.
                _showThumbnails = value;

                RaisePropertyChanged(() => ShowThumbnails);
                RaisePropertyChanged(() => ShouldShowBurnOnAnnotationToggle);
            }
        }
        /// <summary>
        /// Indicate whether this model has image
        /// </summary>
        public bool HasImage
        {
            get { return _document != null && _document.HasImage; }
        }
        /// <summary>
        /// Indicate whether this model has text
        /// </summary>
        public bool HasText
        {
            get { return _document != null && _document.HasText; }
        }

        /// <summary>
        /// Whether this entry has edoc
        /// </summary>
        public bool HasEdoc
        {
            get { return _document != null && _document.HasEdoc; }
        }

        /// <summary>
        /// Check whether or not print can be show
        /// </summary>
        public bool CanPrint
        {
            get
            {
                // All five conditions must hold. HasImage is false when _document is null, so the
                // VersionNumber read after it is reached only when a document exists. Any
                // VersionNumber other than 0 hides printing.
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn && Mvx.IoCProvider.Resolve<IDeviceUtil>().CanPrint && Mvx.IoCProvider.Resolve<IUserSettingsManager>().HasFeature(FeatureRight.Print) && HasImage && _document.VersionNumber == 0;
            }
        }

        /// <summary>
        /// Whether this model is able to view property
        /// </summary>
        public bool CanViewProperty
        {
            // Properties are available for any loaded document that is not in offline mode.
            get { return _document != null && !_document.OfflineMode; }
        }

        /// <summary>
        /// Whether this model is able to view tags
        /// </summary>
        public bool CanTags
        {
            // Tags require online mode, a server version flag from settings and VersionNumber 0.
            get { return !_document.OfflineMode && Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1021AndUp && _document.VersionNumber == 0; }
        }

        /// <summary>
        /// Check whether this model can make offline
        /// </summary>
        public bool CanMakeOffline
        {
            get
            {
                // The outer test requires all of the following: not in demo mode, not offline,
                // exports not disabled, the export right, and Initialized.
                if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsDemoMode && !_document.OfflineMode && !Mvx.IoCProvider.Resolve<IUserSettingsManager>().DisableExports && Mvx.IoCProvider.Resolve<IUserSettingsManager>().HasFeature(FeatureRight.Export) && _document != null && Initialized)
                {
                    // An edoc always qualifies. Image or text content qualifies only with the
                    // addon that exports it as PDF. For example, an image-only entry without that
                    // addon returns false.
                    if (HasEdoc || ((HasImage || HasText) && Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonCanExportLfImagesAsPdf))
                    {
                        return _document.VersionNumber == 0;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Check whether or not edit text could be represented in the screen
        /// </summary>
        public bool CanEditText
        {
            get {
                // Text editing needs both Text mode and the OCR-edit addon. Switching to Text mode
                // raises this property.
                return Mode == DocumentViewMode.Text && Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportEditOCRText;
            }
        }

        /// <summary>
        /// Title text for cancel button
        /// </summary>
        public string CancelText
        {
            get { return Strings.UI_CLOSE; }
        }

        /// <summary>
        /// Indicate whether this document page view model has text edoc
        /// </summary>
        public bool IsEdocText
        {
            // Each IsEdoc flag below requires HasEdoc and a non-null Edoc before testing that
            // edoc's own kind.
            get { return _document != null && _document.HasEdoc && _document.Edoc != null && _document.Edoc.IsText; }
        }

        /// <summary>
        /// Indicate whether this document page view model has video edoc
        /// </summary>
        public bool IsEdocVideo
        {
            get { return _document != null && _document.HasEdoc && _document.Edoc != null && _document.Edoc.IsVideo; }
        }

        /// <summary>
        /// Indicate whether this document page view model has audio edoc
        /// </summary>
        public bool IsEdocAudio
        {
            get { return _document != null && _document.HasEdoc && _document.Edoc != null && _document.Edoc.IsAudio; }
        }


        /// <summary>
        /// Gets or sets indicator of showing context menu
        /// </summary>
        public bool IsShowingContextMenu { get; set; }

        /// <summary>
        /// Gets title of context menu
        /// </summary>
        public string ContextMenuTitle
        {
            get { return Strings.UI_DOC_MORE_OPTIONS; }
        }

        /// <summary>
        /// Indicate whether this document page view model has image edoc
        /// </summary>
        public bool IsEdocImage
        {
            get { return _document != null && _document.HasEdoc && _document.Edoc != null && _document.Edoc.IsImage; }
        }

        /// <summary>
        /// Indicate whether this document page view model has pdf edoc
        /// </summary>
        public bool IsEdocPdf
        {
            get { return _document != null && _document.HasEdoc && _document.Edoc != null && _document.Edoc.IsPdf; }
        }

        /// <summary>
        /// Get the pdf document
        /// </summary>
        public Edoc Edoc
        {
            // Null unless the document reports an edoc and one is set. The streaming and export
            // callbacks raise this property once the edoc is ready.
            get { return _document != null && _document.HasEdoc && _document.Edoc != null ? _document.Edoc : null; }
        }

        /// <summary>
        /// Document Id this model represents
        /// </summary>
        public int DocumentId
        {
            // Returns 0 when there is no document.
            get { return _document != null ? _document.Entry.Entity.EntryID : 0; }
        }

        /// <summary>
        /// Whether edoc can be viewed
        /// </summary>
        public bool CanViewEdoc
        {
            get { return HasEdoc; }
        }

        /// <summary>
        /// Whether edoc can be viewed locally
        /// </summary>
        public bool CanViewEdocLocally
        {
            // Search results always count as viewable locally. Otherwise this uses the same
            // condition as the predicate passed to ExportEdocOperation.Export.
            get { return IsFromSearchResult || (CanViewEdoc && Edoc.CanViewLocally); }
        }

        /// <summary>
        /// Indicate whether edoc is going to show preview
        /// </summary>
        public bool IsShowingEdoc
        {
            // Also true while _initModeEdoc is set, so it can be true while _mode is still Image
            // or Text.
            get { return Mode == DocumentViewMode.Edoc || _initModeEdoc; }
        }

        /// <summary>
        /// Check if switching mode it    is possible
        /// If not, e.g. present, while offline mode
        /// </summary>
        public bool CanSwitchMode
        {
            // Switching needs online mode and at least one form of content.
            get { return !_document.OfflineMode && (HasImage || CanViewEdoc || HasText); }
        }

        /// <summary>
        /// If no pages should prompt text
        /// </summary>
        public bool ShouldShowNoPagesText
        {
            get { return NumPages == 0; }
        }

        /// <summary>
        /// Whether current page should be shown
        /// </summary>
        public bool ShouldShowPageNumber
        {
            get
            {
                // The page number is hidden when there are no pages, when the float bar is hidden,
                // or while a freehand stroke is being drawn.
                return !ShouldShowNoPagesText && ShouldShowFloatBar && CurrentAnnotationMode != AnnotationMode.FreehandCreate;
            }
        }

        public bool HasVersioned
        {
            get
            {
                // Versioning is offered only on the Windows platform, online, and with the server
                // version flag from settings.
                return Entry.Entity.IsVersioned && BaseApp.Platform == PlatformType.Windows && !IsOfflineMode && Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1030AndUp;
            }
        }

        public bool VersionOpen
        {
            get
            {
                // Any nonzero VersionNumber counts as a version being open. The print, tag, export
                // and check-out checks in this file require 0.
                return _document.VersionNumber != 0;
            }
        }

        public bool ShouldShowCheckOut
        {
            get
            {
                // The check-out banner is shown only when viewing VersionNumber 0 of a checked-out
                // entry.
                return Entry.Entity.IsCheckedOut && _document.VersionNumber == 0;
            }
        }

        public bool CanEditCheckOutComment
        {
            get
            {
                // The comment is editable only by the owner of a checked-out entry.
                return Entry.Entity.IsCheckedOut && Entry.Entity.IsOwner;
            }
        }

        public bool ShouldShowBanner
        {
            get
            {
                // The banner shows for a check-out or when ShowVersion is true.
                return ShouldShowCheckOut || ShowVersion;
            }
        }

        public string ViewImagesText
        {
            get { return Strings.UI_VIEW_IMAGES; }
        }
        #endregion
    }
}
