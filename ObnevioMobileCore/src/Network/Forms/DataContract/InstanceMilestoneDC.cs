/*
 * Names one milestone with nullable UTC start and end times, so a missing end time stays null
 * instead of a default date.
 */
using System;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    [DataContract(Namespace = "", Name = "instanceMilestone")]
    public class InstanceMilestoneDC
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "startTimeUTC")]
        public DateTime? StartTimeUTC { get; set; }

        [DataMember(Name = "endTimeUTC")]
        public DateTime? EndTimeUTC { get; set; }
    }
}
