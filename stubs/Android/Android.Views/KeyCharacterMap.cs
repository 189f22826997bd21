// Stands in for Mono.Android's Android.Views.KeyCharacterMap (the keys a device has). The host has
// no hardware keys, as a phone with on-screen navigation.
using Android.Runtime;

namespace Android.Views
{
    [Register ("android/view/KeyCharacterMap", DoNotGenerateAcw = true)]
    public class KeyCharacterMap : Java.Lang.Object
    {
        public static bool DeviceHasKey ([GeneratedEnum] Keycode keyCode) => false;
    }
}
