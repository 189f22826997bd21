/*
 * Stores a preconfigured search as an SQLite row. The field name list is kept in a JSON string
 * column, and each new instance gets a random id and the current repository name.
 */
using System;
using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;
using Newtonsoft.Json;
using SQLite;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Search
{
    public class PreconfiguredSearchEntity : UpdatableObject, IEntity
    {
        [PrimaryKey]
        public int Id { get; set; }

        public int TemplateId { get; set; }
        public double? Radius { get; set; }
        public string SearchType { get; set; }
        public string Repository { get; set; }
        public bool HasTemplate { get; set; }
        public string FieldNameListStr { get; set; }

        /// <summary>
        /// Not stored as its own column. Each get deserializes FieldNameListStr anew, so edits made
        /// to the returned list in place are not kept; assign the list back to save it.
        /// </summary>
        [Ignore]
        public List<string> FieldNameList
        { 
            get => string.IsNullOrEmpty(FieldNameListStr) 
                ? null 
                : JsonConvert.DeserializeObject<List<string>>(FieldNameListStr);
            set
            {
                // An empty list is stored as null, so it reads back as null rather than as an
                // empty list.
                if (value != null && value.Count > 0)
                {
                    FieldNameListStr = JsonConvert.SerializeObject(value);
                }
                else
                {
                    FieldNameListStr = null;
                }
            }
        }

        public QuickSearchOption SearchOption { get; set; }

        public PreconfiguredSearchEntity()
        {
            // The random int key comes from the hash code of a fresh Guid.
            Id = Guid.NewGuid().GetHashCode();
            Repository = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName;
        }
    }
}
