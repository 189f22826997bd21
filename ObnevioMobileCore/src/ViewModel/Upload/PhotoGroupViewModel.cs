using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
using MvvmCross.Navigation;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Mobile.Core.ViewModel.Upload
{
    // Stores data for a single row of photos.
    public class PhotoGroupViewModel : BaseViewModel
    {
        // Stores the title for this row. This is either a date or album name.
        public string Name { get; private set; }

        /// <summary>
        /// Stores an ordered collection of photos to display on this row.
        /// </summary>
        public List<PhotoViewModel> Photos { get; private set; }

        /// <summary>
        /// Set directly or by Update; it is not kept in sync with Photos on its own.
        /// </summary>
        private bool _isSelected;

        // Stores whether the photos on this row are all selected.
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
            }
        }

        // Creates a new instance with the Name member being set to the name.
        public PhotoGroupViewModel(string name)
        {
            Name = name;
            Photos = new List<PhotoViewModel>();
        }

        /// <summary>
        /// Leaves Name and Photos null, so Update would throw until Photos is assigned.
        /// </summary>
        public PhotoGroupViewModel(IMvxNavigationService navService = null) : base(navService) { }

        /// <summary>
        /// Updates whether the to set IsSelected to true if all photos on this row are selected.
        /// </summary>
        public void Update()
        {
            // An empty row counts as all selected, since All returns true for no elements.
            IsSelected = Photos.All(p => p.IsSelected);
        }
    }
}
