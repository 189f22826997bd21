// Stands in for Mono.Android's Android.Content.IServiceConnection and Android.OS.IBinder / Binder
// (the link between a component and a bound service).
using Android.Runtime;

namespace Android.Content
{
    [Register ("android/content/ServiceConnection", "", "Android.Content.IServiceConnectionInvoker")]
    public interface IServiceConnection : IJavaObject
    {
        void OnServiceConnected (ComponentName name, Android.OS.IBinder service);
        void OnServiceDisconnected (ComponentName name);
    }

    /// <summary>Stands in for Android.Content.ActivityNotFoundException (no activity handles an intent).</summary>
    [Register ("android/content/ActivityNotFoundException", DoNotGenerateAcw = true)]
    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException () { }
        public ActivityNotFoundException (string name) : base (name) { }
    }
}

namespace Android.OS
{
    [Register ("android/os/IBinder", "", "Android.OS.IBinderInvoker")]
    public interface IBinder : IJavaObject
    {
        bool IsBinderAlive { get; }
    }

    [Register ("android/os/Binder", DoNotGenerateAcw = true)]
    public class Binder : Java.Lang.Object, IBinder
    {
        public bool IsBinderAlive => true;
    }
}
