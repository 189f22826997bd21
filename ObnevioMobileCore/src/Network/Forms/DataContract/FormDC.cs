/*
 * Describes one form as an exchanged payload: its identity and type, its field, rule, formula,
 * attribute and lookup-rule lists, its settings, and raw data kept as a string.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    [DataContract(Namespace = "", Name = "form")]
    public class FormDC
    {
        /// <summary>
        /// With EmitDefaultValue false, a null Id is left out of the output rather than written as
        /// null.
        /// </summary>
        [DataMember(Name = "id", EmitDefaultValue = false)]
        public int? Id { get; set; }

        [DataMember(Name = "formType")]
        public string FormType { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "updatedAt")]
        public DateTime? DateUpdated { get; set; }

        /// <summary>
        /// A null list here or in fieldRules is omitted on output, but the other lists lack this
        /// setting and are written even when null.
        /// </summary>
        [DataMember(Name = "fields", EmitDefaultValue = false)]
        public List<FieldDC> FieldDCList { get; set; }

        [DataMember(Name = "fieldRules", EmitDefaultValue = false)]
        public List<FieldRuleDC> FieldRuleDCList { get; set; }

        [DataMember(Name = "setting")]
        public FormSettingsDC FormSettings { get; set; }

        [DataMember(Name = "isResponsive")]
        public bool? IsResponsive { get; set; }

        /// <summary>
        /// Kept as an unparsed string under the key "data".
        /// </summary>
        [DataMember(Name = "data")]
        public string JsonData { get; set; }

        [DataMember(Name = "formulas")]
        public List<FormulaDC> FormulaList { get; set; }

        [DataMember(Name = "attributes")]
        public List<AttributeDC> Attributes { get; set; }

        [DataMember(Name = "customErrorMsg")]
        public string CustomErrorMsg { get; set; }

        [DataMember(Name = "lookUpRules")]
        public List<LookupRuleDC> LookUpRulesList { get; set; }
    }
}
