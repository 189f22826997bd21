using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms
{
    [DataContract]
    public class SubscribeFormsNotificationRequest
    {
        [DataMember(Name = "regtoken")]
        public string RegToken { get; set; }
        [DataMember(Name = "formServer")]
        public string FormServer { get; set; }
        [DataMember(Name = "deviceid")]
        public string DeviceId { get; set; }
        [DataMember(Name = "sid")]
        public string Sid { get; set; }
    }

    /// <summary>
    /// Registers this device for forms notifications of the given form server, through the
    /// mobile server like the repository notifications.
    /// </summary>
    [RelativePath("WebAccessMobile/WebAccessMobileService/Connection.ashx/SubscribeFormsNotification")]
    public class SubscribeFormsNotificationWS : JsonWebService<SubscribeFormsNotificationRequest>
    {
    }
}
