/*
 * Registers a Home activity for HomeViewModel that handles orientation and screen-size changes
 * without being recreated. All its behaviour comes from its generic base.
 */
using Android.App;
using Android.Content.PM;
using Obnevio.Mobile.Core.ViewModel;
using Android.Runtime;

namespace Obnevio.Mobile.Droid.View
{
    [Activity(Label = "Home", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenLayout | ConfigChanges.ScreenSize | ConfigChanges.SmallestScreenSize)]
    public class HomeView : HomeView<HomeViewModel>
    {
      
    }
}
