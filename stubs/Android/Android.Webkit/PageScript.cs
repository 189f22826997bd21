// Stands in for the script engine and the DOM of Android's web view, handed on to Jint: the page's
// own scripts run in an engine of the page when it loads, with `window` (the global object),
// `document` over the page's HTML as WebPage holds it (elements by id, tag, class and simple
// selectors, their attributes, value, checked, textContent and innerHTML, the forms and
// their controls, event listeners), `location` and `console`; each script bridge the app added
// (AddJavascriptInterface) is a global whose [Export]/[JavascriptInterface] methods call the
// object's. An error in a script goes to the console (the chrome client), as a device logs it.
// No rendering, style, timers or scripts fetched by src.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using Java.Interop;
using Jint;
using Jint.Native;
using Jint.Runtime;
using Jint.Runtime.Interop;

namespace Android.Webkit
{
    internal sealed class PageScript
    {
        readonly WebView view;
        readonly Engine engine = new Engine ();
        readonly Dictionary<HtmlNode, PageElement> elements = new Dictionary<HtmlNode, PageElement> ();
        readonly Dictionary<HtmlNode, List<(string Type, JsValue Listener)>> listeners = new Dictionary<HtmlNode, List<(string Type, JsValue Listener)>> ();

        public PageScript (WebView view, WebPage page)
        {
            this.view = view;
            Page = page;
            engine.Execute ("var window = this;");
            engine.SetValue ("document", Element (page.Document.DocumentNode));
            engine.SetValue ("location", new PageLocation (page.Url));
            engine.SetValue ("console", new PageConsole (this));
            foreach (var bridge in view.JavascriptInterfaces)
                engine.SetValue (bridge.Key, Bridge (bridge.Value));
        }

        public WebPage Page { get; }

        /// <summary>Runs the page's inline scripts in their order, then its DOMContentLoaded listeners.</summary>
        public void RunPageScripts ()
        {
            foreach (var script in Page.Document.DocumentNode.Descendants ("script").ToList ())
                if (script.GetAttributeValue ("src", null) == null && script.GetAttributeValue ("type", "text/javascript").Contains ("javascript"))
                    Run (script.InnerHtml);
            Dispatch (Page.Document.DocumentNode, new PageEvent ("DOMContentLoaded", null, null));
        }

        /// <summary>Runs a script in the page; an error goes to the console and gives undefined.</summary>
        public JsValue Run (string script)
        {
            lock (engine) {
                try {
                    return engine.Evaluate (script);
                } catch (Exception e) {
                    Log ("Uncaught " + (e is JavaScriptException js ? js.Error.ToString () : e.GetBaseException ().Message), ConsoleMessage.MessageLevel.Error);
                    return JsValue.Undefined;
                }
            }
        }

        /// <summary>The script's value as EvaluateJavascript hands it on: JSON, "null" for undefined.</summary>
        public string Evaluate (string script)
        {
            var value = Run (script);
            lock (engine) {
                var json = new Jint.Native.Json.JsonSerializer (engine).Serialize (value);
                return json.IsUndefined () ? "null" : json.ToString ();
            }
        }

        /// <summary>Fires the form's submit event (its submitter the button given); false when a listener cancelled it.</summary>
        public bool Submitting (HtmlNode form, HtmlNode submitter)
        {
            var submit = new PageEvent ("submit", Element (form), submitter == null ? null : Element (submitter));
            Dispatch (form, submit);
            return !submit.DefaultPrevented;
        }

        /// <summary>Calls the listeners of the event's type on the node, then on its ancestors (the event bubbles).</summary>
        void Dispatch (HtmlNode node, PageEvent e)
        {
            for (; node != null; node = node.ParentNode) {
                if (!listeners.TryGetValue (node, out var those))
                    continue;
                foreach (var listener in those.Where (l => l.Type == e.Type).ToList ()) {
                    lock (engine) {
                        try {
                            if (engine.Invoke (listener.Listener, Element (node), new object [] { e }) is JsBoolean result && !result.AsBoolean ())
                                e.PreventDefault ();
                        } catch (Exception x) {
                            Log ("Uncaught " + (x is JavaScriptException js ? js.Error.ToString () : x.GetBaseException ().Message), ConsoleMessage.MessageLevel.Error);
                        }
                    }
                }
            }
        }

