// Stands in for Google Play services' Android.Gms.Common (Xamarin.GooglePlayServices.Basement /
// Base): availability checks, connection results and the Play services exceptions. Plain stand-in:
// Google Play services are never available here, so the availability check reports ServiceMissing.
using System;
using Android.Content;

namespace Android.Gms.Common
{
    /// <summary>The outcome of connecting to Google Play services.</summary>
    public sealed class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
        public const int ServiceVersionUpdateRequired = 2;
        public const int ServiceDisabled = 3;
        public const int ApiUnavailable = 16;

        public ConnectionResult (int errorCode)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; }

        public bool IsSuccess => ErrorCode == Success;
    }

    /// <summary>Checks whether Google Play services can be used.</summary>
    public class GoogleApiAvailability : Java.Lang.Object
    {
        private static readonly GoogleApiAvailability s_instance = new GoogleApiAvailability ();

        protected GoogleApiAvailability ()
        {
        }

        public static GoogleApiAvailability Instance => s_instance;

        /// <summary>Always ServiceMissing: there are no Google Play services on this host.</summary>
        public virtual int IsGooglePlayServicesAvailable (Context context)
        {
            return ConnectionResult.ServiceMissing;
        }
    }

    /// <summary>Google Play services are missing and cannot be installed or repaired.</summary>
    public class GooglePlayServicesNotAvailableException : Java.Lang.Exception
    {
        public GooglePlayServicesNotAvailableException (int errorCode) : base ("Google Play services are not available (" + errorCode + ").")
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; }
    }

    /// <summary>Google Play services are missing or out of date, and the user could fix that.</summary>
    public class GooglePlayServicesRepairableException : Java.Lang.Exception
    {
        public GooglePlayServicesRepairableException (int connectionStatusCode, string message, Intent intent) : base (message)
        {
            ConnectionStatusCode = connectionStatusCode;
            Intent = intent;
        }

        public int ConnectionStatusCode { get; }

        public Intent Intent { get; }
    }
}
