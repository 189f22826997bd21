/*
 * Creates annotations on the current page of the document view model. Block annotations
 * (highlight, redaction, underline, strikeout) are either placed in a default rectangle or made to
 * cover a text selection, whose rectangles come back from the GetCoveredWordsByStartEndWS service.
 * Freehand annotations are built from the page's playground points, and the sticky note and stamp
 * commands open dialogs first. The block and freehand paths build an AnnotationInfo with the next
 * free per-page ID and the front z-order, add it to _document, call AddCreationChanges, select it
 * and push it with PushChangedAnnotation. A redaction made while the user settings have annotation
 * reasons waits for the reason picker before those last steps. The CurrentAnnotationMode setter
 * drives toolbar visibility, undo/redo state, colour lists and the freehand playground through
 * property-change notifications.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Annotation;
using Obnevio.Mobile.Core.Network.Document;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Listing;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Core.ViewModel.Document
{
    public partial class DocumentViewModel : ContentViewModel, IClipboardSource,
        IBaseEntryClipboardSource<EntryListing, Entry, EntryEntity>, IMvxViewModel<DocumentViewModelParameter>
    {
        ///<summary>
        /// Create a block annotation of zero length (highlight, redaction, underline, strikeout) at an index.
        ///</summary>
        public async Task CreateBlockEntryAsync(int index)
        {
            // The index follows the item order of NewBlockCommand's picker: 0 highlight, 1
            // strikeout, 2 underline, 3 redaction. Any other index matches no case and stays
            // Highlight.
            AnnotationType type = AnnotationType.Highlight;
            switch (index)
            {
                case 0:
                    // default highlight
                    break;
                case 3:
                    // redaction
                    type = AnnotationType.Redaction;
                    break;
                case 1:
                    // strikeout
                    type = AnnotationType.Strikeout;
                    break;
                case 2:
                    // underline
                    type = AnnotationType.Underline;
                    break;
            }

            // One UTC timestamp feeds Created and every LastModified field, so they agree exactly.
            DateTime dateTimeNow = DateTime.UtcNow;
            
            // A 100x50 box is sized and placed as if it were a stamp. For example, on an unrotated
            // 800x1000 page it grows to scale 2, giving x 200, y 250, width 200 and height 100.
            // The rectangle below turns x, y, width and height into left, top, right and bottom,
            // truncated to int: (200, 250, 400, 350).
            float[] arr_pos = NewPosForStamp(this.CurrentPage.Page, 100, 50);

            // The page number is 1-based. Highlights get colour 65535 and every other type gets 0.
            // The text position is off, because this block is not tied to a text selection.
            AnnotationInfo newBlock = new AnnotationInfo()
            {
                Page = this.CurrentPageNum + 1,
                ID = FindNextAvailableID(),
                Type = type,
                Comment = string.Empty,
                CreatorName = Mvx.IoCProvider.Resolve<IUserSettingsManager>().Username,
                IsCreator = true,
                Created = dateTimeNow,
                LastModified = dateTimeNow.ToString("g"),
                LastModifiedDateTime = dateTimeNow,
                LastModifiedTicks = dateTimeNow.Ticks,
                PageID = _currentPage.Page.PageId.ToString(),
                Protected = false,
                MoreInfo = null,
                MoreInfoObject = new BlockAnnotationInfo()
                {
                    hasRectangles = true,
                    Rectangles = new RectangleInfo[] {
                        new RectangleInfo((int)arr_pos [0], (int)arr_pos [1], (int)(arr_pos [0] + arr_pos [2]), (int)(arr_pos [1] + arr_pos [3])) },
                    Color = type == AnnotationType.Highlight ? 65535 /* yellow */ : 0 /* black */,
                    hasTextPos = false,
                    Direction = 0
                },
                UserCanChange = true,
                ZOrder = FindFrontZOrder(this.CurrentPage.Page),
                IsNew = true,
                DocumentId = this.DocumentId
            };

            // The annotation is in _document from this point on, even while the redaction reason
            // dialog below is still open and nothing has been pushed.
            _document.AddAnnotationInfo(newBlock);

            // The reason picker is used only for redactions, and only when the user settings
            // report that annotation reasons exist.
            bool redact = type == AnnotationType.Redaction;
            bool hasAnnotationReasons = Mvx.IoCProvider.Resolve<IUserSettingsManager>().HasAnnotationReasons;
            if (redact && hasAnnotationReasons)
            {
                // has annotation reasons, don't push until completed
                List<ListPickerDialogItem> items = new List<ListPickerDialogItem>(Mvx.IoCProvider.Resolve<IUserSettingsManager>().AnnotationReasons.Select(
                    reason => new ListPickerDialogItem { ItemId = reason.AnnotationReasonId, ItemText = reason.AnnotationReason }));
                // A "no reason" entry with ID 0 is put first. Picking it stores reason ID 0 and an
                // empty AnnotationReason string.
                items.Insert(0, new ListPickerDialogItem { ItemId = 0, ItemText = Strings.UI_ANNOTATION_NO_REASON });
                // With ShowCancel and CanCancelFromOutside both false, the dialog offers no cancel
                // button and no dismissal from outside. The IsCanceled check in the callback still
                // guards the push.
                var viewModel = new TextListPickerDialogViewModel
                {
                    Title = string.Format(Strings.UI_CHOOSE_REDACTION_REASON),
                    Items = items,
                    ShowCancel = false,
                    CanCancelFromOutside = false
                };
                // ShowDialog returns before the user chooses. In this branch, awaiting
                // CreateBlockEntryAsync therefore does not wait for the push; it happens later
                // inside the callback.
                DialogViewPresenter.ShowDialog(viewModel, async (ListPickerDialogResult<ListPickerDialogItem> result) =>
                {
                    if (!result.IsCanceled)
                    {
                        newBlock.AnnotationReasonID = result.SelectedItem.ItemId;
                        newBlock.AnnotationReason = result.SelectedItem.ItemId == 0 ? "" : result.SelectedItem.ItemText;
                        newBlock.AddCreationChanges(); // need to update after setting reason
                        // The annotation is selected before the push, and the push receives that
                        // same selected object.
                        SelectedAnnotationInfo = newBlock;
                        await PushChangedAnnotation(SelectedAnnotationInfo);
                    }
                });
            }
            else
            {
                // Non-redactions, and redactions when no reasons are configured, record their
                // changes and push at once.
                newBlock.AddCreationChanges();
                SelectedAnnotationInfo = newBlock;
                await PushChangedAnnotation(SelectedAnnotationInfo);
            }
        }

        /// <summary>
        /// Create a text block annotation (highlight, redaction, underline, strikeout) using selection within a text view.
        /// </summary>
        /// <param name="info">The type (highlight, redaction, underline, strikeout), text start position, end position, and text color.</param>
        ///
        /// <precondition> Selection positions (this.CurrentPage.TextViewSelectionStartPos and this.CurrentPage.TextViewSelectionEndPos) must be set before calling this method.
        /// If TextViewSelectionStartPos is the same as TextViewSelectionEndPos, meaning there is no text selected, the server won't return any rectangles.
        /// Also, it rarely but does happen when they are the same. </precondition>
        public void CreateBlockEntry(TextViewNewBlockInfo info)
        {
            // Equal start and end positions mean nothing is selected. A message is shown and the
            // method returns before any annotation is built or any service call is made.
            if (CurrentPage.TextViewSelectionStartPos - CurrentPage.TextViewSelectionEndPos == 0)
            {
                Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog<MessageDialogResult>(new MessageDialogViewModel { Message = Strings.MSG_DOCUMENT_TEXT_ANNOTATION_NEED_SELECTION, ShowCancel = false, ShowTitle = false }, null);
                return;
            }
            // Maps the view's BlockType onto AnnotationType. An unmatched value stays Highlight.
            AnnotationType type = AnnotationType.Highlight;
            switch (info.Type)
            {
                case BlockType.Highlight:
                    // highlight
                    break;
                case BlockType.Redaction:
                    type = AnnotationType.Redaction;
                    break;
                case BlockType.Strikeout:
                    type = AnnotationType.Strikeout;
                    break;
                case BlockType.Underline:
                    type = AnnotationType.Underline;
                    break;
            }

            DateTime dateTimeNow = DateTime.UtcNow;

            // The request takes the entry ID, the 1-based page number and the selection range with
            // the end reduced by one. For example, a selection from 10 to 15 asks for positions 10
            // to 14. The same reduced end is stored below as textEndPos.
            var service = new GetCoveredWordsByStartEndWS() 
            { 
                RequestData = new GetCoveredWordsByStartEndRequest
                {
                    docID = Entry.Entity.EntryID,
                    pagenum = this._currentPage.Page.PageNum + 1, 
                    startPos = this.CurrentPage.TextViewSelectionStartPos,
                    endPos = this.CurrentPage.TextViewSelectionEndPos - 1
                }                    
            };

            // Rectangles are left unset here, although hasRectangles is true. The service callback
            // fills them in. The colour comes from the caller's info.
            AnnotationInfo newBlock = new AnnotationInfo()
            {
                Page = this.CurrentPageNum + 1,
                ID = FindNextAvailableID(),
                Type = type,
                Comment = string.Empty,
                CreatorName = Mvx.IoCProvider.Resolve<IUserSettingsManager>().Username,
                IsCreator = true,
                Created = dateTimeNow,
                LastModified = dateTimeNow.ToString("g"),
                LastModifiedDateTime = dateTimeNow,
                LastModifiedTicks = dateTimeNow.Ticks,
                PageID = this._currentPage.Page.PageId.ToString(),
                Protected = false,
                MoreInfo = null,
                MoreInfoObject = new BlockAnnotationInfo()
                {
                    hasRectangles = true,
                    Color = info.Color,
                    hasTextPos = true,
                    textEndPos = this.CurrentPage.TextViewSelectionEndPos - 1,
                    textStartPos = this.CurrentPage.TextViewSelectionStartPos,
                    Direction = 0
                },
                UserCanChange = true,
                ZOrder = FindFrontZOrder(this.CurrentPage.Page),
                IsNew = true,
                DocumentId = this.DocumentId
            };

            // Added before the service replies. If the reply has an error or no data, the callback
            // returns early, and this annotation stays in _document without rectangles, creation
            // changes or a push.
            _document.AddAnnotationInfo(newBlock);
            
            // Runs when the service responds, after CreateBlockEntry has already returned.
            ResponseCallBack<RectangleInfo[]> callBack = async (request) =>
            {
                if (request.HasError || request.ResponseData == null)
                {
                    return;
                }

                // The server's rectangles replace the empty Rectangles field of the block created
                // above, which the callback captured.
                RectangleInfo[] rectangles = request.ResponseData;

                ((BlockAnnotationInfo)newBlock.MoreInfoObject).Rectangles = rectangles;                

                bool redact = type == AnnotationType.Redaction;
                bool hasAnnotationReasons = Mvx.IoCProvider.Resolve<IUserSettingsManager>().HasAnnotationReasons;
                // Same reason-picker flow as in CreateBlockEntryAsync, but it starts only after
                // the rectangles have arrived.
                if (redact && hasAnnotationReasons)
                {
                    // has annotation reasons, don't push until completed
                    List<ListPickerDialogItem> items = new List<ListPickerDialogItem>(Mvx.IoCProvider.Resolve<IUserSettingsManager>().AnnotationReasons.Select(
                        reason => new ListPickerDialogItem { ItemId = reason.AnnotationReasonId, ItemText = reason.AnnotationReason }));
                    items.Insert(0, new ListPickerDialogItem { ItemId = 0, ItemText = Strings.UI_ANNOTATION_NO_REASON });
                    var viewModel = new TextListPickerDialogViewModel
                    {
                        Title = string.Format(Strings.UI_CHOOSE_REDACTION_REASON),
                        Items = items,
                        ShowCancel = false,
                        CanCancelFromOutside = false
                    };
                    DialogViewPresenter.ShowDialog(viewModel, async (ListPickerDialogResult<ListPickerDialogItem> result) =>
                    {
                        if (!result.IsCanceled)
                        {
                            newBlock.AnnotationReasonID = result.SelectedItem.ItemId;
                            newBlock.AnnotationReason = result.SelectedItem.ItemId == 0 ? "" : result.SelectedItem.ItemText;
                            newBlock.AddCreationChanges(); // need to update after setting reason
                            SelectedAnnotationInfo = newBlock;
                            await PushChangedAnnotation(SelectedAnnotationInfo); 
                        }
                    });
                }
                else
                {
                    newBlock.AddCreationChanges();
                    SelectedAnnotationInfo = newBlock;
                    await PushChangedAnnotation(SelectedAnnotationInfo);
                }
            };

            // The callback is registered before Send. The method then returns without waiting for
            // the reply.
            service.AddResponseCallback(callBack);
            service.Send();              
        }

        public void CreateFreehandEntry()
        {
            // Uses the points drawn on the current page's playground.
            CreateFreehandEntry(CurrentPage.PlaygroundPoints);            
        }

        public void CreateFreehandEntry(PointInfo[] points)
        {

            // Colour, thickness and opacity are read from the current page's playground settings
            // at the moment of creation.
            var primaryColor = CurrentPage.PlaygroundColor;
            var newPoints = RemoveDuplicatePoints(points);
            var lineThickness = CurrentPage.PlaygroundThickness;
            var opacity = CurrentPage.PlaygroundOpacity;

            // When no points remain after de-duplication (null or empty input), nothing is created
            // and the mode goes back to Edit.
            if (newPoints == null || newPoints.Length == 0)
            {
                CurrentAnnotationMode = AnnotationMode.Edit;
                return;
            }

            // The freehand shape is a VectorAnnotationInfo with a solid line, fill colour -1 and
            // FillStyle None.
            var dateTimeNow = DateTime.UtcNow;
            AnnotationInfo newFreeHand = new AnnotationInfo()
            {
                Page = this.CurrentPageNum + 1,
                ID = FindNextAvailableID(),
                Type = AnnotationType.FreeHand,
                Comment = string.Empty,
                CreatorName = Mvx.IoCProvider.Resolve<IUserSettingsManager>().Username,
                IsCreator = true,
                Created = dateTimeNow,
                LastModified = dateTimeNow.ToString("g"),
                LastModifiedDateTime = dateTimeNow,
                LastModifiedTicks = dateTimeNow.Ticks,
                PageID = this._currentPage.Page.PageId.ToString(),
                Protected = false,
                MoreInfo = null,
                MoreInfoObject = new VectorAnnotationInfo()
                {
                    Color = primaryColor,
                    FillColor = -1,
                    FillStyle = AnnotationFillStyle.None,
                    LineStyle = AnnotationLineStyle.Solid,
                    Opacity = opacity,
                    Points = newPoints,
                    Thickness = lineThickness
                },
                UserCanChange = true,
                ZOrder = FindFrontZOrder(this.CurrentPage.Page),
                IsNew = true,
                DocumentId = this.DocumentId
            };

            // Unlike the block paths, creation changes are recorded before the annotation is added
            // to the document.
            newFreeHand.AddCreationChanges();
            _document.AddAnnotationInfo(newFreeHand);

            // Selection and push are posted to the main thread. The method returns before the push
            // finishes.
            InvokeOnMainThread(async () =>
             {
                 SelectedAnnotationInfo = newFreeHand;
                 await PushChangedAnnotation(newFreeHand);
             });
        }

        /// <summary>
        /// Drops points that repeat the coordinates of the point just before them. Null input
        /// returns null, and an empty array is returned as is. Null entries are kept. Example:
        /// (1,1), (1,1), (2,3), null, (2,3) becomes (1,1), (2,3), null, (2,3), because the point
        /// after a null always counts as new.
        /// </summary>
        private PointInfo[] RemoveDuplicatePoints(PointInfo[] points)
        {
            if (points == null)
            {
                return null;
            }

            if (points.Length == 0)
            {
                return points;
            }
            PointInfo previousPoint = null;
            var newPoints = new List<PointInfo>();
            foreach (var point in points)
            {
                if (point == null)
                {
                    // this is the dot that don't do anything
                    newPoints.Add(point);
                }
                else if (previousPoint == null)
                {
                    newPoints.Add(point);
                }
                else
                {
                    // Only X and Y are compared, so two points with equal coordinates count as
                    // duplicates whatever else they carry.
                    if (previousPoint.X != point.X || previousPoint.Y != point.Y)
                    {
                        newPoints.Add(point);
                    }
                }
                // Updated for dropped points too. A dropped point has the same coordinates as the
                // one it follows, so later comparisons are unaffected.
                previousPoint = point;
            }
            return newPoints.ToArray();
        }

        /// <summary>
        /// Each read of the property builds a new MvxCommand.
        /// </summary>
        public ICommand NewStickyNoteCommand
        {
            get
            {   
                return new MvxCommand(() =>
                {
                    // ModifyAnnotationCommand runs first, and then BurnOnAnnotation is set on the
                    // document's annotation data, before the dialog opens.
                    ModifyAnnotationCommand.Execute(null);
                    _document.Annotation.BurnOnAnnotation = true;

                    var viewModel = new CreateStickyNoteDialogViewModel { Title = Strings.UI_ANNOTATION_STICKYNOTE };
                    DialogViewPresenter.ShowDialog(viewModel, async (CreateStickyNoteDialogResult result) =>
                    {
                        if (result.IsCanceled)
                        {
                            //user cancelled
                            return;
                        }
                        // Reached only when the dialog was not cancelled. The text the user
                        // entered becomes the sticky note.
                        await CreateStickyNoteEntryAsync(result.Text);
                    });
                });
            }
        }

        public ICommand NewStampCommand
        {
            get
            {   
                return new MvxCommand(() =>
                {
                    // Without annotation data or a stamp list the command does nothing. This check
                    // comes before ModifyAnnotationCommand, so in that case no state changes.
                    if (_document.Annotation == null || _document.Annotation.AllStamps == null)
                    {
                        return;
                    }

                    ModifyAnnotationCommand.Execute(null);
                    _document.Annotation.BurnOnAnnotation = true;

                    // Each picker item keeps a StampViewModel for its stamp. ItemId comes from
                    // int.Parse of StampId, which throws FormatException for a non-numeric ID.
                    var viewModel = new StampListPickerDialogViewModel
                    {
                        Title = Strings.UI_ANNOTATION_STAMP,
                        Items = _document.Annotation.AllStamps.Select(s => new StampListPickerDialogItem
                        {
                            ItemText = s.StampName,
                            ItemId = int.Parse(s.StampId),
                            ViewModel = new StampViewModel(s)
                        }).ToList()
                    };

                    DialogViewPresenter.ShowDialog(viewModel, (ListPickerDialogResult<StampListPickerDialogItem> result) =>
                    {
                        if (result.IsCanceled)
                        {
                            //user cancelled
                            return;
                        }

                        // The chosen item's StampProperty is handed to CreateStampEntry.
                        CreateStampEntry(result.SelectedItem.ViewModel.StampProperty);
                    });
                });
            }
        }

        public ICommand NewBlockCommand
        {
            get
            {   
                return new MvxCommand(() =>
                {
                    _document.Annotation.BurnOnAnnotation = true;

                    // The order of these items defines the indices that CreateBlockEntryAsync maps
                    // to types. Redaction is appended as index 3 only when
                    // ShouldShowCreateRedaction is true.
                    List<ListPickerDialogItem> blockTypes = new List<ListPickerDialogItem>
                    {
                        new TextDetailListPickerDialogItem { ItemText = Strings.UI_ANNOTATION_HIGHLIGHT },
                        new TextDetailListPickerDialogItem { ItemText = Strings.UI_ANNOTATION_STRIKEOUT },
                        new TextDetailListPickerDialogItem { ItemText =Strings.UI_ANNOTATION_UNDERLINE }
                    };

                    if (ShouldShowCreateRedaction)
                    {
                        blockTypes.Add(new TextDetailListPickerDialogItem { ItemText = Strings.UI_ANNOTATION_REDACTION });
                    }

                    var blockTypePickerDialogViewModel = new TextListPickerDialogViewModel
                    {
                        Title = Strings.UI_ANNOTATION_BLOCK,
                        Items = blockTypes
                    };
                    DialogViewPresenter.ShowDialog(blockTypePickerDialogViewModel, async (ListPickerDialogResult<ListPickerDialogItem> result) =>
                    {
                        if (result.IsCanceled)
                        {
                            return;
                        }
                        // The picker's SelectedIndex is passed through unchanged.
                        await CreateBlockEntryAsync(result.SelectedIndex);
                    });
                });
            }
        }

        public ICommand NewHighlightCommand
        {
            get
            {   
                return new MvxCommand(() =>
                {
                    // Highlight uses colour 65535; the redaction, underline and strikeout commands
                    // below use 0. CreateBlockEntry stores this value as the block colour.
                    CreateBlockEntry(new TextViewNewBlockInfo
                    {
                        Type = BlockType.Highlight,
                        StartPos = this.TextViewSelectionStartPos,
                        EndPos = this.TextViewSelectionEndPos,
                        Color = 65535 /* yellow */
                    });
                });
            }
        }

        public ICommand NewRedactionCommand
        {
            get
            {   
                return new MvxCommand(() =>
                {
                    CreateBlockEntry(new TextViewNewBlockInfo
                    {
                        Type = BlockType.Redaction,
                        StartPos = this.TextViewSelectionStartPos,
                        EndPos = this.TextViewSelectionEndPos,
                        Color = 0 /* black */
                    });
                });
            }
        }

        public ICommand NewUnderlineCommand
        {
            get
            {   
                return new MvxCommand(() =>
                {
                    CreateBlockEntry(new TextViewNewBlockInfo
                    {
                        Type = BlockType.Underline,
                        StartPos = this.TextViewSelectionStartPos,
                        EndPos = this.TextViewSelectionEndPos,
                        Color = 0 /* black */
                    });
                });
            }
        }

        public ICommand NewStrikeoutCommand
        {
            get
            {   
                return new MvxCommand(() =>
                {
                    CreateBlockEntry(new TextViewNewBlockInfo
                    {
                        Type = BlockType.Strikeout,
                        StartPos = this.TextViewSelectionStartPos,
                        EndPos = this.TextViewSelectionEndPos,
                        Color = 0 /* black */
                    });
                });
            }
        }

        public ICommand EditTextCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // The setter reacts to TextEdit by making the current page's text editable.
                    CurrentAnnotationMode = AnnotationMode.TextEdit;
                });
            }
        }

        /// <summary>
        /// These selection positions are copied into TextViewNewBlockInfo by the highlight,
        /// redaction, underline and strikeout commands.
        /// </summary>
        public int TextViewSelectionStartPos { get; set; }

        public int TextViewSelectionEndPos { get; set; }

        public AnnotationMode CurrentAnnotationMode
        {
            get => _annotationmode;
            set
            {
                // The mode is stored first, so every notification raised below reads the new
                // value.
                _annotationmode = value;

                RaisePropertyChanged(() => EnableSwipe);

                RaisePropertyChanged(() => ShouldShowAnnotationBar);
                RaisePropertyChanged(() => ShouldShowCreateAnnotationBar);
                RaisePropertyChanged(() => ShouldShowCreateTextAnnotationBar);
                RaisePropertyChanged(() => ShouldShowEditAnnotationBar);
                RaisePropertyChanged(() => ShouldShowCreateFreehandBar);
                RaisePropertyChanged(() => ShouldShowNormalBar);
                RaisePropertyChanged(() => ShouldShowPageNumber);
                RaisePropertyChanged(() => ShouldPageScroll);
                RaisePropertyChanged(() => CurrentAnnotationMode);
                RaisePropertyChanged(() => DoneBarTitle);
                RaisePropertyChanged(() => IsEditingAnnotation);
                RaisePropertyChanged(() => IsShowingToolbars);
                RaisePropertyChanged(() => ShowMargins);
                RaisePropertyChanged(() => ShouldShowUndoRedo);
                
                // Action availability and undo/redo state are refreshed after the toolbar flags.
                RaiseAnnotationActions();

                RaisePropertyChanged(() => CanUndo);
                RaisePropertyChanged(() => CanRedo);

                // The colour and border colour lists are rebuilt on every mode change.
                this.PopulateAnnotationColors();
                this.PopulateAnnotationBorderColors();

                // The playground is shown only in FreehandCreate, so switching to any other mode
                // hides it.
                if (null != CurrentPage)
                {
                    CurrentPage.ShowPlayground = value == AnnotationMode.FreehandCreate;
                }

                // Only TextEdit sets IsTextEditable. Other modes leave it as it was.
                if(value == AnnotationMode.TextEdit){
                    CurrentPage.IsTextEditable = true;
                }
            }
        }

        public bool ShouldShowEditAnnotationBar
        {
            get
            {
                // Because && binds tighter than ||, FreehandCreate always shows this bar. In Edit
                // or TextViewEdit mode the bar needs a supported selected type and a selection
                // that the user can change; with no selection, UserCanChange == true is false.
                return this.CurrentAnnotationMode == AnnotationMode.FreehandCreate ||
                    this.IsSelectedAnnotationTypeSupported &&
                    (this.CurrentAnnotationMode == AnnotationMode.Edit || this.CurrentAnnotationMode == AnnotationMode.TextViewEdit) &&
                    this.SelectedAnnotationInfo?.UserCanChange == true;
            }
        }

        public bool ShouldShowCreateFreehandBar
        {
            get
            {   
                return CurrentAnnotationMode == AnnotationMode.FreehandCreate;
            }
        }

        public bool ShouldShowCreateAnnotationBar
        {
            get
            {   
                // A null selection makes UserCanChange == false false, so in that case only an
                // unsupported selected type shows this bar in Edit or FreehandCreate mode.
                return ( CurrentAnnotationMode == AnnotationMode.Edit || CurrentAnnotationMode == AnnotationMode.FreehandCreate ) &&
                            ( this.IsSelectedAnnotationTypeSupported == false || this.SelectedAnnotationInfo?.UserCanChange == false );
            }
        }
        public ICommand NewFreeHandCommand
        {
            get
            {   
                return new MvxCommand(async () =>
                {
                    ModifyAnnotationCommand.Execute(null);
                    _document.Annotation.BurnOnAnnotation = true;

                    // Entering FreehandCreate already shows the playground through the setter.
                    // After that, the first colour in AnnotationColorList is applied as the
                    // starting colour.
                    CurrentAnnotationMode = AnnotationMode.FreehandCreate;
                    AnnotationColor color = this.AnnotationColorList[0];
                    await EditColorAsync(color.Color);

                    // The width backing field is written directly, its three bound properties are
                    // notified, and then ChangeAnnotationWidthAsync receives the value.
                    _annotationWidth = 4;
                    RaisePropertyChanged(() => this.AnnotationWidthText);
                    RaisePropertyChanged(() => this.AnnotationWidth);
                    RaisePropertyChanged(() => this.AnnotationWidthZeroBased);
                    await ChangeAnnotationWidthAsync(_annotationWidth);

                    // Opacity starts at 100 through the same sequence: field write, notifications,
                    // then the change call.
                    _annotationOpacity = 100;
                    RaisePropertyChanged(() => this.AnnotationOpacityText);
                    RaisePropertyChanged(() => this.AnnotationOpacity);
                    await ChangeAnnotationOpacityAsync(_annotationOpacity);

                    _currentPage.ShowPlayground = true;
                });
            }
        }

        /// <summary>
        /// Returns x, y, width and height in page coordinates. The box's top-left corner sits at a
        /// quarter of the page's width and height. A stamp wider than half the page width or taller
        /// than half the page height is scaled down to fit within half the page. Example: a 300x100
        /// stamp on a 400x600 page gets scale 200/300, giving (100, 150, 200, about 66.7).
        /// </summary>
        public float[] NewPosForStamp(DocumentPage page, float stampWidth, float stampHeight)
        {
            float[] newPos = new float[4];
            float pageWidth = page.Width;
            float pageHeight = page.Height;
            float scale = 1;
            if (stampWidth > pageWidth / 2 || stampHeight > pageHeight / 2)	// the stamp size should be less than half of the page size
            {
                scale = pageWidth / 2 / stampWidth;
                // Width is fitted first. If the resulting height still exceeds half the page
                // height, the height limit decides the scale instead.
                if (stampHeight * scale > pageHeight / 2)
                {
                    scale = pageHeight / 2 / stampHeight;
                }
                newPos[0] = pageWidth / 4;
                newPos[1] = pageHeight / 4;
                newPos[2] = stampWidth * scale;
                newPos[3] = stampHeight * scale;
            }
            else
            {
                // Small stamps grow in whole-number scale steps while doubling the current scale
                // stays under 300x150 and under half the page. Zero or negative sizes skip the
                // loop and keep scale 1.
                if (stampHeight > 0 && stampWidth > 0)
                {
                    while (stampWidth * scale * 2 < 300 &&
                        stampHeight * scale * 2 < 150 &&
                        scale * 2 * stampWidth < pageWidth / 2 && scale * 2 * stampHeight < pageHeight / 2)
                    {
                        scale++;
                    }
                }
                newPos[0] = pageWidth / 4;
                newPos[1] = pageHeight / 4;
                newPos[2] = stampWidth * scale;
                newPos[3] = stampHeight * scale;
            }
            float x = newPos[0];
            float y = newPos[1];
            float stampWidthInImage = newPos[2];
            float stampHeightInImage = newPos[3];
            // At 90 and 270 degrees the width and height swap and the corner is remapped. At 180
            // degrees the box is mirrored. Any other rotation keeps the unrotated box. Example at
            // 90 degrees: (200, 250, 200, 100) on an 800-wide page becomes (250, 400, 100, 200).
            switch (page.Rotation)
            {
                case 90:
                    {
                        newPos[0] = y;
                        newPos[1] = pageWidth - x - stampWidthInImage;
                        newPos[2] = stampHeightInImage;
                        newPos[3] = stampWidthInImage;
                        break;
                    }
                case 180:
                    {
                        newPos[0] = pageWidth - x - stampWidthInImage;
                        newPos[1] = pageHeight - y - stampHeightInImage;
                        break;
                    }
                case 270:
                    {
                        newPos[0] = pageHeight - y - stampHeightInImage;
                        newPos[1] = x;
                        newPos[2] = stampHeightInImage;
                        newPos[3] = stampWidthInImage;
                        break;
                    }
            }

            return newPos;
        }

        /// <summary>
        /// Returns one more than the highest ID on the current page across the document's
        /// annotations, the undo stack and the redo stack, or 1 if none are found. Example: page
        /// IDs 1 and 4 in the document plus 6 on the undo stack give 7. Because the stacks are
        /// scanned too, the new ID is higher than any ID on this page that is held there.
        /// </summary>
        public int FindNextAvailableID()
        {
            int maximumIDFound = 0;
            if (_document.Annotation?.Annotations != null)
            {
                foreach (AnnotationInfo anno in _document.Annotation.Annotations)
                {
                    // Annotation pages are 1-based, so the 0-based PageNum is shifted by one
                    // before comparing.
                    if (anno.Page == _currentPage.Page.PageNum + 1 && anno.ID > maximumIDFound)
                    {
                        maximumIDFound = anno.ID;
                    }
                }
            }
            if (_undoStack != null)
            {
                foreach (AnnotationInfo anno in _undoStack)
                {
                    if (anno.Page == _currentPage.Page.PageNum + 1 && anno.ID > maximumIDFound)
                    {
                        maximumIDFound = anno.ID;
                    }
                }
            }
            if (_redoStack != null)
            {
                foreach (AnnotationInfo anno in _redoStack)
                {
                    if (anno.Page == _currentPage.Page.PageNum + 1 && anno.ID > maximumIDFound)
                    {
                        maximumIDFound = anno.ID;
                    }
                }
            }

            return maximumIDFound + 1;
        }

        public void CleanPlayGround()
        {
            // Passing null to SetPlaygroundPoints clears the current page's drawn points.
            _currentPage.SetPlaygroundPoints(null);
        }
    }
}
