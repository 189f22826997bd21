// Stands in for MvvmCross 6.4: MvvmCross.Plugin.File.Platforms.Android.MvxAndroidFileStore (namespace MvvmCross.Plugin.File.Platforms.Android).
using MvvmCross.Platforms.Android;

namespace MvvmCross.Plugin.File.Platforms.Android
{
    /// <summary>
    /// The app's file store: paths are relative to the app's files folder.
    /// </summary>
    public class MvxAndroidFileStore : MvxIoFileStoreBase
    {
        public MvxAndroidFileStore()
            : base(true, Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>().ApplicationContext.FilesDir.Path)
        {
        }
    }
}
