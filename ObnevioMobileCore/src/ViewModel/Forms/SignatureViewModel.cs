using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Core.ViewModel.Forms
{
    /// <summary>
    /// Signature capture: the user draws a signature or types one in a chosen font, in one of the
    /// signature colors, optionally with the date. Done hands the signatures to whoever opened
    /// the screen through a SignatureUpdateMessage carrying the parameter's Id; Cancel sends the
    /// message with Canceled set. The images come from the view, through GetPngBytesAsync for a
    /// drawing and GetTextImageAsync for typed text and the date.
    /// </summary>
    public class SignatureViewModel : ContentViewModel, IMvxViewModel<SignatureViewModelParameter>
    {
        /// <summary>
        /// Drawn or typed signature.
        /// </summary>
        public enum ViewMode
        {
            Handwriting,
            Text
        }

        private SignatureViewModelParameter _parameter;
        private ViewMode _currentViewMode = ViewMode.Handwriting;
        private SignatureColor _selectedColor = SignatureColor.Black;
        private SignatureFont _selectedFont = SignatureFont.AlexBrush;
        private string _text;
        private bool _hasHandwritingContent;
        private bool _includeDate;
        private bool _isSaving;

        public SignatureViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
        }

        public void Prepare(SignatureViewModelParameter parameter)
        {
            _parameter = parameter ?? new SignatureViewModelParameter();
        }

        #region Events the view handles

        public event Action<ViewMode> ViewModeChanged;
        public event Action HandwritingCleared;
        public event Action TextCleared;
        public event Action<SignatureFont> FontSelected;
        public event Action<SignatureColor> ColorSelected;

        /// <summary>
        /// Asks the view for the drawing as PNG bytes.
        /// </summary>
        public event Func<Task<byte[]>> GetPngBytesAsync;

        /// <summary>
        /// Asks the view to render text in a font and color; the last argument asks for a minimum
        /// width.
        /// </summary>
        public event Func<string, SignatureFont, SignatureColor, bool, Task<byte[]>> GetTextImageAsync;

        /// <summary>
        /// Asks the view to write a date the way the device shows dates.
        /// </summary>
        public event Func<DateTime, string> GetDateText;

        #endregion

        public string Title => Strings.UI_SIGNATURE;
        public string DoneText => Strings.UI_DONE;
        public string ClearText => Strings.UI_CLEAR;

        public ViewMode CurrentViewMode
        {
            get { return _currentViewMode; }
            private set
            {
                _currentViewMode = value;
                RaisePropertyChanged(() => CurrentViewMode);
                RaisePropertyChanged(() => IsHandwriting);
                RaisePropertyChanged(() => CanSave);
                ViewModeChanged?.Invoke(value);
            }
        }

        public bool IsHandwriting => CurrentViewMode == ViewMode.Handwriting;

        public SignatureColor SelectedColor
        {
            get { return _selectedColor; }
            private set
            {
                _selectedColor = value;
                RaisePropertyChanged(() => SelectedColor);
                ColorSelected?.Invoke(value);
            }
        }

        public SignatureFont SelectedFont
        {
            get { return _selectedFont; }
            private set
            {
                _selectedFont = value;
                RaisePropertyChanged(() => SelectedFont);
                FontSelected?.Invoke(value);
            }
        }

        /// <summary>
        /// The typed signature.
        /// </summary>
        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                RaisePropertyChanged(() => Text);
                RaisePropertyChanged(() => CanSave);
            }
        }

        /// <summary>
        /// Set by the view while the drawing pad holds strokes.
        /// </summary>
        public bool HasHandwritingContent
        {
            get { return _hasHandwritingContent; }
            set
            {
                _hasHandwritingContent = value;
                RaisePropertyChanged(() => HasHandwritingContent);
                RaisePropertyChanged(() => CanSave);
            }
        }

        public bool IncludeDate
        {
            get { return _includeDate; }
            set
            {
                _includeDate = value;
                RaisePropertyChanged(() => IncludeDate);
                RaisePropertyChanged(() => DateText);
            }
        }

        /// <summary>
        /// Today's date as the view writes it, or empty when the date is not included.
        /// </summary>
        public string DateText => IncludeDate ? (GetDateText?.Invoke(DateTime.Now) ?? DateTime.Now.ToString("d")) : string.Empty;

        /// <summary>
        /// Something has been drawn or typed.
        /// </summary>
        public bool CanSave => IsHandwriting ? HasHandwritingContent : !string.IsNullOrWhiteSpace(Text);

        #region Commands

        public ICommand ToggleHandwritingCommand => new MvxCommand(() =>
        {
            CurrentViewMode = IsHandwriting ? ViewMode.Text : ViewMode.Handwriting;
        });

        public ICommand ToggleDateCommand => new MvxCommand(() => IncludeDate = !IncludeDate);

        public ICommand SelectGreyCommand => new MvxCommand(() => SelectedColor = SignatureColor.Black);
        public ICommand SelectBlueCommand => new MvxCommand(() => SelectedColor = SignatureColor.Blue);
        public ICommand SelectRedCommand => new MvxCommand(() => SelectedColor = SignatureColor.Red);

        public ICommand SelectFontCommand => new MvxCommand<SignatureFont>(font => SelectedFont = font);

        /// <summary>
        /// Clears what the current mode holds: the drawing or the typed text.
        /// </summary>
        public ICommand ClearCommand => new MvxCommand(() =>
        {
            if (IsHandwriting)
            {
                HasHandwritingContent = false;
                HandwritingCleared?.Invoke();
            }
            else
            {
                Text = string.Empty;
                TextCleared?.Invoke();
            }
        });

        public ICommand DoneCommand => new MvxAsyncCommand(SaveAsync);

        public ICommand CancelCommand => new MvxCommand(() =>
        {
            Messenger.Publish(new SignatureUpdateMessage(this) { Canceled = true, Id = _parameter?.Id });
            Back();
        });

        #endregion

        /// <summary>
        /// Builds the signatures from the view's images, resized to the parameter's limits when it
        /// sets them, sends them and closes the screen. Nothing is sent while nothing was drawn
        /// or typed.
        /// </summary>
        private async Task SaveAsync()
        {
            if (_isSaving || !CanSave)
            {
                return;
            }
            _isSaving = true;
            try
            {
                var signatures = new List<Signature>();
                bool hasMinWidth = _parameter?.ReturnBytesData == true;

                Signature signature;
                if (IsHandwriting)
                {
                    signature = new Signature { Type = SignatureType.Image, Color = SelectedColor, Font = SignatureFont.None };
                    signature.Data = GetPngBytesAsync != null ? await GetPngBytesAsync() : null;
                }
                else
                {
                    signature = new Signature { Type = SignatureType.Text, Color = SelectedColor, Font = SelectedFont, Text = Text };
                    signature.Data = GetTextImageAsync != null ? await GetTextImageAsync(Text, SelectedFont, SelectedColor, hasMinWidth) : null;
                }
                if (signature.Data == null)
                {
                    return;
                }
                signatures.Add(signature);

                if (IncludeDate && GetTextImageAsync != null)
                {
                    var dateText = DateText;
                    signatures.Add(new Signature
                    {
                        Type = SignatureType.Date,
                        Color = SelectedColor,
                        Font = SignatureFont.None,
                        Text = dateText,
                        Data = await GetTextImageAsync(dateText, SignatureFont.None, SelectedColor, false)
                    });
                }

                foreach (var s in signatures)
                {
                    if (_parameter != null && _parameter.MaxWidth > 0 && _parameter.MaxHeight > 0)
                    {
                        s.Data = await Mvx.IoCProvider.Resolve<IImageProcessingUtil>().ResizeAsync(s.Data, _parameter.MaxWidth, _parameter.MaxHeight);
                    }
                    s.DataUrl = "data:image/png;base64," + Convert.ToBase64String(s.Data);
                }

                Messenger.Publish(new SignatureUpdateMessage(this) { Signatures = signatures, Id = _parameter?.Id });
                Back();
            }
            finally
            {
                _isSaving = false;
            }
        }
    }
}
