using System;
using System.IO;

namespace Obnevio.Mobile.Core.Network
{
    /// <summary>
    /// Exception raised by web service calls.
    /// </summary>
    public class LfWebException : Exception
    {
        /// <summary>
        /// Constructor of the LfWebException class
        /// </summary>
        public LfWebException() : base()
        {
        }

        /// <summary>
        /// Constructor of the LfWebException class
        /// </summary>
        /// <param name="message"></param>
        public LfWebException(string message) : base(message)
        {
        }

        /// <summary>
        /// Constructor of the LfWebException class
        /// </summary>
        /// <param name="message"></param>
        /// <param name="innerException"></param>
        public LfWebException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Property that specifies the WebExceptionStatus.
        /// </summary>
        public LfWebExceptionStatus ExceptionStatus { get; set; }

        /// <summary>
        /// Property that specifies the HTTP Status Code.
        /// </summary>
        public int HttpStatusCode { get; set; }

        /// <summary>
        /// Determines if the response header contains a content.
        /// </summary>
        public bool HasContent { get; set; }

        /// <summary>
        /// Content type of the response header.
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// The response stream.
        /// </summary>
        public Func<Stream> GetResponseStream { get; set; }
    }
}
