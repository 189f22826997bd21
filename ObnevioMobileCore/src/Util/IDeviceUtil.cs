/*
 * Platform device services behind one interface. It reports capabilities (camera, flash, scanning,
 * printing, Face ID, Touch ID), device and OS identity, help link and Wi-Fi or network state. It
 * also sets cookies, copies to the clipboard, opens maps by coordinates or search text, launches
 * Office for a URI, hashes strings to ints, and requests permissions, awaiting a bool for a
 * CorePermission.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Util
{
    public interface IDeviceUtil
    {
        bool HasCamera { get; }

        bool HasCameraFlash { get; }

        bool CanScan { get; }

        bool CanPrint { get; }

        string DeviceName { get; }

        string VersionString { get; }

        string OsName { get; }

        string OsVersion { get; }

        string OnlineHelpLink { get; }

        string DeviceID { get; set; }

        List<string> FoldersNeedToClear { get; }

        void SetCookie(string url, string name, string value);

        bool IsWifiConnected { get; }

        bool IsNetworkConnected { get; }

        /// <summary>
        /// Form notifications can be started and stopped, but repository notifications can only be
        /// started here.
        /// </summary>
        void StartFormNotificationService();

        void StopFormNotificationService();

        void StartRepoNotificationService();

        int ProduceHashCode(string str);

        void CopyToClipboard(string text);

        void OpenMap(double latitude, double longitude);

        void OpenMap(string searchString);

        void LaunchOffice(string uri);

        bool HasFaceID { get; }
        bool HasTouchID { get; }
        string BiometricString(string input);

        Task<bool> EnsurePermission(CorePermission perm);

        void EnsureFileChooserPermissions(int requestCode);
    }
}
