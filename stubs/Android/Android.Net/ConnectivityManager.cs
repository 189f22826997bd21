// Stands in for Mono.Android's Android.Net.ConnectivityManager, NetworkInfo and ConnectivityType,
// and Android.Net.Wifi.WifiManager (network state). The device is connected as ANDROID_NETWORK
// says: `wifi` (the default, when the machine has a network interface up), `mobile` or `none`.
using System;
using System.Linq;
using System.Net.NetworkInformation;
using Android.Runtime;

namespace Android.Net
{
    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1,
        Ethernet = 9,
    }

    [Register ("android/net/ConnectivityManager", DoNotGenerateAcw = true)]
    public class ConnectivityManager : Java.Lang.Object
    {
        public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";

        internal ConnectivityManager ()
        {
        }

        /// <summary>The connection ANDROID_NETWORK names: mobile, none, else wifi.</summary>
        internal static string Network {
            get {
                var network = Environment.GetEnvironmentVariable ("ANDROID_NETWORK")?.Trim ().ToLowerInvariant ();
                return network == "mobile" || network == "none" ? network : "wifi";
            }
        }

        public NetworkInfo ActiveNetworkInfo {
            get {
                if (Network == "none")
                    return null;
                bool up;
                try {
                    up = NetworkInterface.GetIsNetworkAvailable ();
                } catch (NetworkInformationException) {
                    up = false;
                }
                return up ? new NetworkInfo (Network == "mobile" ? ConnectivityType.Mobile : ConnectivityType.Wifi, true) : null;
            }
        }

        /// <summary>
        /// Always returns an object, with IsConnected true only for the active type; Android
        /// returns null for a type the device does not support.
        /// </summary>
        public NetworkInfo GetNetworkInfo (ConnectivityType networkType)
        {
            var active = ActiveNetworkInfo;
            return new NetworkInfo (networkType, active != null && active.Type == networkType);
        }

        /// <summary>
        /// Metered only when ANDROID_NETWORK is mobile; a device decides this from the active
        /// network's capabilities.
        /// </summary>
        public bool IsActiveNetworkMetered => Network == "mobile";
    }

    [Register ("android/net/NetworkInfo", DoNotGenerateAcw = true)]
    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo (ConnectivityType type, bool connected)
        {
            Type = type;
            IsConnected = connected;
        }

        public ConnectivityType Type { get; }
        public string TypeName => Type == ConnectivityType.Wifi ? "WIFI" : Type.ToString ().ToUpperInvariant ();
        public bool IsConnected { get; }
        public bool IsConnectedOrConnecting => IsConnected;
        public bool IsAvailable => IsConnected;
        public bool IsRoaming => false;
    }
}

namespace Android.Net.Wifi
{
    [Register ("android/net/wifi/WifiManager", DoNotGenerateAcw = true)]
    public class WifiManager : Java.Lang.Object
    {
        public const string NetworkStateChangedAction = "android.net.wifi.STATE_CHANGE";
        public const string WifiStateChangedAction = "android.net.wifi.WIFI_STATE_CHANGED";

        internal WifiManager ()
        {
        }

        public bool IsWifiEnabled => ConnectivityManager.Network == "wifi";
    }
}
