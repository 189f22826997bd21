using Android.Database;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    /// <summary>
    /// Android data set observer wrapper
    /// </summary>
    public class SimpleDataSetObserver : DataSetObserver
    {
        /// <summary>
        /// The underlying observer
        /// </summary>
        public IDataSetObserver Observer { get; set; }

        /// <summary>
        /// The observer may be null; change callbacks are then ignored.
        /// </summary>
        public SimpleDataSetObserver(IDataSetObserver observer)
        {
            Observer = observer;
        }

        /// <summary>
        /// Called when data changed
        /// </summary>
        public override void OnChanged()
        {
            // The base call runs first, then the wrapped observer is told about the change.
            base.OnChanged();
            if (Observer != null)
            {
                Observer.OnChanged();
            }
        }

        /// <summary>
        /// Called when data got invalidated
        /// </summary>
        public override void OnInvalidated()
        {
            base.OnInvalidated();
            if (Observer != null)
            {
                Observer.OnInvalidated();
            }
        }
    }
}
