using System;
using System.Text;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Resources;
using MvvmCross;
using MvvmCross.Commands;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    /// <summary>
    /// Keypad dialog for the four-digit app passcode. Authentication checks the digits against
    /// the stored passcode; Setup asks for a new passcode twice and stores it; Change checks the
    /// old passcode first and then goes on as Setup. A wrong or mismatched entry clears the digits
    /// and calls PasscodeWrongAction, so the view can shake.
    /// </summary>
    public class PasscodeDialogViewModel : BaseDialogViewModel<PasscodeDialogResult>
    {
        public const int PASSCODE_LENGTH = 4;

        private enum Step
        {
            EnterCurrent,
            EnterNew,
            ConfirmNew
        }

        private readonly PasscodeDialogStyle _style;
        private readonly StringBuilder _entered = new StringBuilder();
        private Step _step;
        private string _newPasscode;
        private string _message;

        public PasscodeDialogViewModel(PasscodeDialogStyle style)
        {
            _style = style;
            ShowOK = false;
            Title = Strings.UI_PASSCODE;
            _step = style == PasscodeDialogStyle.Setup ? Step.EnterNew : Step.EnterCurrent;
            _message = MessageForStep();
        }

        /// <summary>
        /// Called after a wrong passcode or a confirmation that does not match.
        /// </summary>
        public Action PasscodeWrongAction { get; set; }

        /// <summary>
        /// How many digits of the current step have been entered.
        /// </summary>
        public int PasscodeEnteredLength => _entered.Length;

        /// <summary>
        /// What the user is asked for in the current step.
        /// </summary>
        public string Message
        {
            get => _message;
            private set
            {
                _message = value;
                RaisePropertyChanged(() => Message);
            }
        }

        public MvxCommand ZeroCommand => new MvxCommand(() => AddDigit('0'));
        public MvxCommand OneCommand => new MvxCommand(() => AddDigit('1'));
        public MvxCommand TwoCommand => new MvxCommand(() => AddDigit('2'));
        public MvxCommand ThreeCommand => new MvxCommand(() => AddDigit('3'));
        public MvxCommand FourCommand => new MvxCommand(() => AddDigit('4'));
        public MvxCommand FiveCommand => new MvxCommand(() => AddDigit('5'));
        public MvxCommand SixCommand => new MvxCommand(() => AddDigit('6'));
        public MvxCommand SevenCommand => new MvxCommand(() => AddDigit('7'));
        public MvxCommand EightCommand => new MvxCommand(() => AddDigit('8'));
        public MvxCommand NineCommand => new MvxCommand(() => AddDigit('9'));

        /// <summary>
        /// Removes the last digit; does nothing when none is entered.
        /// </summary>
        public MvxCommand DeleteCommand => new MvxCommand(() =>
        {
            if (_entered.Length > 0)
            {
                _entered.Length--;
                RaisePropertyChanged(() => PasscodeEnteredLength);
            }
        });

        private void AddDigit(char digit)
        {
            if (_entered.Length >= PASSCODE_LENGTH)
            {
                return;
            }
            _entered.Append(digit);
            RaisePropertyChanged(() => PasscodeEnteredLength);

            if (_entered.Length == PASSCODE_LENGTH)
            {
                var passcode = _entered.ToString();
                ClearDigits();
                PasscodeCompleted(passcode);
            }
        }

        private void PasscodeCompleted(string passcode)
        {
            var localRepo = Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo;
            switch (_step)
            {
                case Step.EnterCurrent:
                    if (!localRepo.ValidatePasscode(passcode))
                    {
                        PasscodeWrongAction?.Invoke();
                        return;
                    }
                    if (_style == PasscodeDialogStyle.Authentication)
                    {
                        OK();
                        return;
                    }
                    MoveTo(Step.EnterNew);
                    break;

                case Step.EnterNew:
                    _newPasscode = passcode;
                    MoveTo(Step.ConfirmNew);
                    break;

                case Step.ConfirmNew:
                    if (passcode != _newPasscode)
                    {
                        // The confirmation starts over from the first entry of the new passcode.
                        _newPasscode = null;
                        PasscodeWrongAction?.Invoke();
                        MoveTo(Step.EnterNew);
                        Message = Strings.MSG_PASSCODE_NOT_MATCH;
                        return;
                    }
                    localRepo.SetPasscode(passcode);
                    OK();
                    break;
            }
        }

        private void MoveTo(Step step)
        {
            _step = step;
            Message = MessageForStep();
        }

        private string MessageForStep()
        {
            bool changing = _style == PasscodeDialogStyle.Change;
            switch (_step)
            {
                case Step.EnterCurrent:
                    return changing ? Strings.UI_ENTER_OLD_PASSCODE : Strings.UI_ENTER_A_PASSCODE;
                case Step.EnterNew:
                    return changing ? Strings.UI_ENTER_NEW_PASSCODE : Strings.UI_ENTER_A_PASSCODE;
                default:
                    return changing ? Strings.UI_REENTER_NEW_PASSCODE : Strings.UI_REENTER_A_PASSCODE;
            }
        }

        private void ClearDigits()
        {
            _entered.Clear();
            RaisePropertyChanged(() => PasscodeEnteredLength);
        }
    }
}
