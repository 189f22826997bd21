namespace Obnevio.Mobile.Core.ViewModel.Forms
{
    /// <summary>
    /// Holds display strings only. The constructor copies them without checks, so nulls stay null.
    /// </summary>
    public class ProcessStatusEntry
    {
        // Title, icon, end date used for displaying process status
        public ProcessStatusEntry(string title, string iconStatus, string endDate)
        {
            Title = title;
            IconStatus = iconStatus;
            EndDate = endDate;
        }

        public string Title { get; set; }
        public string IconStatus { get; set; }
        public string EndDate { get; set; }
    }
}