        internal void Listen (HtmlNode node, string type, JsValue listener)
        {
            if (!listeners.TryGetValue (node, out var those))
                listeners [node] = those = new List<(string Type, JsValue Listener)> ();
            those.Add ((type, listener));
        }

        internal PageElement Element (HtmlNode node)
        {
            if (node == null)
                return null;
            if (!elements.TryGetValue (node, out var element))
                elements [node] = element = node.NodeType == HtmlNodeType.Document ? new PageDocument (this, node) : new PageElement (this, node);
            return element;
        }

        internal List<PageElement> Elements (IEnumerable<HtmlNode> nodes) => nodes.Select (Element).ToList ();

        internal void Log (string message, ConsoleMessage.MessageLevel level)
        {
            Android.Util.Log.Info ("chromium", "[CONSOLE] " + message + " (" + Page.Url + ")");
            view.WebChromeClient?.OnConsoleMessage (new ConsoleMessage (message, Page.Url, 0, level));
        }

        /// <summary>The bridge object as the script sees it: one function per exported method (its Export name, else its own), by number of arguments.</summary>
        JsValue Bridge (Java.Lang.Object target)
        {
            var bridge = new JsObject (engine);
            var methods = target.GetType ().GetMethods (BindingFlags.Public | BindingFlags.Instance)
                .Where (m => m.GetCustomAttribute<ExportAttribute> () != null || m.GetCustomAttribute<JavascriptInterfaceAttribute> () != null);
            foreach (var named in methods.GroupBy (m => m.GetCustomAttribute<ExportAttribute> ()?.Name ?? m.Name)) {
                var overloads = named.ToList ();
                bridge.Set (named.Key, new ClrFunction (engine, named.Key, (self, args) => {
                    var method = overloads.FirstOrDefault (m => m.GetParameters ().Length == args.Length) ?? overloads [0];
                    var parameters = method.GetParameters ();
                    var values = parameters.Select ((p, i) => Argument (i < args.Length ? args [i] : JsValue.Undefined, p.ParameterType)).ToArray ();
                    var result = method.Invoke (target, values);
                    return JsValue.FromObject (engine, result is Java.Lang.Object ? result.ToString () : result);
                }));
            }
            return bridge;
        }

        /// <summary>A script value as the bridge method's parameter takes it (a Java string, boolean or number).</summary>
        static object Argument (JsValue value, Type type)
        {
            if (type == typeof (string))
                return value.IsNull () || value.IsUndefined () ? null : TypeConverter.ToString (value);
            if (type == typeof (bool))
                return TypeConverter.ToBoolean (value);
            if (type.IsPrimitive)
                return Convert.ChangeType (TypeConverter.ToNumber (value), type);
            return value.ToObject ();
        }
    }

    /// <summary>A DOM element over the page's HTML node; script names are its members' in camel case.</summary>
    internal class PageElement
    {
        static readonly Regex selectorPart = new Regex (@"\G(?:(?<tag>[\w*-]+)|#(?<id>[\w-]+)|\.(?<class>[\w-]+)|\[\s*(?<attr>[\w-]+)\s*(?:(?<op>[*^$]?=)\s*(?:""(?<value>[^""]*)""|'(?<value>[^']*)'|(?<value>[^\]\s]+))\s*(?<i>i)?\s*)?\])");

        protected readonly PageScript script;

        internal PageElement (PageScript script, HtmlNode node)
        {
            this.script = script;
            Node = node;
        }

        internal HtmlNode Node { get; }

