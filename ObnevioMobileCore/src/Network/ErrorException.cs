/*
 * Exception that carries an Error object and uses its Message as the exception message.
 */
using Obnevio.Mobile.Core.Model;
using System;

namespace Obnevio.Mobile.Core.Network
{
    public class ErrorException : Exception
    {
        public Error Error { get; private set; }

        public ErrorException(Error error)
            : base(error.Message)
        {
            Error = error;
        }
    }
}
