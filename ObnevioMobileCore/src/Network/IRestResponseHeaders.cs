using MvvmCross;
using System;
using System.Net.Http;

namespace Obnevio.Mobile.Core.Network
{
    /// <summary>
    /// Exposes only the Location and ETag headers of a response.
    /// </summary>
    public interface IRestResponseHeaders
    {
        /// <summary>
        /// Gets the Location of the Response.
        /// </summary>
        /// <value>The location.</value>
        System.Uri Location { get; }

        /// <summary>
        /// Gets the e tag value.
        /// </summary>
        /// <value>The e tag value.</value>
        string ETag { get; }
    }
}