        public string TagName => Node.Name.ToUpperInvariant ();
        public string NodeName => TagName;
        public string Id => GetAttribute ("id") ?? "";
        public string Name => GetAttribute ("name") ?? "";
        public string ClassName => GetAttribute ("class") ?? "";
        public bool Checked { get => HasAttribute ("checked"); set { if (value) SetAttribute ("checked", "checked"); else RemoveAttribute ("checked"); } }
        public bool Disabled => HasAttribute ("disabled");
        public bool Required => HasAttribute ("required");
        public string TextContent { get => HtmlEntity.DeEntitize (Node.InnerText); set => Node.InnerHtml = HtmlDocument.HtmlEncode (value); }
        public string InnerHTML { get => Node.InnerHtml; set => Node.InnerHtml = value; }
        public PageElement ParentNode => script.Element (Node.ParentNode);

        public string Type => Node.Name == "select" ? (HasAttribute ("multiple") ? "select-multiple" : "select-one")
            : Node.Name == "textarea" ? "textarea" : (GetAttribute ("type") ?? (Node.Name == "button" ? "submit" : "text")).ToLowerInvariant ();

        /// <summary>The control's value: an input's value attribute (which typing sets), a text area's text, a list's chosen option.</summary>
        public string Value
        {
            get {
                if (Node.Name == "textarea")
                    return TextContent;
                if (Node.Name == "select") {
                    var options = Node.Descendants ("option").ToList ();
                    var chosen = options.FirstOrDefault (o => o.Attributes.Contains ("selected")) ?? options.FirstOrDefault ();
                    return chosen == null ? "" : script.Element (chosen).Value;
                }
                if (Node.Name == "option")
                    return GetAttribute ("value") ?? TextContent;
                return GetAttribute ("value") ?? (Type == "checkbox" || Type == "radio" ? "on" : "");
            }
            set {
                if (Node.Name == "textarea") {
                    TextContent = value;
                } else if (Node.Name == "select") {
                    foreach (var option in Node.Descendants ("option"))
                        if (script.Element (option).Value == value)
                            option.SetAttributeValue ("selected", "selected");
                        else
                            option.Attributes.Remove ("selected");
                } else {
                    SetAttribute ("value", value);
                }
            }
        }

        /// <summary>A form's controls (inputs, lists, text areas, buttons) in their order.</summary>
        public List<PageElement> Elements => script.Elements (Node.Descendants ().Where (n => n.Name == "input" || n.Name == "select" || n.Name == "textarea" || n.Name == "button"));
        public PageElement Form => script.Element (Node.Ancestors ("form").FirstOrDefault ());

        public string GetAttribute (string name) => Node.Attributes.Contains (name) ? HtmlEntity.DeEntitize (Node.GetAttributeValue (name, "")) : null;
        public void SetAttribute (string name, string value) => Node.SetAttributeValue (name, value);
        public bool HasAttribute (string name) => Node.Attributes.Contains (name);
        public void RemoveAttribute (string name) => Node.Attributes.Remove (name);

        public List<PageElement> GetElementsByTagName (string tag) => script.Elements (Node.Descendants ().Where (n => n.NodeType == HtmlNodeType.Element && (tag == "*" || n.Name.Equals (tag, StringComparison.OrdinalIgnoreCase))));
        public List<PageElement> GetElementsByClassName (string names) => QuerySelectorAll (string.Concat (names.Split (' ', StringSplitOptions.RemoveEmptyEntries).Select (name => "." + name)));
        public List<PageElement> QuerySelectorAll (string selectors) => script.Elements (Node.Descendants ().Where (n => n.NodeType == HtmlNodeType.Element && Matches (n, selectors)));
        public PageElement QuerySelector (string selectors) => QuerySelectorAll (selectors).FirstOrDefault ();

        public void AddEventListener (string type, JsValue listener) => script.Listen (Node, type, listener);
        public void AddEventListener (string type, JsValue listener, JsValue options) => script.Listen (Node, type, listener);

