/*
 * Data contracts for a conditional field rule. A rule holds criteria, each naming a referenced
 * field, an operator and a value, and targets, each naming a field and an action, with
 * CriteriaLogic as a string for combining the criteria. Position on each level carries the
 * ordering from the payload.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    [DataContract(Name = "fieldRule", Namespace = "")]
    public class FieldRuleDC
    {
        [DataMember(Name = "id")]
        public int? Id { get; set; }

        [DataMember(Name = "targets")]
        public List<RuleTargetDC> RuleTargets { get; set; }

        [DataMember(Name = "criteria")]
        public List<RuleCriterionDC> RuleCriteria { get; set; }

        [DataMember(Name = "criteriaLogic")]
        public string CriteriaLogic { get; set; }

        [DataMember(Name = "position")]
        public int? Position { get; set; }
    }

    [DataContract(Name = "criterion", Namespace = "")]
    public class RuleCriterionDC
    {
        /// <summary>
        /// The C# names differ from the wire keys: "referenceFieldId" maps to ConditionalFieldId
        /// and "value" maps to Condition.
        /// </summary>
        [DataMember(Name = "referenceFieldId")]
        public int? ConditionalFieldId { get; set; }

        [DataMember(Name = "operator")]
        public string Operator { get; set; }

        [DataMember(Name = "value")]
        public string Condition { get; set; }

        [DataMember(Name = "position")]
        public int? Position { get; set; }
    }

    [DataContract(Name = "target", Namespace = "")]
    public class RuleTargetDC
    {
        /// <summary>
        /// Field the action applies to when the criteria hold.
        /// </summary>
        [DataMember(Name = "targetFieldId")]
        public int? TargetFieldId { get; set; }

        [DataMember(Name = "action")]
        public string Action { get; set; }

        [DataMember(Name = "position")]
        public int? Position { get; set; }
    }


}
