using Android.Content;
using Android.Util;
using Android.Widget;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
  /// <summary>
  /// Based on http://stackoverflow.com/questions/7183352/freezing-listview-via-xml
  /// Provides a capability to freeze an android listview. If you change the size of a listview while
  /// an animation is running, you can get IllegalStateException exceptions. By freezing the listview
  /// so that you can allow it to reach a settled state, you avoid this IllegalStateException
  /// </summary>
  public class FreezableListView : ListView
  {
    public FreezableListView(Context context, IAttributeSet attrs)
        : base(context, attrs)
    {
      Initialize();
    }

    public FreezableListView(Context context, IAttributeSet attrs, int defStyle)
        : base(context, attrs, defStyle)
    {
      Initialize();
    }

    private void Initialize()
    {
    }

    /// <summary>
    /// While true, layout and drawing are skipped entirely. Clearing it does not by itself trigger
    /// a new layout or redraw.
    /// </summary>
    public bool ShouldFreeze { get; set; }

    protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
    {
      if (!ShouldFreeze)
      {
        try
        {
          // An IllegalStateException during layout is absorbed and the adapter, which must be a
          // BaseAdapter, is told its data changed. That makes the list re-read its items on a
          // later pass.
          base.OnLayout(changed, left, top, right, bottom);
        }
        catch (Java.Lang.IllegalStateException)
        {
          ((BaseAdapter)Adapter).NotifyDataSetChanged();
        }
      }
    }

    protected override void OnDraw(Android.Graphics.Canvas canvas)
    {
      if (!ShouldFreeze)
      {
        base.OnDraw(canvas);
      }
    }
  }
}
