/*
 * Numeric dialog that keeps typed text in _text, apart from Number, while Text always shows
 * Number. Typed text only takes effect through UpdateNumberFromText, which OK calls before
 * building the result. Increment and Decrement step within MinValue..MaxValue and resync the text
 * and button states.
 */
using Obnevio.Mobile.Core.Resources;
using MvvmCross.Commands;
using System.Windows.Input;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public class NumberBoxDialogViewModel : TextboxDialogViewModel<NumberBoxDialogResult>
    {
        /// <summary>
        /// Last text typed or set; null until Text is first set or UpdateNumberFromText runs, and
        /// this is what gets parsed.
        /// </summary>
        private string _text;
        public int MinValue { get; set; }
        public int MaxValue { get; set; }
        public int Number { get; set; }
        /// <summary>
        /// The getter ignores _text and always returns Number's string, so views show the last
        /// accepted value; the setter only stores raw input.
        /// </summary>
        public override string Text
        {
            get
            {
                return Number.ToString();
            }
            set
            {
                _text = value;
            }
        }

        /// <summary>
        /// Commits the parsed value and returns true when _text is an integer within
        /// MinValue..MaxValue inclusive; e.g. with range 1..10, "12" shows the error, resets _text
        /// to the current Number and returns false.
        /// </summary>
        public bool UpdateNumberFromText()
        {
            // Nothing typed yet means the current Number stands.
            _text = _text ?? Number.ToString();
            // If we're valid, change the number.
            if (IsTextValid(_text))
            {
                Number = int.Parse(_text);
                // Update the Can buttons
                RaisePropertyChanged(() => CanIncrement);
                RaisePropertyChanged(() => CanDecrement);
                return true;
            }

            // Otherwise, error.
            ShowError(string.Format(Strings.MSG_NUMBERBOX_INVALID, MinValue, MaxValue), null);
            _text = Number.ToString(); // Reset the text
            // Makes views reread the getter, replacing the rejected input with Number.
            RaisePropertyChanged(() => Text);
            return false;

        }

        /// <summary>
        /// The comparison is strict: with MaxValue 10 and Number 10, CanIncrement is false.
        /// </summary>
        public bool CanIncrement
        {
            get
            {
                return Number < MaxValue;
            }
        }

        public bool CanDecrement
        {
            get
            {
                return Number > MinValue;
            }
        }

        public ICommand IncrementCommand
        {
            get
            {
                // A new command object is created on every read.
                return new MvxCommand(Increment);
            }
        }

        public ICommand DecrementCommand
        {
            get
            {
                return new MvxCommand(Decrement);
            }
        }

        #region Private Helpers

        private bool IsTextValid(string text)
        {
            int parse;
            // Both bounds are inclusive; non-numeric text or a value outside the Int32 range fails
            // TryParse.
            return (int.TryParse(text, out parse) && parse <= MaxValue && parse >= MinValue);
        }

        #endregion

        // Override the OK button
        protected override void OK()
        {
            // Check the validity
            if (!UpdateNumberFromText())
            {
                return;
            }

            // Text here is Number's string, since the getter never returns _text.
            Result = new NumberBoxDialogResult
            {
                Text = Text,
                Number = Number
            };

            base.OK();
        }

        // Handles the buttons
        private void Increment()
        {
            // Update our number.
            if (CanIncrement)
            {
                // Guarded so this button never moves Number past MaxValue; the text reset and
                // notifications below still run when no step happens.
                Number++;
            }

            _text = Number.ToString();
            RaisePropertyChanged(() => Text);
            RaisePropertyChanged(() => CanIncrement);
            RaisePropertyChanged(() => CanDecrement);
        }
        private void Decrement()
        {
            // Update our number.
            if (CanDecrement)
            {
                Number--;
            }

            _text = Number.ToString();
            RaisePropertyChanged(() => Text);
            RaisePropertyChanged(() => CanIncrement);
            RaisePropertyChanged(() => CanDecrement);
        }

    }
}
