/*
 * Handles annotation selection, edit permissions, locking the entry for edits, undo/redo and
 * saving for the document view model. Setting SelectedAnnotationInfo marks the annotation as
 * selected, switches the view to normal mode and, when editing is allowed, loads that annotation's
 * colour, width and opacity into the edit panels. Each change to an annotation goes through
 * PushChangedAnnotation, which records it on the shared undo stack, empties the redo stack and
 * then requests the entry lock, reverting if the lock is refused. UndoCommand and RedoCommand move
 * AnnotationInfo objects between the two stacks and add them to or remove them from the document
 * when the recorded step was a create or a remove. SaveTextAsync sends edited page text to a web
 * service and, on its continuing path, unlocks the entry and refreshes annotations and metadata.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Document;
using Obnevio.Mobile.Core.Network.Metadata;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Listing;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Exceptions;
using MvvmCross.Plugin.Messenger;
using Error = Obnevio.Mobile.Core.Model.Error;

namespace Obnevio.Mobile.Core.ViewModel.Document
{
    public partial class DocumentViewModel : ContentViewModel,
        IClipboardSource
    {
        #region Properties
        /// <summary>
        /// Single selection point for annotations: the setter clears the flag on the previous
        /// selection, stores the new one, notifies the toolbars that depend on it, and then either
        /// hides every edit panel (null) or sets up editing for the new annotation.
        /// </summary>
        public AnnotationInfo SelectedAnnotationInfo
        {
            get
            {
                return _selectedAnnotationInfo;
            }

            set
            {
                // The old selection is deselected first even when the same object is assigned
                // again; it is then flagged again further down, so reselecting leaves it selected.
                if (_selectedAnnotationInfo != null)
                {
                    _selectedAnnotationInfo.IsSelected = false;
                }

                _selectedAnnotationInfo = value;

                // These notifications are raised before the mode changes below, so the toolbars
                // are re-evaluated again by whatever the later property setters raise.
                RaisePropertyChanged(() => ShouldShowEditAnnotationBar);
                RaisePropertyChanged(() => ShouldShowCreateTextAnnotationBar);
                RaisePropertyChanged(() => ShouldShowCreateAnnotationBar);
                RaisePropertyChanged(() => ShouldShowUndoRedo);
                RaisePropertyChanged(nameof(SelectedAnnotationInfo));

                // Clearing the selection hides all five edit panels at once; it does not touch
                // CurrentAnnotationMode.
                if (_selectedAnnotationInfo == null)
                {
                    ShouldShowEditColor = false;
                    ShouldShowEditWidth = false;
                    ShouldShowEditOpacity = false;
                    ShouldShowEditBorderColor = false;
                    ShouldShowEditPos = false;
                }
                else
                {
                    // When CanModifyAnnotation is false, only this flag and the switch to normal
                    // view mode apply; no annotation mode is set and no panel values are loaded.
                    _selectedAnnotationInfo.IsSelected = true;

                    //if we are edtiing annotation, we need to quit showing other stuff.
                    CurrentViewMode = ViewMode.Normal;

                    // Image mode uses the Edit annotation mode and every other mode uses
                    // TextViewEdit, so the same selection leads to a different editing UI
                    // depending on Mode.
                    if (CanModifyAnnotation)
                    {
                        if (Mode == DocumentViewMode.Image)
                        {
                            CurrentAnnotationMode = AnnotationMode.Edit;
                        }
                        else
                        {
                            CurrentAnnotationMode = AnnotationMode.TextViewEdit;
                        }
                        // Each case reads the type-specific MoreInfoObject with an "as" cast; if
                        // it is null or of another class, the values are skipped and the panels
                        // keep what they showed for the previous selection.
                        switch (_selectedAnnotationInfo.Type)
                        {
                            case AnnotationType.Note:
                                // Notes offer colour only, so an open width or opacity panel is
                                // closed after the colour is loaded.
                                StickyNoteAnnotationInfo noteAnnotationInfo =
                                    _selectedAnnotationInfo.MoreInfoObject as StickyNoteAnnotationInfo;
                                if (noteAnnotationInfo != null)
                                {
                                    UpdateSelectedAnnotationColor(noteAnnotationInfo.Color);
                                }

                                if (ShouldShowEditWidth)
                                {
                                    ExitWidthEditCommand.Execute(null);
                                }

                                if (ShouldShowEditOpacity)
                                {
                                    ExitOpacityEditCommand.Execute(null);
                                }
                                break;
                            // Stamps offer colour and opacity but no width, so only an open width
                            // panel is closed.
                            case AnnotationType.Stamp:
                                StampAnnotationInfo stampAnnotationInfo =
                                    _selectedAnnotationInfo.MoreInfoObject as StampAnnotationInfo;
                                if (stampAnnotationInfo != null)
                                {
                                    UpdateSelectedAnnotationColor(stampAnnotationInfo.Color);
                                    // The backing field is assigned and the notifications raised
                                    // here, so the AnnotationOpacity setter is not run when values
                                    // are only being loaded from a selection.
                                    _annotationOpacity = stampAnnotationInfo.Opacity;
                                    RaisePropertyChanged(() => AnnotationOpacity);
                                    RaisePropertyChanged(() => AnnotationOpacityText);
                                }

                                if (ShouldShowEditWidth)
                                {
                                    ExitWidthEditCommand.Execute(null);
                                }
                                break;
                            // Polyline and freehand share VectorAnnotationInfo; its Color goes to
                            // the main colour panel and its FillColor to the border colour panel.
                            case AnnotationType.Polyline:
                            case AnnotationType.FreeHand:
                                VectorAnnotationInfo vectorAnnotationInfo =
                                    _selectedAnnotationInfo.MoreInfoObject as VectorAnnotationInfo;
                                if (vectorAnnotationInfo != null)
                                {
                                    UpdateSelectedAnnotationColor(vectorAnnotationInfo.Color);
                                    UpdateSelectedAnnotationBorderColor(vectorAnnotationInfo.FillColor);
                                    _annotationWidth = vectorAnnotationInfo.Thickness;
                                    RaisePropertyChanged(() => AnnotationWidth);
                                    RaisePropertyChanged(() => AnnotationWidthText);
                                    RaisePropertyChanged(() => AnnotationWidthZeroBased);
                                    _annotationOpacity = vectorAnnotationInfo.Opacity;
                                    RaisePropertyChanged(() => AnnotationOpacity);
                                    RaisePropertyChanged(() => AnnotationOpacityText);
                                }
                                break;
                            case AnnotationType.Line:
                                LineAnnotationInfo lineAnnotationInfo =
                                    _selectedAnnotationInfo.MoreInfoObject as LineAnnotationInfo;
                                if (lineAnnotationInfo != null)
                                {
                                    UpdateSelectedAnnotationColor(lineAnnotationInfo.Color);
                                    UpdateSelectedAnnotationBorderColor(lineAnnotationInfo.FillColor);
                                    _annotationWidth = lineAnnotationInfo.Thickness;
                                    RaisePropertyChanged(() => AnnotationWidth);
                                    RaisePropertyChanged(() => AnnotationWidthText);
                                    RaisePropertyChanged(() => AnnotationWidthZeroBased);
                                    _annotationOpacity = lineAnnotationInfo.Opacity;
                                    RaisePropertyChanged(() => AnnotationOpacity);
                                    RaisePropertyChanged(() => AnnotationOpacityText);
                                }
                                break;
                            // Bitmaps load opacity only; open colour or width panels are left as
                            // they are.
                            case AnnotationType.Bitmap:
                                BitmapAnnotationInfo bitmapAnnotationInfo =
                                    _selectedAnnotationInfo.MoreInfoObject as BitmapAnnotationInfo;
                                if (bitmapAnnotationInfo != null)
                                {
                                    _annotationOpacity = bitmapAnnotationInfo.Opacity;
                                    RaisePropertyChanged(() => AnnotationOpacity);
                                    RaisePropertyChanged(() => AnnotationOpacityText);
                                }
                                break;
                            // For rectangles, callouts and text boxes the main colour panel shows
                            // FillColor and the border panel shows LineColor, the reverse of the
                            // vector and line cases above.
                            case AnnotationType.Rectangle:
                                RectangleAnnotationInfo rectAnnotationInfo =
                                    _selectedAnnotationInfo.MoreInfoObject as RectangleAnnotationInfo;
                                if (rectAnnotationInfo != null)
                                {
                                    UpdateSelectedAnnotationColor(rectAnnotationInfo.FillColor);
                                    UpdateSelectedAnnotationBorderColor(rectAnnotationInfo.LineColor);
                                    _annotationWidth = rectAnnotationInfo.Thickness;
                                    RaisePropertyChanged(() => AnnotationWidth);
                                    RaisePropertyChanged(() => AnnotationWidthText);
                                    RaisePropertyChanged(() => AnnotationWidthZeroBased);
                                    _annotationOpacity = rectAnnotationInfo.Opacity;
                                    RaisePropertyChanged(() => AnnotationOpacity);
                                    RaisePropertyChanged(() => AnnotationOpacityText);
                                }
                                break;
                            case AnnotationType.Callout:
                                CalloutAnnotationInfo calloutAnnotationInfo =
                                    _selectedAnnotationInfo.MoreInfoObject as CalloutAnnotationInfo;
                                if (calloutAnnotationInfo != null)
                                {
                                    UpdateSelectedAnnotationColor(calloutAnnotationInfo.FillColor);
                                    UpdateSelectedAnnotationBorderColor(calloutAnnotationInfo.LineColor);
                                    _annotationWidth = calloutAnnotationInfo.Thickness;
                                    RaisePropertyChanged(() => AnnotationWidth);
                                    RaisePropertyChanged(() => AnnotationWidthText);
                                    RaisePropertyChanged(() => AnnotationWidthZeroBased);
                                    _annotationOpacity = calloutAnnotationInfo.Opacity;
                                    RaisePropertyChanged(() => AnnotationOpacity);
                                    RaisePropertyChanged(() => AnnotationOpacityText);
                                }
                                break;
                            case AnnotationType.TextBox:
                                TextboxAnnotationInfo textboxAnnotationInfo =
                                    _selectedAnnotationInfo.MoreInfoObject as TextboxAnnotationInfo;
                                if (textboxAnnotationInfo != null)
                                {
                                    UpdateSelectedAnnotationColor(textboxAnnotationInfo.FillColor);
                                    UpdateSelectedAnnotationBorderColor(textboxAnnotationInfo.LineColor);
                                    _annotationWidth = textboxAnnotationInfo.Thickness;
                                    RaisePropertyChanged(() => AnnotationWidth);
                                    RaisePropertyChanged(() => AnnotationWidthText);
                                    RaisePropertyChanged(() => AnnotationWidthZeroBased);
                                    _annotationOpacity = textboxAnnotationInfo.Opacity;
                                    RaisePropertyChanged(() => AnnotationOpacity);
                                    RaisePropertyChanged(() => AnnotationOpacityText);
                                }
                                break;
                            // Redaction, highlight, strikeout and underline share
                            // BlockAnnotationInfo and load colour only.
                            case AnnotationType.Redaction:
                            case AnnotationType.Highlight:
                            case AnnotationType.Strikeout:
                            case AnnotationType.Underline:
                                BlockAnnotationInfo rectHightLightAnnotationInfo =
                                    _selectedAnnotationInfo.MoreInfoObject as BlockAnnotationInfo;
                                if (rectHightLightAnnotationInfo != null)
                                {
                                    UpdateSelectedAnnotationColor(rectHightLightAnnotationInfo.Color);
                                    // In text mode a block annotation that has a text position is
                                    // also selected on the current page;
                                    // ReleaseTextViewSelectingCommand clears this page selection
                                    // again.
                                    if (Mode == DocumentViewMode.Text && rectHightLightAnnotationInfo.hasTextPos)
                                    {
                                        CurrentPage.SelectedAnnotationInfo = _selectedAnnotationInfo;
                                    }
                                }
                                break;
                            // Any other type has no editable values here, so every open edit panel
                            // is closed.
                            default:
                                if (ShouldShowEditWidth)
                                {
                                    ExitWidthEditCommand.Execute(null);
                                }

                                if (ShouldShowEditOpacity)
                                {
                                    ExitOpacityEditCommand.Execute(null);
                                }

                                if (ShouldShowEditColor)
                                {
                                    ExitColorEditCommand.Execute(null);
                                }

                                if (ShouldShowEditBorderColor)
                                {
                                    ExitBorderColorEditCommand.Execute(null);
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each read of this property builds a new command; running it just assigns
        /// SelectedAnnotationInfo, so passing null clears the selection.
        /// </summary>
        public ICommand SelectAnnotationCommand
        {
            get
            {
                return new MvxCommand<AnnotationInfo>(annotation =>
                {
                    SelectedAnnotationInfo = annotation;
                });
            }
        }

        /// <summary>
        /// Runs PushChangedAnnotation on the moved annotation; the command is async void, so the
        /// lock request and any revert finish after Execute has returned.
        /// </summary>
        public ICommand MoveAnnotationCommand
        {
            get
            {
                return new MvxCommand<AnnotationInfo>(async annotation =>
                {
                    await PushChangedAnnotation(annotation);
                });
            }
        }

        /// <summary>
        /// Set IsReleasing to true to release resources. Otherwise resources are reserved.
        /// </summary>
        public ICommand ReleaseTextViewSelectingCommand
        {
            get
            {
                // Only a true argument clears both the view model's and the current page's
                // selection; false leaves everything as it is.
                return new MvxCommand<bool>(isReleasing =>
                {
                    if (isReleasing)
                    {
                        SelectedAnnotationInfo = null;
                        CurrentPage.SelectedAnnotationInfo = null;
                    }
                });
            }
        }

        /// <summary>
        /// True only when annotating is allowed, the user settings support editing annotations, the
        /// entry can be annotated, the document is not read-only, the mode allows it and
        /// VersionNumber is 0; for example, text mode with text-mode creation unsupported, or
        /// VersionNumber 2, yields false.
        /// </summary>
        public bool CanModifyAnnotation
        {
            get
            {
                if (CanAnnotation && Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportEditAnnotations && _document.Entry.CanAnnotate
                    && !IsReadonly)
                {
                    // Image mode always passes this check; text mode passes only with the extra
                    // setting, and any other mode fails.
                    if (Mode == DocumentViewMode.Image || (Mode == DocumentViewMode.Text && Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportCreateTextModeAnnotation) )
                    {
                        return _document.VersionNumber == 0;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True when annotating is allowed in image mode but CanModifyAnnotation is false, for
        /// example because VersionNumber is not 0.
        /// </summary>
        public bool CanShowFallbackAnnotationList
        {
            get
            {
                return !CanModifyAnnotation && CanAnnotation && Mode == DocumentViewMode.Image;
            }
        }

        /// <summary>
        /// Handler for the document's annotation refresh event; arguments of any other type are
        /// ignored.
        /// </summary>
        private void OnDocumentAnnotationRefreshed(object sender, EventArgs e)
        {
            DocumentAnnotationRefreshedEventArgs annotationEventArgs = e as DocumentAnnotationRefreshedEventArgs;

            if (annotationEventArgs == null)
            {
                return;
            }

            // Only the AnnotationList case is handled; other refresh kinds fall through the switch
            // and do nothing.
            switch (annotationEventArgs.RefreshedObject)
            {
                case DocumentAnnotationRefreshedEventArgs.RefreshedObjectType.AnnotationList:
                    {
                        // The selected object may no longer belong to the reloaded list, so the
                        // selection is cleared and the burn-on state is re-evaluated.
                        SelectedAnnotationInfo = null;
                        RaisePropertyChanged(() => ShouldBurnOnAnnotation);
                        // An active annotation mode, such as TextViewEdit, is put back to Edit,
                        // while None stays None.
                        if (CurrentAnnotationMode != AnnotationMode.None)
                        {
                            CurrentAnnotationMode = AnnotationMode.Edit;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Resolves to true at once when the lock has already been taken; otherwise it asks
        /// Entry.LockEntry, and the task completes only when that callback runs.
        /// </summary>
        public Task<bool> EnsureSafeToEditAnnotation()
        {
            var taskCompleteSource = new TaskCompletionSource<bool>();
            if (_safeToEditAnnotation)
            {
                taskCompleteSource.SetResult(true);
            }
            else
            {
                // The lock outcome is cached in _safeToEditAnnotation, so later edits skip the
                // request until UnlockEntry resets it.
                Entry.LockEntry((success) =>
                {
                    if (!success)
                    {
                        // this should only happen if the user logs in with another user somewhere else
                        // while he starts to edit this annotation
                        Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(Resources.Strings.MSG_ENTRY_LOCKED, null);
                    }
                    _safeToEditAnnotation = success;
                    // The task is completed before IsEntryLocked is set, so code continuing after
                    // an await may still read the old IsEntryLocked value.
                    taskCompleteSource.SetResult(success);
                    if (success)
                    {
                        IsEntryLocked = true;
                        RaisePropertyChanged(() => IsEntryLocked);
                    }
                }, false);
            }
            return taskCompleteSource.Task;
        }

        /// <summary>
        /// This will be true if EnsureSafeToEditAnnotation is successful.
        /// </summary>
        public bool IsEntryLocked { get; set; }

        /// <summary>
        /// Local state is cleared right after the unlock request is made, not when the callback
        /// reports its result, so the next edit calls LockEntry again.
        /// </summary>
        public void UnlockEntry(Action<bool> callback = null)
        {
            Entry.UnLockEntry(callback, null);
            _safeToEditAnnotation = false;
            IsEntryLocked = false;
            RaisePropertyChanged(() => IsEntryLocked);
        }

        /// <summary>
        /// Records a change that is already applied to the annotation; the return value tells
        /// whether the entry lock was obtained.
        /// </summary>
        public async Task<bool> PushChangedAnnotation (AnnotationInfo info)
        {
            // The change is pushed before the lock is requested, so a refused lock still leaves
            // this entry on the undo stack when RevertChanges runs.
            _undoStack.Push(info);
            // A new change makes redo history invalid; Distinct is used because the same
            // AnnotationInfo can sit on the redo stack more than once, and its own redo stack only
            // needs clearing once.
            foreach (AnnotationInfo item in _redoStack.Distinct())
            {
                item.ClearRedoStack();
            }
            
            _redoStack.Clear();
            bool isSafe = await EnsureSafeToEditAnnotation();
            // If the lock is refused, RevertChanges is run; CanUndo and CanRedo are notified in
            // both outcomes.
            if (!isSafe)
            {
                RevertChanges();
            }

            RaisePropertyChanged(() => CanUndo);
            RaisePropertyChanged(() => CanRedo);

            return isSafe;
        }

        /// <summary>
        /// Undo and redo availability is simply whether the matching stack is non-empty; both are
        /// re-notified after every push or pop.
        /// </summary>
        public bool CanUndo
        {
            get
            {
                return _undoStack.Count > 0;
            }
        }

        public string UndoText => Strings.UI_UNDO;

        /// <summary>
        /// The annotation records its own history; this command only decides document membership
        /// and keeps the two stacks in step.
        /// </summary>
        public ICommand UndoCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    if (!CanUndo)
                    {
                        return;
                    }

                    AnnotationInfo info = _undoStack.Pop();
                    // Undoing a removal puts the annotation back into the document before
                    // info.Undo() restores its state.
                    if (info.IsTopUndoOperationRemove)
                    {
                        _document.AddAnnotationInfo (info); 
                    } 
                    else if (info.IsTopUndoOperationCreate)
                    {
                        // Undoing a creation takes the annotation out of the document, and drops
                        // the selection if it pointed at it so no panel edits a removed
                        // annotation.
                        _document.RemoveAnnotationInfo (info);
                        if (SelectedAnnotationInfo == info)
                        {
                            SelectedAnnotationInfo = null;
                        }
                    }

                    info.Undo();
                    // Example: after creating annotation A the stacks are undo [A], redo []; undo
                    // gives undo [], redo [A]; a redo then sees IsTopRedoOperationCreate and adds
                    // A to the document again.
                    _redoStack.Push(info);

                    RaisePropertyChanged(() => CanUndo);
                    RaisePropertyChanged(() => CanRedo);

                    // Only panels that are open are refreshed, so they show the values restored by
                    // Undo.
                    if (ShouldShowEditColor)
                    {
                        UpdateSelectedAnnotationColor();
                    }
                    if (ShouldShowEditBorderColor)
                    {
                        UpdateSelectedAnnotationBorderColor();
                    }
                    if (ShouldShowEditWidth)
                    {
                        UpdateSelectedAnnotationWidth();
                    }
                    if (ShouldShowEditOpacity)
                    {
                        UpdateSelectedAnnotationOpacity();
                    }
                });
            }
        }

        public bool CanRedo
        {
            get
            {
                return _redoStack.Count > 0;
            }
        }

        public string RedoText => Strings.UI_REDO;

        /// <summary>
        /// Mirrors UndoCommand: a redone removal takes the annotation out of the document and drops
        /// it from the selection, a redone creation adds it back, and the entry then moves to the
        /// undo stack.
        /// </summary>
        public ICommand RedoCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    if (!CanRedo)
                    {
                        return;
                    }

                    AnnotationInfo info = _redoStack.Pop();
                    if (info.IsTopRedoOperationRemove)
                    {
                        _document.RemoveAnnotationInfo(info);
                        if (SelectedAnnotationInfo == info)
                        {
                            SelectedAnnotationInfo = null;
                        }
                    }
                    else if (info.IsTopRedoOperationCreate)
                    {
                        _document.AddAnnotationInfo(info);
                    }

                    info.Redo();
                    _undoStack.Push(info);

                    RaisePropertyChanged(() => CanUndo);
                    RaisePropertyChanged(() => CanRedo);

                    if (ShouldShowEditColor)
                    {
                        UpdateSelectedAnnotationColor();
                    }
                    if (ShouldShowEditBorderColor)
                    {
                        UpdateSelectedAnnotationBorderColor();
                    }
                    if (ShouldShowEditWidth)
                    {
                        UpdateSelectedAnnotationWidth();
                    }
                    if (ShouldShowEditOpacity)
                    {
                        UpdateSelectedAnnotationOpacity();
                    }
                });
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// The implementation is chosen when the property is read, so a binding that reads it
        /// before TextEdit mode is entered keeps the annotation save even after the mode changes.
        /// </summary>
        public ICommand SaveAnnotationsCommand
        {
            get
            {
                if (CurrentAnnotationMode == AnnotationMode.TextEdit)
                {
                    return
                        new MvxCommand(SaveTextAsync);
                }
                return
                    new MvxCommand(async () =>
                    {
                        await SaveAnnotations();
                    });
            }
        }
        #endregion

        #region Command implementations
        /// <summary>
        /// Saves edited page text; async void, so callers cannot await it and an exception here is
        /// not returned to the caller.
        /// </summary>
        public async void SaveTextAsync()
        {

            // Leaving annotation mode first ends text editing before the request is sent.
            CurrentAnnotationMode = AnnotationMode.None;
            // The returned token is the only handle for closing this dialog, and each path below
            // closes it.
            string dialogToken = ShowProgressDialog("", "", null, true);
            // The request carries the current page's id and its ModifiedPageText for this
            // document.
            SetTextByDocIdAndPageIdWS ws = new SetTextByDocIdAndPageIdWS
            {
                RequestData = new SetTextByDocIdAndPageIdRequest()
                {
                    docID = DocumentId,
                    version = 0,
                    pagenum = 1,
                    strPageId = CurrentPage.Page.PageId.ToString(),
                    newText = CurrentPage.ModifiedPageText
                }
            };
            // SendAsync yields HasError: when the service reports failure, only the progress
            // dialog is closed and the method returns here.
            bool isSet = await ws.SendAsync();
            // A true result only closes the dialog: the entry stays locked and ClearChanges is not
            // called.
            if (isSet)
            {
                CloseDialog(dialogToken);
                return;
            }
            // Runs after the unlock request; the progress dialog closes only when the annotation
            // refresh completes, and the success flag is not checked.
            Action<bool> unlockCallback = (bool success) =>
            {
                this.Document.RefreshDocumentAnnotation(()=>{
                    CloseDialog(dialogToken);
                });
                // Other view models listening on the messenger are told to reload version history
                // for this document.
                Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish<RefreshVersionHistoryMessage>(new RefreshVersionHistoryMessage(this)
                {
                    DocumentId = DocumentId
                });

                // Properties are always refetched; versions are added only for versioned entities
                // on a service at IsWSVersion1030AndUp.
                MetadataFlags flags = MetadataFlags.FETCH_PROPERTIES;
                if (Entry.Entity.IsVersioned && Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1030AndUp)
                {
                    flags |= MetadataFlags.FETCH_VERSIONS;
                }
                _document.Metadata.UpdateEntryMetadata(flags);

                CurrentAnnotationMode = DocumentViewModel.AnnotationMode.None;
            };
            // The unlock also resets _safeToEditAnnotation and IsEntryLocked right away, so the
            // next edit asks for a new lock.
            UnlockEntry(unlockCallback);
            // ClearChanges runs right after the unlock request, without waiting for the refresh
            // callback.
            ClearChanges();
        }
        #endregion
    }
}
