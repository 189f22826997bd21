// Stands in for MvvmCross 6.4: MvvmCross.Binding.Bindings.MvxBindingDescription (namespace MvvmCross.Binding.Bindings).
using MvvmCross.Converters;

namespace MvvmCross.Binding.Bindings
{
    /// <summary>
    /// One binding: the view's target name, the source path on the data context, and the
    /// converter, its parameter, the fallback value and the mode.
    /// </summary>
    public class MvxBindingDescription
    {
        public string TargetName { get; set; }

        public string SourcePath { get; set; }

        public IMvxValueConverter Converter { get; set; }

        public object ConverterParameter { get; set; }

        public object FallbackValue { get; set; }

        public bool HasFallbackValue { get; set; }

        public MvxBindingMode Mode { get; set; }
    }
}
