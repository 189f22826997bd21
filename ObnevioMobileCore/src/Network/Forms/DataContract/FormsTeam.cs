/*
 * Minimal team contract: a non-nullable integer Id and a Name.
 */
using System;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    [DataContract]
    public class FormsTeam
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public String Name { get; set; }
    }
}
