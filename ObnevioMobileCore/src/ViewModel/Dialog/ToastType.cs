
/*
 * Toast categories passed to ShowToast, each tagged with a ResourceName attribute naming a string
 * resource.
 */
namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public enum ToastType
    {
        /// <summary>
        /// Default is the first value, so an uninitialized ToastType field holds Default.
        /// </summary>
        [ResourceName("Notification_Description_General")]
        Default,
        [ResourceName("Notification_Description_Add")]
        Add,
        [ResourceName("Notification_Description_Copy")]
        Copy,
        [ResourceName("Notification_Description_Delete")]
        Delete,
        [ResourceName("Notification_Description_Remove")]
        Remove,
        [ResourceName("Notification_Description_Move")]
        Move,
        [ResourceName("Notification_Description_Save")]
        Save,
        [ResourceName("Notification_Description_Confirm")]
        Confirm,
        [ResourceName("Notification_Description_Print")]
        Print,
        [ResourceName("Notification_Description_Export")]
        Export,
        // Toast kinds the Android presenter shows with their own icon.
        [ResourceName("UI_WARNING")]
        Warning,
        [ResourceName("UI_ERROR")]
        Error,
        [ResourceName("Notification_Description_Read")]
        Read,
        [ResourceName("Notification_Description_Unread")]
        Unread,
        /// <summary>
        /// Upload and Download, like Warning and Error, use UI_ resource keys rather than
        /// Notification_Description_ keys.
        /// </summary>
        [ResourceName("UI_UPLOAD")]
        Upload,
        [ResourceName("UI_DOWNLOAD")]
        Download
    }
}
