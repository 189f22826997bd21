// Stands in for Mono.Android's Android.Locations.Geocoder and Address (turning place names into
// positions). The device has no geocoding backend: IsPresent is false and look-ups find nothing.
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.Runtime;

namespace Android.Locations
{
    [Register ("android/location/Geocoder", DoNotGenerateAcw = true)]
    public sealed class Geocoder : Java.Lang.Object
    {
        public Geocoder (Context context) { }
        public Geocoder (Context context, Java.Util.Locale locale) { }

        public static bool IsPresent => false;

        public IList<Address> GetFromLocationName (string locationName, int maxResults) => new List<Address> ();
        public IList<Address> GetFromLocation (double latitude, double longitude, int maxResults) => new List<Address> ();
        public Task<IList<Address>> GetFromLocationNameAsync (string locationName, int maxResults) => Task.FromResult (GetFromLocationName (locationName, maxResults));
        public Task<IList<Address>> GetFromLocationAsync (double latitude, double longitude, int maxResults) => Task.FromResult (GetFromLocation (latitude, longitude, maxResults));
    }

    [Register ("android/location/Address", DoNotGenerateAcw = true)]
    public class Address : Java.Lang.Object, Android.OS.IParcelable
    {
        readonly List<string> lines = new List<string> ();

        public Address (Java.Util.Locale locale) { Locale = locale; }

        public Java.Util.Locale Locale { get; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string FeatureName { get; set; }
        public string Locality { get; set; }
        public string CountryName { get; set; }
        public string CountryCode { get; set; }
        public string PostalCode { get; set; }
        public string Thoroughfare { get; set; }
        public int MaxAddressLineIndex => lines.Count - 1;
        public string GetAddressLine (int index) => index >= 0 && index < lines.Count ? lines [index] : null;
        public void SetAddressLine (int index, string line) { while (lines.Count <= index) lines.Add (null); lines [index] = line; }
    }
}
