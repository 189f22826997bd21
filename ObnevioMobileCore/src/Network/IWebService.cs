using Obnevio.Mobile.Core.Model;
using System;

namespace Obnevio.Mobile.Core.Network
{
    /// <summary>
    /// Contract for one server request. Success is reported through response callbacks and progress
    /// through indicators, and the Should* flags are meant to be set before Send.
    /// </summary>
    public interface IWebService
    {
        /// <summary>
        /// Add a callback that's on the request successfully returned.
        /// </summary>
        /// <param name="callback">Callback to be added.</param>
        void AddResponseCallback(ResponseCallBack callback);

        /// <summary>
        /// Add a network iIndicator to the web service, so you can properly show the indicator when the request is running.
        /// </summary>
        /// <param name="indicator">The IWebServiceIndicator instance (probably a ViewModel) you want to add to this request</param>
        void AddIndicator(IWebServiceIndicator indicator);

        /// <summary>
        /// Remove a callback and it won't be called on success again.
        /// </summary>
        /// <param name="callback">Callback to be removed.</param>
        void RemoveResponseCallback(ResponseCallBack callback);

        /// <summary>
        /// Remove a network indicator.
        /// </summary>
        /// <param name="indicator">The IWebServiceIndicator instance (probably a ViewModel) you want to remove to this request</param>
        void RemoveIndicator(IWebServiceIndicator indicator);

        /// <summary>
        /// Get a resopose callback that corresponds to current request type.
        /// </summary>
        /// <returns></returns>
        ResponseCallBack GetResponseCallBack();

        /// <summary>
        /// Gets the service relative path.
        /// </summary>
        /// <value>
        /// The service relative path.
        /// </value>
        string ServiceRelativePath { get; }

        /// <summary>
        /// Whether to use async to send the request.
        /// </summary>
        bool ShouldUseAsync { get; set; }

        /// <summary>
        /// Whether should show an alert (a.k.a dialog) when error occurs.
        /// </summary>
        bool ShouldShowAlert { get; set; }

        /// <summary>
        /// Whether should show an indicator when the request is being processed.
        /// </summary>
        bool ShouldShowIndicator { get; set; }

        /// <summary>
        /// Send an async request.
        /// </summary>
        void Send();

        /// <summary>
        /// Cancel the service.
        /// </summary>
        void Cancel();

        /// <summary>
        /// Gets a value indicating whether this instance has completed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is completed; otherwise, <c>false</c>.
        /// </value>
        bool IsCompleted { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is aborted.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is aborted; otherwise, <c>false</c>.
        /// </value>
        bool IsAborted { get; }

        /// <summary>
        /// Gets a value indicating whether this instance has error.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has error; otherwise, <c>false</c>.
        /// </value>
        bool HasError { get; set; }


        /// <summary>
        /// Gets the error if it has error. Otherwise, it's null.
        /// </summary>
        /// <value>
        /// The error.
        /// </value>
        Error Error { get; set; }

        /// <summary>
        /// Gets the response body if not requesting with Download request type.
        /// </summary>
        /// <value>
        /// The response body.
        /// </value>
        byte[] ResponseBody { get; }

        /// <summary>
        /// Gets the response content.
        /// </summary>
        /// <value>
        /// The response content.
        /// </value>
        String ResponseData { get; set; }

        /// <summary>
        /// Gets the response suggested filename if requesting with Download request type.
        /// </summary>
        /// <value>
        /// The response filename.
        /// </value>
        String ResponseSuggestedFilename { get; }

        /// <summary>
        /// Gets the response mime type if requesting with Download request type.
        /// </summary>
        /// <value>
        /// The response MIME type.
        /// </value>
        String ResponseContentType { get; }

        /// <summary>
        /// Gets the path of the temp file used to store the download content.
        /// </summary>
        /// <value>
        /// The path of the temp file used to store the download content.
        /// </value>
        String DownloadTempFilePath { get; }

        /// <summary>
        /// Raised while a Download request writes into the file at DownloadTempFilePath.
        /// </summary>
        event DownloadProgressChangedEventHandler DownloadProgressChanged;
    }
}
