/*
 * Data contracts for process and team lists read by the data contract serializer.
 * SimpleProcessResults holds the processes under "data" and a count under "queryTotal".
 * SimpleProcessDC and SimpleTeamDC map single items, and their DataMember names fix the wire keys,
 * so the C# property names can differ from them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract.PAForms
{
    /// <summary>
    /// The DataContract attribute on this class is required for its DataMember attributes to be
    /// honoured by the data contract serializer.
    /// </summary>
    [DataContract]
    public class SimpleProcessResults
    {
        [DataMember(Name = "data")]
        public IList<SimpleProcessDC> Processes { get; set; }

        [DataMember(Name = "queryTotal")]
        public int QueryTotal { get; set; }
    }

    [DataContract(Name = "simpleprocess")]
    public class SimpleProcessDC
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }
        [DataMember(Name = "url")]
        public string Url { get; set; }
        [DataMember(Name = "HasMessageStartEvent")]
        public bool HasMessageStartEvent { get; set; }
        [DataMember(Name = "thumbnailurl")]
        public string ThumbnailUrl { get; set; }
        /// <summary>
        /// Id is a Guid, so the wire value must parse as one or deserialization fails.
        /// </summary>
        [DataMember(Name = "id")]
        public Guid Id { get; set; }
        [DataMember(Name = "IsPublicPortalProcess")]
        public bool IsPublicPortalProcess { get; set; }
    }

    /// <summary>
    /// Unlike SimpleProcessDC, this contract sets an empty namespace. Its serialized form therefore
    /// carries no XML namespace, rather than the default one derived from the CLR namespace.
    /// </summary>
    [DataContract(Name = "team", Namespace = "")]
    public class SimpleTeamDC
    {
        [DataMember(Name = "id")]
        public Guid Id { get; set; }
        [DataMember(Name = "name")]
        public string Name { get; set; }
        /// <summary>
        /// The counts are nullable, so an absent value stays null instead of becoming zero.
        /// </summary>
        [DataMember(Name = "myTaskOwnedCount")]
        public int? MyTaskOwnedCount { get; set; }
        [DataMember(Name = "myTaskAvailableCount")]
        public int? MyTaskAvailableCount { get; set; }
    }
}
