using System;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.BusinessProcess
{
    /// <summary>
    /// One event in the history of a business process instance. IsFirstItem and IsLastItem mark
    /// the ends of the list so the view can draw the time line.
    /// </summary>
    public class BpeHistoryItem
    {
        public string StepName { get; set; }

        public string Description { get; set; }

        public DateTime? Date { get; set; }

        public bool IsFirstItem { get; set; }

        public bool IsLastItem { get; set; }
    }
}
