// Stands in for MvvmCross 6.4: MvvmCross.Exceptions.MvxExceptionExtensions (namespace MvvmCross.Exceptions).
using System;
using System.Text;

namespace MvvmCross.Exceptions
{
    public static class MvxExceptionExtensions
    {
        /// <summary>
        /// The exception in full for a log: type, message and stack trace, then each inner
        /// exception the same way.
        /// </summary>
        public static string ToLongString(this Exception exception)
        {
            if (exception == null)
            {
                return "null exception";
            }
            var text = new StringBuilder();
            for (var current = exception; current != null; current = current.InnerException)
            {
                if (current != exception)
                {
                    text.AppendLine("InnerException:");
                }
                text.Append(current.GetType().Name).Append(": ").AppendLine(current.Message);
                text.AppendLine(current.StackTrace);
            }
            return text.ToString();
        }
    }
}
