/*
 * Edits the selected annotation in the document view: its text through a dialog, its deletion
 * after a confirmation, the rotation of strikeout and underline blocks, and its fill and border
 * colors. Commands created on each property read route UI taps to these methods. Palette lists are
 * rebuilt to match the annotation's type, and the entry equal to the current color is marked
 * selected. Most edits end by passing the changed annotation to PushChangedAnnotation. The
 * ShouldShow flags are switched together so that at most one editing panel is open at a time.
 */
using MvvmCross.Commands;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Entry = Obnevio.Mobile.Core.Model.BusinessLayer.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;

namespace Obnevio.Mobile.Core.ViewModel.Document
{
    public partial class DocumentViewModel : ContentViewModel, IClipboardSource, IBaseEntryClipboardSource<EntryListing, Entry, EntryEntity>
    {
        #region Shared Properties
        /// <summary>
        /// Opens a text dialog for Note, TextBox and Callout annotations and ignores every other
        /// type. Before the dialog opens, it closes any open positioning playground and hides the
        /// opacity, width, color and border color panels.
        /// </summary>
        public void EditAnnotationText()
        {
            // no annotation has been selected.
            if (SelectedAnnotationInfo == null)
            {
                return;
            }

            // A position other than None means the playground is open for moving the annotation.
            // Resetting Pos, hiding the playground, setting its opacity to 0 and clearing the
            // trigger closes it before the dialog opens.
            if (Pos != SelectedPos.None)
            {
                Pos = SelectedPos.None;
                _currentPage.ShowPlayground = false;
                _currentPage.IsPlayGroundSingleTab = false;
                _currentPage.SetPlaygroundOpacity(0);
                SelectedAnnotationInfo.SetTrigger(false);
            }

            ShouldShowEditOpacity = false;
            ShouldShowEditWidth = false;

            ShouldShowEditColor = false;
            ShouldShowEditBorderColor = false;

            // The outer switch limits the method to the three text-bearing types, and the inner
            // switch picks the matching info class and dialog title. Other types fall through and
            // nothing happens.
            switch (SelectedAnnotationInfo.Type)
            {
                case AnnotationType.Note:
                case AnnotationType.TextBox:
                case AnnotationType.Callout:
                    // The callbacks capture this local, so the annotation that receives the text
                    // is the one selected when the dialog opened, even if the selection changes
                    // while it is open.
                    var annotation = SelectedAnnotationInfo;

                    switch (annotation.Type)
                    {
                        case AnnotationType.Note:
                            var info = annotation.MoreInfoObject as StickyNoteAnnotationInfo;
                            // If MoreInfoObject is not the expected info class, the method returns
                            // without showing a dialog.
                            if (info == null)
                            {
                                return;
                            }
                            // The same dialog view model serves all three types; only the title
                            // differs. It is prefilled with the annotation's current text.
                            var stickyNoteDialogViewModel = new CreateStickyNoteDialogViewModel
                            {
                                Title = Resources.Strings.UI_ANNOTATION_STICKYNOTE,
                                Text = info.Text
                            };
                            DialogViewPresenter.ShowDialog(stickyNoteDialogViewModel, async result =>
                            {
                                // A canceled dialog leaves the annotation untouched. Otherwise the
                                // new text is set locally first and then pushed.
                                if (!result.IsCanceled)
                                {
                                    annotation.SetText(result.Text);
                                    await PushChangedAnnotation(annotation);
                                }
                            });
                            break;
                        case AnnotationType.TextBox:
                            var txtBoxInfo = annotation.MoreInfoObject as TextboxAnnotationInfo;
                            if (txtBoxInfo == null)
                            {
                                return;
                            }
                            var txtBoxDialogViewModel = new CreateStickyNoteDialogViewModel
                            {
                                Title = Resources.Strings.UI_ANNOTATION_TEXTBOX,
                                Text = txtBoxInfo.Text
                            };
                            DialogViewPresenter.ShowDialog(txtBoxDialogViewModel, async result =>
                            {
                                if (!result.IsCanceled)
                                {
                                    annotation.SetText(result.Text);
                                    await PushChangedAnnotation(annotation);
                                }
                            });
                            break;
                        case AnnotationType.Callout:
                            var callOutInfo = annotation.MoreInfoObject as CalloutAnnotationInfo;
                            if (callOutInfo == null)
                            {
                                return;
                            }
                            var callOutDialogViewModel = new CreateStickyNoteDialogViewModel
                            {
                                Title = Resources.Strings.UI_ANNOTATION_CALLOUT,
                                Text = callOutInfo.Text
                            };
                            DialogViewPresenter.ShowDialog(callOutDialogViewModel, async result =>
                            {
                                if (!result.IsCanceled)
                                {
                                    annotation.SetText(result.Text);
                                    await PushChangedAnnotation(annotation);
                                }
                            });
                            break;
                    }
                    break;
            }
        }
        /// <summary>
        /// Each read returns a new MvxCommand. The parameterless DeleteAnnotation it binds to acts
        /// on whatever is selected when the command runs.
        /// </summary>
        public ICommand DeleteAnnotationCommand
        {
            get
            {
                return new MvxCommand(DeleteAnnotation);
            }
        }

