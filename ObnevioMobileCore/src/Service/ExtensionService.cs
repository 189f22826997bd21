using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.ViewModel.Upload;

namespace Obnevio.Mobile.Core.Service
{
    /// <summary>
    /// Holds the share extension's view model, which registers itself here when it is created.
    /// </summary>
    public class ExtensionService : IExtensionService
    {
        public ShareExtensionViewModel SharedShareExtensionViewModel { get; set; }
    }
}
