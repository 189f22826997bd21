using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Droid.Util;
using MvvmCross;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    using View = Android.Views.View;
    /// <summary>
    /// View that overlays over the page view to provide signature support
    /// </summary>
    public class SignatureOverlayView : ViewGroup
    {
        /// <summary>
        /// Cached the signature views, so we don't need to new a signature view every time
        /// </summary>
        readonly Dictionary<long, SignatureView> _signatureCache = new Dictionary<long, SignatureView>();

        /// <summary>
        /// Cached the tocuh slop of the equipment
        /// </summary>
        int _touchSlop;

        /// <summary>
        /// The signatures we should display
        /// </summary>
        ObservableCollection<Signature> _signatures;

        /// <summary>
        /// The scale factor of current display
        /// </summary>
        float _scaleFactor;

        /// <summary>
        /// The rotation of current page
        /// </summary>
        int _rotation;

        /// <summary>
        /// The ratio between the screen view size and the page size
        /// </summary>
        float _displayRatio;

        /// <summary>
        /// The X coordinate that represent the start point of a signature touch
        /// </summary>
        float _originTouchX;

        /// <summary>
        /// The Y coordinate that represent the start point of a signature touch
        /// </summary>
        float _originTouchY;

        /// <summary>
        /// The rectangle of the signature being touch before a move action
        /// </summary>
        RectF _originRect;

        /// <summary>
        /// Whether a tap event has been consumed
        /// </summary>
        bool _alwaysInTapRegion;

        /// <summary>
        /// The current active signature view being touched
        /// </summary>
        SignatureView _activeSignatureView;

        /// <summary>
        /// Whether the current touch is on the resizing handle
        /// </summary>
        bool _hitResizeHandle;

        public SignatureOverlayView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize();
        }

        public SignatureOverlayView(Context context) : base(context)
        {
            Initialize();
        }

        public SignatureOverlayView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public SignatureOverlayView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize();
        }

        public SignatureOverlayView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize();
        }

        /// <summary>
        /// Initialize the params before using this view
        /// </summary>
        private void Initialize()
        {
            var configuration = ViewConfiguration.Get(Context);
            _touchSlop = configuration.ScaledTouchSlop;
        }

        /// <summary>
        /// Gets or sets the signatures we want to apply on the page
        /// </summary>
        public ObservableCollection<Signature> Signatures
        {
            get { return _signatures; }
            set
            {
                // Unhook the old collection first so its changes no longer reach this view.
                if (_signatures != null)
                {
                    _signatures.CollectionChanged -= OnSignaturesCollectionChanged;
                }
                _signatures = value;
                if (_signatures != null)
                {
                    _signatures.CollectionChanged += OnSignaturesCollectionChanged;
                }
                // The view set is rebuilt on every assignment, including null, which leaves the
                // overlay empty.
                Reload();
                RequestLayout();
                ForceLayout();
            }
        }

        /// <summary>
        /// Observes the collection change event of binding signatures
        /// </summary>
        /// <param name="sender">The observable collection</param>
        /// <param name="e">The collection change event details</param>
        private void OnSignaturesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Replace removes the old items before adding the new ones, so a replaced item that
            // keeps its CreationTicks gets a fresh view.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                    if (e.OldItems != null)
                    {
                        foreach (var item in e.OldItems)
                        {
                            RemoveSignature(item as Signature);
                        }
                    }
                    if (e.NewItems != null)
                    {
                        foreach (var item in e.NewItems)
                        {
                            AddSignature(item as Signature);
                        }
                    }
                    break;
                // Reset carries no item lists, so everything is rebuilt from the current
                // collection.
                case NotifyCollectionChangedAction.Reset:
                    Reload();
                    break;
            }
            RequestLayout();
            ForceLayout();
        }

        /// <summary>
        /// Reload the signatures
        /// </summary>
        private void Reload()
        {
            Clear();
            if (Signatures == null)
            {
                return;
            }
            foreach (var item in Signatures)
            {
                AddSignature(item);
            }
        }

        /// <summary>
        /// Clear the signatures application view
        /// </summary>
        private void Clear()
        {
            RemoveAllViews();
            _signatureCache.Clear();
        }

        /// <summary>
        /// Add the signature to view and to the cache
        /// </summary>
        /// <param name="signature">The signature we want to add</param>
        private void AddSignature(Signature signature)
        {
            if (signature == null)
            {
                return;
            }
            // Views are keyed by CreationTicks, so two signatures with equal ticks share a single
            // view and the second is skipped.
            if (!_signatureCache.ContainsKey(signature.CreationTicks))
            {
                var signatureView = new SignatureView(Context, signature, PageRotation, ScaleFactor, DisplayRatio);
                _signatureCache[signature.CreationTicks] = signatureView;
                // AddViewInLayout does not request a layout itself; callers request one after the
                // change.
                AddViewInLayout(signatureView, -1, new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent));
            }
        }

        /// <summary>
        /// Removes the signature from view and from the cache
        /// </summary>
        /// <param name="signature">The signature we want to remove</param>
        private void RemoveSignature(Signature signature)
        {
            if (signature == null)
            {
                return;
            }
            // A signature with no cached view is ignored, so removing something twice does no
            // harm.
            if (_signatureCache.ContainsKey(signature.CreationTicks))
            {
                var signatureView = _signatureCache[signature.CreationTicks];
                RemoveView(signatureView);
                _signatureCache.Remove(signature.CreationTicks);
            }
        }

        /// <summary>
        /// Gets or sets the action that invalidates the scrollview
        /// </summary>
        public Action InvalidateScrollViewAction { get; set; }

        /// <summary>
        /// Gets or sets the image rotation matrix function
        /// This function is needed since the Android view wants us to rotate from one it lays the child views
        /// </summary>
        public Func<Matrix> GetImageRotationMatrix { get; set; }

        /// <summary>
        /// Layout a signature view within the overlay
        /// </summary>
        /// <param name="signatureView"></param>
        private void LayoutSignatureView(SignatureView signatureView)
        {
            // ContentRectangle is grown by the padding on each side so the border and handle fit,
            // then mapped through the page rotation.
            var contentRectangle = signatureView.ContentRectangle;
            var padding = signatureView.PaddingPixel;
            contentRectangle.Inset(-padding, -padding);
            // GetImageRotationMatrix must be set before the first layout; it is called with no
            // null check.
            var rotationMatrix = GetImageRotationMatrix();
            rotationMatrix.MapRect(contentRectangle);
            signatureView.Layout((int)contentRectangle.Left, (int)contentRectangle.Top, (int)contentRectangle.Right, (int)contentRectangle.Bottom);
        }

        /// <summary>
        /// Called when Android is trying to layout the overlay
        /// </summary>
        /// <param name="changed">Whether the signature been changed</param>
        /// <param name="l">Left</param>
        /// <param name="t">Top</param>
        /// <param name="r">Right</param>
        /// <param name="b">Bottom</param>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            foreach (var item in _signatureCache.Values)
            {
                LayoutSignatureView(item);
            }
            // InvalidateScrollViewAction must also be set before layout, since it is called with
            // no null check.
            InvalidateScrollViewAction();
        }

        /// <summary>
        /// Gets or sets the scale factor. In a PDF viewer, this is usually the zoom value
        /// </summary>
        public float ScaleFactor
        {
            get { return _scaleFactor; }
            set
            {
                // Every cached view is updated too, so existing signatures follow the new zoom.
                _scaleFactor = value;
                ScaleFactorUpdated();
            }
        }

        /// <summary>
        /// Called when the scale factor property got updated
        /// </summary>
        protected virtual void ScaleFactorUpdated()
        {
            foreach (var item in _signatureCache.Values)
            {
                item.ScaleFactor = ScaleFactor;
            }
            RequestLayout();
        }

        /// <summary>
        /// Gets or sets the rotation of current page
        /// </summary>
        public int PageRotation
        {
            get { return _rotation; }
            set
            {
                _rotation = value;
                RotationUpdated();
            }
        }

        /// <summary>
        /// Called when the rotation property has been updated
        /// </summary>
        protected virtual void RotationUpdated()
        {
            foreach (var item in _signatureCache.Values)
            {
                item.PageRotation = _rotation;
            }
            RequestLayout();
        }

        /// <summary>
        /// Gets or sets the display ratio, ratio between the screen view size and the original page size
        /// </summary>
        public float DisplayRatio
        {
            get { return _displayRatio; }
            set
            {
                _displayRatio = value;
                DisplayRatioUpdated();
            }
        }

        /// <summary>
        /// Called when the display ratio property got updated
        /// </summary>
        protected virtual void DisplayRatioUpdated()
        {
            foreach (var item in _signatureCache.Values)
            {
                item.DisplayRatio = _displayRatio;
            }
            RequestLayout();
        }

        /// <summary>
        /// Gets or sets the call back to notify other components a signature for this page is selected
        /// </summary>
        public System.Windows.Input.ICommand SelectSignatureCommand { get; set; }


        /// <summary>
        /// When a touch event occurs on this view
        /// </summary>
        /// <param name="motionEvent"></param>
        /// <returns></returns>
        public override bool OnTouchEvent(MotionEvent motionEvent)
        {
            // After a Down that missed every signature, the rest of the gesture is ignored.
            if (motionEvent.Action != MotionEventActions.Down && _activeSignatureView == null)
            {
                return false;
            }
            // Converts screen coordinates into unscaled coordinates relative to the parent, the
            // same space the child layouts use.
            var originX = motionEvent.GetX() / ScaleFactor - ((View)Parent).Left;
            var originY = motionEvent.GetY() / ScaleFactor - ((View)Parent).Top;
            switch (motionEvent.Action)
            {
                case MotionEventActions.Down:
                    _activeSignatureView = GetSignatureViewAt(originX, originY);
                    if (_activeSignatureView == null)
                    {
                        return false;
                    }
                    _originTouchX = originX;
                    _originTouchY = originY;
                    // The starting bounds are kept so each Move is applied from where the touch
                    // began, which stops rounding errors from building up.
                    _originRect = new RectF(_activeSignatureView.Left, _activeSignatureView.Top, _activeSignatureView.Right, _activeSignatureView.Bottom);
                    _alwaysInTapRegion = true;
                    // The handle test is made once, on Down, so the whole gesture is either a move
                    // or a resize.
                    _hitResizeHandle = _activeSignatureView.IsPointInResizeHandle((int)originX, (int)originY);
                    return true;
                case MotionEventActions.Move:
                    if (_alwaysInTapRegion)
                    {
                        var deltaX = originX - _originTouchX;
                        var deltaY = originY - _originTouchY;
                        var distance = deltaX * deltaX + deltaY * deltaY;
                        // Distances are compared squared, so no square root is needed; e.g. a slop
                        // of 8 gives a threshold of 64.
                        if (distance > _touchSlop * _touchSlop)
                        {
                            _alwaysInTapRegion = false;
                        }
                    }
                    else
                    {
                        // The first drag of a signature that is not yet selected also selects it.
                        if (!_activeSignatureView.ShouldShowBorder)
                        {
                            SelectSignatureCommand?.Execute(_activeSignatureView.Signature);
                        }
                        UpdateNewCoordinate(originX, originY);
                        InvalidateScrollViewAction();
                    }
                    return true;
                case MotionEventActions.Up:

                    // A short touch that stayed within slop counts as a tap and only selects;
                    // anything else commits the new geometry.
                    if (motionEvent.EventTime - motionEvent.DownTime < ViewConfiguration.TapTimeout && _alwaysInTapRegion)
                    {
                        SelectSignatureCommand?.Execute(_activeSignatureView.Signature);
                    }
                    else
                    {
                        UpdateNewCoordinate(originX, originY);
                        var rect = new RectF(_activeSignatureView.Left, _activeSignatureView.Top, _activeSignatureView.Right, _activeSignatureView.Bottom);
                        // Padding is removed and the rotation undone, then the result is divided
                        // by DisplayRatio to give page units for the model.
                        rect.Inset(_activeSignatureView.PaddingPixel, _activeSignatureView.PaddingPixel);
                        var mat = GetImageRotationMatrix();
                        var invertMat = new Matrix();
                        mat.Invert(invertMat);
                        invertMat.MapRect(rect);
                        _activeSignatureView.Signature.ApplyNewRectangle(
                            new Rectangle(rect.Left / DisplayRatio, rect.Top / DisplayRatio, rect.Width() / DisplayRatio, rect.Height() / DisplayRatio));
                    }
                    ResetTouch();
                    InvalidateScrollViewAction();
                    return true;
                case MotionEventActions.Cancel:
                    // An interrupted gesture puts the view back where it started, matching the model.
                    _activeSignatureView.Layout((int)_originRect.Left, (int)_originRect.Top, (int)_originRect.Right, (int)_originRect.Bottom);
                    ResetTouch();
                    InvalidateScrollViewAction();
                    return true;
            }
            return true;
        }

        /// <summary>
        /// Update the coordinate for movement/resizing event
        /// </summary>
        /// <param name="x">The X coordinate of the movement</param>
        /// <param name="y">The Y coordinate of the movement</param>
        private void UpdateNewCoordinate(float x, float y)
        {
            var translateX = x - _originTouchX;
            var translateY = y - _originTouchY;
            // When moving, the bounds are clamped so that no more than the padding can leave the
            // overlay.
            if (!_hitResizeHandle)//Move
            {
                var left = _originRect.Left + translateX;
                if (left < -_activeSignatureView.PaddingPixel)
                {
                    left = -_activeSignatureView.PaddingPixel;
                }
                else if (left + _originRect.Width() > Width + _activeSignatureView.PaddingPixel)
                {
                    left = Width + _activeSignatureView.PaddingPixel - _originRect.Width();
                }
                var top = _originRect.Top + translateY;
                if (top < -_activeSignatureView.PaddingPixel)
                {
                    top = -_activeSignatureView.PaddingPixel;
                }
                else if (top + _originRect.Height() > Height + _activeSignatureView.PaddingPixel)
                {
                    top = Height + _activeSignatureView.PaddingPixel - _originRect.Height();
                }
                _activeSignatureView.Layout((int)left, (int)top, (int)(left + _originRect.Width()), (int)(top + _originRect.Height()));
            }
            else
            {
                // The content aspect ratio, without padding, is kept during resize; the drag is
                // projected onto that ratio.
                var ratio = (_originRect.Height() - 2 * _activeSignatureView.PaddingPixel) / (_originRect.Width() - 2 * _activeSignatureView.PaddingPixel);
                var projection = MathUtil.GetProjectionPoint(ratio, translateX, translateY);
                var newWidth = _originRect.Width() + projection.Item1 - 2 * _activeSignatureView.PaddingPixel;
                var newHeight = _originRect.Height() + projection.Item2 - 2 * _activeSignatureView.PaddingPixel;

                var scaleFactor = 1f;
                // When growing, a single factor shrinks both sides so the content stays inside the
                // overlay and keeps its ratio.
                if (projection.Item1 > 0)
                {
                    if (_originRect.Left + newWidth + _activeSignatureView.PaddingPixel > Width)
                    {
                        scaleFactor = (Width - _originRect.Left - _activeSignatureView.PaddingPixel) / newWidth;
                    }
                    if (_originRect.Top + newHeight + _activeSignatureView.PaddingPixel > Height)
                    {
                        scaleFactor = Math.Min(scaleFactor, (Height - _originRect.Top - _activeSignatureView.PaddingPixel) / newHeight);
                    }
                    newWidth *= scaleFactor;
                    newHeight *= scaleFactor;
                }
                else
                {
                    // When shrinking, the content never goes below half of (handle size minus
                    // padding), and the other side follows the ratio.
                    var minSize = (_activeSignatureView.ResizeHandleSizePixel - _activeSignatureView.PaddingPixel) / 2f;
                    if (newWidth < minSize)
                    {
                        newWidth = minSize;
                        newHeight = newWidth * ratio;
                    }
                    if (newHeight < minSize)
                    {
                        newHeight = minSize;
                        newWidth = newHeight / ratio;
                    }
                }
                var totalWidth = newWidth + 2 * _activeSignatureView.PaddingPixel;
                var totalHeight = newHeight + 2 * _activeSignatureView.PaddingPixel;
                if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                    Mvx.IoCProvider.Resolve<INLogUtil>().Info(string.Format("Translate: ({0}, {1}), Ratio is {2}, New Size is ({3}, {4})",
                    translateX, translateY, ratio, totalWidth, totalHeight), "");
                // Resizing keeps the top-left corner fixed and only moves the right and bottom
                // edges.
                _activeSignatureView.Layout((int)_originRect.Left, (int)_originRect.Top, (int)(_originRect.Left + totalWidth), (int)(_originRect.Top + totalHeight));
            }
        }

        /// <summary>
        /// Resets the current active signature view
        /// </summary>
        private void ResetTouch()
        {
            _activeSignatureView = null;
        }

        /// <summary>
        /// Gets the signature view at a coordinate, if any
        /// </summary>
        /// <param name="x">X coordinate of the point</param>
        /// <param name="y">Y coordinate of the point</param>
        /// <returns>The signature view that lies on the point, null if not a valid one</returns>
        private SignatureView GetSignatureViewAt(float x, float y)
        {
            // Returns the first enabled hit in dictionary order; disabled, saved signatures are
            // never picked.
            foreach (var item in _signatureCache.Values)
            {
                if (item.Enabled && item.IsPointInView((int)x, (int)y))
                {
                    return item;
                }
            }
            return null;
        }
    }
}
