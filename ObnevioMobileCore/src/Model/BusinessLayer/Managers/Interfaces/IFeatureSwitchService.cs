namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces
{
    /// <summary>
    /// Contract for the feature switches of the app.
    /// </summary>
    public interface IFeatureSwitchService
    {
        /// <summary>
        /// Whether Esri maps may be offered.
        /// </summary>
        bool IsEsriEnabled { get; }

        /// <summary>
        /// Whether captured pages are checked for blur.
        /// </summary>
        bool IsBlurDetectionEnabled { get; }
    }
}
