namespace Obnevio.Mobile.Core.Model.BusinessLayer.BusinessProcess
{
    /// <summary>
    /// Details of a business process instance: its history and the instructions of its steps.
    /// Status and IconIndex are taken from the instance's BpEntity.
    /// </summary>
    public class BpeInfo
    {
        public long Id { get; set; }

        public string Title { get; set; }

        public string Status { get; set; }

        public int IconIndex { get; set; }

        public BpeHistoryItem[] History { get; set; }

        public BpStepInstructions[] Instructions { get; set; }
    }
}
