using System;
using Obnevio.Mobile.Core.Model.Services;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.Model;
using MvvmCross;

namespace Obnevio.Mobile.Core.Util
{
public class DeepLinkUtil: IDeepLinkUtil
{
    /// <summary>
    /// Rewrites redirect links to the app schemes; returns null when the result is not an absolute,
    /// well-formed URI.
    /// </summary>
    public Uri ProcessCustomUrl(String url)
    {
        var redirectUrlPrefixPlain = @"lfmobile:///redirect?url=";
        // The forms prefix is checked after the plain one; it does not start with the plain prefix
        // because of "forms=true&", so both checks are needed.
        var redirectUrlPrefixLF = @"lfmobile:///redirect?forms=true&url=";
        if(url.StartsWith(redirectUrlPrefixPlain))
        {
            // Replace changes every copy of the prefix, not only the leading one.
            url = url.Replace(redirectUrlPrefixPlain, "lfmobile://");
        }else if(url.StartsWith(redirectUrlPrefixLF))
        {
            url = url.Replace(redirectUrlPrefixLF, "lfmobileforms://");
        }
        if(Uri.IsWellFormedUriString(url, UriKind.Absolute)){
            return new Uri(url);
        }
        return null;
    }
    public void ProcessLinkParameter(LinkParameters linkParameter)
    {
    }

    /// <summary>
    /// Links that are not absolute and well formed are ignored; mobile links go to in-app handling,
    /// and any other link opens in the built-in browser.
    /// </summary>
    public void HandleUrl(string url)
    {
        if(Uri.IsWellFormedUriString(url, UriKind.Absolute))
        {
            var mobileLinkURL = tryParseMobileLink(url);
            if(!string.IsNullOrEmpty(mobileLinkURL))
            {
                var vm = new UrlViewModel();
                vm.ProcessCustomUrl(mobileLinkURL);
            }
            else
            {
                ViewModel.BaseViewModel.Instance.NavigatePublic<WebBrowserViewModel,WebBrowserViewModel.Parameter>(new WebBrowserViewModel.Parameter(){ Url = url});
            }
        }
    }

    private string tryParseMobileLink(string url)
    {
        if(string.IsNullOrEmpty(url)) return null;
        var oldPrefix = @"http://mobilelink.example";
        var secureOldPrefix = @"https://mobilelink.example";
        // The prefix checks ignore case; the path and query of a returned mobile link keep their
        // case.
        var lowerUrl = url.ToLower();
        if(lowerUrl.StartsWith(oldPrefix))
        {
            url = "lfmobile://" + url.Substring(oldPrefix.Length);
        }else if(lowerUrl.StartsWith(secureOldPrefix))
        {
            url = "lfmobile://" + url.Substring(secureOldPrefix.Length);
        }
        if(url.StartsWith("lfmobile://", StringComparison.OrdinalIgnoreCase)){
            return url;
        }
        return null;
    }
}
}
