/*
 * Provides a text-entry dialog whose OK validates the text before closing; on a validation error
 * it shows the message and leaves the dialog open.
 */
using System;
using MvvmCross.Commands;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public class CreateStickyNoteDialogResult : BaseDialogResult
    {
        public string Text { get; set; }
    }
    public class CreateStickyNoteDialogViewModel<T> : BaseDialogViewModel<T> where T : CreateStickyNoteDialogResult, new()
    {
        public string Hint { get; set; }
        public virtual string Text { get; set; }
        public string Message { get; set; }
        public bool ShowMessage => !string.IsNullOrWhiteSpace(Message);
        public string EmptyErrorMessage { get; set; }
        /// <summary>
        /// Returns an error message for invalid text, or null or whitespace when the text is valid.
        /// </summary>
        public Func<string, string> ValidationFunc { get; set; }

        public TextboxType Type { get; set; }

        protected override void OK()
        {
            // Empty text fails here only when EmptyErrorMessage is set; otherwise it still goes
            // through ValidationFunc.
            if (string.IsNullOrWhiteSpace(Text) && !string.IsNullOrWhiteSpace(EmptyErrorMessage))
            {
                ShowError(EmptyErrorMessage);
            }
            else if (ValidationFunc?.Invoke(Text) is string validationError && !string.IsNullOrWhiteSpace(validationError))
            {
                ShowError(validationError);
            }
            else
            {
                // A preset Result is kept as it is and does not receive Text.
                if (Result == null)
                    Result = new T()
                    {
                        Text = Text
                    };
                base.OK();
            }
        }
    }

    /// <summary>
    /// Non-generic shorthand that uses the plain result type.
    /// </summary>
    public class CreateStickyNoteDialogViewModel : CreateStickyNoteDialogViewModel<CreateStickyNoteDialogResult>
    {
    }
}
