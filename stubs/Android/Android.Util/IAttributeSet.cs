// Stands in for Mono.Android's Android.Util.IAttributeSet (the XML attributes a view is inflated with).
using Android.Runtime;

namespace Android.Util
{
    [Register ("android/util/AttributeSet", "", "Android.Util.IAttributeSetInvoker")]
    public interface IAttributeSet : IJavaObject
    {
        int AttributeCount { get; }
        string GetAttributeValue (string namespace_, string name);
    }
}
