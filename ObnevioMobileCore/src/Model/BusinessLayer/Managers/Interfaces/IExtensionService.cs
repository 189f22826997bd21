using Obnevio.Mobile.Core.ViewModel.Upload;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces
{
    /// <summary>
    /// Contract for what the app shares with its share extension.
    /// </summary>
    public interface IExtensionService
    {
        /// <summary>
        /// The share extension's view model while the extension is open, so sign-in and
        /// repository changes can update it; null otherwise.
        /// </summary>
        ShareExtensionViewModel SharedShareExtensionViewModel { get; set; }
    }
}
