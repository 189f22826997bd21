using Obnevio.Mobile.Core.Network.Forms.DataContract;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// A row of the process instance listing: one main instance of the forms server, the page it
    /// came in on and the group it is shown under.
    /// </summary>
    public class MainInstance : UpdatableObject
    {
        private bool _shouldHighlight;

        public MainInstanceDC Entity { get; set; }

        public int PageIndex { get; set; }

        /// <summary>
        /// The group (section) the row is shown under.
        /// </summary>
        public string BucketName { get; set; }

        public string Title
        {
            get { return Entity?.Title ?? ""; }
        }

        public string DetailText
        {
            get { return Entity?.TimeAgoByLastUpdateDetail ?? ""; }
        }

        public bool ShouldHighlight
        {
            get { return _shouldHighlight; }
            set
            {
                _shouldHighlight = value;
                OnPropertyChanged("ShouldHighlight", true);
            }
        }
    }
}
