/*
 * Screen for choosing map layers. Prepare keeps the navigation request, and Initialize then uses
 * its key to fetch the layer container from the shared object storage service. Dispose removes
 * that stored object, so the container can be fetched through its key only during this view
 * model's lifetime.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.Resources;
using MvvmCross;
using System;
using MvvmCross.Navigation;
using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Core.ViewModel.Metadata
{
    public class MapLayerViewModel : ContentViewModel,IMvxViewModel<MapLayerViewModel.Request>
    {
        private Request _request;
        private string _mapProviderObjectKey;

        public MapLayerViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {

        }

        public void Prepare(MapLayerViewModel.Request parameter)
        {
            _request = parameter;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            OldInit(_request);
        }

        public string Title => Strings.UI_CHOOSE_LAYERS;

        public IContainLayers LayerContainer { get; set; }

        public class Request
        {
            public string MapProviderObjectKey { get; set; }
        }


        public override void Dispose()
        {
            // The key is set in OldInit, so removal uses whichever key the request supplied.
            Mvx.IoCProvider.Resolve<IObjectStorageService>().RemoveObject(_mapProviderObjectKey);
            base.Dispose();
        }

        public void OldInit(MapLayerViewModel.Request req)
        {
            _mapProviderObjectKey = req.MapProviderObjectKey;
            LayerContainer = Mvx.IoCProvider.Resolve<IObjectStorageService>().GetObject<IContainLayers>(_mapProviderObjectKey);
        }
    }
}
