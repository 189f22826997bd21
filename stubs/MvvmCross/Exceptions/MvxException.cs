// Stands in for MvvmCross 6.4: MvvmCross.Exceptions.MvxException (namespace MvvmCross.Exceptions).
using System;

namespace MvvmCross.Exceptions
{
    public class MvxException : Exception
    {
        public MvxException()
        {
        }

        public MvxException(string message) : base(message)
        {
        }

        /// <summary>
        /// The message is a format string filled with the arguments.
        /// </summary>
        public MvxException(string messageFormat, params object[] messageFormatArguments)
            : base(string.Format(messageFormat, messageFormatArguments))
        {
        }

        public MvxException(Exception innerException, string messageFormat, params object[] formatArguments)
            : base(string.Format(messageFormat, formatArguments), innerException)
        {
        }
    }
}
