// Stands in for MvvmCross 6.4: MvvmCross.Plugin.IMvxPlugin (namespace MvvmCross.Plugin).
namespace MvvmCross.Plugin
{
    /// <summary>
    /// A plugin registers its services in the container when the setup loads it.
    /// </summary>
    public interface IMvxPlugin
    {
        void Load();
    }
}
