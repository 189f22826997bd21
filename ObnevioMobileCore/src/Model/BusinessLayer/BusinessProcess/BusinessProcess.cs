using System;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.BusinessProcess
{
    /// <summary>
    /// A repository business process that can be started on entries, as the startable processes
    /// service lists it. Processes sort by name, as the start list shows them.
    /// </summary>
    public class BusinessProcess : IComparable<BusinessProcess>
    {
        public int Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// What the starter is told before starting; empty when there is nothing to say.
        /// </summary>
        public string Instructions { get; set; }

        /// <summary>
        /// Index of the process icon.
        /// </summary>
        public int IconIndex { get; set; }

        public bool IsFavorite { get; set; }

        public bool IsRetired { get; set; }

        public bool IsDisabled { get; set; }

        public bool CanStart { get; set; }

        public bool CanView { get; set; }

        public int CompareTo(BusinessProcess other)
        {
            return string.Compare(Name, other?.Name, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
