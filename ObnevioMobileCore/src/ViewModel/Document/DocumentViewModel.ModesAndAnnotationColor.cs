/*
 * Declares the display and annotation modes as enums nested in the partial document view model. It
 * also defines a bindable annotation colour entry that pairs an integer colour with a selection
 * flag. Bound views are told whenever that flag changes.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Core.ViewModel.Metadata;
using MvvmCross.Navigation;

namespace Obnevio.Mobile.Core.ViewModel.Document
{
    /// <summary>
    /// Document view model.
    /// </summary>
    public partial class DocumentViewModel : ContentViewModel, IClipboardSource, IBaseEntryClipboardSource<EntryListing, Obnevio.Mobile.Core.Model.BusinessLayer.Entry, EntryEntity>, MvvmCross.ViewModels.IMvxViewModel<DocumentViewModelParameter>
    {
		public enum ViewMode
		{
			Normal,
			ViewImage,
			FullScreen
		}

        public enum AnnotationMode
        {
            None,
            Edit,
            FreehandCreate,
            TextViewEdit,
            TextEdit
        }
    }

    public class AnnotationColor : MvvmCross.ViewModels.MvxNotifyPropertyChanged
    {
		public int Color {get;set;}
        bool _isSelected;
		/// <summary>
		/// Raises the change notification on every assignment, even when the value is unchanged, so
		/// each toggle in a colour list refreshes its bound view.
		/// </summary>
		public bool IsSelected { 
            get { return _isSelected; } 
            set { 
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Assigns through the property setter, so a change notification fires during construction
        /// as well; selection defaults to off.
        /// </summary>
        public AnnotationColor (int color, bool isSelected = false)
		{
			this.Color = color;
			this.IsSelected = isSelected;
            
		}
	}
}
