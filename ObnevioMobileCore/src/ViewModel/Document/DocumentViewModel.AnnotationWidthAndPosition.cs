/*
 * Handles the annotation toolbar of the document screen: thickness and opacity editing, moving a
 * line's or callout's points through a tap on the page overlay (the "playground"), opening an
 * annotation's attachment, and creating sticky-note and stamp annotations. The ShouldShowEdit*
 * flags control which edit panel is visible, and the commands that open one panel switch the
 * others off. Slider and dialog values go into the AnnotationWidth and AnnotationOpacity setters,
 * which restart a 200 ms timer; only when it fires is the value applied and sent through
 * PushChangedAnnotation. Position editing takes two steps: EditBeginPosCommand or
 * EditEndPosCommand shows the overlay and sets Pos, then SetAnnotationPos uses the tapped point
 * and resets Pos and the overlay.
 */
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Listing;
using MvvmCross;
using MvvmCross.Commands;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using BusinessLayerEntry = Obnevio.Mobile.Core.Model.BusinessLayer.Entry;

namespace Obnevio.Mobile.Core.ViewModel.Document
{
    public partial class DocumentViewModel : ContentViewModel, IBaseEntryClipboardSource<EntryListing, BusinessLayerEntry, EntryEntity>
    {
        #region Annotation
        /// <summary>
        /// Loads the selected annotation's thickness into the width controls. It reads the
        /// type-specific MoreInfoObject and writes the backing field directly, so the
        /// AnnotationWidth setter and its push timer never run. If that is not done, merely
        /// selecting an annotation would send its own thickness back as an edit. Because the setter
        /// is skipped, the three width notifications are raised here by hand.
        /// </summary>
        private void UpdateSelectedAnnotationWidth()
        {
            // With no selection the width controls keep whatever value they showed last.
            if (SelectedAnnotationInfo != null)
            {
                // If MoreInfoObject does not match the expected info class for its type, the
                // pattern test fails and the width is silently left unchanged.
                switch (SelectedAnnotationInfo.Type)
                {
                    // Polyline and FreeHand both store their stroke in VectorAnnotationInfo, so
                    // they share one branch.
                    case AnnotationType.Polyline:
                    case AnnotationType.FreeHand:
                        if (_selectedAnnotationInfo.MoreInfoObject is VectorAnnotationInfo vectorInfo)
                        {
                            _annotationWidth = vectorInfo.Thickness;
                            RaisePropertyChanged(() => AnnotationWidth);
                            RaisePropertyChanged(() => AnnotationWidthText);
                            RaisePropertyChanged(() => AnnotationWidthZeroBased);
                        }
                        break;
                    case AnnotationType.Line:
                        if (_selectedAnnotationInfo.MoreInfoObject is LineAnnotationInfo lineInfo)
                        {
                            _annotationWidth = lineInfo.Thickness;
                            RaisePropertyChanged(() => AnnotationWidth);
                            RaisePropertyChanged(() => AnnotationWidthText);
                            RaisePropertyChanged(() => AnnotationWidthZeroBased);
                        }
                        break;
                    case AnnotationType.Rectangle:
                        if (_selectedAnnotationInfo.MoreInfoObject is RectangleAnnotationInfo rectangleInfo)
                        {
                            _annotationWidth = rectangleInfo.Thickness;
                            RaisePropertyChanged(() => AnnotationWidth);
                            RaisePropertyChanged(() => AnnotationWidthText);
                            RaisePropertyChanged(() => AnnotationWidthZeroBased);
                        }
                        break;
                    case AnnotationType.TextBox:
                        if (_selectedAnnotationInfo.MoreInfoObject is TextboxAnnotationInfo textboxInfo)
                        {
                            _annotationWidth = textboxInfo.Thickness;
                            RaisePropertyChanged(() => AnnotationWidth);
                            RaisePropertyChanged(() => AnnotationWidthText);
                            RaisePropertyChanged(() => AnnotationWidthZeroBased);
                        }
                        break;
                    case AnnotationType.Callout:
                        if (_selectedAnnotationInfo.MoreInfoObject is CalloutAnnotationInfo calloutInfo)
                        {
                            _annotationWidth = calloutInfo.Thickness;
                            RaisePropertyChanged(() => AnnotationWidth);
                            RaisePropertyChanged(() => AnnotationWidthText);
                            RaisePropertyChanged(() => AnnotationWidthZeroBased);
                        }
                        break;
                    // Types without a thickness, such as Note or Stamp, leave the previous width
                    // in place.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Shows or hides the width panel. The setter raises the notification even when the value
        /// does not change.
        /// </summary>
        public bool ShouldShowEditWidth
        {
            get => _shouldShowEditWidth;
            set
            {
                _shouldShowEditWidth = value;
                RaisePropertyChanged(() => ShouldShowEditWidth);
            }
        }

        /// <summary>
        /// Each read of the property builds a new command. A position edit still in progress is
        /// abandoned first: Pos is cleared, the overlay is hidden and made transparent, and the
        /// selected annotation's trigger is switched off. That step dereferences
        /// SelectedAnnotationInfo, so it depends on Pos only being set while an annotation is
        /// selected, as the begin and end position commands ensure.
        /// </summary>
        public ICommand EditWidthCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    if (this.Pos != SelectedPos.None)
                    {
                        Pos = SelectedPos.None;
                        _currentPage.ShowPlayground = false;
                        _currentPage.IsPlayGroundSingleTab = false;
                        _currentPage.SetPlaygroundOpacity(0);
                        SelectedAnnotationInfo.SetTrigger(false);
                    }
                    // Opening the width panel closes the opacity, border-color, color and position
                    // panels, so at most one of these is visible.
                    ShouldShowEditWidth = true;
                    ShouldShowEditOpacity = false;
                    ShouldShowEditBorderColor = false;
                    ShouldShowEditColor = false;
                    ShouldShowEditPos = false;
                });
            }
        }

