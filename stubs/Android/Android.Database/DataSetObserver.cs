// Stands in for Mono.Android's Android.Database.DataSetObserver (told when an adapter's data changes).
using Android.Runtime;

namespace Android.Database
{
    [Register ("android/database/DataSetObserver", DoNotGenerateAcw = true)]
    public abstract class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged () { }
        public virtual void OnInvalidated () { }
    }
}
