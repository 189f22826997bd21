// Stands in for MvvmCross 6.4: MvvmCross.Plugin.Location.Platforms.Android.Plugin (namespace MvvmCross.Plugin.Location.Platforms.Android).
namespace MvvmCross.Plugin.Location.Platforms.Android
{
    /// <summary>
    /// Registers the built-in watcher as IMvxLocationWatcher (built on first use).
    /// </summary>
    [MvxPlugin]
    public class Plugin : IMvxPlugin
    {
        public void Load()
        {
            Mvx.IoCProvider.RegisterSingleton<IMvxLocationWatcher>(() => new MvxAndroidLocationWatcher());
        }
    }
}
