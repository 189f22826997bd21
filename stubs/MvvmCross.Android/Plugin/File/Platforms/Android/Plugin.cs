// Stands in for MvvmCross 6.4: MvvmCross.Plugin.File.Platforms.Android.Plugin (namespace MvvmCross.Plugin.File.Platforms.Android).
namespace MvvmCross.Plugin.File.Platforms.Android
{
    /// <summary>
    /// Registers the app's file store as IMvxFileStore (built on first use).
    /// </summary>
    [MvxPlugin]
    public class Plugin : IMvxPlugin
    {
        public void Load()
        {
            Mvx.IoCProvider.RegisterSingleton<IMvxFileStore>(() => new MvxAndroidFileStore());
        }
    }
}
