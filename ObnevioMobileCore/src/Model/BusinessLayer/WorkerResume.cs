using Obnevio.Mobile.Core.Network.Forms.DataContract;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// A row of the worker resume (task) listing: one resume of the forms server, the page it came
    /// in on and the group it is shown under.
    /// </summary>
    public class WorkerResume : UpdatableObject
    {
        private bool _shouldHighlight;

        public WorkerResumeDC Entity { get; set; }

        public int PageIndex { get; set; }

        /// <summary>
        /// The group (section) the row is shown under.
        /// </summary>
        public string BucketName { get; set; }

        public string Title
        {
            get { return Entity?.StepName ?? ""; }
        }

        public string DetailText
        {
            get { return Entity?.Instance?.Title ?? ""; }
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
