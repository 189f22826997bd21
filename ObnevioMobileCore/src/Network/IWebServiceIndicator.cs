namespace Obnevio.Mobile.Core.Network
{
    /// <summary>
    /// IWebServiceIndicator interface.
    /// Defines the Start and Stop Indicating methods.
    /// </summary>
    public interface IWebServiceIndicator
    {
        /// <summary>
        /// Called as a request starts, with the request passed in so one indicator can track
        /// several requests at once.
        /// </summary>
        void StartIndicating(IWebService ws);

        /// <summary>
        /// Pairs with StartIndicating for the same request.
        /// </summary>
        void StopIndicating(IWebService ws);
    }

    /// <summary>
    /// Untyped success callback. The request itself is passed in so the handler can read its
    /// response properties.
    /// </summary>
    public delegate void ResponseCallBack(IWebService s);

    /// <summary>
    /// IWebService with type T interface.
    /// Defines the AddResponseCallback and RemoveResponseCallback methods.
    /// </summary>
    public interface IWebService<T> : IWebService
    {
        /// <summary>
        /// Hides the string ResponseData of IWebService with a typed result. Code that reaches this
        /// object through the base interface still sees the string property.
        /// </summary>
        T ResponseData { get; }

        /// <summary>
        /// Typed overload. Callbacks added here are separate from the untyped ResponseCallBack
        /// ones.
        /// </summary>
        void AddResponseCallback(ResponseCallBack<T> callback);

        void RemoveResponseCallback(ResponseCallBack<T> callback);
    }

    public delegate void ResponseCallBack<T>(IWebService<T> s);
}
