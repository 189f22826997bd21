namespace Obnevio.Mobile.Core.Model.BusinessLayer.BusinessProcess
{
    /// <summary>
    /// A business process instance an entry takes part in.
    /// </summary>
    public class BpEntity
    {
        public long BpeId { get; set; }

        public string Title { get; set; }

        public string Status { get; set; }

        public int IconIndex { get; set; }
    }
}