        /// <summary>
        /// Deletes the current selection. A null selection returns at once in the overload below.
        /// </summary>
        public void DeleteAnnotation()
        {
            DeleteAnnotation(SelectedAnnotationInfo);
        }
        #endregion

        /// <summary>
        /// Takes the annotation as an argument instead of reading the selection, so a caller can
        /// delete an annotation that is not the current one.
        /// </summary>
        public void SelectAndDeleteAnnotation(AnnotationInfo annotation)
        {
            DeleteAnnotation(annotation);
        }

        /// <summary>
        /// Deletes after the user confirms. The steps run only when the confirmation is not
        /// canceled.
        /// </summary>
        public void DeleteAnnotation(AnnotationInfo info)
        {
            // no annotation has been selected.
            if (info == null)
            {
                return;
            }

            ShowMessageDialog(Resources.Strings.UI_DELETE, Resources.Strings.MSG_DELETE_ANNOATION_CONFIRM, async result =>
            {
                if (!result.IsCanceled)
                {
                    // Remove returns false when the annotation is not in the document's list, for
                    // example when it has already been removed. In that case no further step runs,
                    // so a second request does not delete or push it again.
                    if (_document.Annotation.Annotations.Remove(info))
                    {
                        _document.RemoveAnnotationInfo(info);
                        // The annotation is marked deleted before the push, so
                        // PushChangedAnnotation receives it in its deleted state.
                        info.Delete();
                        // The selection is cleared only when the push reports success. If the push
                        // fails, the annotation has already been taken out of the local list but
                        // may stay selected.
                        if (await PushChangedAnnotation(info))
                        {
                            if (SelectedAnnotationInfo == info)
                            {
                                SelectedAnnotationInfo = null;
                                // After the selected annotation is deleted, the mode returns to
                                // the editing mode for the current view: Edit in image mode and
                                // TextViewEdit in any other mode.
                                CurrentAnnotationMode = (Mode == DocumentViewMode.Image) ? AnnotationMode.Edit : AnnotationMode.TextViewEdit;
                            }
                        }
                    }
                }
            });
        }

        #region Edit Color
        /// <summary>
        /// Visibility flag for the fill color palette. Each assignment raises PropertyChanged, even
        /// when the value does not change.
        /// </summary>
        public bool ShouldShowEditColor
        {
            get
            {
                return _shouldShowEditColor;
            }
            set
            {
                _shouldShowEditColor = value;
                RaisePropertyChanged(() => ShouldShowEditColor);
            }
        }

        /// <summary>
        /// Read-only and derived from the entry's CanSeeThroughRedaction. No change notification is
        /// raised for it in this code.
        /// </summary>
        public bool ShouldShowCreateRedaction
        {
            get
            {
                return Entry.CanSeeThroughRedaction;
            }
        }

