/*
 * Extends ContentViewModelParameter with one extra bool, OnlyFavorite, so a form listing can be
 * opened with that option set.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Core.ViewModel.Listing
{
    public class FormListingViewModelParameter : ContentViewModelParameter
    {
        public bool OnlyFavorite { get; set; }
    }
}
