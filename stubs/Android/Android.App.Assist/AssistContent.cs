// Stands in for Mono.Android's Android.App.Assist.AssistContent (content handed to the assistant); 002 only imports the namespace.
using Android.Runtime;

namespace Android.App.Assist
{
    [Register ("android/app/assist/AssistContent", DoNotGenerateAcw = true)]
    public class AssistContent : Java.Lang.Object
    {
        public Android.Net.Uri WebUri { get; set; }
        public Android.Content.Intent Intent { get; set; }
    }
}