        /// <summary>
        /// Visibility flag for the border color palette. Each assignment raises PropertyChanged,
        /// even when the value does not change.
        /// </summary>
        public bool ShouldShowEditBorderColor
        {
            get
            {
                return _shouldShowEditBorderColor;
            }
            set
            {
                _shouldShowEditBorderColor = value;
                RaisePropertyChanged(() => ShouldShowEditBorderColor);
            }
        }

        public ICommand EditColorCommand
        {
            get
            {
                return new MvxCommand(EditColor);
            }
        }

        public ICommand EditBorderColorCommand
        {
            get
            {
                return new MvxCommand(EditBorderColor);
            }
        }

        /// <summary>
        /// The command wraps the async method in an async lambda. Its task is not returned to the
        /// caller, so the command does not wait for the push to finish.
        /// </summary>
        public ICommand RotateAnnotationCommand
        {
            get
            {
                return new MvxCommand(async () => await RotateAnnotationAsync());
            }
        }

        public ICommand ExitColorEditCommand
        {
            get
            {
                return new MvxCommand(ExitColorEdit);
            }
        }

        public ICommand ExitBorderColorEditCommand
        {
            get
            {
                return new MvxCommand(ExitBorderColorEdit);
            }
        }

        /// <summary>
        /// Opens the fill color palette. Like EditAnnotationText, it first closes the positioning
        /// playground when it is open, because the two must not be shown at the same time.
        /// </summary>
        public void EditColor()
        {
            if (Pos != SelectedPos.None)
            {
                Pos = SelectedPos.None;
                _currentPage.ShowPlayground = false;
                _currentPage.IsPlayGroundSingleTab = false;
                _currentPage.SetPlaygroundOpacity(0);
                // Pos is not None only while an annotation is being positioned, so
                // SelectedAnnotationInfo is expected to be set here.
                SelectedAnnotationInfo.SetTrigger(false);
            }

            // The fill palette is shown and the border, opacity, width and position panels are
            // hidden, leaving one editor visible.
            ShouldShowEditColor = true;
            ShouldShowEditBorderColor = false;

            ShouldShowEditOpacity = false;
            ShouldShowEditWidth = false;
            ShouldShowEditPos = false;

            // In text mode on Windows, the page's selection is assigned to itself. This runs that
            // property's setter again, so whatever the setter does runs once more with the
            // unchanged value.
            if (Mode == DocumentViewMode.Text && BaseApp.Platform == PlatformType.Windows)
            {
                CurrentPage.SelectedAnnotationInfo = CurrentPage.SelectedAnnotationInfo;
            }
        }

        /// <summary>
        /// Opens the border color palette and hides the other editors. Unlike EditColor, it does
        /// not reset the positioning playground.
        /// </summary>
        public void EditBorderColor()
        {
            ShouldShowEditBorderColor = true;
            ShouldShowEditColor = false;

            ShouldShowEditOpacity = false;
            ShouldShowEditWidth = false;
            ShouldShowEditPos = false;
        }

        /// <summary>
        /// Rotates only Strikeout and Underline annotations, one quarter turn per call. Other
        /// types, and a missing selection, leave everything unchanged.
        /// </summary>
        public async Task RotateAnnotationAsync()
        {
            // no annotation has been selected.
            if (SelectedAnnotationInfo == null)
            {
                return;
            }

            int newDirection = 0;
            switch (SelectedAnnotationInfo.Type)
            {
                case AnnotationType.Strikeout:
                case AnnotationType.Underline:
                    newDirection = (SelectedAnnotationInfo.MoreInfoObject as BlockAnnotationInfo).Direction;
                    // Adds 90 degrees and wraps modulo 360, so the direction cycles 0, 90, 180,
                    // 270 and back. For example, 270 becomes 360 % 360 = 0.
                    newDirection = (newDirection + 90) % 360;
                    // The rotation is applied locally first and then pushed, as in the other edits
                    // here.
                    SelectedAnnotationInfo.RotateBlock(newDirection);
                    await PushChangedAnnotation(SelectedAnnotationInfo);
                    break;
            }
        }

        /// <summary>
        /// Only hides the fill palette. No annotation or color value is changed.
        /// </summary>
        public void ExitColorEdit()
        {
            ShouldShowEditColor = false;
        }

