/*
 * A BindableImageView that starts loading its image only once ShouldLoad is set to true.
 */
using Android.Content;
using Android.Util;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    public class ThumbnailImageView: BindableImageView
    {
        private  bool _shouldLoad;
        public ThumbnailImageView(Context context) 
            : base(context)
        {
        }

        public ThumbnailImageView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public bool ShouldLoad
        {
            get { return _shouldLoad; }
            set
            {
                _shouldLoad = value;
                // RequestLayout makes the base OnLayout run again and issue the image request now
                // that ShouldRequestImage is true. Setting false cancels nothing already pending.
                if (_shouldLoad)
                    RequestLayout();
            }
        }

        protected override bool ShouldRequestImage
        {
            get { return ShouldLoad; }
        }

    }
}
