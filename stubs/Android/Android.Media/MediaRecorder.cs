// Stands in for Mono.Android's Android.Media.MediaRecorder and its AudioSource, OutputFormat and
// AudioEncoder. Plain: there is no microphone, so a recording is silence; on Stop the output
// file holds the recorded time as AMR-NB "no data" frames (20 ms each) whatever format was asked.
using System;
using System.Diagnostics;
using System.IO;
using Android.Runtime;

namespace Android.Media
{
    public enum AudioSource
    {
        Default = 0,
        Mic = 1,
    }

    public enum OutputFormat
    {
        Default = 0,
        ThreeGpp = 1,
        Mpeg4 = 2,
        AmrNb = 3,
    }

    public enum AudioEncoder
    {
        Default = 0,
        AmrNb = 1,
        Aac = 3,
    }

    [Register ("android/media/MediaRecorder", DoNotGenerateAcw = true)]
    public class MediaRecorder : Java.Lang.Object
    {
        readonly Stopwatch clock = new Stopwatch ();
        string path;
        bool prepared;

        public MediaRecorder () { }

        public void SetAudioSource ([GeneratedEnum] AudioSource audioSource) { }
        public void SetOutputFormat ([GeneratedEnum] OutputFormat outputFormat) { }
        public void SetAudioEncoder ([GeneratedEnum] AudioEncoder audioEncoder) { }
        public void SetAudioSamplingRate (int samplingRate) { }
        public void SetAudioEncodingBitRate (int bitRate) { }
        public void SetOutputFile (string path) => this.path = path;

        public void Prepare ()
        {
            if (path == null)
                throw new Java.Lang.IllegalStateException ("No output file set");
            prepared = true;
        }

        public void Start ()
        {
            if (!prepared)
                throw new Java.Lang.IllegalStateException ("start called in an invalid state");
            clock.Restart ();
        }

        public void Pause () => clock.Stop ();
        public void Resume () => clock.Start ();

        /// <summary>Writes the silent recording: at least one frame, one per 20 ms recorded.</summary>
        public void Stop ()
        {
            if (!prepared)
                throw new Java.Lang.IllegalStateException ("stop called in an invalid state");
            clock.Stop ();
            int frames = Math.Max (1, (int)(clock.ElapsedMilliseconds / 20));
            using (var file = File.Create (path)) {
                var header = System.Text.Encoding.ASCII.GetBytes ("#!AMR\n");
                file.Write (header, 0, header.Length);
                for (int i = 0; i < frames; i++)
                    file.WriteByte (0x7C);
            }
            prepared = false;
        }

        public void Reset () => prepared = false;
        public void Release () => prepared = false;
    }
}
