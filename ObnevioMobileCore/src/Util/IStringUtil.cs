/*
 * String helpers for URL encoding and decoding and for reading a path's extension.
 */
namespace Obnevio.Mobile.Core.Util
{
    public interface IStringUtil
    {
        string UrlDecode(string str);
        string UrlEncode(string str);
        string GetExtension(string path);
    }
}
