/*
 * Registers or removes a device for repository notifications. The DataContract and DataMember
 * attributes set the JSON names, so RegToken goes out as regtoken and Repo as repoName.
 * Unsubscribing sends only the device id, and both services use the single-argument JsonWebService
 * form, which names no response type.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using MvvmCross;

namespace Obnevio.Mobile.Core.Network.Session
{
    [DataContract]
    public class SubscribeRepoNotificationRequest
    {
        [DataMember(Name = "regtoken")]
        public string RegToken { get; set; }
        [DataMember(Name = "repoName")]
        public string Repo { get; set; }
        [DataMember(Name = "deviceid")]
        public string DeviceId { get; set; }
        [DataMember(Name = "sid")]
        public string Sid { get; set; }
    }

    [DataContract]
    public class UnsubscribeFormsNotificationRequest
    {
        [DataMember(Name = "deviceid")]
        public string DeviceId { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Connection.ashx/SubscribeRepoNotification")]
    public class SubscribeRepoNotificationWS : JsonWebService<SubscribeRepoNotificationRequest>
    {
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Connection.ashx/UnsubscribeRepoNotification")]
    public class UnsubscribeRepoNotificationWS : JsonWebService<UnsubscribeFormsNotificationRequest>
    {
    }

}
