/*
 * Carries the entry id as the navigation parameter of type AddRemoveTagsViewModelParameter. It has
 * no other state, and EntryId stays 0 until a caller sets it.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Navigation;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Core.ViewModel.Metadata
{
    public class AddRemoveTagsViewModelParameter
    {
        public AddRemoveTagsViewModelParameter()
        {
        }
        public int EntryId { get; set; }
    }
}
