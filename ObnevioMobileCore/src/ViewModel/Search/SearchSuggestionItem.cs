using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Core.ViewModel.Search
{
    /// <summary>
    /// Used to represent a search suggestion entry.
    /// </summary>
    public class SearchSuggestionItem : MvxViewModel
    {
        /// <summary>
        /// Search suggestion text value.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Backing field for IsHighlighted.
        /// </summary>
        private bool _isHighlighted;

        /// <summary>
        /// Whether the suggestion is highlighted.
        /// </summary>
        public bool IsHighlighted
        {
            get
            {
                return _isHighlighted;
            }
            set
            {
                _isHighlighted = value;
                // Raises the change event on every set, even when the value is the same, so bound
                // views always refresh.
                RaisePropertyChanged(() => IsHighlighted);
            }
        }
    }
}
