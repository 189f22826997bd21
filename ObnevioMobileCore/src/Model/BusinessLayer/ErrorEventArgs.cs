using System;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Sent with Refreshed when a listing could not be loaded; Error is what the service reported.
    /// </summary>
    public class ErrorEventArgs : EventArgs
    {
        public Error Error { get; set; }
    }
}
