namespace Obnevio.Mobile.Core.Util
{
    public interface IBlurDetector
    {
        /// <summary>
        /// The blur cutoff used by CheckIfImageBlur.
        /// </summary>
        float Threshold { get; set; }

        bool CheckIfImageBlur(byte[] data);
    }
}
