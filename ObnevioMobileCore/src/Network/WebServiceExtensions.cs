namespace Obnevio.Mobile.Core.Network
{
    /// <summary>
    /// Lets a caller name the response type of a typed callback, as in
    /// ws.AddResponseCallback&lt;ExportStatus&gt;(res => ...).
    /// </summary>
    public static class WebServiceExtensions
    {
        public static void AddResponseCallback<T>(this IWebService<T> webService, ResponseCallBack<T> callback)
        {
            webService.AddResponseCallback(callback);
        }
    }
}
