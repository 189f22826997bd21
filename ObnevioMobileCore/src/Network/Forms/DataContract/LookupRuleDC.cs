/*
 * Models a lookup rule and its two child lists. Token matches pair a token with an external column
 * and a position. Populated parent fields pair a populated field with a parent field and an
 * external column. Every member has an explicit Order, so each class serializes its members in
 * declaration order. The child classes repeat the position and trigger members with different
 * types, so values cannot be copied between them without conversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Obnevio.Mobile.Core.Resources;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    /// <summary>
    /// This is the lookup rule found on Forms 10
    /// </summary>
    [DataContract(Namespace = "", Name = "lookupRule")]
    public class LookupRuleDC
    {
        #region Lookup Rule Properties
        [DataMember(Name = "externalDatabase", Order = 0)]
        public ExternalDatabaseDC ExternalDatabase { get; set; }

        [DataMember(Name = "createdBy", Order = 1)]
        public string CreatedBy { get; set; }

        [DataMember(Name = "dateCreated", Order = 2)]
        public DateTime? DateCreated { get; set; }

        [DataMember(Name = "lookupRuleID", Order = 3)]
        public int LookupRuleID { get; set; }

        [DataMember(Name = "tokenMatches", Order = 4)]
        public List<LookupTokenMatchDC> TokenMatches { get; set; }

        [DataMember(Name = "populatedParentFields", Order = 5)]
        public List<LookupPopulatedParentFieldDC> PopulatedParentFieldList { get; set; }

        /// <summary>
        /// Where in the list does this lookup rule go
        /// </summary>
        [DataMember(Name = "position", Order = 6)]
        public int Position { get; set; }

        [DataMember(Name = "sortBy", Order = 7)]
        public string SortBy { get; set; }

        [DataMember(Name = "isSortAscending", Order = 8)]
        public bool IsSortAscending { get; set; }
        #endregion
    }

    /// <summary>
    /// Matches tokens with lookup rules so we can match based off of what's inputted in the form.
    /// </summary>
    [DataContract(Namespace = "", Name = "lookupTokenMatch")]
    public class LookupTokenMatchDC
    {
        [DataMember(Name = "token", Order = 0)]
        public string Token { get; set; }

        [DataMember(Name = "externalColumn", Order = 1)]
        public string ExternalColumn { get; set; }

        [DataMember(Name = "position", Order = 2)]
        public int Position { get; set; }

        /// <summary>
        /// This is a short rather than a bool, so the payload must carry a number here, while
        /// LookupPopulatedParentFieldDC carries isTrigger as a bool.
        /// </summary>
        [DataMember(Name = "isTrigger", Order = 3)]
        public short IsTrigger { get; set; }
    }

    [DataContract(Namespace = "", Name = "lookupPopulatedParentField")]
    public class LookupPopulatedParentFieldDC
    {
        [DataMember(Name = "id", Order = 0)]
        public int? Id { get; set; }

        [DataMember(Name = "fieldPopulated", Order = 1)]
        public int? FieldPopulated { get; set; }

        /// <summary>
        /// The wire key is all lowercase, "parentfield", unlike the camel-case keys around it, and
        /// renaming it changes the payload key.
        /// </summary>
        [DataMember(Name = "parentfield", Order = 2)]
        public int? ParentField { get; set; }

        [DataMember(Name = "isTrigger", Order = 3)]
        public bool IsTrigger { get; set; }

        [DataMember(Name = "lookupRuleID", Order = 4)]
        public int LookupRuleID { get; set; }

        [DataMember(Name = "externalColumn", Order = 5)]
        public string ExternalColumn { get; set; }

        /// <summary>
        /// This is nullable here, while the Position members of LookupTokenMatchDC and LookupRuleDC
        /// are plain ints that read as 0 when absent.
        /// </summary>
        [DataMember(Name = "position", Order = 6)]
        public int? Position { get; set; }

        [DataMember(Name = "isColumnTableExpanded", Order = 7)]
        public bool IsColumnTableExpanded { get; set; }
    }
}
