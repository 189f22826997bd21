// Stands in for Mono.Android's Javax.Microedition.Khronos.Opengles.IGL10 (an OpenGL ES 1.0 context); no GL is here.
using Android.Runtime;

namespace Javax.Microedition.Khronos.Opengles
{
    [Register ("javax/microedition/khronos/opengles/GL", "", "Javax.Microedition.Khronos.Opengles.IGLInvoker")]
    public interface IGL : IJavaObject
    {
    }

    [Register ("javax/microedition/khronos/opengles/GL10", "", "Javax.Microedition.Khronos.Opengles.IGL10Invoker")]
    public interface IGL10 : IGL
    {
    }
}
