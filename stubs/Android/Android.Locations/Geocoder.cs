// Stands in for Mono.Android's Android.Locations.Geocoder and Address (turning place names into
// positions). The device's geocoding backend knows the places of the JSON file ANDROID_PLACES
// names (its "places": name, address lines, latitude, longitude; the server stand-in's
// definitions file): a name finds the places whose name or address holds it, a position the
// nearest places. Without it the device has no backend: IsPresent is false and look-ups find nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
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

        static string PlacesFile => Environment.GetEnvironmentVariable ("ANDROID_PLACES");

        public static bool IsPresent => !string.IsNullOrEmpty (PlacesFile);

        /// <summary>
        /// A null or blank name finds nothing here, while Android throws IllegalArgumentException
        /// for a null name.
        /// </summary>
        public IList<Address> GetFromLocationName (string locationName, int maxResults) =>
            Places ().Where (a => !string.IsNullOrWhiteSpace (locationName) && (a.FeatureName + "\n" + string.Join ("\n", Enumerable.Range (0, a.MaxAddressLineIndex + 1).Select (a.GetAddressLine))).Contains (locationName.Trim (), StringComparison.OrdinalIgnoreCase)).Take (maxResults).ToList<Address> ();

        /// <summary>
        /// Latitude and longitude go unchecked here; Android throws IllegalArgumentException when
        /// latitude is outside -90 to 90 or longitude outside -180 to 180.
        /// </summary>
        public IList<Address> GetFromLocation (double latitude, double longitude, int maxResults) =>
            Places ().OrderBy (a => Math.Pow (a.Latitude - latitude, 2) + Math.Pow ((a.Longitude - longitude) * Math.Cos (latitude * Math.PI / 180), 2)).Take (maxResults).ToList<Address> ();

        static List<Address> Places ()
        {
            var places = new List<Address> ();
            if (!IsPresent)
                return places;
            using var json = JsonDocument.Parse (File.ReadAllText (PlacesFile));
            if (!json.RootElement.TryGetProperty ("places", out var list))
                return places;
            foreach (var place in list.EnumerateArray ()) {
                var address = new Address (Java.Util.Locale.Default) { FeatureName = place.GetProperty ("name").GetString (), Latitude = place.GetProperty ("latitude").GetDouble (), Longitude = place.GetProperty ("longitude").GetDouble () };
                if (place.TryGetProperty ("address", out var lines))
                    foreach (var line in lines.EnumerateArray ())
                        address.SetAddressLine (address.MaxAddressLineIndex + 1, line.GetString ());
                places.Add (address);
            }
            return places;
        }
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
        /// <summary>
        /// A negative index gives null here, where Android throws IllegalArgumentException.
        /// </summary>
        public string GetAddressLine (int index) => index >= 0 && index < lines.Count ? lines [index] : null;
        public void SetAddressLine (int index, string line) { while (lines.Count <= index) lines.Add (null); lines [index] = line; }
    }
}