        /// <summary>
        /// Only hides the panel. The last width was already applied by the debounce timer, so
        /// nothing is saved here.
        /// </summary>
        public ICommand ExitWidthEditCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    ShouldShowEditWidth = false;
                });
            }
        }

        /// <summary>
        /// The setter debounces changes. Every assignment cancels and disposes the pending timer
        /// and starts a new one with a 200 ms due time, so only a value that stays put is applied.
        /// For example, if a slider goes 5, 6, 7 within 100 ms, the first two timers are cancelled
        /// and only 7 is pushed. Only AnnotationWidthText is notified here, and callers that need
        /// AnnotationWidth or AnnotationWidthZeroBased refreshed raise those themselves.
        /// </summary>
        public int AnnotationWidth
        {
            get => _annotationWidth;
            set
            {
                _annotationWidth = value;
                RaisePropertyChanged(() => AnnotationWidthText);

                if (_changeWidthTimer != null)
                {
                    _changeWidthTimer.Cancel();
                    _changeWidthTimer.Dispose();
                    _changeWidthTimer = null;
                }

                // The callback reads _annotationWidth when it fires rather than capturing the
                // value, so it always sends the newest width. InvokeOnMainThread moves the push
                // off the timer callback and onto the UI thread.
                _changeWidthTimer = new PclTimer((ignore) =>
                {
                    InvokeOnMainThread(async () => await ChangeAnnotationWidthAsync(_annotationWidth), true);
                }, null, 200, 0);
            }
        }

        public string AnnotationWidthText
        {
            get => AnnotationWidth.ToString();
        }

        /// <summary>
        /// Translates between the 1-based width and a control that counts from 0. For example, a
        /// control index of 4 sets the width to 5, and the dialog range 1..255 maps to 0..254.
        /// </summary>
        public int AnnotationWidthZeroBased
        {
            get => AnnotationWidth - 1;
            set
            {
                AnnotationWidth = value + 1;
            }
        }

        /// <summary>
        /// Opens a numeric dialog limited to 1..255 and seeded with the current width. On confirm
        /// it goes through the setter, which starts the debounce, and then raises AnnotationWidth
        /// and AnnotationWidthZeroBased, since the setter does not. If the dialog is cancelled,
        /// nothing changes.
        /// </summary>
        public ICommand OpenChangeWidthDialogCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    DialogViewPresenter.ShowDialog(new NumberBoxDialogViewModel()
                    {
                        Title = Strings.UI_CHANGE_THICKNESS,
                        MinValue = 1,
                        MaxValue = 255,
                        Number = AnnotationWidth
                    }, result =>
                    {
                        if (!result.IsCanceled)
                        {
                            AnnotationWidth = result.Number;
                            RaisePropertyChanged(() => AnnotationWidth);
                            RaisePropertyChanged(() => AnnotationWidthZeroBased);
                        }
                    });
                });
            }
        }

        /// <summary>
        /// Applies a thickness in one of two places. During freehand creation it goes to the
        /// current page's drawing overlay, because no annotation exists yet. Otherwise it goes to
        /// the selected annotation, which is then pushed. If neither case holds, the call does
        /// nothing.
        /// </summary>
        public async Task ChangeAnnotationWidthAsync(int width)
        {
            if (CurrentAnnotationMode == AnnotationMode.FreehandCreate)
            {
                _currentPage.SetPlaygroundThickness(width);
            }
            else if (SelectedAnnotationInfo != null)
            {
                SelectedAnnotationInfo.SetThickness(width);
                await PushChangedAnnotation(SelectedAnnotationInfo);
            }
        }

        /// <summary>
        /// Shows or hides the position panel, and always raises the notification.
        /// </summary>
        public bool ShouldShowEditPos
        {
            get => _shouldShowEditPos;
            set
            {
                _shouldShowEditPos = value;
                RaisePropertyChanged(() => ShouldShowEditPos);
            }
        }

        /// <summary>
        /// Opens the position panel and closes the other four. Unlike the width and opacity
        /// commands, it leaves any active Pos and overlay state untouched.
        /// </summary>
        public ICommand EditPosCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    ShouldShowEditOpacity = false;
                    ShouldShowEditBorderColor = false;
                    ShouldShowEditColor = false;
                    ShouldShowEditWidth = false;
                    ShouldShowEditPos = true;
                });
            }
        }

        /// <summary>
        /// Hides the panel and clears Pos. The overlay visibility and opacity are not reset here.
        /// </summary>
        public ICommand ExitPosEditCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    ShouldShowEditPos = false;
                    Pos = SelectedPos.None;
                });
            }
        }

        /// <summary>
        /// Prepares to move the annotation's first point. It closes every edit panel, then makes
        /// the overlay visible, single-tab and fully opaque so it can catch the next tap. Pos
        /// becomes Begin only when an annotation is selected. Without one, a later SetAnnotationPos
        /// moves nothing and only resets the overlay.
        /// </summary>
        public ICommand EditBeginPosCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    ShouldShowEditOpacity = false;
                    ShouldShowEditBorderColor = false;
                    ShouldShowEditColor = false;
                    ShouldShowEditWidth = false;
                    ShouldShowEditPos = false;


                    // _hintHasBeenShown is shared with EditEndPosCommand. Whichever command runs
                    // first shows its hint, and after that neither shows one again.
                    if (!_hintHasBeenShown)
                    {
                        ShowToast(Strings.UI_ANNOTATION_EDIT_BEGIN_POS_HINT, ToastType.Default, ToastDuration.Long);
                    }
                    _hintHasBeenShown = true;

                    _currentPage.ShowPlayground = true;
                    _currentPage.IsPlayGroundSingleTab = true;
                    _currentPage.SetPlaygroundOpacity(100);

                    if (SelectedAnnotationInfo != null)
                    {
                        Pos = SelectedPos.Begin;
                    }
                });
            }
        }

        /// <summary>
        /// Prepares to move the second point. For a line this is the end point, and for a callout
        /// it is the focus point, which is why the hint text depends on the type. Other types get
        /// no hint, but the flag below is still set, so a later line or callout edit will not show
        /// one either.
        /// </summary>
        public ICommand EditEndPosCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    ShouldShowEditOpacity = false;
                    ShouldShowEditBorderColor = false;
                    ShouldShowEditColor = false;
                    ShouldShowEditWidth = false;
                    ShouldShowEditPos = false;

                    if (!_hintHasBeenShown)
                    {
                        if (SelectedAnnotationInfo != null)
                        {
                            if (SelectedAnnotationInfo.Type == AnnotationType.Line)
                            {
                                ShowToast(Strings.UI_ANNOTATION_EDIT_END_POS_HINT, ToastType.Default, ToastDuration.Long);
                            }
                            else if (SelectedAnnotationInfo.Type == AnnotationType.Callout)
                            {
                                ShowToast(Strings.UI_ANNOTATION_EDIT_FOCUS_POS_HINT, ToastType.Default, ToastDuration.Long);
                            }
                        }
                    }
                    _hintHasBeenShown = true;

                    _currentPage.ShowPlayground = true;
                    _currentPage.IsPlayGroundSingleTab = true;
                    _currentPage.SetPlaygroundOpacity(100);

                    if (SelectedAnnotationInfo != null)
                    {
                        Pos = SelectedPos.End;
                    }
                });
            }
        }

        /// <summary>
        /// Applies the tapped point to the selected line or callout, depending on Pos. Each branch
        /// turns the target into a delta from the current position and passes it to a translate
        /// method. For example, a line end at (100,50) tapped to (130,40) gives a delta of (30,-10)
        /// for EndApplyTranslate. For a callout, End moves the focus point and Begin moves the text
        /// rectangle. Any other type, or Pos None, changes nothing.
        /// </summary>
        public ICommand SetAnnotationPos
        {
            get
            {
                return new MvxCommand<PointInfo>(async (point) =>
                {
                    if (SelectedAnnotationInfo?.Type == AnnotationType.Line)
                    {
                        LineAnnotationInfo lineAnnotationInfo = SelectedAnnotationInfo.MoreInfoObject as LineAnnotationInfo;

                        if (Pos == SelectedPos.End)
                        {
                            // The point passes through EnsurePointInPage, which clamps its
                            // coordinates to the page size, before the delta is taken.
                            EnsurePointInPage(point);
                            int deltaX = point.X - lineAnnotationInfo.EndPosition.X;
                            int deltaY = point.Y - lineAnnotationInfo.EndPosition.Y;
                            SelectedAnnotationInfo.EndApplyTranslate(deltaX, deltaY);
                            await PushChangedAnnotation(SelectedAnnotationInfo);
                        }
                        else if (Pos == SelectedPos.Begin)
                        {
                            EnsurePointInPage(point);
                            int deltaX = point.X - lineAnnotationInfo.BeginPosition.X;
                            int deltaY = point.Y - lineAnnotationInfo.BeginPosition.Y;
                            SelectedAnnotationInfo.BeginApplyTranslate(deltaX, deltaY);
                            await PushChangedAnnotation(SelectedAnnotationInfo);
                        }
                    }
                    else if (SelectedAnnotationInfo?.Type == AnnotationType.Callout)
                    {
                        CalloutAnnotationInfo calloutAnnotationInfo = SelectedAnnotationInfo.MoreInfoObject as CalloutAnnotationInfo;
                        if (Pos == SelectedPos.End)
                        {
                            EnsurePointInPage(point);
                            int deltaX = point.X - calloutAnnotationInfo.FocusPosition.X;
                            int deltaY = point.Y - calloutAnnotationInfo.FocusPosition.Y;
                            SelectedAnnotationInfo.EndApplyTranslate(deltaX, deltaY);
                            await PushChangedAnnotation(SelectedAnnotationInfo);
                        }
                        else if (Pos == SelectedPos.Begin)
                        {
                            // Callout annotation 's position need to correct
                            switch (CurrentPage.Page.Rotation)
                            {
                                // Rotations other than 90, 180 and 270, including 0, leave the
                                // point as it is.
                                case 90: point.Y -= calloutAnnotationInfo.Rectangle.Height; break;
                                case 180: point.X -= calloutAnnotationInfo.Rectangle.Width; point.Y -= calloutAnnotationInfo.Rectangle.Height; break;
                                case 270: point.X -= calloutAnnotationInfo.Rectangle.Width; break;
                            }
                            // Clamps the corner so the whole rectangle stays on the page, not just
                            // the point. Width and height swap when the page is turned a quarter.
                            // For example, on a 600-wide unrotated page with a 200-wide rectangle,
                            // X 500 is pulled back to 400.
                            if (point.X < 0) { point.X = 0; }
                            if (point.Y < 0) { point.Y = 0; }
                            if ((point.X + calloutAnnotationInfo.Rectangle.Width) > ((CurrentPage.PageRotation % 180 == 0) ? CurrentPage.Width : CurrentPage.Height))
                            {
                                point.X = (int)((CurrentPage.PageRotation % 180 == 0) ? CurrentPage.Width : CurrentPage.Height) - calloutAnnotationInfo.Rectangle.Width;
                            }
                            if ((point.Y + calloutAnnotationInfo.Rectangle.Height) > ((CurrentPage.PageRotation % 180 != 0) ? CurrentPage.Width : CurrentPage.Height))
                            {
                                point.Y = (int)((CurrentPage.PageRotation % 180 != 0) ? CurrentPage.Width : CurrentPage.Height) - calloutAnnotationInfo.Rectangle.Height;
                            }

                            // The delta is measured from the rectangle's left and top edges, so
                            // RectApplyTranslate shifts the box by the clamped offset.
                            int deltaX = point.X - calloutAnnotationInfo.Rectangle.Left;
                            int deltaY = point.Y - calloutAnnotationInfo.Rectangle.Top;
                            SelectedAnnotationInfo.RectApplyTranslate(deltaX, deltaY);
                            await PushChangedAnnotation(SelectedAnnotationInfo);
                        }
                    }

                    // This cleanup runs after every tap, even when no branch moved anything, so
                    // the overlay never stays up waiting for a second tap.
                    _currentPage.SetPlaygroundOpacity(0);
                    _currentPage.IsPlayGroundSingleTab = false;

                    // force reload
                    SelectedAnnotationInfo = SelectedAnnotationInfo;

                    // Clearing Pos here means a further tap has no effect until a begin or end
                    // command is run again.
                    Pos = SelectedPos.None;
                    _currentPage.ShowPlayground = false;
                });
            }
        }

        /// <summary>
        /// Clamps a point to the range 0..page width and 0..page height, with both ends included.
        /// When PageRotation is not a multiple of 180, width and height swap. For example, a
        /// 600x800 page rotated 90 allows X up to 800 and Y up to 600. Unlike the callout rectangle
        /// branch, it ignores the annotation's own size.
        /// </summary>
        private void EnsurePointInPage(PointInfo point)
        {
            if (point.X < 0)
            {
                point.X = 0;
            }

            if (point.Y < 0)
            {
                point.Y = 0;
            }

            if (point.X > ((CurrentPage.PageRotation % 180 == 0) ? CurrentPage.Width : CurrentPage.Height))
            {
                point.X = (int)((CurrentPage.PageRotation % 180 == 0) ? CurrentPage.Width : CurrentPage.Height);
            }

            if (point.Y > ((CurrentPage.PageRotation % 180 != 0) ? CurrentPage.Width : CurrentPage.Height))
            {
                point.Y = (int)((CurrentPage.PageRotation % 180 != 0) ? CurrentPage.Width : CurrentPage.Height);
            }
        }

        /// <summary>
        /// Copies opacity into the backing field only for info objects that implement
        /// IAnnotationMoreInfoHasOpacity. Going around the setter avoids starting the push timer.
        /// Annotations without opacity, or no selection, keep the previous value.
        /// </summary>
        private void UpdateSelectedAnnotationOpacity()
        {
            if (SelectedAnnotationInfo?.MoreInfoObject is IAnnotationMoreInfoHasOpacity)
            {
                _annotationOpacity = (SelectedAnnotationInfo.MoreInfoObject as IAnnotationMoreInfoHasOpacity).Opacity;
                RaisePropertyChanged(() => AnnotationOpacity);
                RaisePropertyChanged(() => AnnotationOpacityText);
            }
        }

        /// <summary>
        /// Shows or hides the opacity panel, and always raises the notification.
        /// </summary>
        public bool ShouldShowEditOpacity
        {
            get => _shouldShowEditOpacity;
            set
            {
                _shouldShowEditOpacity = value;
                RaisePropertyChanged(() => ShouldShowEditOpacity);
            }
        }

        /// <summary>
        /// Works like EditWidthCommand: it abandons any active position edit, which requires a
        /// selection while Pos is set, then opens the opacity panel and closes the other four.
        /// </summary>
        public ICommand EditOpacityCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    if (this.Pos != SelectedPos.None)
                    {
                        Pos = SelectedPos.None;
                        _currentPage.ShowPlayground = false;
                        _currentPage.IsPlayGroundSingleTab = false;
                        _currentPage.SetPlaygroundOpacity(0);
                        SelectedAnnotationInfo.SetTrigger(false);
                    }
                    ShouldShowEditOpacity = true;
                    ShouldShowEditBorderColor = false;
                    ShouldShowEditColor = false;
                    ShouldShowEditWidth = false;
                    ShouldShowEditPos = false;
                });
            }
        }

        /// <summary>
        /// Only hides the panel, since opacity changes were already pushed by their timer.
        /// </summary>
        public ICommand ExitOpacityEditCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    ShouldShowEditOpacity = false;
                });
            }
        }

        /// <summary>
        /// Debounced the same way as AnnotationWidth, but with its own timer field. A width change
        /// and an opacity change can therefore both be pending without cancelling each other.
        /// </summary>
        public int AnnotationOpacity
        {
            get => _annotationOpacity;
            set
            {
                _annotationOpacity = value;
                RaisePropertyChanged(() => AnnotationOpacityText);

                if (_changeOpacityTimer != null)
                {
                    _changeOpacityTimer.Cancel();
                    _changeOpacityTimer.Dispose();
                    _changeOpacityTimer = null;
                }

                _changeOpacityTimer = new PclTimer((ignore) =>
                {
                    // Reads the field when the timer fires, so the latest opacity is applied, and
                    // does so on the UI thread.
                    InvokeOnMainThread(async () => await ChangeAnnotationOpacityAsync(_annotationOpacity), true);
                }, null, 200, 0);
            }
        }

        public string AnnotationOpacityText
        {
            get => AnnotationOpacity.ToString();
        }

        /// <summary>
        /// Opens a numeric dialog limited to 0..100. On confirm it goes through the debounced
        /// setter and then raises AnnotationOpacity. There is no zero-based variant to refresh.
        /// </summary>
        public ICommand OpenChangeOpacityDialogCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    DialogViewPresenter.ShowDialog(new NumberBoxDialogViewModel()
                    {
                        Title = Strings.UI_CHANGE_OPACITY,
                        MinValue = 0,
                        MaxValue = 100,
                        Number = AnnotationOpacity
                    }, (result) =>
                    {
                        if (!result.IsCanceled)
                        {
                            AnnotationOpacity = result.Number;
                            RaisePropertyChanged(() => AnnotationOpacity);
                        }
                    });
                });
            }
        }

        /// <summary>
        /// During freehand creation the value sets the overlay's opacity. The same overlay opacity
        /// is set to 0 or 100 by the position-edit commands, so the two uses overwrite each other.
        /// Otherwise the value is applied to the selected annotation, which is then pushed.
        /// </summary>
        public async Task ChangeAnnotationOpacityAsync(int opacity)
        {
            if (CurrentAnnotationMode == AnnotationMode.FreehandCreate)
            {
                _currentPage.SetPlaygroundOpacity(opacity);
            }
            else if (SelectedAnnotationInfo != null)
            {
                SelectedAnnotationInfo.SetOpacity(opacity);
                await PushChangedAnnotation(SelectedAnnotationInfo);
            }
        }

        /// <summary>
        /// Does nothing unless ShouldShowAnnotationDownloadAction is true. The iv string is built
        /// from the document, page and annotation IDs, and the same string goes to
        /// DownloadAttachment and to the attachment view. A null or whitespace file name ends the
        /// command without navigating. MimeType is null when the info object does not implement
        /// IAnnotationMoreInfoHasFilename.
        /// </summary>
        public ICommand DownloadAttachmentCommand
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    if (!ShouldShowAnnotationDownloadAction)
                    {
                        return;
                    }

                    string iv = $"{DocumentId}_{SelectedAnnotationInfo.PageID}_{SelectedAnnotationInfo.ID}";
                    string filename = await  SelectedAnnotationInfo.DownloadAttachment(iv);
                    if (!string.IsNullOrWhiteSpace(filename))
                    {
                        NavigatePublic<FormAttachmentViewModel, FormAttachmentViewModelParameter>(new FormAttachmentViewModelParameter()
                        {
                            Path = filename,
                            PreserveFileAfterClose = true,
                            Iv = iv,
                            MimeType = (SelectedAnnotationInfo.MoreInfoObject as IAnnotationMoreInfoHasFilename)?.MimeType
                        });
                    }
                });
            }
        }

        /// <summary>
        /// Starts annotation editing. In mode None it asks for an entry lock, whose result arrives
        /// later through the callback. The code below it does not wait: the selection is cleared
        /// and the mode becomes Edit at once. If the lock later fails, the callback reports the
        /// error and, on the UI thread, reverts changes, clears the annotation UI and sets the mode
        /// back to None.
        /// </summary>
        public ICommand CreateAnnotationCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    if (CurrentAnnotationMode == AnnotationMode.None)
                    {
                        Entry.LockEntry((success) =>
                        {
                            if (success)
                            {
                                IsEntryLocked = true;
                                RaisePropertyChanged(() => IsEntryLocked);
                            }
                            else
                            {
                                Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(Strings.MSG_ENTRY_LOCKED);
                                InvokeOnMainThread(() =>
                                {
                                    RevertChanges();
                                    ClearAnnotationUI();
                                    CurrentAnnotationMode = AnnotationMode.None;
                                }, true);
                            }
                        });
                    }

                    SelectedAnnotationInfo = null;
                    if (CurrentAnnotationMode != AnnotationMode.Edit)
                    {
                        CurrentAnnotationMode = AnnotationMode.Edit;
                    }
                });
            }
        }

        /// <summary>
        /// Creates a Note annotation on the current page. Page is stored 1-based as CurrentPageNum
        /// + 1, and all time fields come from one UtcNow reading. The note sits at the page centre,
        /// so a 600x800 page puts it at (300,400). It takes the frontmost z-order, and a null text
        /// becomes an empty string.
        /// </summary>
        public async Task CreateStickyNoteEntryAsync(string text)
        {
            DateTime now = DateTime.UtcNow;

            AnnotationInfo annot = new AnnotationInfo
            {
                Page = CurrentPageNum + 1,
                ID = FindNextAvailableID(),
                Type = AnnotationType.Note,
                Comment = string.Empty,

                CreatorName = Mvx.IoCProvider.Resolve<IUserSettingsManager>().Username,
                IsCreator = true,
                Created = now,
                LastModified = now.ToString("g"),
                LastModifiedDateTime = now,
                LastModifiedTicks = now.Ticks,
                PageID = _currentPage.Page.PageId.ToString(),
                Protected = false,
                MoreInfo = null,
                MoreInfoObject = new StickyNoteAnnotationInfo
                {
                    Text = text ?? "",
                    Color = 65535,
                    Position = new PointInfo((int)(CurrentPage.Width / 2.0f), (int)(CurrentPage.Height / 2.0f)),
                    Index = 1,
                },
                UserCanChange = true,
                ZOrder = FindFrontZOrder(CurrentPage.Page),
                IsNew = true,
                DocumentId = DocumentId,
            };
            // Creation changes are recorded before the annotation joins the document and is
            // selected. After that, the push sends the new annotation.
            annot.AddCreationChanges();
            _document.AddAnnotationInfo(annot);
            SelectedAnnotationInfo = annot;

            await PushChangedAnnotation(SelectedAnnotationInfo);
        }

        /// <summary>
        /// Turns the callback-based file-cache request into a Task. It completes with the image's
        /// (width, height) tuple from IImageProcessingUtil. An empty path or the error callback
        /// completes it with null instead of faulting it.
        /// </summary>
        private Task<Tuple<int, int>> GetStampImageSize(Stamp stamp)
        {
            var taskCompleteSource = new TaskCompletionSource<Tuple<int, int>>();
            Mvx.IoCProvider.Resolve<IFileCacheManager>().RequestFile(stamp.ImageRequest, async (result) => {
                if (!string.IsNullOrWhiteSpace(result.Path))
                {
                    var size = await Mvx.IoCProvider.Resolve<IImageProcessingUtil>().GetImageSizeAsync(result.Path);
                    taskCompleteSource.SetResult(size);
                }
                else
                {
                    taskCompleteSource.SetResult(null);
                }
            }, (error) => {
                taskCompleteSource.SetResult(null);
            }, null, true);
            return taskCompleteSource.Task;
        }

        /// <summary>
        /// Declared async void, so callers cannot await it or see its exceptions. If the stamp
        /// image size cannot be found, it returns without creating anything. Otherwise it places
        /// the stamp at a position from NewPosForStamp and builds, records, adds, selects and
        /// pushes the annotation the same way as a sticky note.
        /// </summary>
        public async void CreateStampEntry(Stamp stamp)
        {
            Tuple<int, int> size = await GetStampImageSize(stamp);
            if (size == null)
            {
                return;
            }
            // The returned array is read as x, y, width, height. For example, {10, 20, 100, 50}
            // becomes the rectangle (10, 20, 110, 70).
            var newPos = NewPosForStamp(CurrentPage.Page, size.Item1, size.Item2);
            DateTime now = DateTime.UtcNow;

            // Rotation is (360 - page rotation) % 360. For example, a page at 90 gives 270, and 0
            // stays 0 because 360 % 360 is 0.
            AnnotationInfo annot = new AnnotationInfo
            {
                Page = CurrentPageNum + 1,
                ID = FindNextAvailableID(),
                Type = AnnotationType.Stamp,
                Comment = string.Empty,

                CreatorName = Mvx.IoCProvider.Resolve<IUserSettingsManager>().Username,
                IsCreator = true,
                Created = now,
                LastModified = now.ToString("g"),
                LastModifiedDateTime = now,
                LastModifiedTicks = now.Ticks,
                PageID = _currentPage.Page.PageId.ToString(),
                Protected = false,
                MoreInfo = null,
                MoreInfoObject = new StampAnnotationInfo
                {
                    Color = 0,
                    Rectangle = new RectangleInfo((int)newPos[0], (int)newPos[1], (int)(newPos[0] + newPos[2]), (int)(newPos[1] + newPos[3])),
                    Rotation = (360 - CurrentPage.Page.Rotation) % 360, //we use counterclockwise,
                    IsCommon = stamp.IsCommon,
                    StampID = stamp.StampId,
                    StampName = stamp.StampName,
                    Opacity = 100,
                    NaturalHeight = 0,
                    NaturalWidth = 0,
                    IsPersonal = stamp.IsPersonal,
                },
                UserCanChange = true,
                ZOrder = FindFrontZOrder(CurrentPage.Page),
                IsNew = true,
                DocumentId = DocumentId,
            };
            annot.AddCreationChanges();
            _document.AddAnnotationInfo(annot);
            SelectedAnnotationInfo = annot;

            await PushChangedAnnotation(SelectedAnnotationInfo);
        }
        #endregion
    }
}
