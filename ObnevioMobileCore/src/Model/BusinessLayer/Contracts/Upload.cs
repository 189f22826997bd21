/*
 * Tracks one document upload and its processing progress as a SQLite row. The key is a hash of
 * repository, user and document id, so one row exists per document for each repository and user.
 * Token and orientation lists are kept in memory and stored through pipe-delimited string
 * properties that split and join them. An optional callback lets the code that updates progress
 * notify one listener.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using SQLite;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    public class Upload : IEntity
    {
        public Upload()
        {
        }

        /// <summary>
        /// Concatenates repoKey, userKey and docId with no separator, then hashes them into the
        /// primary key.
        /// </summary>
        public Upload(string repoKey, string userKey, int docId)
        {
            RepositoryKey = repoKey;
            UserKey = userKey;
            DocumentId = docId;
            Id = Mvx.IoCProvider.Resolve<IDeviceUtil>().ProduceHashCode(string.Format("{0}{1}{2}", RepositoryKey, UserKey, DocumentId));
        }

        /// <summary>
        /// Kept only in memory; it is a private field, not a mapped property.
        /// </summary>
        private Action _updateAction;

        // Entity data retrieved from DB
        [PrimaryKey]
        public int Id { get; set; }
        public string RepositoryKey { get; set; }
        public string UserKey { get; set; }
        public int DocumentId { get; set; }
        public int AutoCrop { get; set; }
        public int ColorConversion { get; set; }
        public int GenerateText { get; set; }
        public int Compression { get; set; }
        public int BlurDetection { get; set; }
        public int TotalCount { get; set; }
        public int UploadedCount { get; set; }
        public int ProcessedCount { get; set; }
        public int CompletedCount { get; set; }
        public int ImportFailureCount { get; set; }
        public int ProcessFailureCount { get; set; }
        public bool Completed { get; set; }
        public DateTime CreateTime { get; set; }
        public DateTime CompleteTime { get; set; }
        public string UploadToken { get; set; }
        public bool IsRws { get; set; }
        public int ParentId { get; set; }
        public string DocumentName { get; set; }
        public string RwsMetaDataChangesString { get; set; }
        public string RwsGeoLocationString { get; set; }

        // Data to be persisted as delimited strings
        public string TokensString
        {
            // Example: tokens ["a","b"] are stored as "a|b"; an empty list is stored as "".
            get
            {
                return string.Join("|", TokenList);
            }
            // Clear empties the list instance held now, so outside references to it are emptied
            // too. A non-empty value then swaps in a new list. Tokens must not contain "|",
            // because every "|" splits a token.
            set
            {
                TokenList.Clear();
                if (!string.IsNullOrEmpty(value))
                {
                    TokenList = value.Split('|').ToList();
                }
            }
        }

        /// <summary>
        /// The getter writes each orientation by enum name.
        /// </summary>
        public string OrientationsString
        {
            get
            {
                return string.Join("|", OrientationList);
            }
            set
            {
                OrientationList.Clear();
                if (!string.IsNullOrEmpty(value))
                {
                    // Names are parsed without regard to case; a piece that is no ImageOrientation
                    // name or number throws ArgumentException, so the whole load fails.
                    OrientationList = value.Split('|').Select(x => (ImageOrientation)Enum.Parse(typeof(ImageOrientation), x, true)).ToList();
                }
            }
        }

        // Data contained by entity, not stored in DB
        [Ignore]
        public List<string> TokenList { get; set; } = new List<string>();
        /// <summary>
        /// Filled only through OrientationsString when loading, or directly by callers.
        /// </summary>
        [Ignore]
        public List<ImageOrientation> OrientationList { get; set; } = new List<ImageOrientation>();

        /// <summary>
        /// Only one callback is kept; a new call replaces the previous one, and null removes it.
        /// </summary>
        public void SetUpdateAction(Action action)
        {
            _updateAction = action;
        }

        /// <summary>
        /// Does nothing if no callback has been set.
        /// </summary>
        public void OnUpdated()
        {
            if (_updateAction != null)
            {
                _updateAction.Invoke();
            }
        }
    }
}
