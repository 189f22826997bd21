/*
 * Declares the blur-check contract, plus a plain holder for a picked file's name, path and type.
 */
namespace Obnevio.Mobile.Core.Util
{
    public interface IBlurDetector
    {
        float Threshold { get; set; }

        bool CheckIfImageBlur(byte[] data);
    }

    public class FilePickerInfo
    {
        public string filename;
        public string filepath;
        public string type;
    }
}
