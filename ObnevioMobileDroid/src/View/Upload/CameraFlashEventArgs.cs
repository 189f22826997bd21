namespace Obnevio.Mobile.Droid.View.Upload
{
    using System;

    /// <summary>
    /// Event arguments for event indicating that the camera was successfully opened. Indicates if the camera supports flash.
    /// </summary>
    public class CameraFlashEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the CameraFlashEventArgs class.
        /// </summary>
        /// <param name="hasFlash">Value indicating if the camera has flash.</param>
        public CameraFlashEventArgs(bool hasFlash)
        {
            // HasFlash is fixed when the event is created; a later change to the camera's flash
            // modes is not reflected.
            this.HasFlash = hasFlash;
        }

        /// <summary>
        /// Gets a value indicating if the device has a camera that supports flash.
        /// </summary>
        public bool HasFlash { get; private set; }
    }
}
