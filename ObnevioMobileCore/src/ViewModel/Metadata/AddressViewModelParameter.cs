/*
 * Carries the values handed to an address view model: whether location data exists, latitude and
 * longitude, the address text, the entry ID, and location description, coordinate and location
 * strings.
 */
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Newtonsoft.Json;

namespace Obnevio.Mobile.Core.ViewModel.Metadata
{
    public class AddressViewModelParameter
    {
        /// <summary>
        /// When false, the coordinate and text members below are not expected to describe a
        /// location.
        /// </summary>
        public bool HasData { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Address { get; set; }
        public int EntryId { get; set; }
        public string LocationDescription { get; set; }
        public string Coordinates { get; set; }
        public string Locations { get; set; }
    }
}
