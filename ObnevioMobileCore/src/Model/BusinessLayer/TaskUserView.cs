using System;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// A user of the process automation service as its user lists return them.
    /// </summary>
    [DataContract(Name = "taskuserview")]
    public class TaskUserView
    {
        [DataMember(Name = "id")]
        public Guid? Id { get; set; }

        [DataMember(Name = "longName")]
        public string LongName { get; set; }

        [DataMember(Name = "shortName")]
        public string ShortName { get; set; }
    }
}
