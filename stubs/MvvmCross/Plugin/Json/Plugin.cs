// Stands in for MvvmCross 6.4: MvvmCross.Plugin.Json.Plugin (namespace MvvmCross.Plugin.Json).
using MvvmCross.Base;

namespace MvvmCross.Plugin.Json
{
    /// <summary>
    /// Registers the Newtonsoft.Json converter as IMvxJsonConverter and IMvxTextSerializer.
    /// </summary>
    [MvxPlugin]
    public class Plugin : IMvxPlugin
    {
        public void Load()
        {
            var converter = new MvxJsonConverter();
            Mvx.IoCProvider.RegisterSingleton<IMvxJsonConverter>(converter);
            Mvx.IoCProvider.RegisterSingleton<IMvxTextSerializer>(converter);
        }
    }
}
