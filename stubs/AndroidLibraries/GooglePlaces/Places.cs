// Stands in for the Google Places SDK for Android (Xamarin.Google.Android.Places): initialising the
// SDK, the places client, places and their fields, the autocomplete activity and the place-selection
// listener. Plain stand-in: the Places service is not available here, so building the autocomplete
// intent throws GooglePlayServicesNotAvailableException (as the callers expect when Play services
// are missing) and no place is ever picked.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Runtime;

namespace Google.Places
{
    public enum AutocompleteActivityMode
    {
        Fullscreen = 0,
        Overlay = 1,
    }

    /// <summary>A place: here only what the autocomplete result carries.</summary>
    public class Place : Java.Lang.Object
    {
        public Place (string name, string address)
        {
            Name = name;
            Address = address;
        }

        public string Name { get; }

        public string Address { get; }

        /// <summary>A field of a place a request can ask for.</summary>
        public sealed class Field : Java.Lang.Object
        {
            public static readonly Field Address = new Field ("ADDRESS");
            public static readonly Field Name = new Field ("NAME");
            public static readonly Field LatLng = new Field ("LAT_LNG");
            public static readonly Field Id = new Field ("ID");

            private readonly string _name;

            private Field (string name)
            {
                _name = name;
            }

            public override string ToString () => _name;
        }
    }

    public interface IPlaceSelectionListener : IJavaObject
    {
        void OnError (Statuses status);

        void OnPlaceSelected (Place place);
    }

    /// <summary>Fetches places; no requests can be made here.</summary>
    public sealed class PlacesClient : Java.Lang.Object
    {
        internal PlacesClient (Context context)
        {
            Context = context;
        }

        internal Context Context { get; }
    }

    public static class PlacesApi
    {
        public static bool IsInitialized { get; private set; }

        internal static string ApiKey { get; private set; }

        public static void Initialize (Context context, string apiKey)
        {
            if (context == null)
                throw new ArgumentNullException (nameof (context));
            ApiKey = apiKey;
            IsInitialized = true;
        }

        public static PlacesClient CreateClient (Context context)
        {
            if (!IsInitialized)
                throw new Java.Lang.IllegalStateException ("Places must be initialized first.");
            return new PlacesClient (context);
        }
    }

    public static class Autocomplete
    {
        /// <summary>Builds the intent of the autocomplete activity, which is not available here.</summary>
        public sealed class IntentBuilder : Java.Lang.Object
        {
            private readonly AutocompleteActivityMode _mode;
            private readonly List<Place.Field> _fields;

            public IntentBuilder (AutocompleteActivityMode mode, IList<Place.Field> fields)
            {
                _mode = mode;
                _fields = new List<Place.Field> (fields ?? throw new ArgumentNullException (nameof (fields)));
            }

            /// <summary>Throws GooglePlayServicesNotAvailableException: there is no autocomplete activity on this host.</summary>
            public Intent Build (Context context)
            {
                throw new GooglePlayServicesNotAvailableException (ConnectionResult.ServiceMissing);
            }
        }

        /// <summary>No autocomplete activity ever returns a place here; the intent cannot carry one.</summary>
        public static Place GetPlaceFromIntent (Intent intent)
        {
            throw new Java.Lang.IllegalArgumentException ("The intent holds no place.");
        }
    }
}
