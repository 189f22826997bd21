// Stands in for Java.Interop's JniPeerMembers and its method and field accessors. No JVM is behind
// them: a created instance gets a handle of its own, calls do nothing and reads give default values.
using System;
using Android.Runtime;

namespace Java.Interop
{
    public class JniPeerMembers
    {
        public JniPeerMembers (string jniPeerTypeName, Type managedPeerType)
            : this (jniPeerTypeName, managedPeerType, false)
        {
        }

        public JniPeerMembers (string jniPeerTypeName, Type managedPeerType, bool isInterface)
        {
            JniPeerTypeName = jniPeerTypeName;
            ManagedPeerType = managedPeerType;
            IsInterface = isInterface;
            JniPeerType = new JniType (jniPeerTypeName);
            InstanceMethods = new JniInstanceMethods (this);
            StaticMethods = new JniStaticMethods (this);
            InstanceFields = new JniInstanceFields (this);
            StaticFields = new JniStaticFields (this);
        }

        public string JniPeerTypeName { get; }
        public Type ManagedPeerType { get; }
        public bool IsInterface { get; }
        public JniType JniPeerType { get; }
        public JniInstanceMethods InstanceMethods { get; }
        public JniStaticMethods StaticMethods { get; }
        public JniInstanceFields InstanceFields { get; }
        public JniStaticFields StaticFields { get; }

        public sealed unsafe class JniInstanceMethods
        {
            readonly JniPeerMembers members;

            internal JniInstanceMethods (JniPeerMembers members)
            {
                this.members = members;
            }

            /// <summary>The stand-in of the Java object is a new handle.</summary>
            public JniObjectReference StartCreateInstance (string constructorSignature, Type declaringType, JniArgumentValue* parameters)
            {
                return new JniObjectReference (JniHandles.NewLocal (declaringType), JniObjectReferenceType.Local);
            }

            /// <summary>
            /// The body is empty, so no Java constructor runs for the new handle.
            /// </summary>
            public void FinishCreateInstance (string constructorSignature, IJavaPeerable self, JniArgumentValue* parameters)
            {
            }

            public void InvokeVirtualVoidMethod (string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { }
            public bool InvokeVirtualBooleanMethod (string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { return false; }
            public int InvokeVirtualInt32Method (string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { return 0; }
            public long InvokeVirtualInt64Method (string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { return 0; }
            public float InvokeVirtualSingleMethod (string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { return 0; }
            public double InvokeVirtualDoubleMethod (string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { return 0; }
            /// <summary>
            /// This returns a reference whose handle is zero, so its IsValid is false, where a real
            /// call would return the object the method produced.
            /// </summary>
            public JniObjectReference InvokeVirtualObjectMethod (string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { return default (JniObjectReference); }

            public void InvokeNonvirtualVoidMethod (string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { }
            public bool InvokeNonvirtualBooleanMethod (string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { return false; }
            public int InvokeNonvirtualInt32Method (string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { return 0; }
            public long InvokeNonvirtualInt64Method (string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { return 0; }
            public float InvokeNonvirtualSingleMethod (string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { return 0; }
            public double InvokeNonvirtualDoubleMethod (string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { return 0; }
            public JniObjectReference InvokeNonvirtualObjectMethod (string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { return default (JniObjectReference); }

            public void InvokeAbstractVoidMethod (string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { }
            public bool InvokeAbstractBooleanMethod (string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { return false; }
            public int InvokeAbstractInt32Method (string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { return 0; }
            public JniObjectReference InvokeAbstractObjectMethod (string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { return default (JniObjectReference); }
        }

        public sealed unsafe class JniStaticMethods
        {
            readonly JniPeerMembers members;

            internal JniStaticMethods (JniPeerMembers members)
            {
                this.members = members;
            }

            public void InvokeVoidMethod (string encodedMember, JniArgumentValue* parameters) { }
            public bool InvokeBooleanMethod (string encodedMember, JniArgumentValue* parameters) { return false; }
            public int InvokeInt32Method (string encodedMember, JniArgumentValue* parameters) { return 0; }
            public long InvokeInt64Method (string encodedMember, JniArgumentValue* parameters) { return 0; }
            public float InvokeSingleMethod (string encodedMember, JniArgumentValue* parameters) { return 0; }
            public double InvokeDoubleMethod (string encodedMember, JniArgumentValue* parameters) { return 0; }
            public JniObjectReference InvokeObjectMethod (string encodedMember, JniArgumentValue* parameters) { return default (JniObjectReference); }
        }

        public sealed class JniInstanceFields
        {
            readonly JniPeerMembers members;

            internal JniInstanceFields (JniPeerMembers members)
            {
                this.members = members;
            }

            public bool GetBooleanValue (string encodedMember, IJavaPeerable self) { return false; }
            public int GetInt32Value (string encodedMember, IJavaPeerable self) { return 0; }
            public long GetInt64Value (string encodedMember, IJavaPeerable self) { return 0; }
            public float GetSingleValue (string encodedMember, IJavaPeerable self) { return 0; }
            public double GetDoubleValue (string encodedMember, IJavaPeerable self) { return 0; }
            public JniObjectReference GetObjectValue (string encodedMember, IJavaPeerable self) { return default (JniObjectReference); }

            /// <summary>
            /// Written values are not kept. Calling SetValue with 5 and then GetInt32Value on the
            /// same member still gives 0, unlike a real JNI field.
            /// </summary>
            public void SetValue (string encodedMember, IJavaPeerable self, bool value) { }
            public void SetValue (string encodedMember, IJavaPeerable self, int value) { }
            public void SetValue (string encodedMember, IJavaPeerable self, long value) { }
            public void SetValue (string encodedMember, IJavaPeerable self, float value) { }
            public void SetValue (string encodedMember, IJavaPeerable self, double value) { }
            public void SetValue (string encodedMember, IJavaPeerable self, JniObjectReference value) { }
        }

        public sealed class JniStaticFields
        {
            readonly JniPeerMembers members;

            internal JniStaticFields (JniPeerMembers members)
            {
                this.members = members;
            }

            public bool GetBooleanValue (string encodedMember) { return false; }
            public int GetInt32Value (string encodedMember) { return 0; }
            public long GetInt64Value (string encodedMember) { return 0; }
            public float GetSingleValue (string encodedMember) { return 0; }
            public double GetDoubleValue (string encodedMember) { return 0; }
            public JniObjectReference GetObjectValue (string encodedMember) { return default (JniObjectReference); }

            /// <summary>
            /// As with the instance fields, a value set here is dropped, and later reads still give
            /// the default.
            /// </summary>
            public void SetValue (string encodedMember, bool value) { }
            public void SetValue (string encodedMember, int value) { }
            public void SetValue (string encodedMember, long value) { }
            public void SetValue (string encodedMember, float value) { }
            public void SetValue (string encodedMember, double value) { }
            public void SetValue (string encodedMember, JniObjectReference value) { }
        }
    }
}
