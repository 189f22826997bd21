/*
 * Filter that ignores the typed text and always returns every entry of Strings; Strings must be
 * set before filtering runs.
 */
using Android.Widget;
using Java.Lang;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
  public class StaticFilter : Filter
  {
    public string[] Strings { get; set; }

    protected override FilterResults PerformFiltering(ICharSequence constraint)
    {
      return new FilterResults {Count = Strings.Length, Values = (Java.Lang.Object)Strings};
    }

    protected override void PublishResults(ICharSequence constraint, FilterResults results)
    {}
  }
}
