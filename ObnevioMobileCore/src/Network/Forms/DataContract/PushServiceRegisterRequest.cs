/*
 * Carries the values of a push service registration request: user and device identity, client
 * type, application and group. No DataMember sets a Name, so each key is the property name
 * unchanged.
 */
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    [DataContract]
    public class PushServiceRegisterRequest
    {
        [DataMember]
        public string Sid { get; set; }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public ClientType ClientType { get; set; }

        [DataMember]
        public string DeviceId { get; set; }

        [DataMember]
        public string DeviceName { get; set; }

        [DataMember]
        public string Application { get; set; }

        [DataMember]
        public string GroupName { get; set; }
    }
}
