// Stands in for Mono.Android's Java.IO exceptions: IOException, FileNotFoundException, EOFException.
using Android.Runtime;

namespace Java.IO
{
    [Register ("java/io/IOException", DoNotGenerateAcw = true)]
    public class IOException : Java.Lang.Exception
    {
        public IOException () { }
        public IOException (string message) : base (message) { }
        public IOException (string message, Java.Lang.Throwable cause) : base (message, cause) { }
        public IOException (Java.Lang.Throwable cause) : base (cause) { }
    }

    [Register ("java/io/FileNotFoundException", DoNotGenerateAcw = true)]
    public class FileNotFoundException : IOException
    {
        public FileNotFoundException () { }
        public FileNotFoundException (string message) : base (message) { }
    }

    [Register ("java/io/EOFException", DoNotGenerateAcw = true)]
    public class EOFException : IOException
    {
        public EOFException () { }
        public EOFException (string message) : base (message) { }
    }
}

namespace Java.IO
{
    [Register ("java/io/UnsupportedEncodingException", DoNotGenerateAcw = true)]
    public class UnsupportedEncodingException : IOException
    {
        public UnsupportedEncodingException () { }
        public UnsupportedEncodingException (string message) : base (message) { }
    }
}
