/*
 * Lets a view model drive a web page and receive calls back from it. A subclass marked with
 * UseLocalWebPage gets its Controller name when it is constructed. Outgoing calls are formatted as
 * JavaScript controller invocations and routed through RunJavascriptSafe, which queues scripts in
 * InitScripts until the view supplies RunJavascriptAction. Incoming calls arrive as prefixed,
 * colon-separated strings. ParseAndExecuteCallback maps each one by reflection onto a method of
 * the concrete class and converts each piece into that method's parameter type. The starting
 * address comes from the navigation parameter through Prepare and Initialize.
 */
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;

namespace Obnevio.Mobile.Core.ViewModel
{
    /// <summary>
    /// Placed on a WebViewModel subclass. The constructor reads it from the runtime type and copies
    /// Controller, which names the page-side controller that outgoing calls target.
    /// </summary>
    public class UseLocalWebPage : Attribute
    {
        public string InitialView { get; private set; }
        public string Controller { get; private set; }

        public UseLocalWebPage(string initialView, string controller)
        {
            InitialView = initialView;
            Controller = controller;
        }
    }

    public class WebViewModelParam : ContentViewModelParameter
    {
        public string InitialUrl { get; set; }
    }
    public class WebViewModel : HomeViewModel, MvvmCross.ViewModels.IMvxViewModel<WebViewModelParam>
    {
        public void Prepare(WebViewModelParam parameter)
        {
            _parameter = parameter;
        }

        public override async System.Threading.Tasks.Task Initialize()
        {
            await base.Initialize();
            OldInit(_parameter);
        }
        public void OldInit(WebViewModelParam param)
        {
            // A blank or whitespace InitialUrl leaves the current value in place, so an earlier
            // assignment or a subclass override is kept.
            if (!string.IsNullOrWhiteSpace(param.InitialUrl))
            {
                InitialUrl = param.InitialUrl;
            }
        }
        private WebViewModelParam _parameter;


        public virtual string InitialUrl { get; protected set; }

        public string PageTitle { get; set; }

        /// <summary>
        /// This is a one-time javascript to run when trying to show a page
        /// </summary>
        public Queue<string> InitScripts = new Queue<string>();

        public Dictionary<string, object> InitialPostParameter { get; set; }

        /// <summary>
        /// Builds a form-encoded body from InitialPostParameter in dictionary order, escaping the
        /// values but not the keys. For example, {"a": 1, "b": "x y"} yields "a=1&amp;b=x%20y". An
        /// empty dictionary yields an empty string, and a null dictionary yields null.
        /// </summary>
        public string InitialPostString
        {
            get
            {
                if (InitialPostParameter != null)
                {
                    var sb = new System.Text.StringBuilder();
                    foreach (var pair in InitialPostParameter)
                    {
                        if (sb.Length > 0)
                        {
                            sb.Append("&");
                        }
                        sb.Append(pair.Key);
                        sb.Append("=");
                        sb.Append(Uri.EscapeDataString(pair.Value.ToString()));
                    }
                    return sb.ToString();
                }
                else
                {
                    return null;
                }
            }
        }

        public string Controller { get; set; }

        const string CallbackPrompt = "LFMobileCallback:";

        public System.Action<string> RunJavascriptAction;

        public System.Func<string, string> GetLocalFullUrl;

        public WebViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
            // GetType returns the concrete subclass, so the attribute is looked up on whatever
            // type is being constructed. Without the attribute, Controller stays null until it is
            // set.
            var result = GetType().GetTypeInfo().GetCustomAttribute<UseLocalWebPage>();
            if (result != null)
            {
                Controller = result.Controller;
            }
        }

        /// <summary>
        /// run the specified javascript or queue it to run once the javascript action becomes available
        /// </summary>
        /// <param name="script"></param>
        public void RunJavascriptSafe(string script)
        {
            if (RunJavascriptAction != null)
            {
                RunJavascriptAction(script);
            }
            else
            {
                InitScripts.Enqueue(script);
            }
        }


        protected MvvmCross.Base.IMvxJsonConverter JsonConverter
        {
            get
            {
                // Resolved from the IoC container on every access rather than cached.
                return MvvmCross.Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxJsonConverter>();
            }
        }

        /// <summary>
        /// for our controllers in the local html page to talk to this viewmodel
        /// </summary>
        /// <param name="methodName"></param>
        /// <param name="parameter"></param>
        public void CallJavascriptControllerMethod(string methodName, object parameter)
        {
            var jsonParam = JsonConverter.SerializeObject(parameter);
            // For example, with Controller "Foo", method "load" and a parameter that serializes to
            // {"id":1}, this produces
            // LfMobile.app.getController('LfMobile.controller.Foo').load({"id":1}).
            var command = string.Format("LfMobile.app.getController('LfMobile.controller.{0}').{1}({2})", Controller, methodName, jsonParam);
            RunJavascriptSafe(command);
        }

