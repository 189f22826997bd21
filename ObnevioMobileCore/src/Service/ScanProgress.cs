using System;

namespace Obnevio.Mobile.Core.Service
{
    /// <summary>
    /// Raised by a scan instance each time the scanner delivers a page into the scan folder.
    /// </summary>
    public class ScanProgress : EventArgs
    {
    }
}
