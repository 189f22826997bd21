// Stands in for MvvmCross 6.4: MvvmCross.Converters.IMvxValueConverterLookup (namespace MvvmCross.Converters).
namespace MvvmCross.Converters
{
    public interface IMvxValueConverterLookup
    {
        IMvxValueConverter Find(string converterName);
    }
}
