// Stands in for MvvmCross 6.4: MvvmCross.IoC.MvxIoCResolveException (namespace MvvmCross.IoC).
using System;
using MvvmCross.Exceptions;

namespace MvvmCross.IoC
{
    public class MvxIoCResolveException : MvxException
    {
        public MvxIoCResolveException(string messageFormat, params object[] messageFormatArguments)
            : base(messageFormat, messageFormatArguments)
        {
        }

        public MvxIoCResolveException(Exception innerException, string messageFormat, params object[] formatArguments)
            : base(innerException, messageFormat, formatArguments)
        {
        }
    }
}
