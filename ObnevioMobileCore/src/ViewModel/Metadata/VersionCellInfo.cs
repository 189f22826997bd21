/*
 * Backs one row of a document's version history. It holds that version's number, date, creator,
 * comment and label, decides which actions the row's menu offers, and runs them. ShowMoreActions
 * builds the menu from CanEdit, CanRevert and CanDelete, and the chosen command locks the entry.
 * Edit (finished by ConfirmCommand), revert and delete each end in UpdateVersionHistoryMetadata.
 * That method sends one version change with autoUnlock set, then runs RefreshVersionHistoryList
 * and publishes a RefreshVersionCountMessage. The permission checks resolve the user settings from
 * the IoC container on every read and also read Metadata and entry, so both must be set before any
 * of them is evaluated.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Entry.Delete;
using Obnevio.Mobile.Core.Network.Metadata;
using Obnevio.Mobile.Core.Operation;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.ViewModel.Metadata
{
    public class VersionCellInfo : BaseViewModel
    {
        /// <summary>
        /// The entry whose versions are listed. Its Entity lock and checkout state feed IsReadOnly,
        /// and every lock and unlock in this class goes through it.
        /// </summary>
        public Entry entry { get; set; }
        /// <summary>
        /// EntryId is the id sent in the update request, while DocId only tags the messages
        /// published to other views.
        /// </summary>
        public int EntryId { get; set; }
        public int DocId { get; set; }
        public string Title
        {
            get
            {
                return Strings.UI_VERSION_HISTORY;
            }
        }
        /// <summary>
        /// A row marked as the latest version can never be deleted, whatever the user's rights.
        /// </summary>
        public bool LatestVersion { get; set; }
        /// <summary>
        /// Called when pages are opened outside the right panel, after the CloseViewMessage has
        /// been published.
        /// </summary>
        public Action SuperViewBack { get; set; }
        private Obnevio.Mobile.Core.Model.BusinessLayer.Metadata.Metadata _metadata;
        public Obnevio.Mobile.Core.Model.BusinessLayer.Metadata.Metadata Metadata
        {
            get
            {
                return _metadata;
            }
            // Changing Metadata changes VersionNum, which IsReadOnly reads. The menu button's
            // visibility is therefore re-announced here, because it derives from IsReadOnly.
            set
            {
                _metadata = value;
                RaisePropertyChanged(() => ShouldShowMoreMenu);
            }
        }
        public bool ShouldShowVersionTitle { get; set; }
        public bool CanOpenLink
        {
            get
            {
                // True only when this row is a different version from the one the metadata holds.
                // For example, metadata VersionNum 3 on row 3 gives false, and row 2 gives true.
                // It is false when no metadata is set.
                return _metadata != null && _metadata.VersionNum != this.VersionNumber;
            }
        }
        public bool ShouldShowVersionDate { get; set; }
        public bool ShouldShowCreator { get; set; }
        public bool ShouldShowComment { get; set; }
        public bool ShouldShowCommentTitle
        {
            get
            {
                // While editing, the heading shows even if the version has no comment, so the text
                // box below it always has a title.
                return ShouldShowComment || IsEditing;
            }
        }
        public bool ShouldShowLabel { get; set; }
        public bool ShouldShowLabelTitle
        {
            get
            {
                return ShouldShowLabel || IsEditing;
            }
        }
        public bool ShouldShowCommentTextBox
        {
            get
            {
                return IsEditing;
            }
        }
        public bool ShouldShowLabelTextBox
        {
            get
            {
                return IsEditing;
            }
        }

        public bool ShouldShowMoreMenu
        {
            get
            {
                return !IsReadOnly;
            }
        }
        
        public int VersionNumber { get; set; }
        public string VersionNumText { get; set; }
        public string VersionDateText
        {
            get
            {
                return Strings.UI_DATE;
            }
        }
        public string VersionDate { get; set; }
        public string CreatorText
        {
            get
            {
                return Strings.UI_CREATOR;
            }
        }
        public string Creator { get; set; }
        public string ChangesText
        {
            get
            {
                return Strings.UI_CHANGES;
            }
        }
        public string Changes { get; set; }
        public bool ShouldShowChanges { get; set; }
        public string CommentText
        {
            get
            {
                return Strings.UI_COMMENT;
            }
        }
        public string Comment { get; set; }
        public string LabelText
        {
            get
            {
                return Strings.UI_LABEL;
            }
        }
        public string Label { get; set; }
        public string SaveText
        {
            get
            {
                return Strings.UI_SAVE;
            }
        }
        private bool _isEditing;
        private bool _commentShownBeforeEdit;
        private bool _labelShownBeforeEdit;
        public bool IsEditing
        {
            get
            {
                return _isEditing;
            }
            set
            {
                // Example: the comment is visible and the label is hidden. Setting IsEditing to
                // true saves that pair and hides both. Setting it back to false restores the
                // comment as visible and the label as hidden. Setting false while not editing
                // changes nothing, because each title then equals its own flag.
                bool wasEditing = _isEditing;
                // The snapshot is taken only on the change from false to true. A second true would
                // otherwise save the already-hidden values and lose the originals.
                if (value && !wasEditing)
                {
                    _commentShownBeforeEdit = ShouldShowComment;
                    _labelShownBeforeEdit = ShouldShowLabel;
                }
                _isEditing = value;
                // Reads the titles after _isEditing is set. Entering edit mode always hides the
                // plain comment and label. Leaving it restores the values they had before editing
                // began.
                ShouldShowComment = !value && (wasEditing ? _commentShownBeforeEdit : ShouldShowCommentTitle);
                ShouldShowLabel = !value && (wasEditing ? _labelShownBeforeEdit : ShouldShowLabelTitle);
                // ShouldShowComment and ShouldShowLabel are auto-properties that raise nothing
                // themselves, so every property the view binds that depends on editing is
                // announced here.
                RaisePropertyChanged(() => IsEditing);
                RaisePropertyChanged(() => ShouldShowCommentTextBox);
                RaisePropertyChanged(() => ShouldShowLabelTextBox);
                RaisePropertyChanged(() => ShouldShowCommentTitle);
                RaisePropertyChanged(() => ShouldShowLabelTitle);
                RaisePropertyChanged(() => ShouldShowLabel);
                RaisePropertyChanged(() => ShouldShowComment);
            }
        }
        
        public bool Selected { get; set; }
        public string ContextMenuTitle
        {
            get
            {
                return Strings.UI_DOC_MORE_OPTIONS;
            }
        }
        public string CancelText
        {
            get
            {
                return Strings.UI_CANCEL;
            }
        }
        public bool IsShowingContextMenu { get; set; }

        public bool CanOpenPages
        {
            get
            {
                // Same test as CanOpenLink, but it reads _metadata directly, so Metadata has to be
                // set before this is read.
                return !(this._metadata.VersionNum == this.VersionNumber);
            }
        }
        public bool CanOpenEdoc
        {
            get
            {
                return !(this._metadata.VersionNum == this.VersionNumber);
            }
        }
        public bool CanEdit
        {
            get
            {
                // Allowed only when the row is not read-only and one of two things holds. Either
                // the user has the SetEntryComment privilege, or the user created this version
                // (names compared ignoring case) and the entry allows metadata writes.
                return !IsReadOnly && (Mvx.IoCProvider.Resolve<IUserSettingsManager>().HasPrivilege(Privileges.SetEntryComment)
                    || (Creator.Equals(Mvx.IoCProvider.Resolve<IUserSettingsManager>().Username, StringComparison.OrdinalIgnoreCase)
                    && entry.CanWriteMetadata));
            }
        }
        public bool CanRevert
        {
            get
            {
                return !IsReadOnly;
            }
        }
        public bool CanDelete
        {
            get
            {
                // Every condition must hold: not the latest version, not read-only, the
                // DeleteVersion privilege, the Delete feature right, and write access to the
                // entry's metadata.
                return !LatestVersion && !IsReadOnly && Mvx.IoCProvider.Resolve<IUserSettingsManager>().HasPrivilege(Privileges.DeleteVersion)
                    && Mvx.IoCProvider.Resolve<IUserSettingsManager>().HasFeature(FeatureRight.Delete)
                    && entry.CanWriteMetadata;
            }
        }
        public bool IsReadOnly
        {
            get
            {
                // Read-only in any of three cases: the user setting says so, Metadata.VersionNum
                // is above 0, or the entry is checked out by a user who is not its owner.
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsReadOnly
                || _metadata.VersionNum > 0 || (entry.Entity.IsCheckedOut && !entry.Entity.IsOwner);
            }
        }
        /// <summary>
        /// Decides in OpenPagesCommand whether the version is shown in place or the current view is
        /// closed first.
        /// </summary>
        public Func<bool> IsRightPanel { get; set; }
        public bool CanOpenTemplateAndFields
        {
            // True exactly when IsReadOnly's VersionNum test is false, i.e. VersionNum is 0.
            get { return _metadata.VersionNum == 0; }
        }
        public string OpenPagesText
        {
            get
            {
                return Strings.UI_OPEN_PAGES;
            }
        }
        public string OpenEdocText
        {
            get
            {
                return Strings.UI_OPEN_EDOCS;
            }
        }
        public string EditText
        {
            get
            {
                return Strings.UI_EDITS;
            }
        }
        public string RevertText
        {
            get
            {
                return Strings.UI_REVERT;
            }
        }
        public string DeleteText
        {
            get
            {
                return Strings.UI_DELETE;
            }
        }
        public string OpenTemplateAndFieldsText
        {
            get
            {
                return Strings.UI_OPEN_TEMPLATES_FIELDS;
            }
        }


        #region IMvxCommand
        /// <summary>
        /// Supplied by the owner of the list, and run after each successful metadata update so the
        /// rows are rebuilt.
        /// </summary>
        public ICommand RefreshVersionHistoryList { get; set; }
        public ICommand OpenPagesCommand
        {
            get
            {
                // Each read of a command property builds a new MvxCommand, so bindings get a fresh
                // instance every time.
                return new MvxCommand(() =>
                {
                    // In the right panel only the displayed version number changes. Otherwise this
                    // view is closed and the caller's back action runs before the entry is opened.
                    // In both cases the entry is then opened at this row's VersionNumber.
                    if (IsRightPanel())
                    {
                        Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new VersionNumberMessage(this) { DocumentId = DocId, VersionNum = this.VersionNumber });
                    }
                    else
                    {
                        Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new CloseViewMessage(this) { DocumentId = DocId });
                        SuperViewBack();
                    }
                    OpenEntryOperation.OpenEntry(this.entry, new Context()
                    {
                        ShowDocument = true,
                        ShowFolder = true,
                    }, false, (type, param) =>
                    {
                        if(param != null)
                        {
                            // Pages opened from version history are pushed onto the browser stack.
                            // A null parameter is passed on unchanged.
                            param.StackType = ViewModelStackType.Browser;
                        }
                        NavigatePublicWithTypeCast(type, param);
                    }, true,
                    true, false, 0, this.VersionNumber);
                });
            }
        }
        public ICommand OpenEdocCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                });
            }
        }
        public ICommand EditCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Edit mode is switched on right after the lock request, without waiting for
                    // its result. A failed lock only reports MSG_ENTRY_LOCKED.
                    entry.LockEntry(isSuccess => {
                        if(!isSuccess)
                        {
                            Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(Strings.MSG_ENTRY_LOCKED, (result) => { });
                        }
                    },lockEdoc:false);
                    IsEditing = true;
                });
            }
        }
        public ICommand RevertCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    string message = string.Format(Strings.UI_VERSION_REVERT_CONFIRM, VersionNumber);
                    DialogViewPresenter.ShowDialog(new MessageDialogViewModel()
                    {
                        Title = Strings.UI_REVERT,
                        Message = message
                    }, (result) =>
                    {
                        // The lock and revert run only after the user confirms. The revert is sent
                        // as a version change whose comment names the version being restored.
                        if (!result.IsCanceled)
                        {
                            entry.LockEntry(isSuccess=>
                            {
                                if (!isSuccess)
                                {
                                    Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(Strings.MSG_ENTRY_LOCKED, (r) => { });
                                    return;
                                }
                                UpdateMetadataRequest.MetadataChanges.VersionChangeInfo info = new UpdateMetadataRequest.MetadataChanges.VersionChangeInfo
                                {
                                    versionNum = VersionNumber,
                                    type = (int)UpdateMetadataRequest.MetadataChanges.VersionUpdateType.Revert,
                                    comment = string.Format(Strings.VERSION_HISTORY_REVERT_COMMENT, VersionNumber)
                                };
                                UpdateVersionHistoryMetadata(info);

                            },lockEdoc:false);
                        }
                    });
                });
            }
        }
        public ICommand DeleteCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    string message = string.Format(Strings.UI_VERSION_DELETE_CONFIRM, VersionNumber);
                    DialogViewPresenter.ShowDialog(new MessageDialogViewModel()
                    {
                        Title = Strings.UI_DELETE,
                        Message = message
                    }, (result) =>
                    {
                        // A null dialog result counts as confirmation, so only an explicit cancel
                        // stops the delete.
                        if (result != null && result.IsCanceled)
                        {
                            return;
                        }
                        // With the audit add-on the user may be asked for a reason first.
                        // Otherwise the delete is sent with no reason.
                        if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonAuditDeleteEntry)
                        {
                            CheckDeleteReasons();
                        }
                        else
                        {
                            SendDeleteVersionRequest();
                        }
                    });
                });
            }
        }
        /// <summary>
        /// The defaults (reason 0 and an empty comment) are what a delete carries when no audit
        /// reason was chosen. The lock is taken before the Remove change is sent.
        /// </summary>
        private void SendDeleteVersionRequest(int reasonId = 0, string comment = "")
        {
            entry.LockEntry(success =>
            {
                if (!success)
                {
                    Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(Strings.MSG_ENTRY_LOCKED, (result) => { });
                }
                else
                {
                    UpdateMetadataRequest.MetadataChanges.VersionChangeInfo info = new UpdateMetadataRequest.MetadataChanges.VersionChangeInfo
                    {
                        versionNum = VersionNumber,
                        type = (int)UpdateMetadataRequest.MetadataChanges.VersionUpdateType.Remove,
                        comment = comment,
                        ReasonID = reasonId
                    };
                    UpdateVersionHistoryMetadata(info);
                }
            }, lockEdoc: false);
        }

        private void CheckDeleteReasons()
        {
            var get = new GetDeleteReasonsWS();
            get.RequestData = new EmptyRequest();
            // The request's own alert is turned off. An error or an empty reason list falls
            // through to a plain delete instead.
            get.ShouldShowAlert = false;
            get.AddResponseCallback((wsResult)=>
            {
                if(!wsResult.HasError && wsResult.ResponseData != null && wsResult.ResponseData.Reasons != null 
                    && wsResult.ResponseData.Reasons.Count>0)
                {
                    // Reasons are keyed by ReasonID, so the ids must be unique, because
                    // ToDictionary throws on a repeated key. Cancelling this dialog deletes
                    // nothing.
                    DialogViewPresenter.ShowDialog(new AuditReasonDialogViewModel(wsResult.ResponseData.Reasons.ToDictionary(r=>r.ReasonID,r=>r.ReasonText)), (auditResult) => {
                        if (!auditResult.IsCanceled)
                        {
                            SendDeleteVersionRequest(auditResult.AuditReason.Key, auditResult.AuditComment);
                        }
                    });
                }
                else
                {
                    SendDeleteVersionRequest();
                }
            });
            get.Send();
        }

        public ICommand OpenTemplatesAndFieldsCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                });
            }
        }
        public ICommand ConfirmCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Whitespace-only or null comment and label values are not assigned to the
                    // request. Only non-blank text is sent with the Update change.
                    UpdateMetadataRequest.MetadataChanges.VersionChangeInfo info = new UpdateMetadataRequest.MetadataChanges.VersionChangeInfo
                    {
                        versionNum = VersionNumber,
                        type = (int)UpdateMetadataRequest.MetadataChanges.VersionUpdateType.Update
                    };
                    if (Comment != null && Comment.Trim().Length>0)
                    {
                        info.comment = Comment;
                    }
                    if (Label != null && Label.Trim().Length > 0)
                    {
                        info.label = Label;
                    }
                    UpdateVersionHistoryMetadata(info);
                });
            }
        }
        public ICommand CancelCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Edit mode is left first. The entry is then unlocked only if it is currently
                    // locked, which covers the case where EditCommand's lock failed.
                    IsEditing = false;
                    if (entry.Entity.IsLocked) 
                    {
                        entry.UnLockEntry(null);
                    }
                });
            }
        }
        public ICommand MoreCommand
        {
            get
            {
                return new MvxCommand(ShowMoreActions);
            }
        }
        public void ShowMoreActions()
        {
            // Blocks a second menu while one is open. The flag is cleared in the dialog callback
            // whether or not an item was picked.
            if (IsShowingContextMenu) { return; }
            IsShowingContextMenu = true;

            var items = new System.Collections.Generic.List<MenuListPickerDialogItem>();
            // Items are added in the order Edit, Revert, Delete, and only those the user may run.
            // The list can be empty.
            if (CanEdit)
            {
                items.Add(new MenuListPickerDialogItem
                {
                    ItemText = this.EditText,
                    ItemCommand = this.EditCommand,
                });
            }

            if (CanRevert)
            {
                items.Add(new MenuListPickerDialogItem
                {
                    ItemText = this.RevertText,
                    ItemCommand = this.RevertCommand,
                });

            }
            if (CanDelete)
            {
                items.Add(new MenuListPickerDialogItem
                {
                    ItemText = this.DeleteText,
                    ItemCommand = this.DeleteCommand,
                });

            }

            Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog(new MenuListPickerDialogViewModel
            {
                Title = this.ContextMenuTitle,
                Items = items,
                CancelText = this.CancelText,
            }, (result) =>
            {
                IsShowingContextMenu = false;
                if (result != null && !result.IsCanceled)
                {
                    // The picked item's command runs as if invoked directly, so Revert and Delete
                    // still show their own confirmation dialogs.
                    result.SelectedItem.ItemCommand.Execute(null);
                }
            });
        }
        #endregion
        public async void UpdateVersionHistoryMetadata(UpdateMetadataRequest.MetadataChanges.VersionChangeInfo info)
        {
            // A null change or a negative version number is dropped before any progress dialog
            // appears. Version 0 is sent.
            if (info == null || info.versionNum < 0)
            { 
                return; 
            }
            string progressToken = this.ShowProgressDialog();
            UpdateMetadataRequest.MetadataChanges changes = new UpdateMetadataRequest.MetadataChanges();
            changes.versionChanges = new System.Collections.Generic.List<UpdateMetadataRequest.MetadataChanges.VersionChangeInfo>();
            changes.versionChanges.Add(info);

            UpdateMetadataWS wsObj = new UpdateMetadataWS
            {
                RequestData = new UpdateMetadataRequest()
                {
                    entryID = this.EntryId,
                    autoUnlock = true,
                    metadataChanges = changes
                }
            };
            // SendAsync yields true when the request was cancelled. The progress dialog is closed
            // in every case, and a cancelled request shows neither an error nor a refresh.
            bool cancelled = await wsObj.SendAsync();
            CloseDialog(progressToken);
            if (!cancelled)
            {
                // ResponseData is a boolean success flag. On success the list is refreshed and
                // other views are told to recount the versions for this DocId.
                if (!wsObj.ResponseData)
                {
                    this.ShowError(new Model.Error(Strings.OPERATION_FAIL));
                }
                else
                {
                    RefreshVersionHistoryList.Execute(null);
                    Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new RefreshVersionCountMessage(this) { DocumentId = DocId });
                }
            }
        }
    }
}
