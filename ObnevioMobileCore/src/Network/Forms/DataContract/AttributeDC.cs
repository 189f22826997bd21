/*
 * Carries one attribute record under the data contract name attribute, with an empty namespace.
 * Its nullable members let absent values stay null, and each attribute can list the FieldDC
 * entries mapped to it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Offline;
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    [DataContract(Name = "attribute", Namespace = "")]
    public class AttributeDC
    {
        [DataMember(Name = "id")]
        public int? Id { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "type")]
        public string Type { get; set; }

        [DataMember(Name = "isCollection")]
        public bool? IsCollection { get; set; }

        /// <summary>
        /// Holds the parent collection's numeric id, not a reference to the collection object.
        /// </summary>
        [DataMember(Name = "parentCollection")]
        public int? ParentCollectionId { get; set; }

        [DataMember(Name = "fieldsMapped")]
        public List<FieldDC> FieldsMapped { get; set; }
    }
}
