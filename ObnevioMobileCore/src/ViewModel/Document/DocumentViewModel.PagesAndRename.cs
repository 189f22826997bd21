/*
 * Backs the document screen's rename flow, export and print opening, location picking, page and
 * toolbar state, and teardown. Renames take one of two paths: a dialog command, or the
 * IsEditingName setter when inline editing ends. Both send a RenameEntryReturnRowWS request whose
 * callback either restores OldEntryName and sets IsNameDup, or clears cached files and renames the
 * Entry. Back depends on that order: it toggles IsEditingName to commit any pending name, then
 * awaits _renameTask before reading IsNameDup. The CurrentViewMode and CurrentPage setters raise
 * notifications for the derived toolbar and page-label properties that read them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Operation;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Listing;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Location;
using MvvmCross.Plugin.Messenger;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.ViewModel.Metadata;

namespace Obnevio.Mobile.Core.ViewModel.Document
{
    public partial class DocumentViewModel : ContentViewModel, IClipboardSource
    {
        /// <summary>
        /// Builds a new command on every get. The command shows a text dialog seeded with the
        /// current Name. A non-canceled result is trimmed and written into both Name and the result
        /// text, and a request is sent only when the name differs from the stored entity name.
        /// Unlike the inline path, this one uses Send and never sets _renameTask, so Back does not
        /// wait for it.
        /// </summary>
        public ICommand RenameCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    DialogViewPresenter.ShowDialog<TextboxDialogResult>(new TextboxDialogViewModel
                        {
                            Title = Strings.UI_RENAME,
                            Hint = Strings.UI_ENTRY_NAME,
                            Text = Name,
                            EmptyErrorMessage = Strings.MSG_EMPTY_ENTRY_NAME,
                        }, (result) =>
                        {
                            // A null or canceled result leaves Name and IsNameDup as they were.
                            if (result != null &&
                                !result.IsCanceled)
                            {
                                // The text is trimmed before the comparison, so "Report " against
                                // a stored "Report" counts as unchanged and sends nothing.
                                Name = result.Text = result.Text.Trim();
                                if (OldEntryName != Name)
                                {
                                    // The sort value is the parent folder listing's current sort
                                    // type minus a fixed offset; the listing is found through the
                                    // entry's ParentID.
                                    var renameWeb = new RenameEntryReturnRowWS
                                    {
                                        RequestData = new RenameEntryRequest()
                                        {
                                            autoRename = false,
                                            entryID = _document.Entry.Entity.EntryID,
                                            newName = Name,
                                            lsort = (int) (Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<FolderListing>
                                                (FolderListing.GetListingID(Entry.Entity.ParentID)).CurrentSortType-22)
                                        }
                                    };
                                    renameWeb.AddResponseCallback((result1) =>
                                    {
                                        // Any error response is reported as a name conflict on the
                                        // attempted name, and the response's own alert flag is
                                        // cleared. Name can revert to OldEntryName because
                                        // Entry.ChangeName has not run yet, so the entity still
                                        // holds the old name.
                                        if (result1.HasError)
                                        {
                                            var error = new Error
                                            {
                                                Message = string.Format(Strings.MSG_NAME_CONFLICTION, Name),
                                                Source = ErrorSource.App
                                            };
                                            Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(error, null);
                                            result1.ShouldShowAlert = false;
                                            Name = OldEntryName;
                                            this.RaisePropertyChanged(() => Name);
                                            this.IsNameDup = true;
                                            return;
                                        }
                                        else
                                        {
                                            this.IsNameDup = false;
                                        }
                                        // On success, cached files matching this entry's ID are
                                        // dropped before the entry's name changes locally.
                                        Mvx.IoCProvider.Resolve<IFileCacheManager>().RemoveFilesWithPredicate(r => r.EntryId == _document.Entry.Entity.EntryID);
                                        Entry.ChangeName(Name);
                                    });
                                    renameWeb.Send();
                                }
                                else
                                {
                                    // An unchanged name clears any earlier duplicate flag.
                                    IsNameDup = false;
                                }
                            }
                        });
                });
            }
        }

        /// <summary>
        /// While inline name editing is active, this call only ends it, which commits the name, and
        /// returns. Otherwise it picks a route. Edoc mode, or settings without page export, build a
        /// fresh Edoc and export it. Any other mode prints the entry, unless a print for it is
        /// already running, in which case that job's download dialog is reopened.
        /// </summary>
        public void Open(bool useShare, Action cancelAction = null)
        {
            if (IsEditingName)
            {
                IsEditingName = false;
                return;
            }
            if (this.Mode == DocumentViewMode.Edoc || !Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonCanExportObnevioPages)
            {
                // Encryption is forced on in offline mode and otherwise follows the EncryptEdoc
                // setting. The new Edoc replaces any earlier one held on _document.
                _document.Edoc = new Edoc(_document.Entry, string.Empty, _document.OfflineMode || Mvx.IoCProvider.Resolve<IUserSettingsManager>().EncryptEdoc,
                    _document.OfflineMode, true);
                var operation = ExportEdocOperation.Export(_document.Edoc, null, null, _document.OfflineMode, false, this.Document.VersionNumber, useShare);
                if (cancelAction != null)
                    operation.OperationCanceled += (sender, args) => cancelAction();
            }
            else
            {
                if (!Mvx.IoCProvider.Resolve<IPrintManager>().IsPrintingDocument(_document.Entry.Entity.EntryID))
                {
                    // The mode argument is 1 for Text mode and 2 for every other mode.
                    // cancelAction runs only if the new operation raises its cancel event.
                    var operation = PrintOperation.PrintDocument(_document.Entry.Entity.EntryID, true, true, Mode == DocumentViewMode.Text ? 1 : 2, useShare, (type, parameter) => this.NavigatePublicWithTypeCast(type, parameter), true);
                    if (cancelAction != null)
                        operation.OperationCanceled += (sender, args) => cancelAction();

                }
                else
                {
                    // The running job is reused rather than starting a second print. cancelAction
                    // is called at once because no new operation exists to raise a cancel event.
                    _document.Entry.PrintJob.Operation.OpenDownloadDialog();
                    cancelAction?.Invoke();

                }
            }
        }

        /// <summary>
        /// A (latitude, longitude) pair, in the order AddLocation builds from the entity. A null
        /// value drops the "Current Location" choice from the picker.
        /// </summary>
        public Tuple<double, double> CurrentLocation { get; set; }
        /// <summary>
        /// Set by AddLocation from the picked choice and written into the document metadata
        /// together with NewDocLocationDescription.
        /// </summary>
        public Tuple<double, double> NewDocLocation { get; set; }
        public string NewDocLocationDescription { get; set; }

        /// <summary>
        /// Offers a picker only when both geolocation settings are on and the entry has a stored
        /// coordinate; every other case goes straight to the address view for this entry.
        /// coordinateList and locationList stay index-aligned, so one picked index selects both the
        /// coordinate and its label. The trailing "Choose from Map" item has no coordinate.
        /// </summary>
        private async void AddLocation()
        {
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().GeoLocationFeatureEnabled &&
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().EnableGeoField)
            {
                var locationList = new List<ListPickerDialogItem>();
                var coordinateList = new List<Tuple<double, double>>();

                var docLat = _document.Entry.Entity.Latitude;
                var docLng = _document.Entry.Entity.Longitude;
                // A latitude or longitude of exactly 0 counts as no stored location, so a point on
                // the equator or the prime meridian skips the picker.
                if (docLat != 0 && docLng != 0)
                {
                    // With no location provider the address is null, and the label falls back to
                    // an empty string.
                    var address = _locationApiProvider != null ? await _locationApiProvider.DoAddressSearchAsync(
                        new Tuple<double, double>(docLat, docLng)) : null;

                    coordinateList.Add(new Tuple<double, double>(docLat, docLng));
                    locationList.Add(new ListPickerDialogItem { ItemText = address ?? "" });
                }

                // The list is non-empty only when the stored coordinate was added, so the picker
                // never shows just the current location and the map.
                if (locationList.Count > 0)
                {
                    if (CurrentLocation != null)
                    {
                        var address = _locationApiProvider != null ? await _locationApiProvider.DoAddressSearchAsync(CurrentLocation) : null;

                        coordinateList.Add(CurrentLocation);
                        locationList.Add(new ListPickerDialogItem
                            {ItemText = "Current Location" + Environment.NewLine + address});
                    }

                    // Always the last item. For example, it sits at index 2 when both the stored
                    // and the current location are present.
                    locationList.Add(new ListPickerDialogItem {ItemText = "Choose from Map"});

                    // The OK button is hidden on iOS and shown on other platforms.
                    var showOK = BaseApp.Platform == PlatformType.iOS ? false : true;
                    var selectedLocationDialogResult =
                        await
                            Mvx.IoCProvider.Resolve<IDialogViewPresenter>()
                                .ShowDialogAsync<ListPickerDialogResult<ListPickerDialogItem>>(
                                    new TextRadioListDialogViewModel
                                    {
                                        Title = "Location",
                                        Message = "Choose an associated location",
                                        ShowOK = showOK,
                                        Items = locationList,
                                    }, null);
                    // The map choice is matched by position. Any other non-canceled index falls
                    // inside coordinateList, which always holds exactly one item fewer than
                    // locationList. The license check is awaited before navigating.
                    if (selectedLocationDialogResult.SelectedIndex == locationList.Count - 1) // Choose from map
                    {
                        await Mvx.IoCProvider.Resolve<IEsriUtil>().IsValidEsriLicense();
                        this.NavigatePublic<AddressViewModel, AddressViewModelParameter>(new AddressViewModelParameter
                        {
                            EntryId = _document.Entry.Entity.EntryID
                        });
                    }
                    else if (!selectedLocationDialogResult.IsCanceled)
                    {
                        NewDocLocation = coordinateList[selectedLocationDialogResult.SelectedIndex];
                        // For the current-location choice, the saved description includes the
                        // "Current Location" prefix and a line break before the address.
                        NewDocLocationDescription = locationList[selectedLocationDialogResult.SelectedIndex].ItemText;
                        this._document.Metadata.SetGeoLocation(this.NewDocLocation, this.NewDocLocationDescription);
                        ShowToast("You have successfully saved a location", ToastType.Default, ToastDuration.Long);
                    }
                }
                else
                {
                    await Mvx.IoCProvider.Resolve<IEsriUtil>().IsValidEsriLicense();
                    this.NavigatePublic<AddressViewModel, AddressViewModelParameter>(new AddressViewModelParameter
                    {
                        EntryId = _document.Entry.Entity.EntryID
                    });
                }
            }
            else
            {
                await Mvx.IoCProvider.Resolve<IEsriUtil>().IsValidEsriLicense();
                this.NavigatePublic<AddressViewModel, AddressViewModelParameter>(new AddressViewModelParameter
                    {
                        EntryId = _document.Entry.Entity.EntryID
                    });
            }
        }

        public DocumentPageViewModelList Pages
        {
            get { return _documentPageViewModelList; }
        }

        /// <summary>
        /// Raises every dependent property on each set, even when the value is unchanged.
        /// ShowMargins is included because it reads IsShowingToolbars. ShouldPageScroll and
        /// ShouldShowUndoRedo are not raised because they read only the annotation mode.
        /// </summary>
        public ViewMode CurrentViewMode
        {
            get { return _viewmode; }
            set
            {
                _viewmode = value;
                this.RaisePropertyChanged(() => IsShowingToolbars);
                this.RaisePropertyChanged(() => ShowMargins);
                this.RaisePropertyChanged(() => ShouldShowNormalBar);
                this.RaisePropertyChanged(() => ShouldShowFloatBar);
                this.RaisePropertyChanged(() => ShouldShowDoneBar);
                this.RaisePropertyChanged(() => ShouldShowEditImageBar);
                this.RaisePropertyChanged(() => ShouldShowPageNumber);
                this.RaisePropertyChanged(() => CurrentViewMode);
            }
        }

        public bool EnableSwipe
        {
            get { return true; }
        }

        /// <summary>
        /// Toolbars are hidden in full screen and during text-edit annotation.
        /// </summary>
        public bool IsShowingToolbars
        {
            get
            {
                return CurrentViewMode != ViewMode.FullScreen &&
                       !(CurrentAnnotationMode == AnnotationMode.TextEdit);
            }
        }

        public bool ShowMargins
        {
            get
            {
                // Margins require visible toolbars and no Edoc on screen.
                return IsShowingToolbars &&
                       !this.IsShowingEdoc;
            }
        }

        public bool ShouldPageScroll
        {
            get
            {
                // Scrolling stops only while a freehand annotation is being drawn, so strokes are
                // not taken as scroll gestures.
                return CurrentAnnotationMode != AnnotationMode.FreehandCreate;
            }
        }

        public bool ShouldShowNormalBar
        {
            get { return CurrentViewMode == ViewMode.Normal && CurrentAnnotationMode == AnnotationMode.None; }
        }

        public bool ShouldShowSignatureToolbar
        {
            // The signature toolbar needs PDF editing support, Edoc mode, a non-streaming PDF and
            // active signature editing, all at once.
            get { return SupportEditingPdf && Mode == DocumentViewMode.Edoc && !IsPdfStreaming && IsEditingSignature; }
        }

        public bool ShouldShowUndoRedo
        {
            get { return !(CurrentAnnotationMode == AnnotationMode.TextEdit); }
        }

        public bool ShouldShowFloatBar
        {
            get { return CurrentViewMode == ViewMode.Normal && Mode != DocumentViewMode.Edoc; }
        }

        public bool ShouldShowDoneBar
        {
            // The done bar and the edit-image bar both appear only in ViewImage mode; DoneCommand
            // leaves that mode.
            get { return CurrentViewMode == ViewMode.ViewImage; }
        }

        public bool ShouldShowEditImageBar
        {
            get { return CurrentViewMode == ViewMode.ViewImage; }
        }

        public string DoneText
        {
            get { return Strings.UI_DONE; }
        }

        public ICommand DoneCommand
        {
            get
            {
                // Resets both modes, which makes ShouldShowNormalBar true again.
                return new MvxCommand(() =>
                {
                    this.CurrentViewMode = ViewMode.Normal;
                    this.CurrentAnnotationMode = AnnotationMode.None;
                });
            }
        }

        public string DoneBarTitle
        {
            get { return string.Empty; }
        }

        public int NumPages
        {
            get { return _document != null ? _document.NumPages : 0; }
        }

        /// <summary>
        /// Activates image or text loading for the new page and refreshes the page labels. It also
        /// ends inline name editing, which commits a pending rename, and recomputes the spinner
        /// from _downloadComplete.
        /// </summary>
        public DocumentPageViewModel CurrentPage
        {
            get { return _currentPage; }
            set
            {
                _currentPage = value;
                if (_currentPage != null)
                {
                    if (Mode == DocumentViewMode.Image)
                    {
                        // Service version 1020 and later use FirstLoadingImage; older versions use
                        // ActivateImage(false).
                        if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1020AndUp) 
                            _currentPage.FirstLoadingImage();
                        else
                            _currentPage.ActivateImage(false);
                    }
                    else
                    {
                        _currentPage.ActivateText();
                    }
                }
                this.RaisePropertyChanged(() => CurrentPage);
                this.RaisePropertyChanged(() => CurrentPageNum);
                this.RaisePropertyChanged(() => CurrentPageString);
                this.IsEditingName = false;
               
                // Locks the same dictionary it reads, so the ContainsKey check and the indexer see
                // one consistent state.
                lock (_downloadComplete)
                {
                    // The spinner shows only when the page number maps to false. A missing key,
                    // including page -1 when no page is set, means no spinner. For example, page 3
                    // mapped to false turns the spinner on and disables the page's scroll view.
                    _showImageLoadingSpinner = this._downloadComplete.ContainsKey(this.CurrentPageNum) ? !this._downloadComplete[this.CurrentPageNum] : false;
                    if (this._currentPage != null)
                        this._currentPage.EnableScrollView = !_showImageLoadingSpinner;
                    this.RaisePropertyChanged(() => ShowImageLoadingSpinner); 
                }
            }
        }

        public int CurrentPageNum
        {
            // Zero-based, and -1 when no page is set.
            get { return CurrentPage != null ? CurrentPage.Page.PageNum : -1; }
        }

        public string CurrentPageString
        {
            get
            {
                // The label stays empty until the document is initialized, and while an Edoc is
                // shown.
                if (!_document.Initialized || IsShowingEdoc) return String.Empty;
                // The zero-based page is shown one-based: page 0 of 5 reads "1 / 5".
                return (NumPages > 0) ? (CurrentPageNum + 1).ToString() + " / " + NumPages.ToString() : Strings.UI_DOCUMENT_NO_PAGES;
            }
        }

        public string Annotations
        {
            get { return Strings.UI_ANNOTATIONS; }
        }

        public string Name { get; set; }

        public bool ShowVersion
        {
            // A non-zero VersionNumber marks a version view, which Back also checks.
            get { return _document.VersionNumber != 0; }
        }

        public string VersionText
        {
            get
            {
                return "(" + String.Format(Strings.UI_VERSION_LABEL, _document.VersionNumber) + ")";
            }
        }

        public string VersionHintText
        {
            get { return string.Format(Strings.UI_VERSION_HINT_TEXT, _document.VersionNumber); }
        }

        /// <summary>
        /// Set only by the rename callbacks; Back reads it to decide whether the view may close.
        /// </summary>
        public bool IsNameDup { get; private set; }

        /// <summary>
        /// The rename is committed only on a true-to-false transition. A blank name reverts to
        /// OldEntryName; otherwise the name is trimmed and sent if it changed. The flag is stored
        /// and raised right after the request starts, not after it finishes.
        /// </summary>
        public bool IsEditingName
        {
            get { return _isEditingName; }
            set
            {
                if (_isEditingName && !value)
                {
                    if (string.IsNullOrWhiteSpace(Name))
                    {
                        Name = OldEntryName;
                        this.RaisePropertyChanged(() => Name);
                    }
                    else
                    {
                        Name = Name.Trim();
                        if (OldEntryName != Name)
                        {
                            // This path sends a sort value of 0.
                            var renameWeb = new RenameEntryReturnRowWS
                            {
                                RequestData = new RenameEntryRequest
                                {
                                    autoRename = false,
                                    entryID = _document.Entry.Entity.EntryID,
                                    newName = Name,
                                    lsort = 0
                                }
                            };
                            renameWeb.AddResponseCallback((result) =>
                            {
                                // Same conflict handling as the dialog path: report the error,
                                // revert Name, mark IsNameDup, and skip the cache cleanup and
                                // local rename.
                                if (result.HasError)
                                {
                                    var error = new Error
                                    {
                                        Message = string.Format(Strings.MSG_NAME_CONFLICTION, Name),
                                        Source = ErrorSource.App
                                    };
                                    Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(error, null);
                                    result.ShouldShowAlert = false;
                                    Name = OldEntryName;
                                    this.RaisePropertyChanged(() => Name);
                                    this.IsNameDup = true;
                                    return;
                                }
                                else
                                {
                                    this.IsNameDup = false;
                                }
                                Mvx.IoCProvider.Resolve<IFileCacheManager>().RemoveFilesWithPredicate(r => r.EntryId == _document.Entry.Entity.EntryID);
                                Entry.ChangeName(Name);
                            });
                            // Kept so that Back can await the response, and with it the IsNameDup
                            // update, before deciding to close. Each new rename replaces the
                            // previous task.
                            _renameTask = renameWeb.SendAsync();
                        }
                        else
                        {
                            this.IsNameDup = false;
                        }
                    }
                }

                _isEditingName = value;
                this.RaisePropertyChanged(() => IsEditingName);
            }
        }

        public bool Initialized
        {
            get
            {
                return (_document != null && _document.Initialized);
            }
        }

        public bool ShowImageLoadingSpinner
        {
            // The spinner applies only in image mode, whatever the download state.
            get { return Mode == DocumentViewMode.Image && _showImageLoadingSpinner; }
        }

        public ICommand PageChangedCommand
        {
            // Builds a new command on every get.
            get { return new MvxCommand<DocumentPageViewModel>(PageChanged); }
        }

        public string OldEntryName
        {
            // Falls back to an empty string when there is no document or no name, so comparisons
            // with Name never meet null.
            get { return (_document != null) ? (_document.Entry.Entity.Name) ?? string.Empty : string.Empty; }
        }

        public bool RenameEnabled
        {
            get
            {
                // Renaming needs all of the following: an entry, online mode, a writable account,
                // rename permission, no checkout, and the current version rather than a historical
                // one.
                return (_document != null &&
                        _document.Entry != null &&
                        _document.Entry.Entity != null &&
                        !_document.OfflineMode &&
                        !Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsReadOnly &&
                        _document.Entry.CanRenameEntry && !_document.Entry.Entity.IsCheckedOut && _document.VersionNumber == 0);
            }
        }

        private void DeleteEntriesMessageReceived(DeleteEntriesMessage obj)
        {
            // Deletions from the other mode, offline versus online, are ignored.
            if (obj.Parameter.Offline != _document.OfflineMode) return;
            var entryIds = obj.Parameter.SelectedEntryIDs;
            var failedDeletionNames = obj.Parameter.FailedEntryNames;
            var entry = _document.Entry;
            // The view closes only if this entry was selected for deletion and its name is not in
            // the failed list. Failed names are matched as two spaces, the name, then CRLF, for
            // example "  Report\r\n".
            if (entryIds.Contains(entry.Entity.EntryID) && !failedDeletionNames.Contains(string.Concat("  ", entry.Entity.Name, "\r\n")))
            {
                OnCloseView(false, false);
            }
        }

        public List<Thumbnail> Thumbnails
        {
            get { return _thumbnails; }
            set
            {
                _thumbnails = value;
                this.RaisePropertyChanged(() => Thumbnails);
            }
        }

        public void LoadThumbnails(int from, int to)
        {
            if (_thumbnails != null)
            {
                // The range from..to is inclusive and clamped to the list size. For example, from
                // 2 to 10 with 5 thumbnails marks indexes 2, 3 and 4.
                for (int i = from; i < Math.Min(to + 1, _thumbnails.Count); i++)
                {
                    _thumbnails[i].ShouldLoad = true;
                }
            }
        }

        public Entry Entry
        {
            get { return _document != null ? _document.Entry : null; }
        }

        public void EnsureEntryHighlighted()
        {
            Mvx.IoCProvider.Resolve<IEntryManager>().HighlightedEntry = Entry;
        }

        /// <summary>
        /// Drops the document from the shared cache, keyed by entry ID, only if this instance is
        /// cached. It then detaches the document, entry and annotation handlers and clears the
        /// highlighted entry if it resolves to this document's entity. Finally it releases
        /// messenger subscriptions, stops the location watcher, and calls the base.
        /// </summary>
        public override void Dispose()
        {
            if (_document != null)
            {
                var documentCache = Mvx.IoCProvider.Resolve<IDocumentManager>().DocumentCache;
                if (documentCache.ContainsValue(_document)) 
                    documentCache.Remove(_document.Entry.Entity.EntryID);
                _document.Refreshed -= DocumentRefreshed;
                if (_document.Entry != null)
                {
                    _document.Entry.Refreshed -= Name_Refreshed;
                }
                if (_document.Annotation != null)
                {
                    _document.Annotation.Refreshed -= OnDocumentAnnotationRefreshed;
                    _document.Annotation.Annotations.CollectionChanged -= OnAnnotationsCollectionChanged;
                }

                if (Mvx.IoCProvider.Resolve<IEntryManager>().HighlightedEntry != null)
                {
                    // The highlighted entry is resolved with GetTargetEntry(true) before its
                    // Entity is compared with == against this document's entity.
                    var targetEntry = Mvx.IoCProvider.Resolve<IEntryManager>().HighlightedEntry.GetTargetEntry(true);
                    if (targetEntry?.Entity == _document.Entry.Entity)
                    {
                        Mvx.IoCProvider.Resolve<IEntryManager>().HighlightedEntry = null;
                    }
                }
            }

            if (_closeEntryToken != null)
            {
                Messenger.Unsubscribe<CloseEntryMessage>(_closeEntryToken);
                _closeEntryToken = null;
            }

            if (_tilesDownloadedToken != null)
            {
                Messenger.Unsubscribe<AllTilesDownloadedMessage>(_tilesDownloadedToken);
                _tilesDownloadedToken = null;
            }

            if (_deleteEntriesMessageToken != null)
            {
                Messenger.Unsubscribe<DeleteEntriesMessage>(_deleteEntriesMessageToken);
            }

            if (_versionRefreshToken != null)
            {
                Messenger.Unsubscribe<VersionNumberMessage>(_versionRefreshToken);
            }

            if (_SignatureRefreshToken != null)
            {
                Messenger.Unsubscribe<RefreshSignatureListMessage>(_SignatureRefreshToken);
            }

            if (_startTrackingVersionToken != null)
            {
                Messenger.Unsubscribe<StartVersionTrackingMessage>(_startTrackingVersionToken);
            }

            if (_versionNumberRefreshToken != null)
            {
                Messenger.Unsubscribe<RefreshVersionCountMessage>(_versionNumberRefreshToken);
            }

            if (_signRefreshToken != null)
            {
                Messenger.Unsubscribe<RefreshSignMessage>(_signRefreshToken);
            }

            if (_checkOutToken != null)
            {
                Messenger.Unsubscribe<CheckOutMessage>(_checkOutToken);
            }
            if (_documentCloseToken != null)
            {
                Messenger.Unsubscribe<DocumentCloseMessage>(_documentCloseToken);
            }
            if (_signatureUpdatedToken != null)
            {
                Messenger.Unsubscribe<SignatureUpdateMessage>(_signatureUpdatedToken);
            }

            if (_locationWatcher.Started)
            {
                _locationWatcher.Stop();
            }
            base.Dispose();
        }

        private void Name_Refreshed(object sender, EventArgs e)
        {
            // Only rename events update Name, and never during inline editing, so the user's
            // typing is not overwritten.
            if (e is EntryRenamedEventArgs && !IsEditingName)
            {
                Name = this.Entry.Entity.Name;
                this.RaisePropertyChanged(() => Name);
            }
        }

        /// <summary>
        /// In a version view, this exits the version and, on phones, reopens the version history;
        /// no rename is attempted. Otherwise it commits any edited name, waits for the response,
        /// and closes only if that name did not clash.
        /// </summary>
        public override async void Back()
        {
            if (Document.VersionNumber != 0)
            {
                ExitVersion();

                if (BaseApp.Device == DeviceType.Phone)
                {
                    this.ShowVersionHistoryCommand.Execute(null);
                }
                return;
            }
            // Setting true first guarantees the true-to-false transition, so the setter sends a
            // changed Name even when inline editing was not active.
            IsEditingName = true;
            IsEditingName = false;
            // When the name clashed, the view stays open so the user sees the restored name;
            // IsNameDup is set from the rename callback, so Back waits for the rename it sent
            // before checking it.
            if (_renameTask != null)
            {
                await _renameTask;
            }
            if (!IsNameDup)
            {
                // The flag is set before base.Back runs.
                _isExportClosed = true;
                base.Back();
            }
        }

        public Task<bool> TryClose()
        {
            // Closing resolves to the result of UndoAnnotationChanges.
            return UndoAnnotationChanges();
        }
    }
}
