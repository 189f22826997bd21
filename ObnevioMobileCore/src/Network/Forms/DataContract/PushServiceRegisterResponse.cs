/*
 * Holds the values of a push service registration response: hub address and name, group, token and
 * application, each serialized under its own property name.
 */
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    [DataContract]
    public class PushServiceRegisterResponse
    {
        [DataMember]
        public string HubAddress { get; set; }

        [DataMember]
        public string HubName { get; set; }

        [DataMember]
        public string GroupName { get; set; }

        [DataMember]
        public string Token { get; set; }

        [DataMember]
        public string Application { get; set; }
    }
}
