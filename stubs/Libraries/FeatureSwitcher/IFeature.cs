// Stands in for FeatureSwitcher's IFeature (the marker interface of a feature key).
namespace FeatureSwitcher
{
    public interface IFeature
    {
    }
}
