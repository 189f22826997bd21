/*
 * Supplies strings to Android list and autocomplete widgets, with two changes to the stock
 * ArrayAdapter. Count can be capped at Limit, so a widget shows at most that many rows even when
 * more items are held. The Filter the widget asks for can also be replaced by assigning
 * CustomFilter, for example a StaticFilter.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Widget;
using Java.Lang;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
  public class ArrayAdapterWithLimit : ArrayAdapter<string>
  {
    /// <summary>
    /// Runtime constructor that Xamarin.Android uses when it wraps an existing Java instance; it
    /// does nothing beyond the base.
    /// </summary>
    public ArrayAdapterWithLimit(System.IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
    {
    }

    public ArrayAdapterWithLimit(Context context, int textViewResourceId)
      : base(context, textViewResourceId)
    {
    }

    public ArrayAdapterWithLimit(Context context, int resource, int textViewResourceId)
      : base(context, resource, textViewResourceId)
    {
    }

    public ArrayAdapterWithLimit(Context context, int textViewResourceId, string[] objects)
      : base(context, textViewResourceId, objects)
    {
    }

    public ArrayAdapterWithLimit(Context context, int resource, int textViewResourceId, string[] objects)
      : base(context, resource, textViewResourceId, objects)
    {
    }

    public ArrayAdapterWithLimit(Context context, int textViewResourceId, IList<string> objects)
      : base(context, textViewResourceId, objects)
    {
    }

    public ArrayAdapterWithLimit(Context context, int resource, int textViewResourceId, IList<string> objects)
      : base(context, resource, textViewResourceId, objects)
    {
    }

    /// <summary>
    /// Zero or a negative value means no cap.
    /// </summary>
    public int Limit { get; set; }

    public override int Count
    {
      get
      {
        // Example: Limit 5 with 12 items gives 5; Limit 5 with 3 items gives 3; Limit 0 gives 12.
        // Only the reported count is capped, and items past the limit stay in the adapter.
        if (Limit > 0 && base.Count > Limit)
          return Limit;

        return base.Count;
      }
    }

    public Filter CustomFilter { get; set; }

    public override Filter Filter
    {
      // A null CustomFilter falls back to the base filter.
      get { return CustomFilter ?? base.Filter; }
    }
  }
}
