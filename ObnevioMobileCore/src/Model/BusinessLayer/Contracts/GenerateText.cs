namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    /// <summary>
    /// Values of ProcessingProfile.GenerateText, the index into the profile's text generation
    /// languages: 0 (None, Off) makes no text, 1 (Accurate) the default recognition language.
    /// </summary>
    public static class GenerateText
    {
        public const int None = 0;

        public const int Off = None;

        public const int Accurate = 1;
    }
}
