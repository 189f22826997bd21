/*
 * Declares two empty IFeature marker classes that serve as FeatureSwitcher feature keys.
 */
using FeatureSwitcher;

namespace Obnevio.Mobile.Core.Util
{
    public class EsriFeature : IFeature
    {
        public EsriFeature()
        {
        }
    }

    public class BlurDetectionFeature : IFeature
    {
        public BlurDetectionFeature()
        {
        }
    }
}
