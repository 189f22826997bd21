// Stands in for Mono.Android's Java.IO.ISerializable (a Java object that can be serialised).
using Android.Runtime;

namespace Java.IO
{
    [Register ("java/io/Serializable", "", "Java.IO.ISerializableInvoker")]
    public interface ISerializable : IJavaObject
    {
    }
}
