/*
 * Typed service that turns a JSON reply into a T and hands it to typed callbacks. The mobile
 * server wraps each payload in a "d" property, and ParseResponseJsonData unwraps it. Demo, forms,
 * cloud import, PA container, WOPI and ACS replies carry the payload bare.
 * ConvertResponseDataToBody rebuilds the same reply shape from ResponseData. After a send, the
 * base class reaches ExecuteCallBack, which runs the typed callbacks and then completes the
 * pending SendAsync task with HasError.
 */
using System;
using MvvmCross.Base;
using Newtonsoft.Json;
using Obnevio.Mobile.Core.Network.Rest;
using MvvmCross;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using System.Reflection;
using System.Net.Http;

namespace Obnevio.Mobile.Core.Network
{
    public class BaseWebService<T> : BaseWebService, IWebService<T>
    {
        /// <summary>
        /// Hides the base string ResponseData. Parsed JSON lands here, while replies that the base
        /// HandleStream keeps as text stay in the base property.
        /// </summary>
        public T ResponseData { get; set; }


        protected ResponseCallBack<T> Callback;


        public virtual void AddResponseCallback(ResponseCallBack<T> callback)
        {
            Callback += callback;
        }


        public virtual void RemoveResponseCallback(ResponseCallBack<T> callback)
        {
            Callback -= callback;
        }


        /// <summary>
        /// Example: the reply {"d":{"ID":5}} gives a T whose ID is 5. An ACS call given the same
        /// text would read the outer object and find no ID.
        /// </summary>
        protected override void ParseResponseJsonData(string jsonString)
        {
            // Replies to these call kinds carry the payload at the top level; all others wrap it
            // in a "d" property, which is unwrapped here. IsAcsApiCall is checked here and in
            // ConvertResponseDataToBody.
            ResponseData = GetType().GetTypeInfo().GetCustomAttribute<DemoApiService>() != null ||
                           IsFormsApiCall ||
                           IsCloudImportServiceApiCall ||
                           IsPAContainerApiCall ||
                           IsWOPICall ||
                           IsAcsApiCall
                           ? JsonConverter.DeserializeObject<T>(jsonString)
                           : JsonConverter.DeserializeObject<ResponseDataStruct<T>>(jsonString).d;
        }


        /// <summary>
        /// Example: a ResponseData whose ID is 5 serializes as {"d":{"ID":5}} for a mobile server
        /// call and as {"ID":5} for the bare call kinds.
        /// </summary>
        public string ConvertResponseDataToBody()
        {
            if (GetType().GetTypeInfo().GetCustomAttribute<DemoApiService>() != null || 
                IsFormsApiCall ||
                IsCloudImportServiceApiCall ||
                IsPAContainerApiCall ||
                IsWOPICall ||
                IsAcsApiCall)
                return JsonConverter.SerializeObject(ResponseData);
            else
                return JsonConverter.SerializeObject(new ResponseDataStruct<T>() { d = ResponseData });
        }


        /// <summary>
        /// Runs only the typed Callback; callbacks added through the untyped base
        /// AddResponseCallback are not invoked here. An exception thrown by a callback is logged,
        /// and the task is still completed.
        /// </summary>
        protected override void ExecuteCallBack()
        {
            try
            {
                IsCompleted = true;
                if (Callback != null)
                    Callback(this);
            }
            catch (Exception e)
            {
                if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                    Mvx.IoCProvider.Resolve<INLogUtil>().Error(e.Message, "");
            }
            if (SendTask != null)
            {
                SendTask.SetResult(HasError);
                SendTask = null;
            }
        }


        /// <summary>
        /// Matches the {"d": ...} wrapper of mobile server replies, for reading and for writing.
        /// </summary>
        protected class ResponseDataStruct<TData>
        {
            public TData d { get; set; }
        }

    }
}
