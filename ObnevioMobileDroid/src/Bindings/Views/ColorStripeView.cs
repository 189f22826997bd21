/*
 * Fills the view with a bindable colour and adds a thin black outline when that colour is white.
 * Color and TemplateColor work as in ColorCircleView: Color takes an Android ARGB int,
 * TemplateColor takes an opaque colour with the red and blue bytes swapped, and each setter sets
 * the paint style and redraws.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
  using View = Android.Views.View;
  public class ColorStripeView : View
  {
    private const int PaintStroke = 2;
    private readonly Paint _mPaint = new Paint();
    private readonly Paint _mBorderPaint = new Paint();
    private int _color;
    private bool _needBorder;

    public ColorStripeView(Context context, IAttributeSet attrs)
      : base(context, attrs)
    {
      Initialize();
    }

    public ColorStripeView(Context context, IAttributeSet attrs, int defStyle)
      : base(context, attrs, defStyle)
    {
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
        // Any alpha with all three colour bytes at 0xff counts as white.
        _needBorder = (value & 0xffffff) == 0xffffff;

        _mPaint.Color = new Color(Color);
        _mPaint.SetStyle(_needBorder ? Paint.Style.Fill : Paint.Style.FillAndStroke);
        Invalidate();
      }
    }

    public int TemplateColor
    {
      get
      {
        int red = _color & 0xff;
        int green = (_color >> 8) & 0xff;
        int blue = (_color >> 16) & 0xff;
        // Example: a _color of 0xFF112233 returns 0x332211.
        return (red << 16) | (green << 8) | blue;
      }
      set
      {
        // Only exactly 0xFFFFFF turns the border on here, and alpha is always set to opaque.
        _needBorder = value == 0xffffff;
        int red = value & 0xff;
        int green = (value >> 8) & 0xff;
        int blue = (value >> 16) & 0xff;
        _color = unchecked((int)0xff000000) | (red << 16) | (green << 8) | blue;

        _mPaint.Color = new Color(Color);
        _mPaint.SetStyle(_needBorder ? Paint.Style.Fill : Paint.Style.FillAndStroke);
        Invalidate();
      }
    }

    protected override void OnDraw(Canvas canvas)
    {
      // The view does no measuring of its own, so its size comes from the layout; the rectangle
      // starts at the top-left padding and spans Width by Height.
      canvas.DrawRect(PaddingLeft, PaddingTop, PaddingLeft + Width, PaddingTop + Height, _mPaint);
      if (_needBorder)
      {
        canvas.DrawRect(PaddingLeft, PaddingTop, PaddingLeft + Width, PaddingTop + Height, _mBorderPaint);
      }
    }
  }
}
