/*
 * Drives a document-editing screen from a single mode value: toolbar and button visibility flags
 * are computed from the mode, the current page or edoc, and user capabilities, and the mode setter
 * raises change notifications for all of them. Saving passes through a lock-guarded flag and a
 * chain of checks (offline file, forms, volume, note warning, name) before a server name
 * suggestion triggers the uploader. Uploader events for success, errors, name conflicts, volume,
 * PDF password and metadata failures either clear that flag or re-run the upload. Initialization
 * reads the request stored by Prepare, creates the document, and starts location watching that
 * writes a geolocation metadata token.
 */
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Metadata;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.Location;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Obnevio.Mobile.Core.ViewModel.Upload
{
	public partial class NewDocumentViewModel : ContentViewModel, MvvmCross.ViewModels.IMvxViewModel<NewDocumentViewModelRequest>
	{
		#region Properties
		/// <summary>
		/// The dependent flags are computed, not stored, so a new mode-based property must also be
		/// added to this setter or bound views will not refresh.
		/// </summary>
		public Mode ViewMode
		{
			get
			{
				return _mode;
			}
			set
			{
				_mode = value;
				RaisePropertyChanged(() => IsShowingToolbars);
				RaisePropertyChanged(() => ShouldShowNormalBar);
				RaisePropertyChanged(() => ShouldShowFloatBar);
				RaisePropertyChanged(() => ShouldShowDoneBar);
				RaisePropertyChanged(() => ShouldShowEditImageBar);
				RaisePropertyChanged(() => EnableSwipe);
				RaisePropertyChanged(() => ShouldShowEditToolbar);
				RaisePropertyChanged(() => ShouldShowDeleteButton);
				RaisePropertyChanged(() => ShouldShowRotateButton);
				RaisePropertyChanged(() => ShouldShowReorderButton);
				RaisePropertyChanged(() => ShouldShowColorButton);
				RaisePropertyChanged(() => ShouldShowCroppingButton);
				RaisePropertyChanged(() => ShouldShowColorToolbar);
				RaisePropertyChanged(() => ShouldShowCroppingToolbar);
				RaisePropertyChanged(() => ShouldShowSignatureTopToolbar);
				RaisePropertyChanged(() => ShouldShowSignatureToolbar);
				RaisePropertyChanged(() => ShouldShowSignatureDeleteButton);
				RaisePropertyChanged(() => ViewMode);
			}
		}

		/// <summary>
		/// Both the normal bar and the float bar are visible only in Normal mode.
		/// </summary>
		public bool ShouldShowNormalBar
		{
			get { return ViewMode == Mode.Normal; }
		}

		public bool ShouldShowFloatBar
		{
			get { return ViewMode == Mode.Normal; }
		}

		public bool ShouldShowDoneBar
		{
			get { return ViewMode == Mode.Edit; }
		}

		public bool usePageView
		{
			get
			{
				return _usePageView;
			}
			set
			{
				_usePageView = value;
			}
		}

		/// <summary>
		/// Needs both an editable current item and one of the four editing modes; for example, in
		/// Cropping mode with an image whose content type can be neither processed nor signed, the
		/// bar stays hidden.
		/// </summary>
		public bool ShouldShowEditImageBar
		{
			get
			{
				return CanBeEdited
					&& (ViewMode == Mode.Edit
					 || ViewMode == Mode.ConvertColor
					 || ViewMode == Mode.Cropping
					 || ViewMode == Mode.Signature);
			}
		}

		public bool ShouldShowEditToolbar
		{
			get { return ViewMode == Mode.Edit; }
		}

		public bool ShouldShowColorToolbar
		{
			get { return ViewMode == Mode.ConvertColor; }
		}

		public bool ShouldShowCroppingToolbar
		{
			get { return ViewMode == Mode.Cropping; }
		}

		public bool ShouldShowSignatureToolbar
		{
			get { return ViewMode == Mode.Signature; }
		}

		public bool ShouldShowSignatureTopToolbar
		{
			get { return ViewMode == Mode.Signature; }
		}

		/// <summary>
		/// Delete, rotate and reorder share one pattern: Edit mode, no edoc, the matching
		/// permission, and hidden while ShouldShowMoreCommands is true.
		/// </summary>
		public bool ShouldShowDeleteButton
		{
			get
			{
				return ViewMode == Mode.Edit
					&& !HasEdoc
					&& CanDelete
					&& !ShouldShowMoreCommands;
			}
		}

		public bool ShouldShowRotateButton
		{
			get
			{
				return ViewMode == Mode.Edit
					&& !HasEdoc
					&& CanRotate
					&& !ShouldShowMoreCommands;
			}
		}

		public bool ShouldShowReorderButton
		{
			get
			{
				return ViewMode == Mode.Edit
					&& !HasEdoc
					&& CanRearrange
			   		&& !ShouldShowMoreCommands;
			}
		}

		/// <summary>
		/// Checks run in order: image processing enabled and gray scale not enforced, not an edoc
		/// in Edit mode, a current page exists; an empty content type then counts as processable.
		/// </summary>
		public bool ShouldShowColorButton
		{
			get
			{
				if (!Mvx.IoCProvider.Resolve<IImageProcessingManager>().IsImageProcessingEnabled || EnforceGrayScale)
				{
					return false;
				}

				if (ViewMode == Mode.Edit && HasEdoc)
				{
					return false;
				}

				if (CurrentPage == null)
				{
					return false;
				}

				return string.IsNullOrEmpty(CurrentPage.Image.ContentType) || CanImageBeProcessed(CurrentPage.Image.ContentType.ToLowerInvariant());
			}
		}

		/// <summary>
		/// Same rules as the color button except that EnforceGrayScale does not hide cropping.
		/// </summary>
		public bool ShouldShowCroppingButton
		{
			get
			{
				if (!Mvx.IoCProvider.Resolve<IImageProcessingManager>().IsImageProcessingEnabled)
				{
					return false;
				}

				if (ViewMode == Mode.Edit && HasEdoc)
				{
					return false;
				}

				if (CurrentPage == null)
				{
					return false;
				}

				return string.IsNullOrEmpty(CurrentPage.Image.ContentType) || CanImageBeProcessed(CurrentPage.Image.ContentType.ToLowerInvariant());
			}
		}

		/// <summary>
		/// Top bar and toolbars are hidden only in FullScreen mode.
		/// </summary>
		public bool IsShowingTopBar
		{
			get { return ViewMode != Mode.FullScreen; }
		}

		public bool IsShowingToolbars
		{
			get { return ViewMode != Mode.FullScreen; }
		}

		/// <summary>
		/// An empty content type counts as editable here, although CanCurrentImageBeProcessed and
		/// CanCurrentImageBeSigned treat it as not processable and not signable. HasImage comes
		/// first, so CurrentPage is non-null before its Image is read.
		/// </summary>
		public bool CanBeEdited
		{
			get
			{
				return (HasEdoc && CanEdocBeSigned)
					|| (HasImage && (string.IsNullOrEmpty(CurrentPage.Image.ContentType) || CanCurrentImageBeEdited));
			}
		}

		public bool CanBeSigned
		{
			get
			{
				return CanCurrentImageBeSigned || CanEdocBeSigned;
			}
		}

		public bool CanCurrentImageBeEdited
		{
			get
			{
				return HasImage
				   && (CanCurrentImageBeProcessed
					|| CanCurrentImageBeSigned);
			}
		}

		public bool CanCurrentImageBeProcessed
		{
			get
			{
				return HasImage
					&& !string.IsNullOrWhiteSpace(CurrentPage.Image.ContentType)
					&& CanImageBeProcessed(CurrentPage.Image.ContentType.ToLowerInvariant());
			}
		}

		public bool CanCurrentImageBeSigned
		{
			get
			{
				return HasImage
					&& NumPages > 0
					&& !string.IsNullOrWhiteSpace(CurrentPage.Image.ContentType)
					&& CanImageBeSigned(CurrentPage.Image.ContentType.ToLowerInvariant());
			}
		}

		/// <summary>
		/// Signing an edoc requires a PDF that can be viewed locally and has a non-blank local
		/// path.
		/// </summary>
		public bool CanEdocBeSigned
		{
			get
			{
				return HasEdoc
					&& Edoc.IsPdf
					&& Edoc.CanViewLocally
					&& !string.IsNullOrWhiteSpace(Edoc.LocalLocation);
			}
		}

		/// <summary>
		/// A new command is built on every read. From forms, Done saves and then closes the view;
		/// otherwise it only returns to Normal mode.
		/// </summary>
		public ICommand DoneCommand
		{
			get
			{
				return new MvxCommand(() =>
				{
					if (IsOpenedFromForms)
					{
						SaveCommand.Execute(null);
						OnCloseView();
					}
					else
					{
						ViewMode = Mode.Normal;
					}
				});
			}
		}

		public ICommand JumpCommand { get { return new MvxCommand(Jump); } }
		#endregion

		/// <summary>
		/// _isSaving is set under _writeLock so a second call returns at once while a save is
		/// running. Every early exit below clears the flag again; on the success path it stays set
		/// until an uploader event handler clears it.
		/// </summary>
		protected async void SaveWithoutWindow()
		{
			mulitfile = true;
			lock (_writeLock)
			{
				if (_isSaving)
				{
					return;
				}
				else
				{
					_isSaving = true;
				}
			}

			// Offline files skip the volume, note and name checks and are overwritten in place.
			if ((IsLocalFile))
			{
				// Overwrite the offline file that is currently opened
				await SaveToOfflineWithRename();

				/* Processing the next files in the queue */
				if (Request.RequestType != ImportContextType.Others)
				{
					UrlViewModel.HandleNextRequest();
				}

				_isSaving = false;
				return;
			}

			if (IsOpenedFromForms)
			{
				await SaveToForms();
				_isSaving = false;
				return;
			}

			// The volume dialog answers through a callback, so _isSaving is cleared before
			// returning; that lets the callback's recursive SaveWithoutWindow take the flag again
			// once a volume is chosen.
			if (_newDocument.Volume.Key <= 0 || string.IsNullOrWhiteSpace(_newDocument.Volume.Value))
			{
				ShowDisplayVolumeError(Strings.MSG_SELECT_VOLUME, result =>
				{
					if (result.IsCanceled)
					{
						return;
					}

					_newDocument.Volume = new KeyValuePair<int, string>(result.SelectedItem.ItemId, result.SelectedItem.ItemText);
					RaisePropertyChanged(() => VolumeName);
					SaveWithoutWindow();
				});
				_isSaving = false;
				return;
			}

			// The read-only warning is shown once; accepting it stores the shown flag, so the
			// retried save passes this check.
			if (IsNoteTaking && !Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonCanReplaceEdoc && !Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.HasShownReadOnlyTextDocWarning)
			{
				DialogViewPresenter.ShowDialog<MessageDialogResult>(new MessageDialogViewModel
					{
						Title = Strings.UI_WARNING,
							ShowTitle = false,
							Message = Strings.MSG_WARNING_TEXT_DOC_READ_ONLY
					},
					result =>
					{
						if (!result.IsCanceled)
						{
							Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.HasShownReadOnlyTextDocWarning = true;
							SaveWithoutWindow();
						}
					});
				_isSaving = false;
				return;
			}

			// Trimming comes before the blank check, so a name of only spaces is rejected.
			DocumentName = DocumentName.Trim();

			if (string.IsNullOrWhiteSpace(DocumentName))
			{
				ShowError(Strings.MSG_NEW_DOC_EMPTY_NAME, null);
				_isSaving = false;
				return;
			}
			StartIndicating();

			// The server proposes a folder name with autoRename; on success that name replaces
			// DocumentName, note edocs load their RTF content, and then the uploader saves. On
			// error only the indicator and flag are reset.
			NewFolderNameSuggestionWS ws = new NewFolderNameSuggestionWS()
			{
				RequestData = new NewFolderNameSuggestionRequest()
				{
					parentFolderID = _newDocument.LocationFolder.Entity.EntryID,
						newFolderName = DocumentName,
						autoRename = true
				}
			};
			ws.AddResponseCallback(async wsResult =>
			{
				if (!wsResult.HasError)
				{
					DocumentName = wsResult.ResponseData.NewFolderNameSuggestion;

					if (_newDocument.HasEdoc && IsNoteTaking)
					{
						Edoc.UploadContent = await GetRtfStringAction();
					}

					_newDocument.Uploader?.Save();
				}
				else
				{
					StopIndicating();
					_isSaving = false;
				}
			});
			ws.Send();
		}

		/// <summary>
		/// True as soon as any page's blur value is below BlurValueConstant; with no pages it
		/// returns false.
		/// </summary>
		public bool HasBlurryImage
		{
			get
			{
				foreach (var item in Pages)
				{
					if (item.Image.BlurValue < BlurValueConstant)
					{
						return true;
					}
				}
				return false;
			}
		}

		#region Private Methods

		private bool OnPageClick()
		{
			return PageClick?.Invoke() ?? true; //We need to jump to response position after doing command
		}

		private bool OnEdocClick()
		{
			return EdocClick?.Invoke() ?? true; //We need to jump to response position after doing command
		}

		protected virtual void PageChanged(NewDocumentImageViewModel newDocumentImageViewModel)
		{
			CurrentPage = newDocumentImageViewModel;
		}

		/// <summary>
		/// The dialog is 1-based while CurrentPageNum is 0-based: on index 2 it shows 3, entering 5
		/// jumps to index 4, and entering 3 does nothing.
		/// </summary>
		private void Jump()
		{
			if (CanRearrange)
			{
				DialogViewPresenter.ShowDialog<NumberBoxDialogResult>(new NumberBoxDialogViewModel
					{
						Title = Strings.UI_JUMP_TO_PAGE,
						MinValue = 1,
						MaxValue = NumPages,
						Number = (CurrentPageNum + 1)
					},
					result =>
					{
						if (result.IsCanceled || CurrentPageNum == (result.Number - 1))
						{
							return;
						}

						JumpToPageAction(result.Number - 1);
					});
			}
		}

		#region New Document

		/// <summary>
		/// _startTime is set only while it still holds MinValue, so a reopened dialog continues
		/// from the first start time.
		/// </summary>
		private void OpenEdocProgressDialog()
		{
			if (_startTime == DateTime.MinValue)
			{
				_startTime = DateTime.Now;
			}

			_progressViewModel =
				new ProgressBarDialogViewModel
				{
					Progress = 0,
						Max = 100,
						Title = Strings.UI_IMPORT_EDOC_PROGRESS_TITLE
				};

			DialogViewPresenter.ShowDialog<MessageDialogResult>(_progressViewModel,
				result =>
				{
					if (result.IsCanceled)
					{
						Cancel(true);
					}
				});

			// Every 100 ms progress is floor(log10(seconds) × 24.047), clamped to 0–99: 10 s gives
			// 24, 100 s gives 48, 1000 s gives 72, under 1 s gives 0. The bar never shows 100 by
			// itself. The null check covers ticks after the dialog was closed.
			_progressTimer = new PclTimer(ignore =>
			{
				if (_progressViewModel == null)
				{
					return;
				}

				var timeElapsed = DateTime.Now - _startTime;
				var progress = (int)Math.Floor(Math.Log10(timeElapsed.TotalSeconds) * 24.047);
				progress = Math.Max(0, progress);
				progress = Math.Min(99, progress);
				_progressViewModel.ProgressPercent = progress;
			}, null, 100, 100);
		}

		/// <summary>
		/// The timer is disposed first so no tick runs afterwards; the dialog is closed, disposed
		/// and cleared on the main thread.
		/// </summary>
		private void CloseEdocProgressDialog()
		{
			if (_progressTimer != null)
			{
				_progressTimer.Dispose();
				_progressTimer = null;
			}
			if (_progressViewModel != null)
			{
				InvokeOnMainThread(() =>
				{
					_progressViewModel.OKCommand.Execute(null);
					_progressViewModel.Dispose();
					_progressViewModel = null;
				});
			}
		}

		/// <summary>
		/// After the manager has handled the apply-to-next-document prompt, the view closes and
		/// Finish runs with the sender.
		/// </summary>
		private async void OnDocumentCreationSucceed(object sender, EventArgs e)
		{
			await Mvx.IoCProvider.Resolve<INewDocumentManager>().ApplytoNextDocumentAsync(async () =>
			{
				return await DialogViewPresenter.ShowDialogAsync<MessageDialogResult>(new MessageDialogViewModel
				{
					Title = Strings.UI_CONFLICT_APPLYTOALL,
					Message = Strings.MSG_CONFLICT_APPLYTOALL
				});
			});
			OnCloseView();
			await Finish(sender);
		}

		/// <summary>
		/// Only an edoc that has not been uploaded cancels the document and closes the view;
		/// otherwise the screen stays open with saving re-enabled.
		/// </summary>
		private void OnDocumentCreationError(object sender, EventArgs e)
		{
			StopIndicating();
			_isSaving = false;

			// If it's just the "generate edoc text" or "generate edoc images", we don't need to terminate and prompt to retry or cancel the creation
			if (_newDocument.HasEdoc && !_newDocument.EdocUploaded)
			{
				Mvx.IoCProvider.Resolve<INewDocumentManager>().CancelNewDocument();
				OnCloseView();
			}
		}

		/// <summary>
		/// The message uses the rejected name, and DocumentName is then replaced by the suggestion
		/// so the next save uses it. Names under version control go to their own dialog instead.
		/// </summary>
		private void OnExistNameError(object sender, NewDocumentUploader.NameErrorEventArgs e)
		{
			if (e.IsUnderVersionControl)
			{
				ShowVersionControlMessageDialog(e.SuggestedName);
				return;
			}
			ShowError(string.Format(Strings.MSG_NEW_DOC_NAME_EXIST, DocumentName), null);
			DocumentName = e.SuggestedName;
		}

		/// <summary>
		/// After a new volume is chosen, the uploader saves directly, so SaveWithoutWindow's name
		/// and volume checks are not run again.
		/// </summary>
		private void OnVolumeError(object sender, EventArgs eventArgs)
		{
			ShowDisplayVolumeError(Strings.MSG_VOLUME_INACCESSIBLE, result =>
			{
				if (result.IsCanceled)
				{
					return;
				}

				_newDocument.Volume = new KeyValuePair<int, string>(result.SelectedItem.ItemId, result.SelectedItem.ItemText);
				RaisePropertyChanged(() => VolumeName);
				_newDocument.Uploader?.Save();
			});
		}

		/// <summary>
		/// Canceling leaves everything unchanged. Otherwise the upload is retried either with the
		/// entered password, or with image and text generation turned off and an empty password.
		/// </summary>
		private void OnPdfPasswordError(object sender, NewDocumentUploader.PdfPasswordErrorEventArgs e)
		{
			DialogViewPresenter.ShowDialog<PdfPasswordDialogResult>(new PdfPasswordDialogViewModel(e.Message),
				result =>
				{
					if (result.IsCanceled)
					{
						return;
					}

					if (result.SetPassword)
					{
						Edoc.PdfPassword = result.Password;
					}
					else
					{
						_newDocument.GenerateImages = false;
						RaisePropertyChanged(() => ShouldEdocGenerateImage);

						_newDocument.GenerateTexts = false;
						RaisePropertyChanged(() => ShouldEdocGenerateText);

						Edoc.PdfPassword = string.Empty;
					}
					_newDocument.Uploader?.Save();
				});
		}

		/// <summary>
		/// For an edoc only CanSave is refreshed; for images the page list is fully reset.
		/// </summary>
		private void NewDocumentOnRefreshed(object sender, EventArgs e)
		{
			if (_newDocument.HasEdoc)
			{
				RaisePropertyChanged(() => CanSave);
			}
			else
			{
				SyncPages(CollectionChange.Reset, 0);
			}
		}

		/// <summary>
		/// Each index is synced as a single insertion in list order; a null list is ignored.
		/// </summary>
		private void NewDocumentOnImagesAdded(object sender, IList<int> indexes)
		{
			if (indexes == null)
			{
				return;
			}
			foreach (var index in indexes)
			{
				SyncPages(CollectionChange.ItemInserted, index);
			}
		}

		/// <summary>
		/// With web service version 1020 and up the save flag is cleared; the metadata editor opens
		/// with the error message in either case.
		/// </summary>
		private void OnUpdateMetadataFailed(object sender, Error e)
		{
			// if update metadata failed, upload fails; "no need to deal with missing metadata"
			if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1020AndUp)
			{
				_isSaving = false;
			}
			OpenMetadata(e.Message);
		}

		#endregion

		#endregion

		/// <summary>
		/// A null Request makes all three request-based flags false.
		/// </summary>
		public bool IsLocalFile => Request != null && (Request.IsOfflineFile || Request.IsOpeningOfflineFile);

		public bool IsOpeningLocalFile => Request != null && Request.IsOpeningOfflineFile;

		public bool IsOpenedFromForms => Request != null && Request.IsFromForms;

		public bool CanAddImage => _newDocument != null && !_newDocument.HasEdoc;

		public bool CanTakePicture => Mvx.IoCProvider.Resolve<IDeviceUtil>().HasCamera;

		public bool CanSave => true;

		/// <summary>
		/// Needs an online document with an edoc, the add-on feature, at least one generation step
		/// not ignored, and not opened from forms.
		/// </summary>
		public bool CanDoEdocGenerate
		{
			get
			{
				if (!IsLocalFile
					&& Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonHasImageTextGenerationFeature
					&& _newDocument.HasEdoc
					&& (!_newDocument.ShouldIgnoreGenerateImages || !_newDocument.ShouldIgnoreGenerateTexts))
				{
					return !IsOpenedFromForms;
				}
				return false;
			}
		}

		/// <summary>
		/// &amp;&amp; binds tighter than ||, so this reads (HasEdoc &amp;&amp; local path set) ||
		/// HasPage.
		/// </summary>
		public bool CanShare => HasEdoc && !string.IsNullOrWhiteSpace(Edoc.LocalLocation) || HasPage;
		public bool ShouldShowShareButton => CanShare && !ShouldShowMoreCommands;
		public bool CanUploadLocal => IsLocalFile;

		public bool HasMoreOption => true;

		/// <summary>
		/// A null Request counts as not opening an offline file, so location and volume are shown
		/// unless opened from forms.
		/// </summary>
		public bool ShouldShowLocationAndVolume => (Request == null || !Request.IsOpeningOfflineFile) && !IsOpenedFromForms;
		public bool ShouldShowLocationAndVolumeButton => ShouldShowLocationAndVolume && !ShouldShowMoreCommands;

		public bool ShouldShowImageProcessingOption => !HasEdoc && HasPage && !IsLocalFile && !IsOpenedFromForms;
		public bool ShouldShowImageProcessingOptionButton => ShouldShowImageProcessingOption && !ShouldShowMoreCommands;
		public bool ShouldShowMetadataOption => !IsLocalFile && !IsOpenedFromForms;
		public bool ShouldShowEdocOption => HasEdoc && CanDoEdocGenerate && !IsLocalFile;
		public bool ShouldShowCancelUploadToFormsButton => IsOpenedFromForms;

		public bool ShouldShowProcessingButton => HasImage && (string.IsNullOrEmpty(CurrentPage.Image.ContentType) || CanCurrentImageBeProcessed);

		/// <summary>
		/// HasImage requires !HasEdoc, so the two are never both true.
		/// </summary>
		public bool HasEdoc => _newDocument != null && _newDocument.HasEdoc && Edoc != null;
		public bool HasImage => !HasEdoc && CurrentPage != null && CurrentPage.Image != null && NumPages > 0;

		public bool CanAddLocation => true;

		public override bool ShouldShowInitErrorMessage
		{
			get
			{
				return false;
			}
		}

		public override void Prepare()
		{ }

		/// <summary>
		/// OldInit reads Request without a null check, so this overload must run before Initialize.
		/// </summary>
		public void Prepare(NewDocumentViewModelRequest request)
		{
			Request = request;
		}

		/// <summary>
		/// OldInit is async void and is not awaited, so Initialize can complete before OldInit's
		/// awaited steps finish.
		/// </summary>
		public override async Task Initialize()
		{
			await base.Initialize();
			OldInit();
		}

        /// <summary>
        /// The document is created only when none exists; a note request attaches an RTF edoc
        /// before CommonInit. A request error message shows a dialog that cancels and closes, and
        /// location, EXIF and map setup are skipped.
        /// </summary>
        public async void OldInit()
		{
			_offlineFileSavedParentId = Request.ParentFolderId;

			IsShowingContextMenu = false;
			if (_newDocument == null)
			{
				_newDocumentManager.CreateNewDocument(Request.ParentFolderId, Request.SuggestedName, Request.IsOfflineFile, true, false);

				if (Request.IsNote)
				{
					_newDocumentManager.ActiveNewDocument.Edoc = new Edoc(null, "rtf", false, false, true);
					_newDocumentManager.ActiveNewDocument.HasEdoc = true;
					IsNoteTaking = true;
				}

				await CommonInit();
			}

			if (!string.IsNullOrWhiteSpace(Request.ErrorMessage))
			{
				DialogViewPresenter.ShowDialog<MessageDialogResult>(new MessageDialogViewModel
					{
						Title = Strings.UI_ERROR,
							Message = Request.ErrorMessage,
							ShowCancel = false
					},
					ignore =>
					{
						_newDocumentManager.CancelNewDocument();
						OnCloseView();
					});
				return;
			}

			if (_newDocument != null && !_newDocument.IsOfflineFile)
			{
				await StartLocationWatcher();
			}

			await GetImageExifData();

			await FillInCurrentLocationAndMapOptions();
		}

		/// <summary>
		/// Each watcher is started only once, and the current location is pushed immediately either
		/// way. The async watcher limits updates to one minute or 100 m; the other asks for fine
		/// accuracy with no thresholds.
		/// </summary>
		public async Task StartLocationWatcher()
		{
			if (_asyncLocationWatcher != null)
			{
				if (!_asyncLocationWatcher.Started)
				{
					_asyncLocationWatcher.Start(
						new MvxLocationOptions
						{
							TimeBetweenUpdates = TimeSpan.FromMinutes(1), // timeout before we start requesting a new position
							MovementThresholdInM = 100 // in meters; minimum movement distance before we request a new position
						},
						LocationChanged,
						error => { });
				}
				LocationChanged(await _asyncLocationWatcher.GetCurrentLocationAsync());
			}
			else
			{
				if (!_locationWatcher.Started)
				{
					_locationWatcher.Start(
						new MvxLocationOptions
						{
							Accuracy = MvxLocationAccuracy.Fine,
							MovementThresholdInM = 0,
							TimeBetweenUpdates = TimeSpan.Zero
						},
						LocationChanged,
						error => { });
				}
				LocationChanged(_locationWatcher.CurrentLocation);
			}
		}

		/// <summary>
		/// A null location is ignored. The token is written only when metadata exists, but
		/// CurrentLocation is always updated. With the invariant culture, 48.5 and 9.25 give
		/// "48.5,9.25"; a culture with a decimal comma would give "48,5,9,25".
		/// </summary>
		private void LocationChanged(MvxGeoLocation mvxGeoLocation)
		{
			if (mvxGeoLocation != null)
			{
				if (_newDocument.Metadata != null)
				{
					// The token is "latitude,longitude", formatted with the invariant culture.
					_newDocument.Metadata.Fields.AdditionalTokens[FieldTokenType.GeoLocation.GetToken()] = string.Format(CultureInfo.InvariantCulture, "{0},{1}",
						mvxGeoLocation.Coordinates.Latitude,
						mvxGeoLocation.Coordinates.Longitude);
				}
				CurrentLocation = new Tuple<double, double>(mvxGeoLocation.Coordinates.Latitude, mvxGeoLocation.Coordinates.Longitude);
			}
		}
	}
}
