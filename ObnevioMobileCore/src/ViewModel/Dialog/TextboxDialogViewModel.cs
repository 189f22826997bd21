/*
 * Provides a text-input dialog whose OK checks the entered text before closing; an empty-text
 * message and an optional validation function can each block it by showing an error. The result
 * type is generic with a parameterless constructor, so subclasses can return their own result type
 * carrying the text.
 */
using System;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public class TextboxDialogResult : BaseDialogResult
    {
        public string Text { get; set; }
    }

    public class TextboxDialogViewModel<T> : BaseDialogViewModel<T>
        where T : TextboxDialogResult, new()
    {
        public string Hint { get; set; }

        public virtual string Text { get; set; }

        public string Message { get; set; }

        public string EmptyErrorMessage { get; set; }

        public Func<string, string> ValidationFunc { get; set; }

        public TextboxType Type { get; set; }

        public bool ShowMessage => !string.IsNullOrWhiteSpace(Message);

        /// <summary>
        /// Blank text is rejected only when EmptyErrorMessage is set. ValidationFunc returns an
        /// error message, or null or whitespace for valid text; for example, returning a message
        /// keeps the dialog open with that message shown.
        /// </summary>
        protected override void OK()
        {
            if (string.IsNullOrWhiteSpace(Text) && !string.IsNullOrWhiteSpace(EmptyErrorMessage))
            {
                ShowError(EmptyErrorMessage);
                return;
            }

            if (ValidationFunc != null)
            {
                var validationResult = ValidationFunc(Text);

                if (!string.IsNullOrWhiteSpace(validationResult))
                {
                    ShowError(validationResult);
                    return;
                }
            }

            // A Result that is already set is kept as is, so its Text is not refreshed from the
            // box.
            if (Result == null)
            {
                var result = new T
                {
                    Text = Text,
                };

                Result = result;
            }

            base.OK();
        }
    }

    public class TextboxDialogViewModel : TextboxDialogViewModel<TextboxDialogResult>
    {
    }

    public class NumberBoxDialogResult : TextboxDialogResult
    {
        public int Number { get; set; }
    }
}