        public void CallJavascriptControllerMethod(string methodName)
        {
            var command = string.Format("LfMobile.app.getController('LfMobile.controller.{0}').{1}()", Controller, methodName);
            RunJavascriptSafe(command);
        }

        /// <summary>
        /// this will parse the call from the local javascript page
        /// the format is...
        /// LFMobileCallback:[MethodName]:[escaped param1]:[escaped param2]...
        /// </summary>
        /// <param name="callbackString"></param>
        /// <returns></returns>
        public bool ParseAndExecuteCallback(string callbackString)
        {
            // The prefix match ignores case, so "lfmobilecallback:" is accepted too. Any other
            // string returns false, so the caller can handle it in the normal way.
            if (!callbackString.ToLower().StartsWith(CallbackPrompt.ToLower()))
            {
                return false;
            }

            //trim prompt
            var original = callbackString.Substring(CallbackPrompt.Length);
            //find end of name
            var indexOfEnd = original.IndexOf(':');
            // With no colon after the name, the whole remainder is the method name and no argument
            // text is left.
            if (indexOfEnd == -1)
            {
                indexOfEnd = original.Length;
            }
            //grep methodName
            var methodName = original.Substring(0, indexOfEnd);
            original = original.Substring(Math.Min(indexOfEnd + 1, original.Length));

            //try to find method
            MethodInfo method = GetType().GetTypeInfo().GetDeclaredMethod(methodName);
            if (method == null)
            {
                return false;
            }

            //grep param one by one
            var argumentsInfo = method.GetParameters();
            var argumentsData = new object[argumentsInfo.Length];
            for (int i = 0; i < argumentsInfo.Length; i++)
            {
                var argumentInfo = argumentsInfo[i];
                var type = argumentInfo.ParameterType;
                var isLastParam = i == argumentsInfo.Length - 1;

                // Value types are unescaped and then parsed through their static Parse(string)
                // method, because the JSON converter is not used for them. An empty remainder
                // gives the parameter's default value if it is optional, and 0 otherwise.
                if (type.GetTypeInfo().IsValueType)
                {
                    //return default value or 0 when the original string is empty
                    if (string.IsNullOrEmpty(original))
                    {
                        argumentsData[i] = argumentInfo.IsOptional ? argumentInfo.DefaultValue : 0;
                    }
                    else
                    {
                        // The last value parameter takes all the remaining text, colons included;
                        // earlier ones stop at the next colon.
                        indexOfEnd = isLastParam ? original.Length : original.IndexOf(':');
                        if (indexOfEnd == -1)
                        {
                            indexOfEnd = original.Length;
                        }
                        var returnString = Uri.UnescapeDataString(original.Substring(0, indexOfEnd));
                        original = isLastParam ? "" : original.Substring(Math.Min(indexOfEnd + 1, original.Length));

                        //value type params doesn't support MvxJsonConverter, use a simple Parse static method here 
                        var staticMethod = type.GetTypeInfo().GetDeclaredMethods("Parse").FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(string));
                        if (staticMethod != null && staticMethod.IsStatic)
                        {
                            argumentsData[i] = staticMethod.Invoke(null, new object[] { returnString });
                        }
                        else
                        {
                            argumentsData[i] = argumentInfo.IsOptional ? argumentInfo.DefaultValue : 0;
                        }
                    }
                }
                else
                {
                    //null when the original string is empty
                    if (string.IsNullOrEmpty(original))
                    {
                        argumentsData[i] = argumentInfo.IsOptional ? argumentInfo.DefaultValue : null;
                    }
                    else if (type == typeof(string))
                    {
                        //doesn't support MvxJsonConverter here
                        indexOfEnd = original.IndexOf(':');
                        if (indexOfEnd == -1)
                        {
                            indexOfEnd = original.Length;
                        }
                        argumentsData[i] = Uri.UnescapeDataString(original.Substring(0, indexOfEnd));
                        original = isLastParam ? "" : original.Substring(Math.Min(indexOfEnd + 1, original.Length));
                    }
                    else
                    {
                        // Only a non-string reference type in the last position is deserialized as
                        // JSON from the unescaped remainder. In any earlier position it gets its
                        // default value or null and consumes no text.
                        if (isLastParam)
                            argumentsData[i] = JsonConverter.DeserializeObject(type, Uri.UnescapeDataString(original));
                        else
                            argumentsData[i] = argumentInfo.IsOptional ? argumentInfo.DefaultValue : null;
                    }
                }
            }
            // Invokes the method on this instance with the built argument array; true is returned
            // only after the call returns.
            method.Invoke(this, argumentsData);
            return true;
        }

    }
}
