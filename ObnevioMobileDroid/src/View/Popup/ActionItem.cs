using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Obnevio.Mobile.Droid.View.Popup
{
    /// <summary>
    /// Represents the state for each action item that gets rendered as a cell in the quick action popup.
    /// </summary>
    public class ActionItem
    {
        /// <summary>
        /// An ActionId of -1 marks an item without an action id. The parameterless and icon-only
        /// constructors both use it.
        /// </summary>
        public ActionItem() : this(-1, null, null)
        {
        }

        public ActionItem(int actionId, string title)
            : this(actionId, title, null)
        {
        }

        public ActionItem(Drawable icon)
            : this(-1, null, icon)
        {
        }

        public ActionItem(int actionId, string title, Drawable icon)
        {
            Title = title;
            Icon = icon;
            ActionId = actionId;
        }

        public int ActionId { get; set; }

        public Bitmap Thumb { get; set; }

        public string Title { get; set; }

        public Drawable Icon { get; set; }

        public bool IsSticky { get; set; }

        public bool Selected { get; set; }
    }
}
