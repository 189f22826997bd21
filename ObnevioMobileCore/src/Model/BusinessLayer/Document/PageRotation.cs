namespace Obnevio.Mobile.Core.Model.BusinessLayer.Document
{
    /// <summary>
    /// Clockwise rotation of a page image; each value is the angle in degrees.
    /// </summary>
    public enum PageRotation
    {
        None = 0,
        Rotate90 = 90,
        Rotate180 = 180,
        Rotate270 = 270
    }
}
