using System;

namespace Obnevio.Mobile.Core.Service
{
    /// <summary>
    /// Raised by a scan instance when the scanner has delivered its last page.
    /// </summary>
    public class ScanComplete : EventArgs
    {
    }
}
