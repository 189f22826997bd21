/*
 * Data contract describing an external database table known to the server, including its
 * connection target, table name, row count and modification times. It is serialized as
 * "externalDatabase" with an empty namespace.
 */
using System;
using System.Runtime.Serialization;
namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    [DataContract(Name = @"externalDatabase", Namespace = "")]
    public class ExternalDatabaseDC
    {
        #region WebAccessForms properties

        [DataMember(Name = "id")]
        public int Id { get; set; }

        [DataMember(Name = "type")]
        public int Type { get; set; }

        [DataMember(Name = "server")]
        public string Server { get; set; }

        [DataMember(Name = "database")]
        public string Database { get; set; }

        [DataMember(Name = "tableName")]
        public string TableName { get; set; }

        [DataMember(Name = "user")]
        public string User { get; set; }

        /// <summary>
        /// With EmitDefaultValue false, the key is left out of the output when StoredProcedure is
        /// null, unlike the other members.
        /// </summary>
        [DataMember(Name = "storedProcedure", EmitDefaultValue = false)]
        public string StoredProcedure { get; set; }

        /// <summary>
        /// TotalRows and both dates are nullable, so missing values stay null rather than zero or
        /// MinValue.
        /// </summary>
        [DataMember(Name = "totalRows")]
        public int? TotalRows { get; set; }

        [DataMember(Name = "lastDefinitionModified")]
        public DateTime? LastDefinitionModified { get; set; }

        [DataMember(Name = "lastDataModified")]
        public DateTime? LastDataModified { get; set; }

        #endregion
    }
}
