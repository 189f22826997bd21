/*
 * Describes one column of a local table, built from a server column definition plus two date-time
 * flags.
 */
using Obnevio.Mobile.Core.Network.Forms.DataContract;
namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    public class LocalTableColumnDefinition
    {
        public LocalTableColumnDefinition()
        {

        }

        /// <summary>
        /// Copies Name and Type from col. Both flags stay false, and a null col throws
        /// NullReferenceException.
        /// </summary>
        public LocalTableColumnDefinition(ExternalDatabaseTableColumnDefinitionDC col)
        {
            Name = col.Name;
            ServerType = col.Type;
        }
        public string Name { get; set; }

        public string ServerType { get; set; }

        public bool StoreDateTime { get; set; }

        public bool IsDateTimeColumn { get; set; }
    }
}
