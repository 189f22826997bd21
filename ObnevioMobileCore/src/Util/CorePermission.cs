/*
 * Device permissions passed to IDeviceUtil.EnsurePermission, numbered from WriteStorage 0.
 */
namespace Obnevio.Mobile.Core.Util
{
    public enum CorePermission // we should match ZXing.Mobile.PermissionEvaluator.Permission
    {
        WriteStorage,
        UseFingerprint,
        Camera,
        ReadMediaImages,
    }
}
