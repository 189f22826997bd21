/*
 * Pairs a FeatureRight value with a feature name string.
 */
namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    public class FeatureInfo
    {
        public FeatureRight Id { get; set;}

        public string Feature { get; set;}

    }
}
