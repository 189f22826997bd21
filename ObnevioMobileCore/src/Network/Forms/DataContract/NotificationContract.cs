/*
 * Defines a notification record and a list type for many of them. NotificationContracts is a
 * List<NotificationContract> marked CollectionDataContract, so it serializes as a plain sequence
 * of items, and its KnownType names the item type. No DataMember sets a Name, so each key equals
 * its property name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    [CollectionDataContract]
    [KnownType(typeof(NotificationContract))]
    public class NotificationContracts : List<NotificationContract>
    {

    }

    [DataContract]
    public class NotificationContract
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string RecipientSid { get; set; }

        [DataMember]
        public string Application { get; set; }

        [DataMember]
        public string Topic { get; set; }

        /// <summary>
        /// Required for any notification, the message of the notification.
        /// </summary>
        [DataMember]
        public string Message { get; set; }

        /// <summary>
        /// The date the notification was generated
        /// </summary>
        [DataMember]
        public DateTime DateNotified { get; set; }

        [DataMember]
        public string Group { get; set; }
    }
}
