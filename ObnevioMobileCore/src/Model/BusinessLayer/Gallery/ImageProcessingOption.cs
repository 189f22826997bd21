namespace Obnevio.Mobile.Core.Model.BusinessLayer.Gallery
{
    /// <summary>
    /// Processing asked of a page image, as a bit set: one color choice (ColorMask) combined with one
    /// cropping choice (CroppedMask). The capture-only requests (ShowCropping, ConvergeQuadCorners,
    /// PdfMagic) lie above both masks.
    /// </summary>
    [System.Flags]
    public enum ImageProcessingOption
    {
        None = 0,
        Gray = 1,
        Bitonal = 2,
        ColorMask = 3,
        AutoCropped = 4,
        ManualCropped = 8,
        CroppedMask = 12,
        GrayAutoCropped = 5,
        GrayManualCropped = 9,
        BitonalAutoCropped = 6,
        BitonalManualCropped = 10,
        ShowCropping = 16,
        ConvergeQuadCorners = 32,
        PdfMagic = 64,
        ConvergeQuadCornersPDFMagic = 96
    }
}
