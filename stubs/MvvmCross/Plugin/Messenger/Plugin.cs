// Stands in for MvvmCross 6.4: MvvmCross.Plugin.Messenger.Plugin (namespace MvvmCross.Plugin.Messenger).
namespace MvvmCross.Plugin.Messenger
{
    /// <summary>
    /// Registers one messenger hub as IMvxMessenger.
    /// </summary>
    [MvxPlugin]
    public class Plugin : IMvxPlugin
    {
        public void Load()
        {
            Mvx.IoCProvider.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
        }
    }
}
