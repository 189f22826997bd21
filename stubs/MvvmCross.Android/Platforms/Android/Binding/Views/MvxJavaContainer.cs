// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Binding.Views.MvxJavaContainer (namespace MvvmCross.Platforms.Android.Binding.Views).
namespace MvvmCross.Platforms.Android.Binding.Views
{
    /// <summary>
    /// A .NET object handed to Android where a Java object is expected.
    /// </summary>
    public class MvxJavaContainer : Java.Lang.Object
    {
        public MvxJavaContainer(object obj)
        {
            Object = obj;
        }

        public object Object { get; }

        public override string ToString() => Object?.ToString() ?? string.Empty;
    }
}
