/*
 * Holds one field's values and flags as a data contract, mapping each property to its wire key and
 * leaving precision out of serialization.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Offline
{
    [DataContract(Name = "fieldPopulation", Namespace = "")]
    public class FieldPopulation
    {
        public FieldPopulation()
        {
            // New instances start with an empty, non-null list, but data-contract serializers skip
            // constructors, so a payload without "value" leaves this null.
            FieldValues = new List<string>();
        }

        [DataMember(Name = "id")]
        public int FieldId { get; set; }

        [DataMember(Name = "type")]
        public string FieldType { get; set; }

        [DataMember(Name = "value")]
        public List<string> FieldValues { get; set; }

        /// <summary>
        /// Nullable, so a missing column stays distinct from column 0.
        /// </summary>
        [DataMember(Name = "column")]
        public int? Column { get; set; }

        [DataMember(Name = "storeNum")]
        public int StoreNum { get; set; }

        [DataMember(Name = "expandColTable")]
        public bool ExpandColTable { get; set; }

        [DataMember(Name = "isStartEvent")]
        public bool IsStartEvent { get; set; }

        [DataMember(Name = "isAutoPopulate")]
        public bool IsAutoPopulate { get; set; }

        /// <summary>
        /// This wire key keeps its capitalized spelling, unlike the other keys.
        /// </summary>
        [DataMember(Name = "IsReadonlyOrPreviousData")]
        public bool IsReadonlyOrPreviousData { get; set; }

        [DataMember(Name = "defaultValue")]
        public string DefaultValue { get; set; }

        /// <summary>
        /// Not serialized, so it is lost on any round trip.
        /// </summary>
        [IgnoreDataMember]
        public int? precision { get; set; }
    }
}
