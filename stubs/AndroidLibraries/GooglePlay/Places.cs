// Stands in for the legacy Google Play services Places API (Xamarin.GooglePlayServices.Places):
// Android.Gms.Location.Places (IPlace) and Android.Gms.Location.Places.UI (PlaceAutocomplete). Plain
// stand-in: nothing here reaches a Places service.
namespace Android.Gms.Location.Places
{
    /// <summary>A place picked by the legacy Places API.</summary>
    public interface IPlace : Android.Runtime.IJavaObject
    {
        string Id { get; }

        Java.Lang.ICharSequence NameFormatted { get; }

        Java.Lang.ICharSequence AddressFormatted { get; }
    }
}

namespace Android.Gms.Location.Places.UI
{
    /// <summary>The legacy autocomplete widget's modes.</summary>
    public static class PlaceAutocomplete
    {
        public const int ModeFullscreen = 1;
        public const int ModeOverlay = 2;
    }
}
