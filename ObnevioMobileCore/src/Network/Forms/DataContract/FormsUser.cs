/*
 * User contract with string Sid, DisplayName and UserName; FormsTask and FormsTaskParameters use
 * it for owners, approvers and actors.
 */
using System;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    [DataContract]
    public class FormsUser
    {
        [DataMember]
        public String Sid { get; set; }
        [DataMember]
        public String DisplayName { get; set; }
        [DataMember]
        public String UserName { get; set; }
    }
}
