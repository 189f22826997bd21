/*
 * Draws a filled circle in a bindable colour and adds a thin black outline when that colour is
 * white. The colour can be set as an Android ARGB int through Color, or as an opaque colour with
 * red and blue swapped through TemplateColor; both setters update the paint and redraw. The size
 * comes from the radius attribute, and OnMeasure and OnDraw share the same one-pixel allowance for
 * the stroke.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
  using View = Android.Views.View;
  public class ColorCircleView : View
  {
    private float _circleRadius;
    private const int PaintStroke = 2;
    private readonly Paint _mPaint = new Paint();
    private readonly Paint _mBorderPaint = new Paint();
    private int _color;
    private bool _needBorder;

    public ColorCircleView(Context context, IAttributeSet attrs)
      : base(context, attrs)
    {
      // The radius in pixels from the radius attribute, or 8 when the attribute is absent.
      var a = context.ObtainStyledAttributes(attrs, Resource.Styleable.ColorCircleView, 0, 0);
      _circleRadius = a.GetDimension(Resource.Styleable.ColorCircleView_radius, 8f);

      Initialize();
    }

    public ColorCircleView(Context context, IAttributeSet attrs, int defStyle)
      : base(context, attrs, defStyle)
    {
      var a = context.ObtainStyledAttributes(attrs, Resource.Styleable.ColorCircleView, 0, 0);
      _circleRadius = a.GetDimension(Resource.Styleable.ColorCircleView_radius, 8f);

      Initialize();
    }

    private void Initialize()
    {
      _mPaint.StrokeWidth = PaintStroke;
      _mBorderPaint.StrokeWidth = PaintStroke;
      _mBorderPaint.SetStyle(Paint.Style.Stroke);
      _mBorderPaint.Color = Android.Graphics.Color.Black;
    }

    public int Color
    {
      get { return _color; }
      set
      {
        _color = value;
        // A border is needed when all three colour bytes are 0xff, whatever the alpha.
        _needBorder = (value & 0xffffff) == 0xffffff;

        _mPaint.Color = new Color(Color);
        // White is drawn as a plain fill with the outline on top. Other colours are filled and
        // stroked in the same colour, which widens the circle by half the stroke.
        _mPaint.SetStyle(_needBorder ? Paint.Style.Fill : Paint.Style.FillAndStroke);
        Invalidate();
      }
    }

    public int TemplateColor
    {
      get
      {
        // Returns the colour without alpha, with its lowest and third bytes swapped.
        int red = _color & 0xff;
        int green = (_color >> 8) & 0xff;
        int blue = (_color >> 16) & 0xff;
        return (red << 16) | (green << 8) | blue;
      }
      set
      {
        _needBorder = value == 0xffffff;
        int red = value & 0xff;
        int green = (value >> 8) & 0xff;
        int blue = (value >> 16) & 0xff;
        // Example: a value of 0x0000FF gives red 0xFF, so _color becomes 0xFFFF0000 (opaque red),
        // and the getter returns 0x0000FF again. The border test compares the whole value, so only
        // exactly 0xFFFFFF counts as white.
        _color = unchecked((int)0xff000000) | (red << 16) | (green << 8) | blue;

        _mPaint.Color = new Color(Color);
        _mPaint.SetStyle(_needBorder ? Paint.Style.Fill : Paint.Style.FillAndStroke);
        Invalidate();
      }
    }

    public bool NeedBorder
    {
      get { return _needBorder; }
      // Turns the outline on or off without changing the fill style, and redraws only on a change.
      set
      {
        if (_needBorder != value)
        {
          _needBorder = value;
          Invalidate();
        }
      }
    }

    protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
    {
      // The measure specs are ignored. Example: a radius of 8 gives 18 pixels plus padding on each
      // axis.
      float diameter = _circleRadius * 2 + PaintStroke;
      SetMeasuredDimension((int)diameter + PaddingLeft + PaddingRight, (int)diameter + PaddingBottom + PaddingTop);
    }

    protected override void OnDraw(Canvas canvas)
    {
      // The centre sits at the radius plus 1, which is half of PaintStroke, so the stroke fits
      // inside the measured box.
      canvas.DrawCircle(_circleRadius + (1f) + PaddingLeft, _circleRadius + (1f) + PaddingTop, _circleRadius, _mPaint);
      if (_needBorder)
      {
        canvas.DrawCircle(_circleRadius + (1f) + PaddingLeft, _circleRadius + (1f) + PaddingTop, _circleRadius, _mBorderPaint);
      }
    }
  }
}
