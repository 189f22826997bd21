/*
 * Saves, undoes and reverts annotation edits for the document view, and helps place annotations in
 * z-order. During editing, each touched AnnotationInfo is pushed onto _undoStack. SaveAnnotations
 * groups the stack's change records by page, can first ask a web service for text start/end
 * positions of new block annotations, and then sends all pages in one save request. On success the
 * stacks are cleared, and metadata is refreshed once the entry is unlocked. The undo paths prompt
 * only when something changed, and complete a task with true when the view returns to
 * AnnotationMode.None, or with false when the prompt is canceled.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Windows.Input;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Network.Document;
using Obnevio.Mobile.Core.Network.Metadata;
using Obnevio.Mobile.Core.Network.Annotation;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Resources;

namespace Obnevio.Mobile.Core.ViewModel.Document
{
    /// <summary>
    /// ViewModel to handle Document View logic.
    /// </summary>
    public partial class DocumentViewModel : ContentViewModel
    {
        #region Save Annotation
        /// <summary>
        /// Returns true once the save request succeeds and the unlock has been started, and false
        /// if either web request takes its failure branch. On both false paths the progress dialog
        /// is closed and the undo stack is kept.
        /// </summary>
        public async Task<bool> SaveAnnotations()
        {
            // A freehand stroke still being drawn is hidden and saved before the mode is switched
            // to Edit, so it can be part of what is collected below.
            if (CurrentAnnotationMode == AnnotationMode.FreehandCreate)
            {
                _currentPage.ShowPlayground = false;
                _currentPage.SavePlayground();
            }

            SelectedAnnotationInfo = null;
            CurrentAnnotationMode = AnnotationMode.Edit;
            // The returned token must reach CloseDialog on every exit path: directly on the two
            // failure paths, or from the refresh callback after a successful save.
            string dialogToken = ShowProgressDialog("", "", null, true);

            // Keyed by 1-based page number, so that one AnnotationChanges entry per page goes into
            // the save request.
            Dictionary<int, AnnotationChanges> changes = new Dictionary<int, AnnotationChanges>();
            // Get block annotations that has no text selector, retrieve start pos and end pos first.
            List<AnnotationInfo> blocksNeedsTextPos = new List<AnnotationInfo>();

            // The same annotation can be pushed several times; Distinct keeps its ChangeInfos from
            // being added more than once.
            foreach (AnnotationInfo annInfo in _undoStack.Distinct())
            {
                // Skips only annotations that are both new and deleted, since they were created
                // and removed again before any save.
                if (!annInfo.IsNew || !annInfo.IsDeleted)
                {
                    AnnotationChangeInfo[] infos = annInfo.ChangeInfos;
                    if (infos != null && infos.Length > 0)
                    {
                        // The page group is created on first use. Page is 1-based, so page 3 reads
                        // Pages[2].
                        if (!changes.ContainsKey(annInfo.Page))
                        {

                            changes[annInfo.Page] = new AnnotationChanges()
                            {
                                AnnDocID = DocumentId.ToString(),
                                AnnPageID = Pages[annInfo.Page - 1].Page.PageId,
                                AnnRepository = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName,
                                AnnChanges = new List<AnnotationChangeInfo>()
                            };
                        }
                        changes[annInfo.Page].AnnChanges.AddRange(infos);
                    }
                    // A block is queued for a position lookup only if its page has a change group,
                    // which is why the code below can index changes[annInfo.Page] without a check.
                    if (changes.ContainsKey(annInfo.Page) && changes[annInfo.Page].AnnChanges != null)
                    {
                        if (annInfo.IsNew && annInfo.MoreInfoObject is BlockAnnotationInfo && !((BlockAnnotationInfo)annInfo.MoreInfoObject).hasTextPos)
                        {

                            blocksNeedsTextPos.Add(annInfo);
                        }
                    }
                }
            }

            // If the create-text-mode add-on setting is off, no position lookup is sent and the
            // block annotations are saved as they are.
            if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportCreateTextModeAnnotation)
            {
                // only for 10.3 set start/end pos on view
                blocksNeedsTextPos.Clear();
            }

            // Builds one request per queued block, using only the block's first rectangle as the
            // area to resolve into text positions.
            var rects = new AnnotationRequest[blocksNeedsTextPos.Count];
            for (var i = 0; i < blocksNeedsTextPos.Count; i++)
            {

                var block = blocksNeedsTextPos[i].MoreInfoObject as BlockAnnotationInfo;
                rects[i] = new AnnotationRequest
                {
                    docID = DocumentId,
                    pagenum = blocksNeedsTextPos[i].Page,
                    top = block.Rectangles[0].Top,
                    left = block.Rectangles[0].Left,
                    right = block.Rectangles[0].Right,
                    bottom = block.Rectangles[0].Bottom
                };
            }

            if (blocksNeedsTextPos.Count > 0)
            {
                GetStartEndPosListWS wsObj = new GetStartEndPosListWS()
                {
                    RequestData = new GetStartEndPosListRequest()
                    {
                        annotationrequests = rects
                    }
                };
                // A false return from SendAsync leads to reading ResponseData and adding the
                // positions; any other result ends the save without sending anything.
                if ((await wsObj.SendAsync()) == false)
                {
                    //Using coordinates to get Start AND End position. 
                    List<BlockAnnotationInfo> rangeInfos = wsObj.ResponseData;

                    // Responses are paired with queued blocks by index, so the service must answer
                    // in request order and with no more entries than were sent.
                    for (var i = 0; i < rangeInfos.Count; i++)
                    {
                        AnnotationInfo annInfo = blocksNeedsTextPos[i];
                        BlockAnnotationInfo blockInfo = rangeInfos[i];
                        // A response without text positions adds nothing for that block.
                        if (blockInfo.hasTextPos)
                        {
                            // Encoded as "start;end", for example 120 and 245 give "120;245".
                            changes[annInfo.Page].AnnChanges.Add(new AnnotationChangeInfo
                            {
                                AnnID = annInfo.ID.ToString(),
                                AnnProperty = "TextSection",
                                AnnValue = blockInfo.textStartPos.ToString() + ";" + blockInfo.textEndPos.ToString()
                            });
                            if (blockInfo.Rectangles != null)
                            {
                                foreach (RectangleInfo rectInfo in blockInfo.Rectangles)
                                {
                                    // Each rectangle returned by the service is appended in
                                    // Top;Bottom;Left;Right order, which is not the order of the
                                    // fields in the request.
                                    changes[annInfo.Page].AnnChanges.Add(new AnnotationChangeInfo
                                    {
                                        AnnID = annInfo.ID.ToString(),
                                        AnnProperty = "AddRectangle",
                                        AnnValue = rectInfo.Top.ToString() + ";" + rectInfo.Bottom.ToString() + ";" + rectInfo.Left.ToString() + ";" + rectInfo.Right.ToString()
                                    });
                                }
                            }
                        }
                    }
                }
                else
                {
                    //cancels everything and renders doc to original state is not supported.
                    CloseDialog(dialogToken);
                    return false;
                }
            }

            // One request carries every page's changes in annchanges, while pageNum and pageId
            // name only the current page.
            SaveAnnotationsWS wsSave = new SaveAnnotationsWS()
            {
                RequestData = new SaveAnnotationRequest()
                {
                    repository = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName,
                    documentId = DocumentId,
                    versionNum = 0,
                    pageNum = 1,
                    pageId = CurrentPage.Page.PageId.ToString(),
                    annchanges = changes.Values.ToArray()
                }
            };

            // As with the position lookup, a false return from SendAsync is handled as the
            // successful save.
            if ((await wsSave.SendAsync()) == false)
            {
                // Runs after UnlockEntry finishes. It reloads the annotations and closes the
                // progress dialog when that finishes. It asks listeners to refresh version
                // history, and updates entry metadata, adding versions only for versioned entries
                // on services that report 10.3 or later.
                Action<bool> callback = (success) =>
                {
                    Document.RefreshDocumentAnnotation(() => CloseDialog(dialogToken));
                    Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new RefreshVersionHistoryMessage(this) { DocumentId = DocumentId });
                    MetadataFlags metadataFlags = MetadataFlags.FETCH_PROPERTIES;
                    if (Entry.Entity.IsVersioned && Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1030AndUp)
                    {
                        metadataFlags |= MetadataFlags.FETCH_VERSIONS;
                    }
                    _document.Metadata.UpdateEntryMetadata(metadataFlags);
                    CurrentAnnotationMode = AnnotationMode.None;

                };
                UnlockEntry(callback);
                // Clears the stacks right away, without waiting for the unlock callback, so
                // HasAnnotationChanges is false as soon as this method returns true.
                ClearChanges();
                return true;
            }
            else
            {
                CloseDialog(dialogToken);
                return false;
            }
        }

        #endregion Save Annotation

        #region Undo and ClearAnnotationUI


        /// <summary>
        /// Undoes changes made to the annotations.
        /// </summary>
        public ICommand UndoAnnotationChangesCommand
        {
            // A new command is built on each read. The task it starts is discarded, so the prompt
            // result is not observed here.
            get
            {
                return new MvxCommand(() =>
                {
                    // In text-edit mode the text undo path is used instead of the annotation one.
                    if (CurrentAnnotationMode != AnnotationMode.TextEdit)
                    {
                        _ = UndoAnnotationChanges();
                    }
                    else
                    {
                        _ = UndoTextChanged();
                    }
                });
            }
        }

        /// <summary>
        /// True while at least one annotation change is on the undo stack, even one that was undone
        /// and is now on the redo stack only if it is still in _undoStack.
        /// </summary>
        public bool HasAnnotationChanges
        {
            get
            {
                return _undoStack.Count > 0;
            }
        }


        /// <summary>
        /// Undoes any text changes if any.
        /// </summary>
        /// <returns>True if undo process is started, false if the undo was canceled.</returns>
        public Task<bool> UndoTextChanged()
        {
            // The task finishes only when backaction runs (true) or the prompt is canceled
            // (false), so callers can await the user's answer.
            TaskCompletionSource<bool> taskResource = new TaskCompletionSource<bool>();

            // Shared exit: unlocks the entry, returns to AnnotationMode.None on the main thread if
            // needed, and completes the task with true.
            Action backaction = () =>
            {
                UnlockEntry();
                if (CurrentAnnotationMode != AnnotationMode.None)
                {
                    InvokeOnMainThread(() =>
                    {
                        CurrentAnnotationMode = AnnotationMode.None;
                    }, true);
                }
                taskResource.SetResult(true);
            };

            //Going back to document view with no changes.
            if (!CurrentPage.HasTextChanged)
            {
                backaction.Invoke();
                return taskResource.Task;
            }
            //prompt if changes are made
            MessageDialogViewModel vm = new MessageDialogViewModel()
            {
                Title = Strings.UI_CANCEL,
                Message = Strings.MSG_METADATA_CANCEL,

            };
            // If the user confirms, the page's text-change and editable flags are reset before
            // leaving, so the edited text is not kept as pending.
            DialogViewPresenter.ShowDialog(vm, new Action<MessageDialogResult>((result) =>
            {
                if (result.IsCanceled)
                {
                    taskResource.SetResult(false);
                    return;
                }
                InvokeOnMainThread(() =>
                {
                    CurrentPage.HasTextChanged = false;
                    CurrentPage.IsTextEditable = false;
                    backaction.Invoke();
                }, true);
            }));
            return taskResource.Task;
        }

        /// <summary>
        /// Undoes any annotation changes if any.
        /// </summary>
        /// <returns>True if undo process is started, false if the undo was canceled.</returns>
        public Task<bool> UndoAnnotationChanges()
        {
            // Same prompt-and-complete pattern as UndoTextChanged, but it checks the undo stack
            // and reverts annotation changes.
            TaskCompletionSource<bool> taskResource = new TaskCompletionSource<bool>();

            // Besides unlocking, it clears the selection and any freehand playground before the
            // mode is set to None.
            Action backaction = () =>
            {
                UnlockEntry();
                if (CurrentAnnotationMode != AnnotationMode.None)
                {
                    InvokeOnMainThread(() =>
                    {
                        ClearAnnotationUI();
                        CurrentAnnotationMode = AnnotationMode.None;
                    }, true);
                }
                taskResource.SetResult(true);
            };

            //Going back to document view with no changes.
            if (!HasAnnotationChanges)
            {
                backaction.Invoke();
                return taskResource.Task;
            }
            //prompt if changes are made
            MessageDialogViewModel vm = new MessageDialogViewModel()
            {
                Title = Strings.UI_CANCEL,
                Message = Strings.MSG_METADATA_CANCEL,

            };
            DialogViewPresenter.ShowDialog(vm, new Action<MessageDialogResult>((result) =>
            {
                if (result.IsCanceled)
                {
                    taskResource.SetResult(false);
                    return;
                }
                // Changes are reverted before backaction, so ClearAnnotationUI and the mode change
                // see the restored annotations.
                InvokeOnMainThread(() =>
                {
                    RevertChanges();
                    backaction.Invoke();
                }, true);
            }));
            return taskResource.Task;
        }

        /// <summary>
        /// Clears all undo/redo changes while leaving other annotation changes as is.
        /// </summary>
        private void ClearChanges()
        {
            // Each annotation's change records are cleared after a save while its current values
            // are kept, and CanUndo/CanRedo are re-raised because both stacks are emptied.
            InvokeOnMainThread(() =>
            {
                foreach (AnnotationInfo annInfo in _undoStack.Distinct())
                {
                    annInfo.ClearChanges();
                }
                _undoStack.Clear();
                _redoStack.Clear();
                RaisePropertyChanged(() => CanUndo);
                RaisePropertyChanged(() => CanRedo);
            },true);

        }

        /// <summary>
        /// Reverts all changes made while editing annotations.
        /// </summary>
        private void RevertChanges()
        {
            // New and not deleted: the annotation is removed. Existing and deleted: it is added
            // back. New and deleted: it is not in the document, so it is not re-added; only
            // RevertAll runs.
            foreach (AnnotationInfo annInfo in _undoStack.Distinct())
            {
                if (annInfo != null)
                {
                    if (annInfo.IsNew && !annInfo.IsDeleted)
                    {
                        // new annotation that was added; remove it
                        _document.RemoveAnnotationInfo(annInfo);
                    }
                    else if (!annInfo.IsNew && annInfo.IsDeleted)
                    {
                        // existing annotation that was deleted; add it back
                        _document.AddAnnotationInfo(annInfo);
                    }
                    // Runs for every annotation on the stack, so property edits on existing
                    // annotations are undone as well.
                    annInfo.RevertAll();
                }
            }
            _undoStack.Clear();
            _redoStack.Clear();
            RaisePropertyChanged(() => CanUndo);
            RaisePropertyChanged(() => CanRedo);
            // The editor fields hold their own copies (such as _annotationWidth), so after the
            // revert they are reloaded from the selected annotation's stored values.
            if (SelectedAnnotationInfo != null)
            {
                // revert properties back to what's stored in annotaiton info to prevent
                // the properties viewers from persisting the current values
                if (ShouldShowEditWidth)
                {
                    // Width is read from the type-specific info object. Stamp and Bitmap have no
                    // thickness and leave the width unchanged.
                    switch (SelectedAnnotationInfo.Type)
                    {
                        case AnnotationType.Polyline:
                        case AnnotationType.FreeHand:
                            int vanThickness = (SelectedAnnotationInfo.MoreInfoObject as VectorAnnotationInfo).Thickness;
                            _annotationWidth = vanThickness;
                            RaisePropertyChanged(() => AnnotationWidth);
                            RaisePropertyChanged(() => AnnotationWidthText);
                            RaisePropertyChanged(() => AnnotationWidthZeroBased);
                            break;
                        case AnnotationType.Line:
                            int lanThickness = (SelectedAnnotationInfo.MoreInfoObject as LineAnnotationInfo).Thickness;
                            _annotationWidth = lanThickness;
                            RaisePropertyChanged(() => AnnotationWidth);
                            RaisePropertyChanged(() => AnnotationWidthText);
                            RaisePropertyChanged(() => AnnotationWidthZeroBased);
                            break;
                        case AnnotationType.Rectangle:
                            int ranThickness = (SelectedAnnotationInfo.MoreInfoObject as RectangleAnnotationInfo).Thickness;
                            _annotationWidth = ranThickness;
                            RaisePropertyChanged(() => AnnotationWidth);
                            RaisePropertyChanged(() => AnnotationWidthText);
                            RaisePropertyChanged(() => AnnotationWidthZeroBased);
                            break;
                        case AnnotationType.Stamp:
                        case AnnotationType.Bitmap:
                            break;
                        case AnnotationType.TextBox:
                            int tanThickness = (SelectedAnnotationInfo.MoreInfoObject as TextboxAnnotationInfo).Thickness;
                            _annotationWidth = tanThickness;
                            RaisePropertyChanged(() => AnnotationWidth);
                            RaisePropertyChanged(() => AnnotationWidthText);
                            RaisePropertyChanged(() => AnnotationWidthZeroBased);
                            break;
                        case AnnotationType.Callout:
                            int canThickness = (SelectedAnnotationInfo.MoreInfoObject as CalloutAnnotationInfo).Thickness;
                            _annotationWidth = canThickness;
                            RaisePropertyChanged(() => AnnotationWidth);
                            RaisePropertyChanged(() => AnnotationWidthText);
                            RaisePropertyChanged(() => AnnotationWidthZeroBased);
                            break;
                    }
                    // When the width editor is shown, the method ends here and the color editors
                    // are not refreshed.
                    return;
                }
                if (ShouldShowEditColor)
                {
                    // Types not listed below leave color at 0, and that value is still passed to
                    // UpdateSelectedAnnotationColor.
                    int color = 0;
                    switch (SelectedAnnotationInfo.Type)
                    {
                        case AnnotationType.Polyline:
                        case AnnotationType.FreeHand:
                            color = (SelectedAnnotationInfo.MoreInfoObject as VectorAnnotationInfo).Color;
                            break;
                        case AnnotationType.Line:
                            color = (SelectedAnnotationInfo.MoreInfoObject as LineAnnotationInfo).Color;
                            break;
                        case AnnotationType.Stamp:
                            color = (SelectedAnnotationInfo.MoreInfoObject as StampAnnotationInfo).Color;
                            break;
                        case AnnotationType.Note:
                            color = (SelectedAnnotationInfo.MoreInfoObject as StickyNoteAnnotationInfo).Color;
                            break;
                        case AnnotationType.Rectangle:
                            // For Rectangle, TextBox and Callout the main color editor shows the
                            // fill color; their line color is handled in the border branch.
                            color = (SelectedAnnotationInfo.MoreInfoObject as RectangleAnnotationInfo).FillColor;
                            break;
                        case AnnotationType.TextBox:
                            color = (SelectedAnnotationInfo.MoreInfoObject as TextboxAnnotationInfo).FillColor;
                            break;
                        case AnnotationType.Callout:
                            color = (SelectedAnnotationInfo.MoreInfoObject as CalloutAnnotationInfo).FillColor;
                            break;
                        case AnnotationType.Highlight:
                        case AnnotationType.Redaction:
                        case AnnotationType.Strikeout:
                        case AnnotationType.Underline:
                            color = (SelectedAnnotationInfo.MoreInfoObject as BlockAnnotationInfo).Color;
                            break;
                    }
                    UpdateSelectedAnnotationColor(color);
                }
                else if (ShouldShowEditBorderColor)
                {
                    int color = 0;
                    switch (SelectedAnnotationInfo.Type)
                    {
                        case AnnotationType.Rectangle:
                            color = (SelectedAnnotationInfo.MoreInfoObject as RectangleAnnotationInfo).LineColor;
                            break;
                        case AnnotationType.TextBox:
                            color = (SelectedAnnotationInfo.MoreInfoObject as TextboxAnnotationInfo).LineColor;
                            break;
                        case AnnotationType.Callout:
                            color = (SelectedAnnotationInfo.MoreInfoObject as CalloutAnnotationInfo).LineColor;
                            break;
                        // For Polyline and Line the border editor is backed by FillColor, not by a
                        // LineColor field.
                        case AnnotationType.Polyline:
                            color = (SelectedAnnotationInfo.MoreInfoObject as VectorAnnotationInfo).FillColor;
                            break;
                        case AnnotationType.Line:
                            color = (SelectedAnnotationInfo.MoreInfoObject as LineAnnotationInfo).FillColor;
                            break;
                    }
                    UpdateSelectedAnnotationBorderColor(color);
                }
            }
        }

        #endregion Undo and Clear

        /// <summary>
        /// Clears all references to any selected annotations.
        /// </summary>
        private void ClearAnnotationUI()
        {
            // Clears the selection in every mode; the freehand playground is cleaned only while
            // freehand creation is active.
            SelectedAnnotationInfo = null;
            if (CurrentAnnotationMode == AnnotationMode.FreehandCreate)
            {
                CleanPlayGround();
            }
        }

        /// <summary>
        /// Only annotation changes count as unsaved data; pending text edits are not included.
        /// </summary>
        public override bool HasUnSavedData
        {
            get
            {
                return HasAnnotationChanges;
            }
        }

        /// <summary>
        /// Closes right away when there are no changes. Otherwise the user is asked, and a true
        /// result means the changes were reverted and closing can go ahead.
        /// </summary>
        public override async Task<bool> ConfirmToCloseAsync()
        {
            if (!HasUnSavedData)
            {
                return true;
            }
            else
            {
                return await UndoAnnotationChanges();
            }
        }

        #region Annotation Z Order

        /// <summary>
        /// Finds the annotation info with greatest ZOrder and returns it plus one.
        /// </summary>
        public int FindFrontZOrder(Model.BusinessLayer.Document.DocumentPage page)
        {
            // With ZOrders 2, 5 and 7 this returns 8; a null or empty list returns 0.
            if (page.AnnotationInfos != null && page.AnnotationInfos.Count > 0)
            {
                //get the max z order
                return page.AnnotationInfos.Max(info => info.ZOrder) + 1;
            }
            return 0;
        }

        /// <summary>
        /// Finds the annotation info with smallest ZOrder and returns it minus one.
        /// </summary>
        public int FindBackZOrder(Model.BusinessLayer.Document.DocumentPage page)
        {
            // With ZOrders 2, 5 and 7 this returns 1, which can be negative; a null or empty list
            // returns 0.
            if (page.AnnotationInfos != null && page.AnnotationInfos.Count > 0)
            {
                return page.AnnotationInfos.Min(info => info.ZOrder) - 1;
            }
            return 0;
        }

        #endregion

        /// <summary>
        /// Raise the EditAnnotationTextCommandEvent event to view.
        /// </summary>
        public ICommand EditAnnotationTextCommand
        {
            // A new command is built on each read and wraps EditAnnotationText.
            get { return new MvxCommand(EditAnnotationText); }
        }

    }
}
