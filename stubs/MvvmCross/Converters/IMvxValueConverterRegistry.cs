// Stands in for MvvmCross 6.4: MvvmCross.Converters.IMvxValueConverterRegistry (namespace MvvmCross.Converters).
namespace MvvmCross.Converters
{
    public interface IMvxValueConverterRegistry
    {
        void AddOrOverwrite(string name, IMvxValueConverter converter);
    }
}
