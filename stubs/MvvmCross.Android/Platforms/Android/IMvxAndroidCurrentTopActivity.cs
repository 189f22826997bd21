// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity (namespace MvvmCross.Platforms.Android).
using Android.App;

namespace MvvmCross.Platforms.Android
{
    /// <summary>
    /// The activity now on top (null when none is running).
    /// </summary>
    public interface IMvxAndroidCurrentTopActivity
    {
        Activity Activity { get; }
    }
}
