// Stands in for Mono.Android's Android.Text.Method interfaces and common instances: IMovementMethod,
// IKeyListener, ITransformationMethod, LinkMovementMethod, ScrollingMovementMethod,
// PasswordTransformationMethod, HideReturnsTransformationMethod, DigitsKeyListener.
using Android.Runtime;

namespace Android.Text.Method
{
    [Register ("android/text/method/MovementMethod", "", "Android.Text.Method.IMovementMethodInvoker")]
    public interface IMovementMethod : IJavaObject
    {
    }

    [Register ("android/text/method/KeyListener", "", "Android.Text.Method.IKeyListenerInvoker")]
    public interface IKeyListener : IJavaObject
    {
        InputTypes InputType { get; }
    }

    [Register ("android/text/method/TransformationMethod", "", "Android.Text.Method.ITransformationMethodInvoker")]
    public interface ITransformationMethod : IJavaObject
    {
    }

    [Register ("android/text/method/LinkMovementMethod", DoNotGenerateAcw = true)]
    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        static readonly LinkMovementMethod instance = new LinkMovementMethod ();
        public static IMovementMethod Instance => instance;
    }

    [Register ("android/text/method/ScrollingMovementMethod", DoNotGenerateAcw = true)]
    public class ScrollingMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public static IMovementMethod Instance { get; } = new ScrollingMovementMethod ();
    }

    [Register ("android/text/method/PasswordTransformationMethod", DoNotGenerateAcw = true)]
    public class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        static readonly PasswordTransformationMethod instance = new PasswordTransformationMethod ();
        public static PasswordTransformationMethod Instance => instance;
    }

    [Register ("android/text/method/HideReturnsTransformationMethod", DoNotGenerateAcw = true)]
    public class HideReturnsTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        static readonly HideReturnsTransformationMethod instance = new HideReturnsTransformationMethod ();
        public static HideReturnsTransformationMethod Instance => instance;
    }

    [Register ("android/text/method/DigitsKeyListener", DoNotGenerateAcw = true)]
    public class DigitsKeyListener : Java.Lang.Object, IKeyListener
    {
        readonly string accepted;

        DigitsKeyListener (string accepted) { this.accepted = accepted; }

        public InputTypes InputType => InputTypes.ClassNumber;
        public static DigitsKeyListener GetInstance (string accepted) => new DigitsKeyListener (accepted);
        /// <summary>
        /// Ignores sign and decimal and keeps no accepted characters, while Android's listener
        /// accepts digits and, when asked, a sign and a decimal point.
        /// </summary>
        public static DigitsKeyListener GetInstance (bool sign, bool @decimal) => new DigitsKeyListener (null);
    }
}
