/*
 * Describes one business process received from the server, with creation, update and publication
 * times in both UTC and offset form, the creator and updater users, favorite and save settings,
 * and the top-level processes it contains. It meets IOfflineEntity by reporting Name as its first
 * name, null for the other two names, and false for both kind flags. It also offers a search
 * through its processes for the step marked as the start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    [DataContract(Name = "businessProcess", Namespace = "")]
    public class BusinessProcessDC : UpdatableObject, IOfflineEntity
    {
        [DataMember(Name = "id")]
        public int? Id { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "friendlyName")]
        public string FriendlyName { get; set; }

        [DataMember(Name = "description")]
        public string Description { get; set; }

        [DataMember(Name = "createdAtUTC")]
        public DateTime? UTCDateCreated { get; set; }

        [DataMember(Name = "createdAt")]
        public DateTimeOffset? LocalDateCreated { get; set; }

        [DataMember(Name = "createdBy")]
        public UserDC Creator { get; set; }

        [DataMember(Name = "updatedAtUTC")]
        public DateTime? UTCDateUpdated { get; set; }

        [DataMember(Name = "updatedAt")]
        public DateTimeOffset? LocalDateUpdated { get; set; }

        [DataMember(Name = "updatedBy")]
        public UserDC UpdatedBy { get; set; }

        [DataMember(Name = "publishedAt")]
        public DateTime? DatePublished { get; set; }

        [DataMember(Name = "publishedAtLocalTime")]
        public DateTimeOffset? LocalDatePublished { get; set; }

        [DataMember(Name = "publishedBy")]
        public string PublishedBy { get; set; }

        /// <summary>
        /// The wire name is lastChange, while the property is named UpdateOption.
        /// </summary>
        [DataMember(Name = "lastChange")]
        public string UpdateOption { get; set; }

        [DataMember(Name = "isFavorite")]
        public bool? IsFavorite { get; set; }

        [DataMember(Name = "isActivated")]
        public bool? IsActivated { get; set; }

        [DataMember(Name = "urlToStart")]
        public string AbsoluteUrlToStartBP { get; set; }

        [DataMember(Name = "isSaveToLF")]
        public bool? IsSaveToLF { get; set; }

        [DataMember(Name = "saveToLFFormat")]
        public string SaveToLFFormat { get; set; }

        [DataMember(Name = "isSaveToLFXmlIncluded")]
        public bool? IsSaveToLFXmlIncluded { get; set; }

        [DataMember(Name = "hasAdminRole")]
        public bool? HasAdminRole { get; set; }

        [DataMember(Name = "isAnswersActiveForProcess")]
        public bool? IsAnswersActiveForProcess { get; set; }

        [DataMember(Name = "answersTopicName")]
        public string AnswersTopicNameForProcess { get; set; }

        [DataMember(Name = "processes")]
        public List<TopLevelProcessDC> ProcessList { get; set; }

        [DataMember(Name = "totalInstanceCount")]
        public int? TotalMainInstanceCount { get; set; }

        [DataMember(Name = "instanceInProgressCount")]
        public int? MainInstanceInProgressCount { get; set; }

        /// <summary>
        /// Maps the IOfflineEntity first name to Name, so it always reflects Name's current value;
        /// the second and third names are always null.
        /// </summary>
        public string FirstName
        {
            get
            {
                return Name;
            }
        }

        public string SecondName
        {
            get
            {
                return null;
            }
        }

        public string ThirdName
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// A business process always reports itself as neither an entry nor a folder.
        /// </summary>
        public bool IsEntry
        {
            get
            {
                return false;
            }
        }

        public bool IsFolder
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Walks the top-level processes in list order and returns the first step flagged
        /// IsFirstStep, stopping at the first process that has one. For example, if the first
        /// process has no flagged step and the second does, the second's step is returned. Returns
        /// null when ProcessList is null or empty, or when no step is flagged.
        /// </summary>
        public StepDC GetFirstStep()
        {
            StepDC firstStep = null;

            if (ProcessList != null)
            {
                foreach (TopLevelProcessDC topProcess in ProcessList)
                {
                    // Expects every top-level process to have a non-null RoutingObjectList and
                    // StepList. If several steps in one list are flagged, FirstOrDefault picks the
                    // earliest.
                    firstStep = topProcess.RoutingObjectList.StepList.FirstOrDefault(s => s.IsFirstStep);

                    if (firstStep != null)
                        break;
                }
            }

            return firstStep;
        }
    }
}
