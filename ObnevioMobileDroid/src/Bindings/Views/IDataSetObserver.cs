/*
 * Observer callbacks, one for data changes and one for invalidation.
 */
#pragma warning disable 1591

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    public interface IDataSetObserver
    {
        void OnChanged();

        void OnInvalidated();
    }
}
