/*
 * Drives a platform audio recorder through action delegates that the view sets, and returns the
 * file details the view writes into Path, Filename, Extension and MimeType. The commands update
 * the pause and stop flags and then call the matching action. The view reports the recording state
 * through IsRecording. When recording ends while not paused, that setter runs OKCommand, which
 * copies the file details into the result.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Input;
using Obnevio.Mobile.Core.Resources;
using MvvmCross.Commands;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public class AudioRecorderDialogResult : BaseDialogResult
    {
        public string Extension { get; set; }

        public string Filename { get; set; }

        public string Path { get; set; }

        public string MimeType { get; set; }
    }

    public class AudioRecorderDialogViewModel : BaseDialogViewModel<AudioRecorderDialogResult>
    {
        /// <summary>
        /// The view sets these; each one is called with a null check, so an unset action is
        /// skipped.
        /// </summary>
        public Action StartRecordingAction { get; set; }

        public Action StopRecordingAction { get; set; }

        public Action PauseRecordingAction { get; set; }

        public Action ResumeRecordingAction { get; set; }

        bool _isRecording;

        public bool IsPaused { get; set; }

        public AudioRecorderDialogViewModel()
        {
            Title = Strings.UI_RECORD;
            // OK stays disabled; the dialog completes through the IsRecording setter instead.
            OKEnabled = false;
        }

        /// <summary>
        /// Stays false until the first start, so Stop does nothing before recording has begun.
        /// </summary>
        public bool StopButtonEnable { get; set; }
        public ICommand StartRecordingCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Ignored while already recording.
                    if (IsRecording)
                    {
                        return;
                    }
                    if (!StopButtonEnable)
                    {
                        StopButtonEnable = true;
                        RaisePropertyChanged(() => StopButtonEnable);
                    }
                    // After a pause, the same button resumes instead of starting a new recording.
                    if (IsPaused)
                    {
                        IsPaused = false;
                        ResumeRecordingAction?.Invoke();
                    }
                    else
                    {
                        StartRecordingAction?.Invoke();
                    }
                });
            }
        }

        public ICommand PauseRecordingCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Pausing only works while recording. IsPaused is set before the action so
                    // that a later IsRecording = false from the view does not finish the dialog.
                    if (!IsRecording)
                    {
                        return;
                    }
                    IsPaused = true;
                    PauseRecordingAction?.Invoke();
                });
            }
        }

        public ICommand StopRecordingCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    if (!StopButtonEnable)
                    {
                        return;
                    }
                    // Clearing IsPaused first means the IsRecording = false that follows from the
                    // view will run OK.
                    IsPaused = false;
                    StopRecordingAction?.Invoke();
                });
            }
        }

        public ICommand ToggleRecordingCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Acts as a single record/pause button: start or resume when idle, pause while
                    // recording.
                    if (!IsRecording)
                    {
                        StartRecordingCommand.Execute(null);
                    }
                    else
                    {
                        PauseRecordingCommand.Execute(null);
                    }
                });
            }
        }

        public bool IsRecording
        {
            get { return _isRecording; }
            set
            {
                _isRecording = value;
                this.RaisePropertyChanged(() => IsRecording);
                // Recording ended and not paused means it was stopped, so the dialog completes.
                // For example, after a pause IsPaused is true, and the view setting IsRecording to
                // false leaves the dialog open.
                if (!_isRecording && !IsPaused)
                {
                    OKCommand.Execute(null);
                }
            }
        }

        // string is a path to the file

        public string Path { get; set; }

        public string Filename { get; set; }

        public string Extension { get; set; }

        public string MimeType { get; set; }

        protected override void OK()
        {
            // The result copies whatever file details the view stored before recording stopped.
            Result = new AudioRecorderDialogResult()
            {
                Path = Path,
                Filename = Filename,
                Extension = Extension,
                MimeType = MimeType
            };
            base.OK();
        }
    }
}
