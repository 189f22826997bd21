/*
 * Handler signature for screen-change events; Preserve keeps the linker from stripping it.
 */
using MvvmCross.Base;

#pragma warning disable 1591

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    [Android.Runtime.Preserve]
    public delegate void ScreenChangedEventHandler(object sender, ScreenChangedEventArgs e);
}
