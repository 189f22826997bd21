/*
 * Shared part of the partial blur detector; only the Threshold setting is declared here.
 */
namespace Obnevio.Mobile.Core.Util
{
    public partial class BlurDetector : IBlurDetector
    {
        public float Threshold { get; set; }
    }
}
