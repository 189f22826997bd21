// Stands in for Java.Interop's JniType (a Java class). No JVM loads it, so its reference is empty.
namespace Java.Interop
{
    public sealed class JniType
    {
        public JniType (string classname)
        {
            Name = classname;
        }

        public string Name { get; }
        public JniObjectReference PeerReference => default (JniObjectReference);
    }
}