        /// <summary>
        /// Whether the node matches one of the comma-separated selectors, each a compound of tag,
        /// #id, .class and [attribute] parts ([a], [a=v], [a*=v], [a^=v], [a$=v], with i for any
        /// case), joined by descendant spaces.
        /// </summary>
        static bool Matches (HtmlNode node, string selectors)
        {
            foreach (var selector in Regex.Split (selectors, @",(?![^\[]*\])")) {
                var compounds = Regex.Split (selector.Trim (), @"\s+(?![^\[]*\])");
                if (!Compound (node, compounds [compounds.Length - 1]))
                    continue;
                var ancestor = node.ParentNode;
                int i = compounds.Length - 2;
                for (; i >= 0 && ancestor != null; ancestor = ancestor.ParentNode)
                    if (ancestor.NodeType == HtmlNodeType.Element && Compound (ancestor, compounds [i]))
                        i--;
                if (i < 0)
                    return true;
            }
            return false;
        }

        static bool Compound (HtmlNode node, string compound)
        {
            int at = 0;
            for (Match part; at < compound.Length && (part = selectorPart.Match (compound, at)).Success; at += part.Length) {
                if (part.Groups ["tag"].Success && part.Groups ["tag"].Value != "*" && !node.Name.Equals (part.Groups ["tag"].Value, StringComparison.OrdinalIgnoreCase))
                    return false;
                if (part.Groups ["id"].Success && node.Id != part.Groups ["id"].Value)
                    return false;
                if (part.Groups ["class"].Success && !node.GetAttributeValue ("class", "").Split (' ').Contains (part.Groups ["class"].Value))
                    return false;
                if (!part.Groups ["attr"].Success)
                    continue;
                if (!node.Attributes.Contains (part.Groups ["attr"].Value))
                    return false;
                if (!part.Groups ["op"].Success)
                    continue;
                var comparison = part.Groups ["i"].Success ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
                string actual = HtmlEntity.DeEntitize (node.GetAttributeValue (part.Groups ["attr"].Value, "")), wanted = part.Groups ["value"].Value;
                bool matched = part.Groups ["op"].Value switch {
                    "*=" => actual.IndexOf (wanted, comparison) >= 0,
                    "^=" => actual.StartsWith (wanted, comparison),
                    "$=" => actual.EndsWith (wanted, comparison),
                    _ => actual.Equals (wanted, comparison),
                };
                if (!matched)
                    return false;
            }
            return at == compound.Length;
        }
    }

    /// <summary>The page's document.</summary>
    internal sealed class PageDocument : PageElement
    {
        internal PageDocument (PageScript script, HtmlNode node) : base (script, node) { }

        public List<PageElement> Forms => GetElementsByTagName ("form");
        public PageElement GetElementById (string id) => script.Element (Node.Descendants ().FirstOrDefault (n => n.NodeType == HtmlNodeType.Element && n.Id == id));
    }

    /// <summary>An event handed to the listeners: its type, target, submitter (a submit's button) and whether a listener cancelled it.</summary>
    internal sealed class PageEvent
    {
        internal PageEvent (string type, PageElement target, PageElement submitter)
        {
            Type = type;
            Target = target;
            Submitter = submitter;
        }

        public string Type { get; }
        public PageElement Target { get; }
        public PageElement Submitter { get; }
        public bool DefaultPrevented { get; private set; }
        public void PreventDefault () => DefaultPrevented = true;
        public void StopPropagation () { }
    }

    /// <summary>The page's location (read only).</summary>
    internal sealed class PageLocation
    {
        readonly System.Uri uri;

        internal PageLocation (string url)
        {
            Href = url ?? "about:blank";
            System.Uri.TryCreate (Href, UriKind.Absolute, out uri);
        }

        public string Href { get; }
        public string Protocol => uri == null ? "" : uri.Scheme + ":";
        public string Host => uri == null || uri.IsFile ? "" : uri.Authority;
        public string Pathname => uri?.AbsolutePath ?? "";
        public override string ToString () => Href;
    }

    /// <summary>The page's console: its messages go to the chrome client.</summary>
    internal sealed class PageConsole
    {
        readonly PageScript script;

        internal PageConsole (PageScript script) => this.script = script;

        public void Log (params object[] values) => script.Log (string.Join (" ", values), ConsoleMessage.MessageLevel.Log);
    }
}