        /// <summary>
        /// Only hides the border palette. No annotation or color value is changed.
        /// </summary>
        public void ExitBorderColorEdit()
        {
            ShouldShowEditBorderColor = false;
        }

        /// <summary>
        /// Palette taps pass an AnnotationColor. Only its integer Color value is forwarded to
        /// EditColorAsync.
        /// </summary>
        public ICommand AnnotationColorEntryClickCommand
        {
            get
            {
                return new MvxCommand<AnnotationColor>(async color => await EditColorAsync(color.Color));
            }
        }

        /// <summary>
        /// Border palette taps pass an AnnotationColor, and only its integer Color value is
        /// forwarded to EditBorderColorAsync.
        /// </summary>
        public ICommand AnnotationBorderColorEntryClickCommand
        {
            get
            {
                return new MvxCommand<AnnotationColor>(async color => await EditBorderColorAsync(color.Color));
            }
        }

        /// <summary>
        /// Applies a fill color. In freehand create mode it sets the drawing playground's color and
        /// pushes nothing. In any other mode it changes the selected annotation and pushes it.
        /// </summary>
        public async Task EditColorAsync(int color)
        {
            // Marks the tapped value in the palette first. It does this even when no annotation is
            // selected, because in freehand create mode there is no selected annotation to read
            // from.
            UpdateSelectedAnnotationColor(color);

            if (CurrentAnnotationMode == AnnotationMode.FreehandCreate)
            {
                _currentPage.SetPlaygroundColor(color);
            }
            else
            {
                // no annotation has been selected.
                if (SelectedAnnotationInfo == null)
                {
                    return;
                }

                // Rectangle, Callout and TextBox keep a separate fill color, which RectSetColor
                // changes. Every other type uses SetColor.
                switch (SelectedAnnotationInfo.Type)
                {
                    case AnnotationType.Rectangle:
                    case AnnotationType.Callout:
                    case AnnotationType.TextBox:
                        SelectedAnnotationInfo.RectSetColor(color);
                        break;
                    default:
                        SelectedAnnotationInfo.SetColor(color);
                        break;
                }
                // The push result is ignored. A failed push does not undo the local color change
                // or the palette mark.
                await PushChangedAnnotation(SelectedAnnotationInfo);
            }

            // Same Windows text mode self-assignment as in EditColor, so the page's selection
            // setter runs again after the color change.
            if (Mode == DocumentViewMode.Text && BaseApp.Platform == PlatformType.Windows)
            {
                CurrentPage.SelectedAnnotationInfo = CurrentPage.SelectedAnnotationInfo;
            }
        }

        /// <summary>
        /// Applies a border color. The palette mark is updated before the null check, so it moves
        /// even when nothing is selected.
        /// </summary>
        public async Task EditBorderColorAsync(int color)
        {
            UpdateSelectedAnnotationBorderColor(color);
            // no annotation has been selected.
            if (SelectedAnnotationInfo == null)
            {
                return;
            }

            // Rectangle, Callout and TextBox change their border through RectSetBorderColor. Line
            // and Polyline change theirs through RectSetColor.
            switch (SelectedAnnotationInfo.Type)
            {
                case AnnotationType.Rectangle:
                case AnnotationType.Callout:
                case AnnotationType.TextBox:
                    SelectedAnnotationInfo.RectSetBorderColor(color);
                    break;
                case AnnotationType.Line:
                case AnnotationType.Polyline:
                    SelectedAnnotationInfo.RectSetColor(color);
                    break;
            }
            // Any other type reaches this push unchanged, so it is pushed without a color change.
            await PushChangedAnnotation(SelectedAnnotationInfo);
        }

