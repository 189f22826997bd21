using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    /// <summary>
    /// External database table definitions.
    /// </summary>
    [DataContract(Name = @"externalDatabaseTableData", Namespace = "")]
    public class ExternalDatabaseDefinitionDC
    {
        /// <summary>
        /// The external database table.
        /// </summary>
        [DataMember(Name = "table")]
        public ExternalDatabaseDC Table { get; set; }

        /// <summary>
        /// The column definitions.
        /// </summary>
        [DataMember(Name = "columnDefinitions")]
        public List<ExternalDatabaseTableColumnDefinitionDC> ColumnDefinitions { get; set; }

        /// <summary>
        /// The total number of rows in the external database table.
        /// </summary>
        [DataMember(Name = "totalRows")]
        public int TotalRows { get; set; }
    }

    /// <summary>
    /// The colum definition for external database table.
    /// </summary>
    [DataContract(Name = "externalDatabaseTableColumnDefinition", Namespace = "")]
    public class ExternalDatabaseTableColumnDefinitionDC
    {
        /// <summary>
        /// The column type is kept as the server's text, not parsed into a type.
        /// </summary>
        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "type")]
        public string Type { get; set; }
    }
}
