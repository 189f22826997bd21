/*
 * A view model that shows and edits one annotation's metadata for a document entry: its creator,
 * its dates, any attached file, its redaction reason, its comment and its restriction level.
 * Navigation hands in a Parameter through Prepare. Initialize passes it through OldInit to
 * OldStart, which looks up the cached document and the entry, finds the annotation by page and ID,
 * copies its comment and flags, and subscribes to its changes. Each edit is written to the
 * AnnotationInfo through its setter methods and then handed to PushAnnotationChangeFunc, so that
 * delegate has to be assigned before any edit happens. Comment typing is held in a local field and
 * saved after a timer or when leaving or switching annotations, and ChangeAnnotationCommand moves
 * the subscription to another annotation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Obnevio.Mobile.Core.Network.Annotation;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;

namespace Obnevio.Mobile.Core.ViewModel.Document
{
    public class AnnotationMetadataViewModel : BaseViewModel, IMvxViewModel<AnnotationMetadataViewModel.Parameter>
    {
        #region Fields
        /// <summary>
        /// Null when the document ID is not in the document manager's cache; _annotationInfo then
        /// stays null too, and most display properties return null or an empty string.
        /// </summary>
        private Model.BusinessLayer.Document.Document _document;
        /// <summary>
        /// Set in OldStart regardless of the cache lookup; DocumentId, IsReadOnly, Close and the
        /// protected-checkbox rule dereference it directly, so they rely on OldStart having run.
        /// </summary>
        private Entry _entry;
        /// <summary>
        /// The annotation being shown; OnAnnotationInfoPropertyChanged is attached to whichever
        /// instance this field holds.
        /// </summary>
        private AnnotationInfo _annotationInfo;

        /// <summary>
        /// Both parameter fields hold the same object after Initialize, because OldInit stores the
        /// reference that Prepare received; ChangeAnnotationCommand later overwrites its PageNum
        /// and AnnotationId in place.
        /// </summary>
        private Parameter _pendingParameter;
        private Parameter _parameter;

        /// <summary>
        /// Invoked after every comment, reason or restriction change to send the updated annotation
        /// on; the returned task is not awaited here.
        /// </summary>
        public Func<AnnotationInfo, Task<bool>> PushAnnotationChangeFunc;

        /// <summary>
        /// Working copy of the comment text, which can run ahead of _annotationInfo.Comment until
        /// SaveComment copies it across.
        /// </summary>
        private string _comment;
        /// <summary>
        /// Pending delayed save for the comment; at most one exists, because each new one replaces
        /// and disposes the previous one.
        /// </summary>
        private PclTimer _commentTimer;
        #endregion

        #region Properties
        /// <summary>
        /// Read from the entry, not from the parameter.
        /// </summary>
        public int DocumentId => _entry.Entity.EntryID;
        #endregion

        #region Constructors
        public AnnotationMetadataViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        { }
        #endregion

        #region Initialization

        /// <summary>
        /// Call OldInit and OldStart
        /// </summary>
        public override async Task Initialize()
        {
            // Prepare has already stored _parameter by this point, so the pending parameter and
            // the lookups are ready before the view binds.
            await base.Initialize();
            OldInit(_parameter);
            OldStart();
        }

        /// <summary>
        /// Called with the navigation parameter before Initialize; it only stores it.
        /// </summary>
        public void Prepare(Parameter parameter)
        {
            _parameter = parameter;
        }

        public void OldInit(Parameter parameter)
        {
            _pendingParameter = parameter;
        }

        public void OldStart()
        {
            // A cache miss leaves _document null rather than loading the document.
            _document = Mvx.IoCProvider.Resolve<IDocumentManager>().DocumentCache.ContainsKey(_pendingParameter.DocumentId) ? Mvx.IoCProvider.Resolve<IDocumentManager>().DocumentCache[_pendingParameter.DocumentId] : null;
            _entry = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(_pendingParameter.DocumentId, null);

            if (_document != null)
            {
                // Both page and ID must match, e.g. page 3 with ID 45 does not match an annotation
                // with ID 45 on page 4.
                _annotationInfo = _document.Annotation.Annotations.FirstOrDefault(a => a.Page == _pendingParameter.PageNum && a.ID == _pendingParameter.AnnotationId);
                // With no match nothing is subscribed and the comment and flags keep their
                // defaults.
                if (_annotationInfo == null)
                    return;

                _comment = _annotationInfo.Comment;
                IsPrivate = _annotationInfo.Private;
                IsProtected = _annotationInfo.Protected;

                // Detached again in Dispose or when ChangeAnnotationCommand switches annotations.
                _annotationInfo.PropertyChanged += OnAnnotationInfoPropertyChanged;
            }
        }

        public string Title => _annotationInfo?.TypeString;

        #endregion

        #region Event Handling

        /// <summary>
        /// Keeps the local copies in step when the annotation is changed from elsewhere, for
        /// example by the document view.
        /// </summary>
        private void OnAnnotationInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(_annotationInfo.Comment):
                    // Discards any unsaved typing: the pending save is dropped and the model's
                    // comment replaces the local one.
                    if (_commentTimer != null)
                    {
                        _commentTimer.Cancel();
                        _commentTimer.Dispose();
                        _commentTimer = null;
                    }
                    _comment = _annotationInfo.Comment;
                    RaisePropertyChanged(() => Comment);
                    break;
                // IsPrivate and IsProtected raise no notification of their own, so the three
                // derived checkbox properties are raised here instead.
                case nameof(_annotationInfo.Private):
                    IsPrivate = _annotationInfo.Private;
                    RaisePropertyChanged(() => IsPrivateChecked);
                    RaisePropertyChanged(() => IsProtectedChecked);
                    RaisePropertyChanged(() => IsNoneChecked);
                    break;
                case nameof(_annotationInfo.Protected):
                    IsProtected = _annotationInfo.Protected;
                    RaisePropertyChanged(() => IsPrivateChecked);
                    RaisePropertyChanged(() => IsProtectedChecked);
                    RaisePropertyChanged(() => IsNoneChecked);
                    break;
            }
        }

        #endregion

        #region Computed Properties

        /// <summary>
        /// True if any one condition holds: the add-on or user setting forbids editing, the entry
        /// cannot be annotated, the annotation says the user cannot change it, or the document has
        /// any non-zero VersionNumber. A null annotation does not by itself make this true.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                IUserSettingsManager userSettingsManager = Mvx.IoCProvider.Resolve<IUserSettingsManager>();
                return !userSettingsManager.AddonSupportEditAnnotations || userSettingsManager.IsReadOnly || !_entry.CanAnnotate
                    || _annotationInfo?.UserCanChange == false || (_document != null && _document.VersionNumber != 0);
            }
        }

        #endregion

        #region Commands & Actions

        public override void Back()
        {
            // Flushes the pending comment edit so typing from the last moments before leaving is
            // not lost.
            SaveComment();
            base.Back();
        }

        public override void Dispose()
        {
            // Detaches from the model so the annotation no longer calls into this disposed view
            // model.
            base.Dispose();
            if (_annotationInfo != null)
            {
                _annotationInfo.PropertyChanged -= OnAnnotationInfoPropertyChanged;
            }
        }

        #region Close

        /// <summary>
        /// Each read of the property builds a new command instance.
        /// </summary>
        public ICommand CloseCommand => new MvxCommand(Close);
        protected void Close()
        {
            OnCloseView(false, false);
            // Tells listeners, identified by the entry ID, that the metadata view for this
            // document closed.
            Messenger.Publish(new CloseAnnotationMessage(this) { DocumentId = _entry.Entity.EntryID });
        }

        #endregion

        #region Change Annotation

        public ICommand ChangeAnnotationCommand => new MvxCommand<AnnotationInfo>((annotationInfo) =>
        {
            // Choosing the annotation that is already shown does nothing, so no save or event
            // re-raise occurs.
            if (_annotationInfo == annotationInfo)
                return;

            // Must run before _annotationInfo is reassigned, because SaveComment writes the local
            // comment into whatever annotation the field holds.
            SaveComment();

            if (_annotationInfo != null)
            {
                _annotationInfo.PropertyChanged -= OnAnnotationInfoPropertyChanged;
            }

            _annotationInfo = annotationInfo;

            if (_annotationInfo != null)
            {
                _annotationInfo.PropertyChanged += OnAnnotationInfoPropertyChanged;
                _comment = _annotationInfo.Comment;
                IsPrivate = _annotationInfo.Private;
                IsProtected = _annotationInfo.Protected;

                // Keeps the shared parameter pointing at the annotation now shown.
                _pendingParameter.PageNum = _annotationInfo.Page;
                _pendingParameter.AnnotationId = _annotationInfo.ID;
            }
            else
            {
                // A null selection leaves the view; the old annotation is already unsubscribed and
                // nothing is copied.
                BackCommand.Execute();
                return;
            }

            RaisePropertyChanged(() => Title);
            RaisePropertyChanged(() => IsReadOnly);

            // Title and IsReadOnly are raised above because RaiseProperties does not include them.
            RaiseProperties();
        });

        #endregion

        #region Creator

        public string CreatorPrompt => Strings.UI_CREATOR;
        public string CreatorName => _annotationInfo?.CreatorName;

        public string CreatedPrompt => Strings.UI_CREATED;
        public string CreatedLocalTime
        {
            get
            {
                if (_annotationInfo == null) return null;
                // New annotations have no meaningful timestamp yet, so a placeholder is shown.
                if (_annotationInfo.IsNew)
                {
                    return "---";
                }
                return Mvx.IoCProvider.Resolve<IDateTimeUtil>().FormatDateTime(_annotationInfo.Created.ToLocalTime());
            }
        }

        public string ModifiedPrompt => Strings.UI_MODIFIED;
        public string LastModifiedLocalTime
        {
            get
            {
                if (_annotationInfo == null) return null;
                if (_annotationInfo.IsNew)
                {
                    return "---";
                }
                if (!_annotationInfo.LastModifiedDateTime.HasValue)
                {
                    // Falls back to the raw LastModified string when no parsed date is available.
                    return _annotationInfo.LastModified;
                }
                return Mvx.IoCProvider.Resolve<IDateTimeUtil>().FormatDateTime(_annotationInfo.LastModifiedDateTime.Value.ToLocalTime());
            }
        }

        #endregion

        #region Attached File

        public bool HasFile
        {
            get
            {
                // True only when the annotation's extra info carries a filename; a null annotation
                // gives false.
                return _annotationInfo?.MoreInfoObject is IAnnotationMoreInfoHasFilename;
            }
        }

        public string DownloadString => Strings.UI_DOWNLOAD;

        public bool CanDownloadAttachment => Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportDownloadAttachment;

        public ICommand DownloadAttachmentCommand => new MvxCommand(async () =>
        {
            if (!CanDownloadAttachment)
            {
                return;
            }
            // Key built from the document, page and annotation IDs, e.g. document 12, page ID 3,
            // annotation 45 gives "12_3_45"; the same value goes to the download and to the
            // attachment view.
            string iv = $"{DocumentId}_{_annotationInfo.PageID}_{_annotationInfo.ID}";
            string path = await _annotationInfo.DownloadAttachment(iv);

            // An empty or whitespace path means nothing was downloaded, so no view is opened.
            if (!string.IsNullOrWhiteSpace(path))
            {
                NavigatePublic<FormAttachmentViewModel, FormAttachmentViewModelParameter>(new FormAttachmentViewModelParameter
                {
                    Path = path,
                    PreserveFileAfterClose = true,
                    Iv = iv,
                    MimeType = (_annotationInfo.MoreInfoObject as IAnnotationMoreInfoHasFilename)?.MimeType
                });
            }
        });

        #endregion

        #region Reason
        public bool ShouldShowReason
        {
            get
            {
                // Shown only for redaction annotations and only when the setting enables reasons.
                return _annotationInfo?.Type == AnnotationType.Redaction
                && Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportAnnotationReason;
            }
        }
        public string ReasonPrompt => Strings.UI_ANNOTATION_REASON;
        public string Reason
        {
            get
            {
                // A null or empty reason shows the localized "no reason" text instead.
                if (!String.IsNullOrEmpty(_annotationInfo?.AnnotationReason))
                {
                    return _annotationInfo?.AnnotationReason;
                }
                return Strings.UI_ANNOTATION_NO_REASON;
            }
        }
        public bool ShouldShowChangeReasonButton
        {
            get
            {
                // Changing a reason needs edit rights, permission on the entry to see through
                // redactions, reasons enabled, and at least one configured reason.
                return !IsReadOnly
                    && _entry.CanSeeThroughRedaction
                    && Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportAnnotationReason && Mvx.IoCProvider.Resolve<IUserSettingsManager>().HasAnnotationReasons;
            }
        }
        public string ChangeReasonPrompt => Strings.UI_ANNOTATION_CHANGE_REASONS;

        public ICommand ChangeAnnotationReasonCommand => new MvxCommand(() =>
        {
            if (!ShouldShowChangeReasonButton)
            {
                return;
            }

            List<ListPickerDialogItem> reasonList = new List<ListPickerDialogItem>(Mvx.IoCProvider.Resolve<IUserSettingsManager>().AnnotationReasons.Select(reason =>
            {
                return new ListPickerDialogItem()
                {
                    ItemId = reason.AnnotationReasonId,
                    ItemText = reason.AnnotationReason
                };
            }));
            // Item ID 0 at the top stands for "no reason" and is handled as such in the result
            // callback.
            reasonList.Insert(0, new ListPickerDialogItem() { ItemId = 0, ItemText = Strings.UI_ANNOTATION_NO_REASON });
            DialogViewPresenter.ShowDialog(new TextListPickerDialogViewModel()
            {
                Title = string.Format(Strings.UI_CHOOSE_REDACTION_REASON),
                Items = reasonList,
                ShowCancel = false,
                CanCancelFromOutside = false
            }, (ListPickerDialogResult<ListPickerDialogItem> result) =>
            {
                // The reason ID is set and pushed first; the display text is then set locally,
                // with ID 0 clearing it to an empty string so Reason shows the "no reason" text.
                _annotationInfo.SetReason(result.SelectedItem.ItemId);
                PushAnnotationChangeFunc.Invoke(_annotationInfo);
                _annotationInfo.AnnotationReason = result.SelectedItem.ItemId == 0 ? "" : result.SelectedItem.ItemText;
                RaisePropertyChanged(() => Reason);
            });
        });

        #endregion

        #region File Name and Type
        public string FilenamePrompt => Strings.UI_FILE_NAME;
        public string FilenameString
        {
            get
            {
                // Annotations without filename info give empty strings rather than null for both
                // file fields.
                var moreInfoObject = _annotationInfo?.MoreInfoObject as IAnnotationMoreInfoHasFilename;
                if (moreInfoObject == null)
                    return string.Empty;
                return moreInfoObject.Filename;
            }
        }

        public string FileTypePrompt => Strings.UI_FILE_TYPE;
        public string FileTypeString
        {
            get
            {
                var moreInfoObject = _annotationInfo?.MoreInfoObject as IAnnotationMoreInfoHasFilename;
                if (moreInfoObject == null)
                    return string.Empty;
                return moreInfoObject.MimeType;
            }
        }
        #endregion

        #region Comment

        public string CommentPrompt => Strings.UI_COMMENT;
        /// <summary>
        /// Setting a different value updates the local copy at once but saves it only through the
        /// timer, Back, or a switch of annotation.
        /// </summary>
        public string Comment
        {
            get
            {
                return _comment;
            }
            set
            {
                // Assigning the same text again starts no timer.
                if (_comment == value) return;
                _comment = value;

                // Without an annotation the text is kept locally but never saved.
                if (_annotationInfo == null) return;
                // Each change replaces the previous pending timer, so quick typing ends in a
                // single save from the last timer created.
                if (_commentTimer != null)
                {
                    _commentTimer.Cancel();
                    _commentTimer.Dispose();
                    _commentTimer = null;
                }
                _commentTimer = new PclTimer(new System.Threading.TimerCallback(state =>
                {
                    SaveComment();
                }), null, 500, 0);
            }
        }

        /// <summary>
        /// Shared by the timer callback, Back and ChangeAnnotationCommand; it clears the timer
        /// first so a later call finds nothing pending.
        /// </summary>
        private void SaveComment()
        {
            if (_commentTimer != null)
            {
                _commentTimer.Dispose();
                _commentTimer = null;
            }
            // Nothing is pushed when the local text already equals the model's comment, so
            // repeated calls are harmless.
            if (_annotationInfo != null && _annotationInfo.Comment != _comment)
            {
                _annotationInfo.SetComment(_comment, false);
                PushAnnotationChangeFunc.Invoke(_annotationInfo);
            }
        }

        public bool CanModifyComment => !IsReadOnly;

        #endregion

        #region Restriction
        public string RestrictionPrompt => Strings.UI_RESTRICTION;

        /// <summary>
        /// Plain auto-properties that raise no change events; the three checked properties below
        /// are derived from this pair.
        /// </summary>
        public bool IsPrivate { get; set; }

        public bool IsProtected { get; set; }

        #region None

        /// <summary>
        /// Exactly one of None, Private and Protected reads true unless both flags are set, in
        /// which case all three read false.
        /// </summary>
        public bool IsNoneChecked
        {
            get
            {
                return !IsPrivate && !IsProtected;
            }
            set
            {
                // Only a change to true from an unchecked state acts; assigning false, or true
                // when already checked, is ignored.
                if (!IsNoneChecked && value)
                {
                    IsPrivate = false;
                    IsProtected = false;

                    RaisePropertyChanged(() => IsNoneChecked);
                    RaisePropertyChanged(() => IsPrivateChecked);
                    RaisePropertyChanged(() => IsProtectedChecked);

                    // Raised locally first, then written to the model and pushed; the model's own
                    // PropertyChanged then re-raises the same values.
                    _annotationInfo.SetPublic();
                    PushAnnotationChangeFunc.Invoke(_annotationInfo);
                }
            }
        }

        public bool ShouldEnableNoneCheckbox => !IsReadOnly;

        /// <summary>
        /// The command checks the enable rule, so a bound tap while read-only does nothing.
        /// </summary>
        public ICommand NoneClickCommand => new MvxCommand(() =>
        {
            if (ShouldEnableNoneCheckbox)
            {
                IsNoneChecked = true;
            }
        });

        public string NoneText => Strings.UI_NONE;
        #endregion

        #region Private

        public bool IsPrivateChecked
        {
            get
            {
                return IsPrivate && !IsProtected;
            }
            set
            {
                if (!IsPrivateChecked && value)
                {
                    IsPrivate = true;
                    IsProtected = false;

                    RaisePropertyChanged(() => IsNoneChecked);
                    RaisePropertyChanged(() => IsPrivateChecked);
                    RaisePropertyChanged(() => IsProtectedChecked);

                    _annotationInfo.SetPrivate();
                    PushAnnotationChangeFunc.Invoke(_annotationInfo);
                }
            }
        }

        public string PrivateText => Strings.UI_PRIVATE;
        public string PrivateDescriptionText => Strings.UI_ANNOTATION_PRIVATE_DESC;

        /// <summary>
        /// Only the annotation's creator may make it private.
        /// </summary>
        public bool ShouldEnablePrivateCheckbox => !IsReadOnly && _annotationInfo?.IsCreator == true;

        public ICommand PrivateClickCommand => new MvxCommand(() =>
        {
            if (ShouldEnablePrivateCheckbox)
            {
                IsPrivateChecked = true;
            }
        });

        #endregion

        #region Protected

        public bool IsProtectedChecked
        {
            get
            {
                return IsProtected && !IsPrivate;
            }
            set
            {
                if (!IsProtectedChecked && value)
                {
                    IsPrivate = false;
                    IsProtected = true;

                    RaisePropertyChanged(() => IsNoneChecked);
                    RaisePropertyChanged(() => IsPrivateChecked);
                    RaisePropertyChanged(() => IsProtectedChecked);

                    _annotationInfo.SetProtected();
                    PushAnnotationChangeFunc.Invoke(_annotationInfo);
                }
            }
        }

        /// <summary>
        /// Either the entry owner or the annotation's creator may make it protected.
        /// </summary>
        public bool ShouldEnableProtectedCheckbox => !IsReadOnly && (_entry.Entity.IsOwner || _annotationInfo?.IsCreator == true);

        public ICommand ProtectedClickCommand => new MvxCommand(() =>
        {
            if (ShouldEnableProtectedCheckbox)
            {
                IsProtectedChecked = true;
            }
        });

        public string ProtectedText => Strings.UI_PROTECTED;
        public string ProtectedDescriptionText => Strings.UI_ANNOTATION_PROTECTED_DESC;

        #endregion

        #endregion
        #endregion

        /// <summary>
        /// Mutable navigation parameter identifying the document entry, page and annotation to
        /// show.
        /// </summary>
        public class Parameter
        {
            public int DocumentId { get; set; }

            public int PageNum { get; set; }

            public int AnnotationId { get; set; }
        }

        /// <summary>
        /// Re-raises every display property that depends on _annotationInfo, for use after the
        /// shown annotation has changed.
        /// </summary>
        public void RaiseProperties()
        {
            RaisePropertyChanged(() => CreatorName);
            RaisePropertyChanged(() => CreatedLocalTime);
            RaisePropertyChanged(() => LastModifiedLocalTime);

            RaisePropertyChanged(() => HasFile);
            RaisePropertyChanged(() => FilenameString);
            RaisePropertyChanged(() => FileTypeString);

            RaisePropertyChanged(() => Comment);
            RaisePropertyChanged(() => CanModifyComment);

            RaisePropertyChanged(() => IsNoneChecked);
            RaisePropertyChanged(() => IsPrivateChecked);
            RaisePropertyChanged(() => IsProtectedChecked);

            RaisePropertyChanged(() => ShouldEnableNoneCheckbox);
            RaisePropertyChanged(() => ShouldEnablePrivateCheckbox);
            RaisePropertyChanged(() => ShouldEnableProtectedCheckbox);

            RaisePropertyChanged(() => ShouldShowReason);
            RaisePropertyChanged(() => Reason);
            RaisePropertyChanged(() => ShouldShowChangeReasonButton);
        }
    }
}
