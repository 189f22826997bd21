using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    /// <summary>
    /// This is the lookup rule found on Forms 9.2
    /// </summary>
    [DataContract(Namespace = "")]
    public class LookupRule
    {
        #region Lookup Rule Properties
        /// <summary>
        /// The class is a DataContract, so both DataContractSerializer and Json.NET apply these
        /// DataMember attributes.
        /// </summary>
        [DataMember(Name = "ruleId", EmitDefaultValue = false)]
        public int LookupRuleId { get; set; }

        [DataMember(Name = "trigger", EmitDefaultValue = false)]
        public List<int> TriggerField { get; set; }

        [DataMember(Name = "pass", EmitDefaultValue = false)]
        public List<int> FieldPassed { get; set; }

        [DataMember(Name = "populate", EmitDefaultValue = false)]
        public List<int> FieldPopulated { get; set; }

        /// <summary>
        /// With EmitDefaultValue false, ids and flags equal to 0 or false are left out of output,
        /// so readers must treat absence as the default.
        /// </summary>
        [DataMember(Name = "datasource", EmitDefaultValue = false)]
        public int DataSourceId { get; set; }

        [DataMember(Name = "type", EmitDefaultValue = false)]
        public int DataSourceType { get; set; }

        [DataMember(Name = "dsType", EmitDefaultValue = false)]
        public int DsType { get; set; }

        [DataMember(Name = "db", EmitDefaultValue = false)]
        public int DbProfile { get; set; }

        [DataMember(Name = "dbTable", EmitDefaultValue = false)]
        public string DbTable { get; set; }

        [DataMember(Name = "name", EmitDefaultValue = false)]
        public string Name { get; set; }

        /// <summary>
        /// Orders 10 to 16 put these members after the unordered ones, which come first.
        /// </summary>
        [DataMember(Name = "mapping", Order = 10, EmitDefaultValue = false)]
        public List<FieldColumnMapping> FieldColumnMapping { get; set; }

        [DataMember(Name = "matches", Order = 11, EmitDefaultValue = false)]
        public List<LookupColumnMatches> ColumnMatches { get; set; }

        [DataMember(Name = "position", Order = 12, EmitDefaultValue = false)]
        public int Position { get; set; }

        [DataMember(Name = "sortBy", Order = 13, EmitDefaultValue = false)]
        public string SortBy { get; set; }

        [DataMember(Name = "isSortAscending", Order = 14, EmitDefaultValue = false)]
        public bool IsSortAscending { get; set; }

        [DataMember(Name = "isAutoFillHidden", Order = 15, EmitDefaultValue = false)]
        public bool IsAutoFillHidden { get; set; }

        [DataMember(Name = "isDisabled", Order = 16, EmitDefaultValue = false)]
        public bool IsDisabled { get; set; }
        #endregion
    }

    /// <summary>
    /// A class to use when setting the fields from the lookup rule so we know which
    /// column table to populate for each field. Without this, the right column
    /// isn't populated in the column table for the fields.
    /// </summary>
    [DataContract(Namespace = "", Name = "fieldMapping")]
    public class FieldColumnMapping
    {
        /// <summary>
        /// Default-valued members are omitted, so a FieldId of 0 or ExpandColTable false never
        /// appears in output.
        /// </summary>
        [DataMember(Name = "fieldId", EmitDefaultValue = false)]
        public int FieldId { get; set; }

        [DataMember(Name = "column", EmitDefaultValue = false)]
        public string Column { get; set; }

        [DataMember(Name = "expandColTable", EmitDefaultValue = false)]
        public bool ExpandColTable { get; set; }
    }

    /// <summary>
    /// This is a match with the column name and the field ID
    /// </summary>
    [DataContract(Namespace = "")]
    public class LookupColumnMatches
    {
        /// <summary>
        /// Marked DataContract like LookupRule, so these DataMember names are applied.
        /// </summary>
        [DataMember(Name = "token", EmitDefaultValue = false)]
        public string Token { get; set; }

        [DataMember(Name = "column", EmitDefaultValue = false)]
        public string Column { get; set; }

        [DataMember(Name = "pos", EmitDefaultValue = false)]
        public int Pos { get; set; }

        [DataMember(Name = "fieldId", EmitDefaultValue = false)]
        public int FieldId { get; set; }

        /// <summary>
        /// Marked DataMember without a name, so it is still serialized under its property name.
        /// </summary>
        [DataMember]
        public bool AutoTrigger { get; set; }
    }
}
