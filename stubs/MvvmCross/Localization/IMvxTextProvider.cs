// Stands in for MvvmCross 6.4: MvvmCross.Localization.IMvxTextProvider (namespace MvvmCross.Localization).
// 001 imports the namespace; no member of it is called.
namespace MvvmCross.Localization
{
    public interface IMvxTextProvider
    {
        string GetText(string namespaceKey, string typeKey, string name);
    }
}
