/*
 * Fills the recorder dialog's view-model actions with calls to Android's MediaRecorder once the
 * view model is set. Starting a recording names the file after the current time, sets the view
 * model's file fields to a path in the app cache directory, and keeps the started recorder in
 * _recorder. Pause and resume act on that field. Stopping, or OnDestroy, releases the recorder and
 * sets the field to null, so later pause and resume calls change only IsRecording.
 */
using System;
using System.IO;
using Android.Media;
using Obnevio.Mobile.Core.ViewModel.Dialog;

namespace Obnevio.Mobile.Droid.View.Dialog
{
    /// <summary>
    /// Records a voice note with the device's media recorder into the app's cache; stopping hands
    /// the file on through the view model, which closes the dialog with it.
    /// </summary>
    public class AudioRecorderDialogView : BaseDialogView<AudioRecorderDialogViewModel, AudioRecorderDialogResult>
    {
        private MediaRecorder _recorder;

        protected override int DialogResource => Resource.Layout.dialog_audio_recorder;

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            if (ViewModel == null)
            {
                return;
            }
            ViewModel.StartRecordingAction = () =>
            {
                // The name only goes down to the second, so two starts within the same second give
                // the same Path.
                ViewModel.Filename = string.Format("Recording_{0:yyyyMMdd_HHmmss}.amr", DateTime.Now);
                ViewModel.Extension = "amr";
                ViewModel.MimeType = "audio/amr";
                ViewModel.Path = Path.Combine(CurrentContext.CacheDir.AbsolutePath, ViewModel.Filename);
                _recorder = new MediaRecorder();
                // MediaRecorder needs the source, format, encoder and output file set in this
                // order, then Prepare, then Start; Android throws if the order is different.
                _recorder.SetAudioSource(AudioSource.Mic);
                _recorder.SetOutputFormat(OutputFormat.AmrNb);
                _recorder.SetAudioEncoder(AudioEncoder.AmrNb);
                _recorder.SetOutputFile(ViewModel.Path);
                _recorder.Prepare();
                _recorder.Start();
                ViewModel.IsRecording = true;
            };
            ViewModel.PauseRecordingAction = () =>
            {
                _recorder?.Pause();
                ViewModel.IsRecording = false;
            };
            ViewModel.ResumeRecordingAction = () =>
            {
                _recorder?.Resume();
                ViewModel.IsRecording = true;
            };
            ViewModel.StopRecordingAction = () =>
            {
                _recorder?.Stop();
                _recorder?.Release();
                _recorder = null;
                ViewModel.IsRecording = false;
            };
        }

        public override void OnDestroy()
        {
            _recorder?.Release();
            _recorder = null;
            base.OnDestroy();
        }
    }
}
