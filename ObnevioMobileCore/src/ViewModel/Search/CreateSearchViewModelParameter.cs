/*
 * Carries the options passed when opening the search screen: whether it is opened from the map,
 * edits an existing search, or should run the search straight away, on top of the base content
 * parameter.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Location;
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Model.BusinessLayer.Search;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross.ViewModels;
using Newtonsoft.Json;

namespace Obnevio.Mobile.Core.ViewModel.Search
{
    public class CreateSearchViewModelParameter : ContentViewModelParameter
    {
        public bool ShowFromMap { get; set; }
        public bool IsEditingSearch { get; set; }
        public bool ShouldRunSearch { get; set; }
    }
}
