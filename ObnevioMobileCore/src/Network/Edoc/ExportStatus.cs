namespace Obnevio.Mobile.Core.Network.Edoc
{
    /// <summary>
    /// State of an export; FailMsg holds the reason when State is FAILED.
    /// </summary>
    public class ExportStatus
    {
        public ExportState State { get; set; }

        public string FailMsg { get; set; }
    }
}
