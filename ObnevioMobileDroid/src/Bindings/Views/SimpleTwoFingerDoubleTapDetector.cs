using Android.Views;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    /// <summary>
    /// Detector to recognize two finger double tap motion event
    /// </summary>
    public class SimpleTwoFingerDoubleTapDetector
    {
        /**
     * The timeout in milliseconds for detecting a two finger double tap.
     */
        private static readonly int TIMEOUT = ViewConfiguration.DoubleTapTimeout + 100;

        /**
         * The time of the first tap of a potential double tap gesture.
         */
        private long _mFirstDownTime;

        /**
         * Whether the two fingers are not touched at the same time.
         */
        private bool _mSeparateTouches;

        /**
         * The number of taps from two fingers.
         */
        private byte _mTwoFingerTapCount;

        private IOnTwoFingerDoubleTapListener _listener;

        /**
         * The listener for the special two finger double tap gesture.
         */
        public interface IOnTwoFingerDoubleTapListener
        {
            void OnTwoFingerDoubleTap(float x, float y);
        }

        public SimpleTwoFingerDoubleTapDetector(IOnTwoFingerDoubleTapListener listener)
        {
            _listener = listener;
        }

        /**
         * Resets the gesture detector.
         *
         * @param time reset to the given time.
         */
        private void Reset(long time)
        {
            _mFirstDownTime = time;
            _mSeparateTouches = false;
            _mTwoFingerTapCount = 0;
        }

        /**
         * Analyzes a MotionEvent to detect the double tap event
         * @param e the MotionEvent describing the touch event
         * @return whether the event is consumed by {@link IOnTwoFingerDoubleTapListener}.
         */
        public bool OnTouchEvent(MotionEvent e)
        {
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    // A Down starts a new window when none is open or the last one has expired; a
                    // Down inside the window keeps the count.
                    if (_mFirstDownTime == 0 || e.EventTime - _mFirstDownTime > TIMEOUT)
                    {
                        Reset(e.DownTime);
                    }
                    break;
                case MotionEventActions.PointerUp:
                    // A finger lifting while two are down counts as one two-finger tap; lifting
                    // from three or more cancels the window.
                    if (e.PointerCount == 2)
                    {
                        _mTwoFingerTapCount++;
                    }
                    else
                    {
                        _mFirstDownTime = 0;
                    }
                    break;
                case MotionEventActions.Up:
                    // The first Up of the gesture only arms detection; the second Up checks that
                    // there were two taps within the timeout.
                    if (!_mSeparateTouches)
                    {
                        _mSeparateTouches = true;
                    }
                    else
                    {
                        if (_mTwoFingerTapCount == 2 &&
                                e.EventTime - _mFirstDownTime < TIMEOUT)
                        {
                            _listener.OnTwoFingerDoubleTap(e.GetX(), e.GetY());
                            // Clearing the start time makes the next Down begin a new detection.
                            _mFirstDownTime = 0;
                            return true;
                        }
                    }
                    break;
            }
            return false;
        }
    }
}
