/*
 * Fetches the list of processes. The reply holds an optional total and a list of ProcessResource
 * items, each with an id, a name and a props object mapped onto ProcessDetails. DataMember names
 * set the keys: the outer members use lower-case keys such as id and props, while ProcessDetails
 * uses capitalized keys such as Id and Name.
 */
namespace Obnevio.Mobile.Core.Network.PAForms
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Rest;

    [IgnoreSessionTimeout]
    [RelativePath("api/forms/process")]
    public class PAGetProcessesWS : PABaseWebService<PAGetProcessesListResponse>
    {
    }

    [CollectionDataContract(Name = "PAGetProcessesListResult", ItemName = "PAGetProcessesResult", Namespace = "")]
    public class PAGetProcessesListResponse
    {
        /// <summary>
        /// Nullable, so a reply without a total stays distinct from a total of zero.
        /// </summary>
        [DataMember(Name = "queryTotal")]
        public int? queryTotal { get; set; }

        [DataMember(Name = "processes")]
        public List<ProcessResource> processes { get; set; }
    }

    [DataContract(Name = "ProcessResource", Namespace = "")]
    public class ProcessResource
    {
        [DataMember(Name = "id")]
        public Guid Id { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Id and Name appear both here and inside ProcessDetails, and each is bound to its own
        /// key.
        /// </summary>
        [DataMember(Name = "props")]
        public ProcessDetails Props { get; set; }
    }

    [DataContract(Name = "processDetails", Namespace = "")]
    public class ProcessDetails
    {
        [DataMember(Name = "Description")]
        public string Description { get; set; }

        /// <summary>
        /// The Guid members here are not nullable, so a missing key leaves them at their default
        /// rather than null.
        /// </summary>
        [DataMember(Name = "DraftProcessId")]
        public Guid DraftProcessId { get; set; }

        [DataMember(Name = "FriendlyUrl")]
        public string FriendlyUrl { get; set; }

        /// <summary>
        /// FriendlyUrl and FriendlyUrlInUse arrive as separate members, and nothing here ties the
        /// flag to the string.
        /// </summary>
        [DataMember(Name = "FriendlyUrlInUse")]
        public bool FriendlyUrlInUse { get; set; }

        [DataMember(Name = "HasMessageStartEvent")]
        public bool HasMessageStartEvent { get; set; }

        [DataMember(Name = "HasPendingChanges")]
        public bool HasPendingChanges { get; set; }

        [DataMember(Name = "HasValidationErrors")]
        public bool HasValidationErrors { get; set; }

        [DataMember(Name = "Id")]
        public Guid Id { get; set; }

        /// <summary>
        /// The status flags are plain bools, so an absent key reads as false.
        /// </summary>
        [DataMember(Name = "IsDeleted")]
        public bool IsDeleted { get; set; }

        [DataMember(Name = "IsDisabled")]
        public bool IsDisabled { get; set; }

        [DataMember(Name = "IsEmbedded")]
        public bool IsEmbedded { get; set; }

        [DataMember(Name = "IsHidden")]
        public bool IsHidden { get; set; }

        [DataMember(Name = "IsPublic")]
        public bool IsPublic { get; set; }

        [DataMember(Name = "IsPublicPortalProcess")]
        public bool IsPublicPortalProcess { get; set; }

        [DataMember(Name = "IsPublished")]
        public bool IsPublished { get; set; }

        [DataMember(Name = "Name")]
        public string Name { get; set; }

        [DataMember(Name = "SelectedProcessVersionId")]
        public Guid SelectedProcessVersionId { get; set; }

        [DataMember(Name = "Starred")]
        public bool Starred { get; set; }

        [DataMember(Name = "StartFormVersionId")]
        public Guid StartFormVersionId { get; set; }
    }
}
