using System;
using System.Linq;
using SQLite;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline
{
    public class DocumentEntity : IEntity
    {
        /// <summary>
        /// Id is not exactly the ID of Document from database table "DocumentDescriptor".
        /// Considering we can have many document per file. Id here is [Document.Id (Id column in 'DocumentDescriptor' table)][FileId]
        /// Id: make sure to always uses HexToDec() to decode before calling any Forms API
        /// WARNING: Id is actually assigned by enumerating the documents without unique restraints or check, and you should save and use the doc number in mappings in json
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }

        /// <summary>
        /// The id of the keystore file entity it belongs to
        /// </summary>
        [Indexed]
        public int FileId { get; set; }

        /// <summary>
        /// DocumentDescriptor.Name in table 'DocumentDescriptor'. It could be null or empty, caller should handle such cases
        /// In the same keystore if this is null, json mapping file should be used determine the name of document.
        /// </summary>
        public string Name { get; set; }

        public string FullName { get; set; }

        public string Extension { get; set; }

        public string Type { get; set; }

        public string FullPath { get; set; }

        public DateTime CreationTime { get; set; }

        public DateTime CreationTimeUtc { get; set; }

        public string Latitude { get; set; }

        public string Longitude { get; set; }
    }
}
