using Android.Views;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    public partial class NewDocumentImageScrollView
    {
        /// <summary>
        /// Shared by every constructor: builds the image container as the only child, follows its
        /// image changes to fit a new image to the view, lets its overlays ask for a redraw, and
        /// starts the gesture detector for taps and double taps. The view draws itself (OnDraw
        /// scales the canvas), so drawing is switched on.
        /// </summary>
        private void Initialize()
        {
            _scaleFactor = 1f;

            Container = new NewDocumentImageContainer(Context);
            Container.ImageChanged += OnContainerImageChanged;
            Container.InvalidateScrollViewAction = Invalidate;
            Container.ScaleFactor = _scaleFactor;
            AddViewInLayout(Container, 0, new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent));

            _gestureDetector = new GestureDetector(Context, this);
            _gestureDetector.SetOnDoubleTapListener(this);

            SetWillNotDraw(false);
        }
    }
}
