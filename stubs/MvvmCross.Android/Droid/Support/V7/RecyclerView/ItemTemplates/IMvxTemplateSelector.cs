// Stands in for MvvmCross 6.4: MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates.IMvxTemplateSelector (namespace MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates).
// 002 imports the namespace; no member of it is called.
namespace MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates
{
    /// <summary>
    /// Chooses a row layout per item.
    /// </summary>
    public interface IMvxTemplateSelector
    {
        int GetItemViewType(object forItemObject);

        int GetItemLayoutId(int fromViewType);
    }
}
