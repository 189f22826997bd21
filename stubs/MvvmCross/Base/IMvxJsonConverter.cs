// Stands in for MvvmCross 6.4: MvvmCross.Base.IMvxJsonConverter (namespace MvvmCross.Base).
namespace MvvmCross.Base
{
    /// <summary>
    /// The JSON text serializer.
    /// </summary>
    public interface IMvxJsonConverter : IMvxTextSerializer
    {
    }
}
