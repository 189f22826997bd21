// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.IMvxAndroidGlobals (namespace MvvmCross.Platforms.Android).
using System.Reflection;
using Android.Content;

namespace MvvmCross.Platforms.Android
{
    public interface IMvxAndroidGlobals
    {
        string ExecutableNamespace { get; }

        Assembly ExecutableAssembly { get; }

        Context ApplicationContext { get; }
    }
}
