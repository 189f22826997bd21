/*
 * Decides which document actions the screen may offer, using offline mode, view mode, read-only
 * state, page count, version number and user settings that are resolved from the IoC container on
 * every read. It exposes the open document to clipboard operations as a single selected entry. It
 * also guards offline access with device or passcode authentication, and navigates back when that
 * fails. Signature editing runs in order: opening the pad sets IsEditingSignature, a
 * SignatureUpdateMessage places the new signatures on the current page of Edoc and selects the
 * last one, and the bar commands then delete the selection, cancel by dropping unsaved signatures,
 * or confirm by marking every signature saved. A nested list builds page view models lazily per
 * index and caches them in a shared dictionary, which is emptied whenever the document's page
 * collection changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Annotation;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Forms;
using Obnevio.Mobile.Core.ViewModel.Listing;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Core.ViewModel.Document
{
    public partial class DocumentViewModel : ContentViewModel, IClipboardSource
    {
        #region Signature Appearance

        /// <summary>
        /// The currently selected signature.
        /// </summary>
        public Signature CurrentSignature
        {
            get
            {
                return _currentSignature;
            }
            set
            {
                // Deselects the old signature before the new one is stored. Changes made through
                // this property therefore leave at most one signature flagged IsSelected.
                if (_currentSignature != null)
                    _currentSignature.IsSelected = false;
                _currentSignature = value;
                if (_currentSignature != null)
                    _currentSignature.IsSelected = true;
                // The delete button depends on CurrentSignature, so its bindings must be told to
                // re-read it whenever the selection changes.
                RaisePropertyChanged(() => ShouldShowSignatureDeleteButton);
            }
        }

        #endregion

        #region General

        public bool CanAnnotation
        {
            get
            {
                // Text-mode documents count only when the text-annotation add-on is enabled. Image
                // documents need no add-on beyond the annotation feature itself.
                return !_document.OfflineMode
                    && (HasImage || (HasText && Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportCreateTextModeAnnotation))
                    && NumPages > 0
                    && Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonHasAnnotationFeature;
            }
        }

        public bool CanDelete
        {
            get
            {
                // Every condition must hold, including VersionNumber being 0. Any other version
                // number disables page deletion.
                return !_document.OfflineMode
                    && Mode != DocumentViewMode.Edoc
                    && !IsReadonly
                    && Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonHasDeletePageFeature
                    && _document.Entry.CanDeletePages
                    && _document.Entry.CanModifyContents
                    && NumPages > 0
                    && _document.VersionNumber == 0;
            }
        }

        public bool CanRotate
        {
            get
            {
                // Unlike delete and move, rotation is allowed only in Image mode and needs no
                // add-on flag.
                return !_document.OfflineMode
                    && Mode == DocumentViewMode.Image
                    && !IsReadonly
                    && _document.Entry.CanModifyContents
                    && NumPages > 0
                    && _document.VersionNumber == 0;
            }
        }

        public bool CanMove
        {
            get
            {
                // Requires at least two pages, because a single page has nowhere to be moved.
                return !_document.OfflineMode
                    && Mode != DocumentViewMode.Edoc
                    && !IsReadonly
                    && Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonHasMovePageFeature
                    && _document.Entry.CanModifyContents
                    && NumPages > 1
                    && _document.VersionNumber == 0;
            }
        }

        public bool CanEdit
        {
            // True when at least one page-editing action is available, so the edit entry point can
            // be shown.
            get { return CanDelete || CanRotate || CanMove; }
        }

        public bool CanShare
        {
            get
            {
                // Offline documents can always be shared; the export rights checked below apply
                // only when online.
                if (_document.OfflineMode)
                {
                    return true;
                }
                else
                {
                    // A missing Export feature right or an export-disabling setting blocks sharing
                    // before the view mode is considered.
                    if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().HasFeature(FeatureRight.Export) || Mvx.IoCProvider.Resolve<IUserSettingsManager>().DisableExports)
                    {
                        return false;
                    }
                    else
                    {
                        if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonCanExportObnevioPages)
                        {
                            // With the page-export add-on, the mode decides. For example, Image
                            // mode with 0 pages gives false, Text mode always gives false, and any
                            // other mode gives true.
                            switch(Mode)
                            {
                                case DocumentViewMode.Image:
                                    return NumPages > 0;
                                case DocumentViewMode.Text:
                                    return false;
                                default:
                                    return true;
                            }
                        }
                        else
                        {
                            // Without the add-on, sharing needs an edoc.
                            return HasEdoc;
                        }
                    }
                }
            }
        }

        public bool CanAddLocation
        {
            get { return true; }
        }

        public bool CanEmail
        {
            get
            {
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn
                    && !_document.OfflineMode
                    && !Mvx.IoCProvider.Resolve<IUserSettingsManager>().DisableEmailLink;
            }
        }

        public bool CanSecureShare
        {
            get
            {
                // Secure sharing needs a repository login, an online document, a cloud server
                // context, and an entry that is a document.
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn
                    && !_document.OfflineMode
                    && Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud
                    && Entry.Entity.IsDocument;
            }
        }

        public bool CanShareOrEmail
        {
            get { return CanShare || CanEmail; }
        }

        public bool CanShowSignatures
        {
            get
            {
                return !_document.OfflineMode
                    && Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportDigitalSignature
                    && Mvx.IoCProvider.Resolve<IUserSettingsManager>().ServerHasDigitalSignature
                    && _document.VersionNumber == 0;
            }
        }

        public bool CanAddToLibrary
        {
            get
            {
                return !_document.OfflineMode;
            }
        }

        public bool HasMoreOption
        {
            // Because && binds tighter than ||, CanShare only counts off iOS, while the other
            // flags count on every platform. Nothing counts until the document is initialized.
            get { return _document.Initialized && (CanMakeOffline || CanShare && (BaseApp.Platform != PlatformType.iOS) || CanSwitchMode || CanViewProperty || CanTags); }
        }

        public bool IsOfflineMode
        {
            get { return _document.OfflineMode; }
        }

        #endregion

        public List<int> SelectedEntryIDs
        {
            // A new one-element list is built on every read, so callers may change it without
            // touching the document.
            get { return new List<int>() { _document.Entry.Entity.EntryID }; }
        }

        /// <summary>
        /// List of pages selected by the user, only number of page is required
        /// </summary>
        public List<int> SelectedEntryPages
        {
            // Always an empty list, so no individual pages are ever reported as selected.
            get { return new List<int>(); }
        }

        public List<Model.BusinessLayer.Entry> SelectedEntries
        {
            // The open document is presented to clipboard operations as the only selected entry.
            get { return new List<Model.BusinessLayer.Entry>() { _document.Entry }; }
        }

        public string ID
        {
            get { return null; }
        }

        public EntryListing SourceListing
        {
            get { return null; }
        }

        public Model.BusinessLayer.Entry PickerRootEntry
        {
            get { return null; }
        }

        public EntryListingType Type
        {
            get { return EntryListingType.Folder; }
        }

        public void ClearAll()
        {
        }

        public void SyncSelected()
        {
        }

        private void RemoveTextViewAnnotationWarningbanner()
        {
            // Only raises the change notification, so bound views re-evaluate ShouldShowBanner.
            RaisePropertyChanged(() => ShouldShowBanner);
        }

        #region Authentication

        public void EnsureAuthenticated()
        {
            // Prompts only when the user is not logged in and the local repository uses a
            // passcode. Otherwise the method returns without doing anything.
            if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().LoggedIn && Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UsePasscode)
            {
                // Check first if the passcode authentication is still valid before doing anything
                if (!Mvx.IoCProvider.Resolve<IOfflineManager>().Authenticated || IsFromSearchResult)
                {
                    // Passes, in order: a callback that marks the offline session authenticated,
                    // the passcode dialog method, an error handler that shows the error and then
                    // goes back, and Back.
                    Mvx.IoCProvider.Resolve<ISecurityUtil>().DeviceAuthentication(
                        Resources.Strings.UI_ACCESS_OFFLINE_DOCUMENTS,
                        () => {
                            // Setting the shared flag lets later calls skip the prompt, unless the
                            // document was opened from a search result.
                            Mvx.IoCProvider.Resolve<IOfflineManager>().Authenticated = true; // If device authentication success, proceed with document
                            if (IsFromSearchResult)
                            {
                                // If authenticated pass, restore the original document mode
                                Mode = _mode;
                                // Clearing the flag ensures the saved mode is restored only once,
                                // after the first successful authentication.
                                IsFromSearchResult = false;
                            }
                        },
                        RunPasscodeAuthentication,
                        (error) => {
                            ShowError(error, (result) => {
                                Back();
                            });
                        },
                        Back);
                }
            }
        }

        private void RunPasscodeAuthentication()
        {
            // Mirrors the device-authentication success path. A cancelled dialog leaves the flag
            // unset and navigates back.
            DialogViewPresenter.ShowDialog<PasscodeDialogResult>(new PasscodeDialogViewModel(PasscodeDialogStyle.Authentication),
                (result) => {
                    if (!result.IsCanceled)
                    {
                        Mvx.IoCProvider.Resolve<IOfflineManager>().Authenticated = true;
                        if (IsFromSearchResult)
                        {
                            // If authenticated pass, restore the original document mode
                            Mode = _mode;
                            IsFromSearchResult = false;
                        }
                    }
                    else
                    {
                        Back();
                    }
                });
        }

        #endregion

        public bool CanAddSignature
        {
            // Signatures can be added exactly when the PDF save button would be shown.
            get { return ShouldShowPdfSaveButton; }
        }

        public bool usePageView
        {
            get { return _usePageView; }
            set { _usePageView = value; }
        }

        public ICommand OpenSignaturePadCommand
        {
            get
            {
                // Each read of the property creates a new command wrapping OpenSignaturePad.
                return new MvxCommand(() =>
                {
                    OpenSignaturePad();
                });
            }
        }


        /// <summary>
        /// Opens the signature pad to sign.
        /// </summary>
        public void OpenSignaturePad()
        {
            //Go to signature page
            NavigatePublic<SignatureViewModel, SignatureViewModelParameter>(new SignatureViewModelParameter());

            // On iOS only, switches to the page view and notifies bindings, because the backing
            // field changes without raising a notification.
            if (BaseApp.Platform == PlatformType.iOS)
            {
                usePageView = true;
                RaisePropertyChanged(() => usePageView);
            }

            // Enters signature editing mode, which ShouldShowSignatureDeleteButton and the
            // signature bar commands depend on.
            IsEditingSignature = true;

            return;
        }

        public ISignatureContainer SignatureContainer
        {
            get
            {
                // The container is the document's Edoc itself, so signatures added through it are
                // stored on the edoc.
                return Edoc;
            }
        }

        private async void SignatureUpdatedMessageReceived(SignatureUpdateMessage message)
        {
            // Does nothing for cancelled messages, for messages without signatures, or when there
            // is no edoc to hold them.
            if (message.Canceled || message.Signatures == null || Edoc == null)
            {
                return;
            }

            // Get the Edoc being edited
            ISignatureContainer edoc = this.SignatureContainer;
            IImageProcessingService processingService = Mvx.IoCProvider.Resolve<IImageProcessingService>();
            NewDocumentImage pageImage = new NewDocumentImage
            {
                FileName = Edoc.Filename,
                ContentType = Edoc.MimeType,
                Degrees = 0,
                Orientation = NewDocumentImage.GetOrientation(0),
                ProcessingOption = Model.BusinessLayer.Gallery.ImageProcessingOption.None,
                IsFromGallery = false,
                GalleryPhotoId = -1,
                FileLocation = Edoc.LocalLocation
            };

            // New signatures are placed on the page currently shown, sized against that page's
            // width and height.
            int currentPage = Edoc.GetCurrentPageFunc();
            Tuple<int, int> imageSize = Edoc.GetPageSizeFunc(currentPage);

            // Returns one rectangle per signature. The loop indexes it by position, so the
            // rectangles must come back in the same order as message.Signatures.
            IList<Rectangle> rects = await Signature.GetInitialRectanglesAsync(message.Signatures, imageSize.Item1, imageSize.Item2, 0);
            int counter = 0;

            foreach (Signature signature in message.Signatures)
            {
                signature.Rectangle = rects[counter];
                // The ratio is kept so the signature's proportions can be preserved when it is
                // resized later.
                signature.HeightWidthRatio = signature.Rectangle.Height / signature.Rectangle.Width;
                signature.PageWidth = imageSize.Item1;
                signature.PageHeight = imageSize.Item2;
                // Stores the page size and number with each signature so its rectangle can be
                // related back to that page.
                signature.PageNum = currentPage;
                counter++;
                // New signatures are added with IsSaved left as delivered in the message.
                // CancelSignatureCommand removes them again unless ConfirmSignatureCommand marks
                // them saved first.
                edoc.Signatures.Add(signature);
            }

            // The last signature should be selected
            CurrentSignature = message.Signatures.LastOrDefault();

            // Trigger the signature bar to load
            RaisePropertyChanged(() => ShouldShowSignatureToolbar);
            // Make sure the edit and save buttons refresh properly.
            RaisePropertyChanged(() => ShouldShowPdfEditButton);
            RaisePropertyChanged(() => ShouldShowPdfSaveButton);
        }

        #region Commands for the signature bar

        public bool ShouldShowSignatureDeleteButton
        {
            // Shown only while editing and with a signature selected.
            get { return IsEditingSignature && CurrentSignature != null; }
        }

        public string SignatureText
        {
            get { return Resources.Strings.UI_SIGNATURE; }
        }

        public ICommand DeleteSignatureCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    ISignatureContainer edoc = this.SignatureContainer;
                    if (CurrentSignature != null)
                    {
                        // Removes only the selected signature from the edoc. Clearing the
                        // selection then unflags it through the CurrentSignature setter.
                        edoc.Signatures.Remove(CurrentSignature);
                    }
                    CurrentSignature = null;
                });
            }
        }

        public ICommand CancelSignatureCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    ISignatureContainer edoc = this.SignatureContainer;
                    // Clears the selection first, so the selected signature is unflagged before it
                    // may be removed.
                    CurrentSignature = null;

                    // Remove new signatures
                    foreach (Signature signature in edoc.Signatures.ToArray())
                    {
                        // Iterates over a copy so removals do not change the collection being
                        // enumerated. Saved signatures stay; signatures added since the last
                        // confirm are dropped.
                        if (!signature.IsSaved)
                        {
                            edoc.Signatures.Remove(signature);
                        }
                    }
                    IsEditingSignature = false;
                });
            }
        }

        public ICommand ConfirmSignatureCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Track whether a signature is done
                    if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud
                        && Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.SegmentEnabled)
                    {
                        IDictionary<string, object> segmentValues = new Dictionary<string, object>();
                        segmentValues.Add("accountId", Mvx.IoCProvider.Resolve<ISegmentService>().GroupId);
                        segmentValues.Add("UserId", Mvx.IoCProvider.Resolve<ISegmentService>().UserId);
                        segmentValues.Add("Option", "Siginture");

                        Mvx.IoCProvider.Resolve<ISegmentUtil>().Track(Mvx.IoCProvider.Resolve<ISegmentService>().UserId, "SetImageProcessingOptions", segmentValues, Mvx.IoCProvider.Resolve<ISegmentService>().AccessKey);
                    }

                    ISignatureContainer edoc = this.SignatureContainer;
                    CurrentSignature = null;

                    // Mark all as saved
                    foreach (Signature signature in edoc.Signatures)
                    {
                        // Marking signatures saved protects them from being removed by a later
                        // cancel.
                        if (!signature.IsSaved)
                        {
                            signature.IsSaved = true;
                        }
                    }
                    // Leaves editing mode, which hides the delete button through
                    // ShouldShowSignatureDeleteButton.
                    IsEditingSignature = false;
                });
            }
        }
        #endregion

        /// <summary>
        /// A read-only list view of the document's pages that builds page view models only when an
        /// index is read. Count comes from the document's page count, not from the cache, so every
        /// index below Count can be requested. The list is also its own enumerator, with a single
        /// shared position.
        /// </summary>
        public class DocumentPageViewModelList : IList<DocumentPageViewModel>, IEnumerator<DocumentPageViewModel>, IDisposable, System.Collections.Specialized.INotifyCollectionChanged
        {
            /// <summary>
            /// Cache keyed by page index. The dictionary is supplied by the caller and cleared
            /// here, so both share its contents. All access goes through a lock on it.
            /// </summary>
            private readonly Dictionary<int, DocumentPageViewModel> _pages;
            private int _currentIndex = -1;
            private Model.BusinessLayer.Document.Document _document;
            private DocumentViewModel _documentViewModel;

            public DocumentPageViewModelList(DocumentViewModel documentViewModel, Model.BusinessLayer.Document.Document document, Dictionary<int, DocumentPageViewModel> pages)
            {
                _documentViewModel = documentViewModel;
                _document = document;
                _pages = pages;

                // Subscribes to page changes so cached view models are discarded whenever the page
                // set changes. Dispose removes this handler.
                _document.Pages.CollectionChanged += OnPagesCollectionChanged;
            }

            public void Dispose()
            {
                if (_document.Pages != null)
                {
                    _document.Pages.CollectionChanged -= OnPagesCollectionChanged;
                }
            }

            private void OnPagesCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
            {
                // Clears the cache on the calling thread, then raises a Reset on the main thread
                // so bound views re-read every page through the indexer.
                Clear();
                _documentViewModel?.InvokeOnMainThread(() => {
                    CollectionChanged?.Invoke(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
                }, true);
            }

            public IEnumerator<DocumentPageViewModel> GetEnumerator()
            {
                // Resets the shared position and returns the list itself. Each enumeration
                // therefore starts again at index 0 and reuses the same position field.
                Reset();
                return this;
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator();
            }

            /// <summary>
            /// Add, RemoveAt, CopyTo, Insert, Remove and the indexer setter change nothing, which
            /// matches IsReadOnly returning true.
            /// </summary>
            public void Add(DocumentPageViewModel item) { }

            public void RemoveAt(int index) { }

            public bool IsReadOnly
            {
                get
                {
                    return true;
                }
            }

            public event System.Collections.Specialized.NotifyCollectionChangedEventHandler CollectionChanged;

            public void Clear()
            {
                lock (_pages)
                {
                    foreach (var pair in _pages)
                    {
                        // Each cached page's image cache is released before the page is dropped.
                        // Pages built later start with no cached images.
                        pair.Value.ClearImageCache();
                    }
                    _pages.Clear();
                }
            }

            public bool Contains(DocumentPageViewModel item)
            {
                lock (_pages)
                {
                    return _pages.ContainsValue(item);
                }
            }

            public void CopyTo(DocumentPageViewModel[] array, int arrayIndex) { }

            public bool Remove(DocumentPageViewModel item)
            {
                return false;
            }

            public int Count
            {
                get { return _document != null ? _document.NumPages : 0; }
            }

            public int IndexOf(DocumentPageViewModel item)
            {
                lock (_pages)
                {
                    // The lock is re-entered by Contains, which C# locks allow on the same thread.
                    // Returns the dictionary key of the matching page, or -1 when it is not
                    // cached.
                    return Contains(item) ? _pages.FirstOrDefault(kvp => kvp.Value == item).Key : -1;
                }
            }

            public void Insert(int index, DocumentPageViewModel item) { }

            public DocumentPageViewModel this[int index]
            {
                get
                {
                    lock (_pages)
                    {
                        if (_pages.ContainsKey(index))
                        {
                            return _pages[index];
                        }
                        else
                        {
                            // Builds the view model on first access and wires it to the owner's
                            // commands. When the owner is in Edoc mode, the page uses Image if the
                            // document has images or has no text, and Text otherwise. For example,
                            // a text-only edoc gives Text, and one with neither images nor text
                            // gives Image.
                            _pages[index] = new DocumentPageViewModel(_document.Pages[index])
                            {
                                Mode = _documentViewModel.Mode != DocumentViewMode.Edoc ? _documentViewModel.Mode : (_documentViewModel.HasImage || !_documentViewModel.HasText) ? DocumentViewMode.Image : DocumentViewMode.Text,
                                SelectAnnotationCommand = _documentViewModel.SelectAnnotationCommand,
                                MoveAnnotationCommand = _documentViewModel.MoveAnnotationCommand,
                                ReleaseTextViewSelectingCommand = _documentViewModel.ReleaseTextViewSelectingCommand,
                                SetAnnotationPos = _documentViewModel.SetAnnotationPos,
                                EditBeginPosCommand = _documentViewModel.EditBeginPosCommand,
                                EditEndPosCommand = _documentViewModel.EditEndPosCommand
                            };
                            _pages[index].CreateFreehandAction = (points) => {
                                // Freehand strokes drawn on the page are forwarded to the owning
                                // view model to create the entry.
                                _documentViewModel.CreateFreehandEntry(points);
                            };
                            // The command keeps the page view model it was created for, so it
                            // still works after a Clear removes this index from the dictionary.
                            var page = _pages[index];
                            _pages[index].SingleTapCommand = new MvxCommand(() => {
                                _documentViewModel.PageSelected(page);
                            });
                            return _pages[index];
                        }
                    }
                }
                set { }
            }

            public bool MoveNext()
            {
                _currentIndex++;
                // With Count 3, MoveNext yields indexes 0, 1 and 2, then returns false.
                return (_currentIndex < Count);
            }

            public void Reset()
            {
                _currentIndex = -1;
            }

            public DocumentPageViewModel Current
            {
                // Reading Current goes through the indexer, so enumeration creates and caches any
                // page not yet built.
                get { return this[_currentIndex]; }
            }

            object System.Collections.IEnumerator.Current
            {
                get { return Current; }
            }
        }
    }
}
