/*
 * Wraps one selectable user for the form screens, built from either a user data contract or a task
 * user view, and tracks whether it is highlighted.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Network.Forms.DataContract;

namespace Obnevio.Mobile.Core.ViewModel.Forms
{
    public class UserEntry : UpdatableObject
    {
        private bool _isHighlighted;

        public UserDC User { get; }

        public TaskUserView PAUser { get; }

        /// <summary>
        /// PAUser wins only when its Id has a value, so a PAUser entry with a null Id falls back to
        /// User, which is null for that constructor, and Id is null.
        /// </summary>
        public string Id => PAUser != null && PAUser.Id.HasValue ? PAUser.Id.ToString() : User?.ID.ToString();

        public string LongName => PAUser != null ? PAUser.LongName : User?.LongName;

        public string ShortName => PAUser != null ? PAUser.ShortName : User?.ShortName;

        public UserEntry(UserDC userDc) : base()
        {
            User = userDc;
        }

        public UserEntry(TaskUserView paUser) : base()
        {
            PAUser = paUser;
        }

        public bool IsHighlighted
        {
            get => _isHighlighted;
            set
            {
                _isHighlighted = value;
                OnPropertyChanged("IsHighlighted", true);
            }
        }
    }
}