        /// <summary>
        /// The getter returns false while the document or its annotation container is null.
        /// Otherwise it reads BurnOnAnnotation.
        /// </summary>
        public bool ShouldBurnOnAnnotation
        {
            get
            {
                if (_document != null && _document.Annotation != null)
                {
                    return _document.Annotation.BurnOnAnnotation;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                _document.Annotation.BurnOnAnnotation = value;
            }
        }

        /// <summary>
        /// Rebuilds the fill palette on the main thread, because the list is bound to the UI. The
        /// palette depends on the mode and on the type of the selected annotation.
        /// </summary>
        private void PopulateAnnotationColors()
        {
            InvokeOnMainThread(() =>
            {
                // The list is cleared first. When nothing matches below, the palette stays empty,
                // as it does for Bitmap, unlisted types and a missing selection outside freehand
                // create mode.
                AnnotationColorList.Clear();
                // Freehand create mode gets the nine-entry palette and returns before the
                // selection is looked at, because no annotation is selected while a new one is
                // being drawn.
                if (CurrentAnnotationMode == AnnotationMode.FreehandCreate)
                {
                    AnnotationColorList.Add(new AnnotationColor(0));
                    AnnotationColorList.Add(new AnnotationColor(0x848284));
                    AnnotationColorList.Add(new AnnotationColor(0xFF));

                    AnnotationColorList.Add(new AnnotationColor(0x82FF));
                    AnnotationColorList.Add(new AnnotationColor(0xFFFF));
                    AnnotationColorList.Add(new AnnotationColor(0xC300));

                    AnnotationColorList.Add(new AnnotationColor(0xFF0000));
                    AnnotationColorList.Add(new AnnotationColor(0xFF4080));
                    AnnotationColorList.Add(new AnnotationColor(0xFFFFFF));
                    return;
                }

                if (SelectedAnnotationInfo != null)
                {
                    switch (SelectedAnnotationInfo.Type)
                    {
                        // Notes get their own eight-entry palette, which shares only some values
                        // with the general one.
                        case AnnotationType.Note:
                            AnnotationColorList.Add(new AnnotationColor(0xFFFF));
                            AnnotationColorList.Add(new AnnotationColor(0xFF));
                            AnnotationColorList.Add(new AnnotationColor(0x82FF));
                            AnnotationColorList.Add(new AnnotationColor(0xFF82FF));
                            AnnotationColorList.Add(new AnnotationColor(0xFF00));
                            AnnotationColorList.Add(new AnnotationColor(0xFFFF80));
                            AnnotationColorList.Add(new AnnotationColor(0xFF8000));
                            AnnotationColorList.Add(new AnnotationColor(0xFF4080));
                            break;
                        // These types all share the same nine-entry palette used for freehand
                        // creation.
                        case AnnotationType.Highlight:
                        case AnnotationType.Stamp:
                        case AnnotationType.Underline:
                        case AnnotationType.TextBox:
                        case AnnotationType.Line:
                        case AnnotationType.Rectangle:
                        case AnnotationType.Polyline:
                        case AnnotationType.Callout:
                        case AnnotationType.Strikeout:
                        case AnnotationType.FreeHand:
                            AnnotationColorList.Add(new AnnotationColor(0));
                            AnnotationColorList.Add(new AnnotationColor(0x848284));
                            AnnotationColorList.Add(new AnnotationColor(0xFF));

                            AnnotationColorList.Add(new AnnotationColor(0x82FF));
                            AnnotationColorList.Add(new AnnotationColor(0xFFFF));
                            AnnotationColorList.Add(new AnnotationColor(0xC300));

                            AnnotationColorList.Add(new AnnotationColor(0xFF0000));
                            AnnotationColorList.Add(new AnnotationColor(0xFF4080));
                            AnnotationColorList.Add(new AnnotationColor(0xFFFFFF));
                            break;
                        // Bitmap annotations get no fill palette, so the list stays empty.
                        case AnnotationType.Bitmap:
                            break;
                        // Redaction offers only two entries.
                        case AnnotationType.Redaction:
                            AnnotationColorList.Add(new AnnotationColor(0));
                            AnnotationColorList.Add(new AnnotationColor(0xFFFFFF));
                            break;
                        default:
                            break;
                    }
                }
            }, true);
        }

        /// <summary>
        /// Rebuilds the border palette on the main thread. Only the five types handled by
        /// EditBorderColorAsync get entries; any other type, or no selection, leaves the list
        /// empty.
        /// </summary>
        private void PopulateAnnotationBorderColors()
        {
            InvokeOnMainThread(() =>
            {
                AnnotationBorderColorList.Clear();
                if (SelectedAnnotationInfo != null)
                {
                    switch (SelectedAnnotationInfo.Type)
                    {
                        case AnnotationType.TextBox:
                        case AnnotationType.Rectangle:
                        case AnnotationType.Line:
                        case AnnotationType.Polyline:
                        case AnnotationType.Callout:
                            AnnotationBorderColorList.Add(new AnnotationColor(0));
                            AnnotationBorderColorList.Add(new AnnotationColor(0x848284));
                            AnnotationBorderColorList.Add(new AnnotationColor(0xFF));

                            AnnotationBorderColorList.Add(new AnnotationColor(0x82FF));
                            AnnotationBorderColorList.Add(new AnnotationColor(0xFFFF));
                            AnnotationBorderColorList.Add(new AnnotationColor(0xC300));

                            AnnotationBorderColorList.Add(new AnnotationColor(0xFF0000));
                            AnnotationBorderColorList.Add(new AnnotationColor(0xFF4080));
                            AnnotationBorderColorList.Add(new AnnotationColor(0xFFFFFF));
                            break;
                        default:
                            break;
                    }
                }
            }, true);
        }

        /// <summary>
        /// Marks the palette entry that equals the selected annotation's current fill color. The
        /// value is read from the info class for its type. Rectangle, TextBox and Callout use
        /// FillColor; the other handled types use Color.
        /// </summary>
        private void UpdateSelectedAnnotationColor()
        {
            if (SelectedAnnotationInfo != null)
            {
                switch (_selectedAnnotationInfo.Type)
                {
                    case AnnotationType.Note:
                        // When MoreInfoObject is not the expected class, the cast gives null and
                        // the palette mark is left as it was.
                        var stickyNoteAnnotationInfo = _selectedAnnotationInfo.MoreInfoObject as StickyNoteAnnotationInfo;
                        if (stickyNoteAnnotationInfo != null)
                        {
                            UpdateSelectedAnnotationColor(stickyNoteAnnotationInfo.Color);
                        }

                        break;
                    case AnnotationType.Stamp:
                        var stampAnnotationInfo = _selectedAnnotationInfo.MoreInfoObject as StampAnnotationInfo;
                        if (stampAnnotationInfo != null)
                        {
                            UpdateSelectedAnnotationColor(stampAnnotationInfo.Color);
                        }
                        break;
                    case AnnotationType.FreeHand:
                    case AnnotationType.Polyline:
                        var vectorAnnotationInfo = _selectedAnnotationInfo.MoreInfoObject as VectorAnnotationInfo;
                        if (vectorAnnotationInfo != null)
                        {
                            UpdateSelectedAnnotationColor(vectorAnnotationInfo.Color);
                        }
                        break;
                    case AnnotationType.Line:
                        var lineAnnotationInfo = _selectedAnnotationInfo.MoreInfoObject as LineAnnotationInfo;
                        if (lineAnnotationInfo != null)
                        {
                            UpdateSelectedAnnotationColor(lineAnnotationInfo.Color);
                        }
                        break;
                    case AnnotationType.Highlight:
                    case AnnotationType.Redaction:
                    case AnnotationType.Strikeout:
                    case AnnotationType.Underline:
                        var blockAnnotationInfo = _selectedAnnotationInfo.MoreInfoObject as BlockAnnotationInfo;
                        if (blockAnnotationInfo != null)
                        {
                            UpdateSelectedAnnotationColor(blockAnnotationInfo.Color);
                        }
                        break;
                    // For these three types, the palette edits the fill, which matches
                    // RectSetColor in EditColorAsync.
                    case AnnotationType.Rectangle:
                        var rectangleAnnotationInfo = _selectedAnnotationInfo.MoreInfoObject as RectangleAnnotationInfo;
                        if (rectangleAnnotationInfo != null)
                        {
                            UpdateSelectedAnnotationColor(rectangleAnnotationInfo.FillColor);
                        }
                        break;
                    case AnnotationType.TextBox:
                        var textBoxAnnotationInfo = _selectedAnnotationInfo.MoreInfoObject as TextboxAnnotationInfo;
                        if (textBoxAnnotationInfo != null)
                        {
                            UpdateSelectedAnnotationColor(textBoxAnnotationInfo.FillColor);
                        }
                        break;
                    case AnnotationType.Callout:
                        var callOutAnnotationInfo = _selectedAnnotationInfo.MoreInfoObject as CalloutAnnotationInfo;
                        if (callOutAnnotationInfo != null)
                        {
                            UpdateSelectedAnnotationColor(callOutAnnotationInfo.FillColor);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Marks the border palette entry for the selection's current border value. Callout,
        /// Rectangle and TextBox read LineColor. Polyline and Line read FillColor, which pairs with
        /// the RectSetColor call EditBorderColorAsync makes for those two types.
        /// </summary>
        private void UpdateSelectedAnnotationBorderColor()
        {
            if (SelectedAnnotationInfo != null)
            {
                switch (_selectedAnnotationInfo.Type)
                {
                    case AnnotationType.Callout:
                        var calloutAnnotationInfo = _selectedAnnotationInfo.MoreInfoObject as CalloutAnnotationInfo;
                        if (calloutAnnotationInfo != null)
                        {
                            UpdateSelectedAnnotationBorderColor(calloutAnnotationInfo.LineColor);
                        }
                        break;
                    case AnnotationType.Rectangle:
                        var rectangleAnnotationInfo = _selectedAnnotationInfo.MoreInfoObject as RectangleAnnotationInfo;
                        if (rectangleAnnotationInfo != null)
                        {
                            UpdateSelectedAnnotationBorderColor(rectangleAnnotationInfo.LineColor);
                        }
                        break;
                    case AnnotationType.TextBox:
                        var textAnnotationInfo = _selectedAnnotationInfo.MoreInfoObject as TextboxAnnotationInfo;
                        if (textAnnotationInfo != null)
                        {
                            UpdateSelectedAnnotationBorderColor(textAnnotationInfo.LineColor);
                        }
                        break;
                    case AnnotationType.Polyline:
                        var polylineAnnotationInfo = _selectedAnnotationInfo.MoreInfoObject as VectorAnnotationInfo;
                        if (polylineAnnotationInfo != null)
                        {
                            UpdateSelectedAnnotationBorderColor(polylineAnnotationInfo.FillColor);
                        }
                        break;
                    case AnnotationType.Line:
                        var lineAnnotationInfo = _selectedAnnotationInfo.MoreInfoObject as LineAnnotationInfo;
                        if (lineAnnotationInfo != null)
                        {
                            UpdateSelectedAnnotationBorderColor(lineAnnotationInfo.FillColor);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Moves the selection mark in the fill palette to the entry with the given value. If no
        /// entry matches, for example a color not in the palette, the existing mark is kept.
        /// </summary>
        private void UpdateSelectedAnnotationColor(int color)
        {
            // SingleOrDefault throws when two entries share a value. The palettes built in this
            // class hold distinct values.
            var colorEntry = AnnotationColorList.SingleOrDefault(c => c.Color == color);
            if (colorEntry == null)
            {
                return;
            }

            // Every entry is cleared before the match is set, so at most one entry is marked after
            // the call.
            foreach (var entry in AnnotationColorList)
            {
                entry.IsSelected = false;
            }

            colorEntry.IsSelected = true;
        }

        /// <summary>
        /// Same as the fill version, but for the border palette: a value that is not in the list
        /// leaves the current mark unchanged, and a match ends with exactly one marked entry.
        /// </summary>
        private void UpdateSelectedAnnotationBorderColor(int color)
        {
            var colorEntry = AnnotationBorderColorList.SingleOrDefault(c => c.Color == color);
            if (colorEntry == null)
            {
                return;
            }

            foreach (var entry in AnnotationBorderColorList)
            {
                entry.IsSelected = false;
            }

            colorEntry.IsSelected = true;
        }
        #endregion
    }
}
