using Obnevio.Mobile.Core.Network.Session;

namespace Obnevio.Mobile.Core.Network.Forms
{
    /// <summary>
    /// Removes the forms notification registration of this device.
    /// </summary>
    [RelativePath("WebAccessMobile/WebAccessMobileService/Connection.ashx/UnsubscribeFormsNotification")]
    public class UnsubscribeFormsNotificationWS : JsonWebService<UnsubscribeFormsNotificationRequest>
    {
    }
}
