using System;

namespace Obnevio.Mobile.Droid.View.Popup
{
    public class ActionItemClickEventArgs : EventArgs
    {
        /// <summary>
        /// The ActionItem is looked up once, here. Later changes to the source's items do not
        /// change it, and source must not be null.
        /// </summary>
        public ActionItemClickEventArgs(QuickAction source, int position)
        {
            Source = source;
            Position = position;
            ActionItem = source.GetActionItem(position);
        }

        /// <summary>
        /// Gets the position in the list where the click originated from.
        /// </summary>
        public int Position { get; private set; }
        
        /// <summary>
        /// Gets the source of the OnClick event.
        /// </summary>
        public QuickAction Source { get; private set; }

        /// <summary>
        /// Gets the ActionItem that represents the cell that was tapped.
        /// </summary>
        public ActionItem ActionItem { get; private set; }
    }
}
