// Stands in for Mono.Android's Android.App.Admin.DevicePolicyManager (device administration); 002
// only imports the namespace. No device policy is set on this device.
using Android.Runtime;

namespace Android.App.Admin
{
    [Register ("android/app/admin/DevicePolicyManager", DoNotGenerateAcw = true)]
    public class DevicePolicyManager : Java.Lang.Object
    {
        internal DevicePolicyManager ()
        {
        }

        public bool IsDeviceOwnerApp (string packageName) => false;
        public bool IsProfileOwnerApp (string packageName) => false;
    }
}
