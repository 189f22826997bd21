// Stands in for Mono.Android's Android.Manifest (permission names) and Android.Resource (the
// framework's own resource ids: attributes, layouts, ids, colours, drawables).
using Android.Runtime;

namespace Android
{
    [Register ("android/Manifest", DoNotGenerateAcw = true)]
    public sealed class Manifest : Java.Lang.Object
    {
        [Register ("android/Manifest$permission", DoNotGenerateAcw = true)]
        public sealed class Permission : Java.Lang.Object
        {
            /// <summary>
            /// Only a subset of the platform's permission names is defined here, while the real
            /// class defines a constant for every platform permission.
            /// </summary>
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string AccessNetworkState = "android.permission.ACCESS_NETWORK_STATE";
            public const string Camera = "android.permission.CAMERA";
            public const string Flashlight = "android.permission.FLASHLIGHT";
            public const string Internet = "android.permission.INTERNET";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string ReadMediaImages = "android.permission.READ_MEDIA_IMAGES";
            public const string RecordAudio = "android.permission.RECORD_AUDIO";
            public const string UseFingerprint = "android.permission.USE_FINGERPRINT";
            public const string UseBiometric = "android.permission.USE_BIOMETRIC";
            public const string Vibrate = "android.permission.VIBRATE";
            public const string WakeLock = "android.permission.WAKE_LOCK";
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
        }
    }

    [Register ("android/R", DoNotGenerateAcw = true)]
    public sealed class Resource : Java.Lang.Object
    {
        [Register ("android/R$attr", DoNotGenerateAcw = true)]
        public sealed class Attribute : Java.Lang.Object
        {
            /// <summary>
            /// Each nested class here holds only a few of the framework's resource ids, while the
            /// real classes list all of them.
            /// </summary>
            public const int ProgressBarStyle = 16842871;
            public const int ProgressBarStyleHorizontal = 16842872;
            public const int ProgressBarStyleSmall = 16842873;
            public const int ProgressBarStyleLarge = 16842874;
            public const int StateChecked = 16842912;
            public const int StatePressed = 16842919;
            public const int StateSelected = 16842913;
            public const int StateEnabled = 16842910;
            public const int StateFocused = 16842908;
            public const int SelectableItemBackground = 16843534;
            public const int TextColorPrimary = 16842806;
            public const int ColorAccent = 16843829;
            public const int ActionBarSize = 16843499;
        }

        [Register ("android/R$layout", DoNotGenerateAcw = true)]
        public sealed class Layout : Java.Lang.Object
        {
            public const int SimpleListItem1 = 17367043;
            public const int SimpleListItem2 = 17367044;
            public const int SimpleListItemChecked = 17367045;
            public const int SimpleListItemSingleChoice = 17367055;
            public const int SimpleListItemMultipleChoice = 17367056;
            public const int SimpleSpinnerItem = 17367048;
            public const int SimpleSpinnerDropDownItem = 17367049;
            public const int SimpleDropDownItem1Line = 17367050;
            public const int SimpleExpandableListItem1 = 17367046;
            public const int SimpleExpandableListItem2 = 17367047;
            /// <summary>
            /// This alias and SimpleExpandableListItem are extra names in this stub that the real
            /// Resource.Layout does not define.
            /// </summary>
            public const int SimpleListItem = SimpleListItem1;
            public const int SimpleExpandableListItem = SimpleExpandableListItem1;
        }

        [Register ("android/R$id", DoNotGenerateAcw = true)]
        public sealed class Id : Java.Lang.Object
        {
            public const int Content = 16908290;
            public const int Home = 16908332;
            public const int Text1 = 16908308;
            public const int Text2 = 16908309;
            public const int List = 16908298;
            public const int Empty = 16908292;
            public const int Icon = 16908294;
            public const int Title = 16908310;
            public const int Button1 = 16908313;
            public const int Button2 = 16908314;
            public const int Button3 = 16908315;
            public const int Message = 16908299;
        }

        [Register ("android/R$color", DoNotGenerateAcw = true)]
        public sealed class Color : Java.Lang.Object
        {
            public const int Black = 17170444;
            public const int White = 17170443;
            public const int Transparent = 17170445;
            public const int DarkerGray = 17170432;
        }

        [Register ("android/R$drawable", DoNotGenerateAcw = true)]
        public sealed class Drawable : Java.Lang.Object
        {
            public const int IcDialogAlert = 17301543;
            public const int IcDialogInfo = 17301659;
            public const int IcMenuCamera = 17301559;
            public const int IcMenuDelete = 17301564;
            public const int IcMenuShare = 17301586;
            public const int StatNotifyError = 17301624;
        }

        [Register ("android/R$string", DoNotGenerateAcw = true)]
        public sealed class String : Java.Lang.Object
        {
            public const int Ok = 17039370;
            public const int Cancel = 17039360;
            public const int Yes = 17039379;
            public const int No = 17039369;
        }

        [Register ("android/R$style", DoNotGenerateAcw = true)]
        public sealed class Style : Java.Lang.Object
        {
            public const int ThemeHoloLightDialog = 16973935;
            public const int ThemeDeviceDefaultDialog = 16974126;
            public const int ThemeDeviceDefaultLightDialog = 16974130;
            public const int ThemeHoloDialog = 16973931;
            public const int ThemeTranslucentNoTitleBar = 16973840;
            public const int AnimationDialog = 16973826;
        }
    }
}
