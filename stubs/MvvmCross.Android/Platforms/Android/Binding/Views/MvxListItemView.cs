// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Binding.Views.MvxListItemView (namespace MvvmCross.Platforms.Android.Binding.Views).
using Android.Content;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace MvvmCross.Platforms.Android.Binding.Views
{
    /// <summary>
    /// A list row: its own binding context (data context = the row's item) and the content
    /// inflated from the template. The content's tag points back to the row, so a recycled
    /// content view finds its row again.
    /// </summary>
    public class MvxListItemView : FrameLayout, IMvxListItemView
    {
        public MvxListItemView(Context context, IMvxLayoutInflaterHolder layoutInflaterHolder, object dataContext, ViewGroup parent, int templateId)
            : base(context)
        {
            TemplateId = templateId;
            var bindingContext = new MvxAndroidBindingContext(context, layoutInflaterHolder, dataContext);
            BindingContext = bindingContext;
            Content = bindingContext.BindingInflate(templateId, parent, false);
            if (Content != null)
            {
                Content.Tag = this;
            }
        }

        public IMvxBindingContext BindingContext { get; set; }

        public int TemplateId { get; }

        public View Content { get; }

        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        /// <summary>
        /// The row a content view belongs to (null for other views).
        /// </summary>
        public static IMvxListItemView FromContent(View view)
        {
            return view as IMvxListItemView ?? view?.Tag as IMvxListItemView;
        }
    }
}
