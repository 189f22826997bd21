// Stands in for MvvmCross 6.4: MvvmCross.Converters.MvxBindingConstant (namespace MvvmCross.Converters).
namespace MvvmCross.Converters
{
    /// <summary>
    /// Special values a converter can return: UnsetValue leaves the target as it is.
    /// </summary>
    public sealed class MvxBindingConstant
    {
        public static readonly MvxBindingConstant DoNothing = new MvxBindingConstant("DoNothing");

        public static readonly MvxBindingConstant UnsetValue = new MvxBindingConstant("UnsetValue");

        private readonly string _name;

        private MvxBindingConstant(string name)
        {
            _name = name;
        }

        public override string ToString() => "Binding:" + _name;
    }
}
