/*
 * Highlights a thumbnail item. It reuses the list item binding's view accessor and stored bool but
 * draws its own colors on the item and on its thumbnailTextView child.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace Obnevio.Mobile.Droid.Bindings
{
    using View = Android.Views.View;
    public class ThumbnailHighlightBinding : ListViewItemHighlightBinding
    {
		public ThumbnailHighlightBinding(View view) : base(view)
        {
		}

        /// <summary>
        /// Replaces the base method so that this class's SetItemBackground runs. The base class's
        /// private method of the same name is hidden, not overridden.
        /// </summary>
        protected override void SetValueImpl(object target, object value)
        {
            _currentValue = (bool)value;
            SetItemBackground();
        }


        private void SetItemBackground()
        {
            if (ItemView != null)
            {
                // The outer view gets border_focused when selected and transparent otherwise.
                ItemView.SetBackgroundResource(_currentValue 
                    ? Resource.Color.border_focused 
                    : Resource.Color.transparent);


                // Try to highlight thumbnail backgrounds
                TextView thumbnailTextView = (TextView)ItemView.FindViewById(Resource.Id.thumbnailTextView);
                // If the item has no thumbnailTextView child, only the outer background changes.
                if (thumbnailTextView != null)
                {
                    thumbnailTextView.SetBackgroundResource(_currentValue
                            ? Resource.Color.transparency_drawable_25
                            : Resource.Color.transparency_drawable_1);
                }
            }
        }
    }
}
