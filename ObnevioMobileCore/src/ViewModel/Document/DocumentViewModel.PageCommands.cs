/*
 * Handles the page-level commands of the document viewer: responding to document refreshes,
 * navigating between pages, rotating, deleting and moving pages, switching versions, and answering
 * messenger messages about this document. Page edits go through the shared _document model or a
 * web service, and their callbacks refresh entry info, document info and annotations, publish
 * RefreshVersionHistoryMessage and refetch versions and properties. DocumentRefreshed clears
 * cached images, re-raises bound properties and picks the view mode and start page. Page indexes
 * are zero-based inside the view model, while dialogs, thumbnails and service requests use
 * one-based numbers, so most paths add or subtract one. A pending start page waits in _initPageNum
 * until the document is initialized and is then reset to -1.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Document;
using Obnevio.Mobile.Core.Network.Metadata;
using Obnevio.Mobile.Core.Operation;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.BusinessProcess;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Core.ViewModel.Metadata;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Obnevio.Mobile.Core.ViewModel.Document
{
    public partial class DocumentViewModel : ContentViewModel, IClipboardSource, IBaseEntryClipboardSource<EntryListing, Obnevio.Mobile.Core.Model.BusinessLayer.Entry, EntryEntity>, IMvxViewModel<DocumentViewModelParameter>, IMvxViewModel
    {
        #region DocumentRefreshed

        /// <summary>
        /// Event handler for a document refresh: it always ends name editing, then handles
        /// corrupted offline data, re-raises a subset of bindings for a document that is not yet
        /// initialized, or, once initialized, resets page state and chooses the view mode and start
        /// page.
        /// </summary>
        private void DocumentRefreshed(object sender, EventArgs e)
        {

            IsEditingName = false;

            // Corrupted offline data stops all further refresh work; the early return leaves
            // bindings and page selection untouched while the dialog is open.
            if (_document.OfflineMode && _document.CorruptedOfflineData)
            {
                ShowMessageDialog(Obnevio.Mobile.Core.Resources.Strings.UI_ERROR,
                   Obnevio.Mobile.Core.Resources.Strings.MSG_OFFLINE_DOC_CORRUPTED,
                    delegate (MessageDialogResult result)
                    {
                        // Only a confirmed dialog removes the offline copy and then leaves the
                        // viewer through BackCommand; cancelling keeps the view open on the
                        // corrupted document.
                        if (!result.IsCanceled)
                        {
                            OfflineRemoveOperation<EntryListing>.RemoveDocument(this.Document.Entry);
                            BackCommand.Execute(null);
                        }
                    });

                return;
            }

            // Before initialization only state-level bindings and the toolbar are refreshed;
            // page-dependent properties such as ShouldShowPageNumber and RenameEnabled wait for
            // the initialized branch.
            if (!_document.Initialized)
            {
                RaisePropertyChanged(() => Initialized);
                RaisePropertyChanged(() => HasAnnotation);
                RaisePropertyChanged(() => ShouldShowBurnOnAnnotationToggle);
                RaisePropertyChanged(() => CanSwitchMode);
                RaisePropertyChanged(() => HasMoreOption);
                RefreshToolbar();
            }
            else
            {
                // Offline documents keep their cached images and thumbnails; online documents drop
                // them so the refreshed pages are fetched again.
                if (!_document.OfflineMode)
                {
                    ClearCache();
                }

                // Clearing the backing field lets the default first-page selection below apply
                // when no start page is pending.
                _currentPage = null;
                RaisePropertyChanged(() => Initialized);
                RaisePropertyChanged(() => HasAnnotation);
                RaisePropertyChanged(() => ShouldShowBurnOnAnnotationToggle);
                RaisePropertyChanged(() => RenameEnabled);
                RaisePropertyChanged(() => ShouldShowNoPagesText);
                RaisePropertyChanged(() => ShouldShowPageNumber);
                RaisePropertyChanged(() => HasMoreOption);
                RaisePropertyChanged(() => HasVersioned);
                RefreshToolbar();
                // An open thumbnail strip is rebuilt so its page count and selection match the
                // refreshed document.
                if (ShowThumbnails)
                    BuildupThumbnailList();

                // With neither image nor text there is nothing to show in another view mode, so it
                // falls back to Normal.
                if ((!HasImage) && (!HasText))
                    this.CurrentViewMode = ViewMode.Normal;

                // Mode choice order: an e-document without images always opens in Edoc; one with
                // images opens in Edoc only while _initModeEdoc is set, which is then cleared;
                // otherwise the page view is used. For example, HasEdoc and HasImage both true
                // with _initModeEdoc false falls through to the page branch.
                if (HasEdoc && !this.HasImage)
                {
                    Mode = DocumentViewMode.Edoc;
                }
                else if (HasEdoc && _initModeEdoc)
                {
                    Mode = DocumentViewMode.Edoc;
                    _initModeEdoc = false;
                }
                else if (NumPages > 0)
                {
                    // A pending start page applies only when it is a valid index above zero; with
                    // NumPages 4, _initPageNum 2 jumps to the third page, while 0 or 4 falls
                    // through to the default handling.
                    if ((_initPageNum > 0) && (_initPageNum < NumPages))
                    {
                        // Without a JumpToPageAction the jump is queued in InitActions, and
                        // CurrentPage is set directly so the selection is already right in the
                        // meantime.
                        if (JumpToPageAction == null)
                        {
                            InitActions.Add(
                            () =>
                            {
                                JumpToPageAction(_initPageNum);
                            });
                            CurrentPage = Pages[_initPageNum];
                        }
                        else
                            JumpToPageAction(_initPageNum);

                        // A page without an image switches to text mode when the document has
                        // text, so the viewer does not open on an empty image.
                        if (!Pages[_initPageNum].Page.HasImage && HasText)
                            Mode = DocumentViewMode.Text;
                    }
                    else if (CurrentPage == null)
                    {
                        // The viewer falls back to the first page only when no page is selected;
                        // an existing selection is left alone.
                        CurrentPage = Pages[0];
                        if (JumpToPageAction != null)
                            JumpToPageAction(0);
                        if (!CurrentPage.Page.HasImage && HasText)
                            Mode = DocumentViewMode.Text;
                    }

                    // The pending start page is consumed once; -1 marks that none is pending, so
                    // later refreshes do not jump again.
                    _initPageNum = -1;
                }
            }
        }

        #endregion

        #region SingleTapCommand

        /// <summary>
        /// Each read builds a new MvxCommand instance; the other command properties here work the
        /// same way.
        /// </summary>
        public ICommand SingleTapCommand
        {
            get
            {
                return new MvxCommand(SingleTap);
            }
        }

        /// <summary>
        /// A page selection is treated as a tap and shares its dismiss behaviour.
        /// </summary>
        protected void PageSelected(DocumentPageViewModel page)
        {
            this.SingleTap();
        }

        /// <summary>
        /// A tap dismisses one thing at a time: first name editing, and only on a later tap the
        /// selected annotation.
        /// </summary>
        protected void SingleTap()
        {
            if (IsEditingName)
            {
                IsEditingName = false;
                return;
            }

            if (this.SelectedAnnotationInfo != null)
            {
                this.SelectedAnnotationInfo = null;
            }
        }

        #endregion

        #region EditImageCommand
        public ICommand EditImageCommand
        {
            get { return new MvxCommand(() =>
            {
                // Enters image editing only when the user may edit and no annotation mode is
                // active; otherwise the command does nothing.
                if (CanEdit && CurrentAnnotationMode == AnnotationMode.None)
                {
                    CurrentViewMode = ViewMode.ViewImage;
                }
            });
            }
        }
        #endregion
        /// <summary>
        /// Removes this entry's image and thumbnail cache items, matched by EntryID; null items are
        /// skipped and the entry's other cache types stay.
        /// </summary>
        private void ClearCache()
        {
            var cacheManager = Mvx.IoCProvider.Resolve<IImageCacheManager>();

            cacheManager.RemoveImagesWithPredicate(
                x => x != null && x.EntryId == _document.Entry.Entity.EntryID && (
                    x.Type == FileCacheType.Image ||
                    x.Type == FileCacheType.Thumbnail));
        }

        protected void PageChanged(DocumentPageViewModel page)
        {
            // Keeps CurrentPage in step with the page the view reports as shown.
            this.CurrentPage = page;
        }

        #region RotateCommand

        public ICommand RotateCommand
        {
            get
            {
                return new MvxCommand(RotatePage);
            }
        }

        /// <summary>
        /// Needs CurrentPage to be set, since it is dereferenced; the page model gets
        /// RefreshVersionAfterRotate as its completion callback.
        /// </summary>
        private void RotatePage()
        {
            CurrentPage.Page.Rotate(RefreshVersionAfterRotate);
        }

        /// <summary>
        /// Each read returns a new delegate that publishes RefreshVersionHistoryMessage for this
        /// DocumentId and refetches versions and properties, the same follow-up that page deletion
        /// and moving perform.
        /// </summary>
        public Action RefreshVersionAfterRotate
        {
            get
            {
                return () =>
                {
                    Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new RefreshVersionHistoryMessage(this) { DocumentId = DocumentId });
                    _document.Metadata.UpdateEntryMetadata(MetadataFlags.FETCH_VERSIONS | MetadataFlags.FETCH_PROPERTIES);
                };
            }
        }

        #endregion

        #region DeleteDocumentCommand

        public ICommand DeleteDocumentCommand
        {
            get
            {
                return new MvxCommand(DeleteDocument);
            }
        }

        private void DeleteDocument()
        {
            // After the delete operation completes, its callback closes this viewer.
            DeleteEntriesOperation<EntryListing>.DeleteEntry(this.Document.Entry, () => {
                OnCloseView(false, false);
            });
        }
        #endregion

        #region BusinessProcessCommand

        public ICommand BusinessProcessCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // While the name is being edited, the first tap only ends editing; otherwise
                    // it opens the business process detail for this entry and then calls ClearAll.
                    if (IsEditingName)
                    {
                        IsEditingName = false;
                        return;
                    }
                    NavigatePublic<BusinessProcessDetailViewModel, BusinessProcessDetailViewModel.Request>(new BusinessProcessDetailViewModel.Request() { EntryId = _document.Entry.Entity.EntryID });

                    ClearAll();
                });
            }
        }

        #endregion

        #region Jump

        public bool CanJumpPages
        {
            // Jumping needs an initialized document outside Edoc mode with at least two pages.
            get { return Initialized && Mode != DocumentViewMode.Edoc && NumPages > 1; }
        }

        public string JumpToPageText
        {
            get { return Strings.UI_JUMP_TO_PAGE; }
        }

        public ICommand JumpToPageCommand
        {
            get
            {
                return new MvxCommand(() => {
                    // The dialog works in one-based page numbers bounded by 1 and NumPages, and
                    // the result is turned back into a zero-based index. With CurrentPageNum 2 the
                    // box shows 3, and entering 3 again causes no jump.
                    if (NumPages > 1)
                    {
                        DialogViewPresenter.ShowDialog<NumberBoxDialogResult>(new NumberBoxDialogViewModel()
                        {
                            Title = Strings.UI_JUMP_TO_PAGE,
                            MinValue = 1,
                            MaxValue = NumPages,
                            Number = CurrentPageNum + 1,
                        },
                        delegate (NumberBoxDialogResult result)
                        {
                            if (result.IsCanceled)
                                return;

                            if (!(CurrentPageNum == result.Number - 1))
                            {
                                JumpToPageAction(result.Number - 1);
                            }
                        });
                    }
                });
            }
        }

        public ICommand JumpCommand
        {
            get { return new MvxCommand(Jump); }
        }

        /// <summary>
        /// Builds one thumbnail per page, with one-based PageNumber from 1 to NumPages for the
        /// current version, and marks the one matching the zero-based CurrentPageNum; with three
        /// pages and CurrentPageNum 1, only page 2 is selected. The new list replaces Thumbnails as
        /// a whole.
        /// </summary>
        private void BuildupThumbnailList()
        {
            List<Thumbnail> thumbList = new List<Thumbnail>();
            for (int i = 1; i < _document.NumPages + 1; i++)
            {
                var thumb = new Thumbnail(_document.Entry.Entity.EntryID, i, _document.VersionNumber, false);
                // get the latest searchId from the context
                thumb.SearchId = _document.Context.SearchId;
                thumb.IsSelected = (thumb.PageNumber - 1) == CurrentPageNum;
                thumbList.Add(thumb);
            }

            Thumbnails = thumbList;
        }

        /// <summary>
        /// Toggles the thumbnail strip and rebuilds the list each time it opens, so the selection
        /// reflects the current page. It does nothing while the image edit bar is shown, and only
        /// ends name editing when that is active.
        /// </summary>
        private void Jump()
        {
            if (IsEditingName)
            {
                IsEditingName = false;
                return;
            }
            if (ShouldShowEditImageBar)
                return;
            if (!ShowThumbnails)
            {
                BuildupThumbnailList();
                ShowThumbnails = true;
            }
            else
            {
                ShowThumbnails = false;
            }
        }

        /// <summary>
        /// Takes a zero-based index. Before initialization the index is stored in _initPageNum for
        /// DocumentRefreshed to apply; afterwards it navigates through JumpToPageAction, or sets
        /// CurrentPage directly when that action is not set.
        /// </summary>
        public void JumpToPage(int pageNum)
        {
            if (Initialized)
            {
                if (JumpToPageAction == null)
                    CurrentPage = Pages[pageNum];
                else
                    JumpToPageAction(pageNum);
            }
            else
                _initPageNum = pageNum;
        }

        #endregion

        #region DeleteCommand

        public ICommand DeleteCommand
        {
            get
            {
                return new MvxCommand(DeletePage);
            }
        }
        #endregion

        public ICommand ThumbnailClickedCommand
        {
            get { return new MvxCommand<Thumbnail>(ThumbnailClicked); }
        }

        private void ThumbnailClicked(Thumbnail thumbnail)
        {
            // Thumbnail numbers are one-based, so page 3 jumps to index 2; the strip closes after
            // the jump.
            JumpToPageAction(thumbnail.PageNumber - 1);
            ShowThumbnails = false;
        }

        private void DeletePage()
        {
            if (IsEditingName)
            {
                IsEditingName = false;
                return;
            }

            // The page index is captured before the dialog opens, so the confirmed deletion
            // targets the page that was current at tap time.
            var delNum = CurrentPageNum;

            DialogViewPresenter.ShowDialog<MessageDialogResult>(new MessageDialogViewModel()
            {
                Title = Strings.UI_CONFIRM,
                Message = Strings.MSG_DELETE_PAGE,
            }, (MessageDialogResult result) =>
            {
                if (result.IsCanceled)
                    return;
                // The first attempt carries audit reason 0 and an empty comment; the server's
                // answer decides whether a reason is needed.
                DeletePage(delNum, 0, string.Empty);
            });
        }

        /// <summary>
        /// Deletes one zero-based page through DeletePagesWS, which takes one-based page numbers.
        /// When the server refuses and returns audit reasons, the user picks one and this method
        /// calls itself again with that reason ID and comment.
        /// </summary>
        private void DeletePage(int pageNum, int auditReasonId, string auditComment)
        {
            if (IsEditingName)
            {
                IsEditingName = false;
                return;
            }

            var deletePagesWS = new DeletePagesWS()
            {
                RequestData = new DeletePagesRequest()
                { docId = this._document.Entry.Entity.EntryID,
                  pageNums = new List<int> { pageNum + 1 },
                  auditReasonID = auditReasonId,
                  auditComment = auditComment,
                  comment = Strings.UI_PAGES },
            };

            deletePagesWS.AddResponseCallback(
             new ResponseCallBack<DeletePagesResponse>((wsResult) =>
                      {
                          // A call that ended in error stops here, with no refresh and no message.
                          if (wsResult.HasError)
                              return;
                          if (wsResult.ResponseData.Success)
                          {
                              // NumPages is read before the local DeletePages call, so it still
                              // counts the removed page; the next start page keeps the same index,
                              // capped at the new last index. With 5 pages, deleting index 4 gives
                              // min(4, 3) = 3; deleting the only page gives -1.
                              if (NumPages > 1)
                                  _initPageNum = Math.Min(pageNum, NumPages - 2);
                              else
                                  _initPageNum = -1;

                              // The local page list uses the zero-based index, while the request
                              // above sent pageNum + 1.
                              _document.DeletePages(new List<int> { pageNum });
                              _document.Entry.RefreshEntryInfo(() =>
                              {
                                  _document.RefreshDocumentInfo(null);
                              });
                              if (_document.Annotation != null)
                                  _document.Annotation.RefreshAllAnnotations(null);
                              ShowToast(Strings.MSG_PAGE_REMOVED, ToastType.Delete, ToastDuration.Long);
                          }
                          else
                          {
                              // An unsuccessful answer without reasons shows nothing to the user.
                              if (wsResult.ResponseData.Reasons != null
                                  && wsResult.ResponseData.Reasons.Count > 0)
                              {
                                  // Reasons are keyed by ReasonID, and the chosen key becomes
                                  // auditReasonId in the retry.
                                  DialogViewPresenter.ShowDialog<AuditReasonDialogResult>(new AuditReasonDialogViewModel(wsResult.ResponseData.Reasons.ToDictionary(r => r.ReasonID, r => r.ReasonText)), (AuditReasonDialogResult auditResult) =>
                                  {
                                      if (!auditResult.IsCanceled)
                                          DeletePage(pageNum, auditResult.AuditReason.Key, auditResult.AuditComment);
                                  });
                              }
                          }

                          // Runs for both successful and refused answers, as long as the call had
                          // no error.
                          Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new RefreshVersionHistoryMessage(this) { DocumentId = DocumentId });
                          _document.Metadata.UpdateEntryMetadata(MetadataFlags.FETCH_VERSIONS | MetadataFlags.FETCH_PROPERTIES);
                      }));
            deletePagesWS.Send();
        }

        #region RearrangeCommand

        public ICommand RearrangeCommand
        {
            get
            {
                return new MvxCommand(MovePage);
            }
        }

        /// <summary>
        /// Moves the current page to a position the user picks; it needs a selected page and at
        /// least two pages.
        /// </summary>
        private void MovePage()
        {
            if (IsEditingName)
            {
                IsEditingName = false;
                return;
            }

            if (_currentPage == null || NumPages <= 1)
                return;

            DialogViewPresenter.ShowDialog<NumberBoxDialogResult>(new NumberBoxDialogViewModel()
            {
                Title = Strings.UI_REARRANGE_PICKER_TITLE,
                MinValue = 1,
                MaxValue = NumPages,
                Number = CurrentPageNum + 1,
            },
            delegate (NumberBoxDialogResult result)
            {
                if (result.IsCanceled)
                    return;

                // The index is read when the dialog closes, not when it opened.
                var pageNum = CurrentPageNum;
                if (!(pageNum == result.Number - 1))
                {
                    // Page numbers in the request are one-based. From index 1 (page 2), entering 5
                    // sends pageNums [2] and destPageNum 6 because 4 > 1; from index 2, entering 1
                    // sends destPageNum 1 unchanged.
                    MovePagesWithinDocumentWS _movePagesWithinDocumentWS
                        = new MovePagesWithinDocumentWS()
                        {
                            RequestData = new MovePagesWithinDocumentRequest()
                            {
                                docId = _document.Entry.Entity.EntryID,
                                pageNums = new List<int> { pageNum + 1 },
                                destPageNum =
                                // the user input page number
                                result.Number
                                // the destPageNum adds 1 if the user input page number is greater than the original page number
                                + ((result.Number - 1) > pageNum ? 1 : 0),
                                comment = Strings.UI_PAGES,
                            },
                        };
                    _movePagesWithinDocumentWS.AddResponseCallback(
                        new ResponseCallBack<MovePagesWithinDocumentResponse>((wsResult) =>
                        {
                            // An error on the service object ends the callback; otherwise entry
                            // info, document info, annotations, version history and metadata are
                            // refreshed as after a deletion.
                            if (_movePagesWithinDocumentWS.HasError)
                                return;

                            _document.Entry.RefreshEntryInfo(() =>
                            {
                                _document.RefreshDocumentInfo(null);
                            });
                            if (_document.Annotation != null)
                                _document.Annotation.RefreshAllAnnotations(null);
                            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new RefreshVersionHistoryMessage(this) { DocumentId = DocumentId });
                            _document.Metadata.UpdateEntryMetadata(MetadataFlags.FETCH_VERSIONS | MetadataFlags.FETCH_PROPERTIES);
                        }));
                    _movePagesWithinDocumentWS.Send();
                }
            });
        }
        #endregion

        #region Navigate to other screens

        public ICommand ShowSignaturesCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    NavigatePublic<DigitalSignatureViewModel, DigitalSignatureViewModelRequestParameter>(new DigitalSignatureViewModelRequestParameter()
                    {
                        EntryId = DocumentId
                    });
                });
            }
        }

        public ICommand ShowVersionHistoryCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Version history opens for the repository named in user settings, with page
                    // info loading enabled.
                    NavigatePublic<VersionHistoryViewModel, VersionHistoryViewModelRequestParameter>(new VersionHistoryViewModelRequestParameter()
                    {
                        repository = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName,
                        EntryId = DocumentId,
                        loadPageInfo = true,
                    });
                });
            }
        }

        public ICommand ShowDocumentMetadataCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // The metadata screen receives the entry and repository IDs and whether the
                    // document is offline.
                    NavigatePublic<DocumentMetadataViewModel, DocumentMetadataViewModelRequestParameter>(new DocumentMetadataViewModelRequestParameter()
                    {
                        EntryId = this._document.Entry.Entity.EntryID,
                        RepositoryId = this._document.Entry.Entity.RepositoryID,
                        OfflineMode = this.IsOfflineMode
                    });
                });
            }
        }
        #endregion

        #region Version management

        /// <summary>
        /// Call from view UI to make update
        /// </summary>
        /// <param name="VersionNum"></param>
        public void VersionNumberChanged(int VersionNum)
        {
            // Sets the version on both the document and its metadata, then drops the loaded pages
            // and cached images so RefreshDocumentInfo loads the chosen version from scratch.
            this.Document.VersionNumber = VersionNum;

            this.Document.Metadata.VersionNum = VersionNum;
            _document.Pages.Clear();

            ClearCache();

            this.Document.RefreshDocumentInfo(null);

            // These bindings depend on the version being viewed, so they are re-raised after the
            // switch.
            RaisePropertyChanged(() => RenameEnabled);
            RaisePropertyChanged(() => CanShowSignatures);
            RaisePropertyChanged(() => ShowVersion);
            RaisePropertyChanged(() => VersionText);
            RaisePropertyChanged(() => VersionHintText);
            RaisePropertyChanged(() => ShouldShowCheckOut);
            RaisePropertyChanged(() => ShouldShowBanner);
            RaisePropertyChanged(() => CheckOutText);
        }

        /// <summary>
        /// Call from message to update
        /// </summary>
        /// <param name="message"></param>
        public void HandleVersionNumberMessage(VersionNumberMessage message)
        {
            // Ignores messages for other documents; unlike VersionNumberChanged, it does not set
            // Metadata.VersionNum.
            if (DocumentId == message.DocumentId)
            {
                _document.VersionNumber = message.VersionNum;
                _document.Pages.Clear();

                ClearCache();

                _document.RefreshDocumentInfo(null);

                RaisePropertyChanged(() => RenameEnabled);
                RaisePropertyChanged(() => CanShowSignatures);
                RaisePropertyChanged(() => ShowVersion);
                RaisePropertyChanged(() => VersionText);
                RaisePropertyChanged(() => VersionHintText);
                RaisePropertyChanged(() => ShouldShowCheckOut);
                RaisePropertyChanged(() => ShouldShowBanner);
                RaisePropertyChanged(() => CheckOutText);
            }
        }

        public ICommand ExitVersionCommand
        {
            get
            {
                return new MvxCommand(() => ExitVersion());
            }
        }

        public void ExitVersion()
        {
            // Leaving a version is published as a VersionNumberMessage with VersionNum 0 for this
            // DocumentId rather than applied here.
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new VersionNumberMessage(this) { VersionNum = 0, DocumentId = DocumentId });
        }

        #endregion Version management

        #region Check-out management

        public ICommand ShowCheckOutDetailCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    GetCheckOutDetailOperation.CheckOutDetail(Entry);
                });
            }
        }

        public void HandleRefreshSignatureListMessage(RefreshSignatureListMessage message)
        {
            // Signature list, version count and version tracking messages for this document all
            // refetch the same set: fields, tags, links, properties and digital signatures.
            if (DocumentId == message.DocumentId)
            {
                _document.Metadata.UpdateEntryMetadata(MetadataFlags.FETCH_FIELDS | MetadataFlags.FETCH_TAGS
                    | MetadataFlags.FETCH_LINKS | MetadataFlags.FETCH_PROPERTIES | MetadataFlags.FETCH_DIGITALSIGNATURE);
            }
        }

        public void HandleRefreshVersionCountMessage(RefreshVersionCountMessage message)
        {
            if (DocumentId == message.DocumentId)
            {
                _document.Metadata.UpdateEntryMetadata(MetadataFlags.FETCH_FIELDS | MetadataFlags.FETCH_TAGS
                    | MetadataFlags.FETCH_LINKS | MetadataFlags.FETCH_PROPERTIES | MetadataFlags.FETCH_DIGITALSIGNATURE);
            }
        }

        public void HandleStartVersionTrackingMessage(StartVersionTrackingMessage message)
        {
            if (DocumentId == message.DocumentId)
            {
                _document.Metadata.UpdateEntryMetadata(MetadataFlags.FETCH_FIELDS | MetadataFlags.FETCH_TAGS
                    | MetadataFlags.FETCH_LINKS | MetadataFlags.FETCH_PROPERTIES | MetadataFlags.FETCH_DIGITALSIGNATURE);
            }
        }

        public void HandleRefreshSignMessage(RefreshSignMessage message)
        {
            // Checks every ID in the message; each occurrence of this DocumentId triggers its own
            // signature refetch.
            foreach (var entryID in message.EntryIds)
            {
                if (DocumentId == entryID)
                {
                    _document.Metadata.UpdateEntryMetadata(MetadataFlags.FETCH_DIGITALSIGNATURE);
                }
            }
        }

        public void HandleCheckOutMessage(CheckOutMessage message)
        {
            // Refreshes the check-out bindings for this document; Edoc is re-raised only when it
            // supports Office Online.
            if (DocumentId == message.DocumentId)
            {
                RaisePropertyChanged(() => ShouldShowCheckOut);
                RaisePropertyChanged(() => CanEditCheckOutComment);
                RaisePropertyChanged(() => CheckOutText);
                RaisePropertyChanged(() => CheckOutDetails);
                RaisePropertyChanged(() => CanEditCheckOutComment);
                RaisePropertyChanged(() => ShouldShowBanner);
                if (Edoc.IsOfficeOnlineSupported)
                {
                    RaisePropertyChanged(() => Edoc);
                }
            }
        }

        #endregion Check-out management

        public void HandleDocumentCloseMessage(DocumentCloseMessage message)
        {
            if (DocumentId == message.DocumentId)
            {
                // Leaves the viewer when a close message names this document.
                Back();
            }
        }

        public DocumentViewerToolbarAction[] ToolbarActions
        {
            get
            {
                // Online, the toolbar follows the user's customized actions; offline it always
                // offers only Fields.
                if (!_document.OfflineMode)
                    return Mvx.IoCProvider.Resolve<IUserSettingsManager>().CustomizedDocumentViewerToolbarActions;
                else
                    return new DocumentViewerToolbarAction[1] { DocumentViewerToolbarAction.Fields };
            }
        }

        #region defend 'this' pointer

        public bool CanBP
        {
            get
            {
                // Business process needs online mode, no block in user settings, and server
                // support for the feature.
                return !_document.OfflineMode
                    && !Mvx.IoCProvider.Resolve<IUserSettingsManager>().BlockBp
                    && Mvx.IoCProvider.Resolve<IUserSettingsManager>().ServerHasBPFeature;
            }
        }

        public bool CanMetadata
        {
            get
            {
                // Always available, offline included.
                return true;
            }
        }

        public bool CanDocumentMetadata
        {
            get
            {
                // Document metadata is unavailable offline.
                return !IsOfflineMode;
            }
        }

        #endregion defend 'this' pointer
    }
}
