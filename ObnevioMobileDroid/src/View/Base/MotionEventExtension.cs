using Android.Views;

namespace Obnevio.Mobile.Droid.View.Base
{
    public static class MotionEventExtension
    {
        /// <summary>
        /// check if MotionEvent occurs in the given view bound
        /// </summary>
        /// <param name="me"></param>
        /// <param name="v"></param>
        /// <returns></returns>
        public static bool IsWithinViewBounds(this MotionEvent me, Android.Views.View v)
        {
            var viewLocation = new int[2];
            v.GetLocationOnScreen(viewLocation);
            var x = viewLocation[0];
            var y = viewLocation[1];
            var width = v.Width;
            var height = v.Height;

            // Edges count as inside, so a touch exactly at x + width still returns true.
            if (me.RawX < x || me.RawX > x + width || me.RawY < y || me.RawY > y + height)
            {
                return false;
            }

            return true;
        }
    }
}
