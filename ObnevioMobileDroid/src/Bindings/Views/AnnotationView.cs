/*
 * Serves as the base for a child view that draws one AnnotationInfo inside the overlay. It
 * subscribes to the model's PropertyChanged in its constructor and unsubscribes when disposed.
 * Each change name is mapped to a redraw, a PositionChanged event, or both, and the overlay
 * answers that event by laying out the view again. A generic subclass adds typed access to the
 * annotation details and scales dash patterns.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using System;
using System.ComponentModel;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    using Context = Android.Content.Context;
    public abstract class AnnotationView : DraggableView
    {
        public AnnotationInfo Info { get; set; }

        protected AnnotationView(Context context, AnnotationInfo info, int pageRotation, float scaleFactor, float displayRatio) : base (context, pageRotation, scaleFactor, displayRatio)
        {
            Info = info;
            // The border state follows selection from the start, and then on every IsSelected
            // change.
            ShouldShowBorder = Info.IsSelected;
            Info.PropertyChanged += OnAnnotationPropertyChanged;
        }

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaching here keeps the model from holding a disposed view through its event
                // list.
                Info.PropertyChanged -= OnAnnotationPropertyChanged;
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Input Data Changed

        protected virtual void OnAnnotationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Appearance-only changes just redraw. Changes that alter bounds also raise
            // PositionChanged, so the overlay lays out the view again. Names not listed are
            // ignored.
            switch (e.PropertyName)
            {
                case "IsSelected":
                    ShouldShowBorder = Info.IsSelected;
                    break;
                case "Color":
                case "Opacity":
                case "FillColor":
                case "LineColor":
                case "Direction":
                case "Text":
                    Invalidate();
                    break;
                case "Thickness":
                case "Rectangle":
                case "Rectangles":
                    {
                        Invalidate();
                        PositionChanged?.Invoke(this, EventArgs.Empty);
                    }
                    break;
                case "Position":
                case "Translate":
                case "EndTranslate":
                case "BeginTranslate":
                    {
                        PositionChanged?.Invoke(this, EventArgs.Empty);
                    }
                    break;
                case "RectTranslate":
                    var rect = Info.MoreInfoObject as CalloutAnnotationInfo;
                    var cropRect = rect.GetCroppingRectangle();
                    PositionChanged?.Invoke(this, EventArgs.Empty);
                    break;
            }
        }

        #endregion

        #region Events

        public event EventHandler PositionChanged;
        #endregion

        #region CanEdit

        public bool CanModifyAnnotation { get; set; }

        public override bool CanEdit
        {
            get
            {
                // Editing needs both the overlay's permission, copied in at creation, and the
                // model's own UserCanChange flag.
                return CanModifyAnnotation && Info.UserCanChange;
            }
        }

        #endregion
    }

    public abstract class AnnotationView<T> : AnnotationView where T : MoreAnnotationInfo
    {
        protected AnnotationView(Context context, AnnotationInfo info, int pageRotation, float scaleFactor, float displayRatio) : base(context, info, pageRotation, scaleFactor, displayRatio)
        {
        }

        /// <summary>
        /// The typed details of the annotation this view draws: Info.MoreInfoObject as T, or null.
        /// </summary>
        protected T MoreInfo => Info?.MoreInfoObject as T;

        #region Draw utilities

        /// <summary>
        /// Scales each dash length by the display ratio and a factor of 4. For example, a pattern
        /// of 3, 1 at a ratio of 0.5 becomes 6, 2. A style with no pattern returns null.
        /// </summary>
        protected float[] GetPattern(AnnotationLineStyle style)
        {
            var p = LinePattern.GetPattern(style);
            if (p == null)
            {
                return null;
            }

            var result = new float[p.Length];
            for (int i = 0; i < p.Length; i++)
            {
                result[i] = (float)p[i] * DisplayRatio * 4;
            }
            return result;
        }

        #endregion
    }
}
