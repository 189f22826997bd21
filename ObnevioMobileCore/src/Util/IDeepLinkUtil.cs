/*
 * Deep-link handling: turns a custom URL into a Uri, processes link parameters, and handles raw
 * URLs.
 */
using Obnevio.Mobile.Core.Model.Services;
using System;

namespace Obnevio.Mobile.Core.Util
{
    public interface IDeepLinkUtil
    {
        Uri ProcessCustomUrl(string url);

        void ProcessLinkParameter(LinkParameters linkParameter);

        void HandleUrl(string url);
    }
}
