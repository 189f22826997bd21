namespace Obnevio.Mobile.Droid.View.Popup
{
    /// <summary>
    /// Values start at 1 rather than 0.
    /// </summary>
    public enum QuickActionAnimationStyle
    {
        GrowLeft = 1,
        GrowRight = 2,
        GrowFromCenter = 3,
        Reflect = 4,
        Auto = 5
    }

    public enum QuickActionLayout
    {
        Horizontal,
        Vertical
    }

    /// <summary>
    /// The quick action popup's list of action items, one cell each, addressed by position
    /// (ActionItemClickEventArgs looks the tapped item up here).
    /// </summary>
    public class QuickAction
    {
        private readonly System.Collections.Generic.List<ActionItem> _actionItems;

        public QuickAction(params ActionItem[] actionItems)
        {
            _actionItems = new System.Collections.Generic.List<ActionItem>(actionItems ?? new ActionItem[0]);
        }

        /// <summary>
        /// The item at the given position, or null when there is none.
        /// </summary>
        public ActionItem GetActionItem(int position)
        {
            if (position < 0 || position >= _actionItems.Count)
            {
                return null;
            }
            return _actionItems[position];
        }
    }
}
