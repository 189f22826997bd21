// Stands in for Mono.Android's Android.Views.ViewTreeObserver (notifications about the view tree).
// Plain: a global layout listener is called once when it is added (layout has happened).
using System;
using Android.Runtime;

namespace Android.Views
{
    [Register ("android/view/ViewTreeObserver", DoNotGenerateAcw = true)]
    public sealed class ViewTreeObserver : Java.Lang.Object
    {
        EventHandler globalLayout;

        internal ViewTreeObserver ()
        {
        }

        public bool IsAlive => true;

        public event EventHandler GlobalLayout {
            add {
                globalLayout += value;
                value?.Invoke (this, EventArgs.Empty);
            }
            remove => globalLayout -= value;
        }

        public event EventHandler<PreDrawEventArgs> PreDraw;
        public event EventHandler ScrollChanged;

        public void AddOnGlobalLayoutListener (IOnGlobalLayoutListener listener) => listener?.OnGlobalLayout ();
        public void RemoveOnGlobalLayoutListener (IOnGlobalLayoutListener victim) { }
        public void RemoveGlobalOnLayoutListener (IOnGlobalLayoutListener victim) { }
        /// <summary>
        /// Pre-draw listeners are dropped and the PreDraw and ScrollChanged events are never raised
        /// here, whereas Android calls them before each draw and on each scroll.
        /// </summary>
        public void AddOnPreDrawListener (IOnPreDrawListener listener) { }
        public void RemoveOnPreDrawListener (IOnPreDrawListener victim) { }

        [Register ("android/view/ViewTreeObserver$OnGlobalLayoutListener", "", "Android.Views.ViewTreeObserver/IOnGlobalLayoutListenerInvoker")]
        public interface IOnGlobalLayoutListener : IJavaObject
        {
            void OnGlobalLayout ();
        }

        [Register ("android/view/ViewTreeObserver$OnPreDrawListener", "", "Android.Views.ViewTreeObserver/IOnPreDrawListenerInvoker")]
        public interface IOnPreDrawListener : IJavaObject
        {
            bool OnPreDraw ();
        }

        public class PreDrawEventArgs : EventArgs
        {
            public PreDrawEventArgs (bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }
    }
}
