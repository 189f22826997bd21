/*
 * Defines entry event names under RepoTopic.Entry, and EntryParameters, a contract holding an
 * activity type, a notification date and the affected entry IDs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    public static class RepoTopic
    {
        public static class Entry
        {
            /// <summary>
            /// Mutable static fields, like FormsTopic, so a change made anywhere affects every
            /// reader.
            /// </summary>
            public static String DeleteEntry = "Entry.Delete";
            public static String ModifyEntry = "Entry.Modify";
            public static String CopyEntry = "Entry.Copy";
            public static String MoveEntry = "Entry.Move";
            public static String RestoreEntry = "Entry.Restore";
            public static String SyncAll = "Entry.SyncAll";
        }
    }

    [DataContractAttribute]
    public class EntryParameters
    {
        [DataMember]
        public String ActivityType { get; set; }
        /// <summary>
        /// Non-nullable, so an absent date deserializes as DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime DateNotified { get; set; }
        /// <summary>
        /// EntryIdList is null, not empty, when the payload omits it.
        /// </summary>
        [DataMember]
        public List<int> EntryIdList { get; set; }
    }
}
