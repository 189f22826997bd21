// Part of the repository server stand-in: the listener, the routes and the areas that fill them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;

namespace RepositoryServer
{
    /// <summary>What answers one route.</summary>
    public delegate void Handler(Call call);

    /// <summary>
    /// One area of the server (Connection, Listing, Entry, …): registers its routes and may add to
    /// the state at start. Every area class in this assembly is found and registered by the server.
    /// </summary>
    public interface IArea
    {
        void Register(Server server);
    }

    /// <summary>
    /// The HTTP listener: finds the route of each request, runs its handler under the state's lock
    /// and prints the request with its status and the pushes it made (token and data).
    /// </summary>
    public class Server : IDisposable
    {
        private readonly List<Route> _routes = new List<Route>();
        private readonly TextWriter _log;
        private HttpListener _listener;
        private Thread _thread;

        public ServerState State { get; }
        public ServerOptions Options { get; }
        public int Port { get; private set; }
        /// <summary>http://localhost:PORT/</summary>
        public Uri BaseAddress => new Uri("http://localhost:" + Port + "/");

        public Server(ServerOptions options, TextWriter log = null)
        {
            Options = options;
            _log = log ?? TextWriter.Null;
            State = new ServerState(options);
            foreach (var type in typeof(Server).Assembly.GetTypes().Where(t => typeof(IArea).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface).OrderBy(t => t.Name))
            {
                ((IArea)Activator.CreateInstance(type)).Register(this);
            }
            if (!string.IsNullOrEmpty(options.Content))
                ContentLoader.Load(State, State.Repositories[0], options.Content);
        }

        /// <summary>
        /// A route: the verb (null for any) and a path pattern, matched without regard to case;
        /// "{name}" takes one segment, "{*name}" the rest of the path.
        /// </summary>
        public void Map(string method, string pattern, Handler handler)
        {
            var regex = "^" + Regex.Replace(Regex.Escape(pattern.TrimEnd('/')), @"\\\{(\\\*)?(\w+)}", m => m.Groups[1].Success ? "(?<" + m.Groups[2].Value + ">.*)" : "(?<" + m.Groups[2].Value + ">[^/]+)") + "/?$";
            _routes.Add(new Route { Method = method, Pattern = new Regex(regex, RegexOptions.IgnoreCase), Handler = handler });
        }

        /// <summary>
        /// A mobile-server call "Area.ashx/Method" under any virtual directory
        /// ("/mobile/WebAccessMobileService/…"): the handler's result is sent as {"d":…}. Without
        /// a live session the call gets the session timeout error unless it is anonymous.
        /// </summary>
        public void Mobile(string path, Func<Call, object> handler, bool anonymous = false)
        {
            MobileRaw(path, call => call.Reply(handler(call)), anonymous);
        }

        /// <summary>A mobile-server call that writes its own reply (bytes, text).</summary>
        public void MobileRaw(string path, Handler handler, bool anonymous = false)
        {
            Map(null, "/{virtualDirectory}/WebAccessMobileService/" + path, call =>
            {
                if (!anonymous && call.Session == null)
                    throw new ServerException("Session timeout", 9, "AddOn");
                handler(call);
            });
        }

        /// <summary>A mobile-server page outside the service folder ("/mobile/X.aspx").</summary>
        public void MobilePage(string path, Handler handler, bool anonymous = false)
        {
            Map(null, "/{virtualDirectory}/" + path, call =>
            {
                if (!anonymous && call.Session == null)
                    throw new ServerException("Session timeout", 9, "AddOn");
                handler(call);
            });
        }

        /// <summary>A forms-server call under "/Forms/" (bare JSON, paths without regard to case).</summary>
        public void Forms(string method, string path, Handler handler)
        {
            Map(method, "/Forms/" + path, handler);
        }

        public void Start()
        {
            int port = Options.Port;
            for (int attempt = 0; ; attempt++)
            {
                Port = port != 0 ? port : FreePort();
                _listener = new HttpListener();
                _listener.Prefixes.Add("http://localhost:" + Port + "/");
                _listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
                try
                {
                    _listener.Start();
                    break;
                }
                catch (HttpListenerException) when (port == 0 && attempt < 5)
                {
                    _listener.Close();
                }
            }
            _thread = new Thread(Loop) { IsBackground = true, Name = "RepositoryServer" };
            _thread.Start();
        }

        private static int FreePort()
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }

        private void Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        /// <summary>
        /// Answers one request; a failure to reply (the client gone, the listener stopped) ends
        /// that request only, never the server.
        /// </summary>
        private void Answer(HttpListenerContext context)
        {
            try
            {
                AnswerCall(context);
            }
            catch (Exception e) when (e is ObjectDisposedException || e is HttpListenerException || e is InvalidOperationException || e is IOException)
            {
                lock (_log)
                    _log.WriteLine("Not answered: " + e.Message);
            }
        }

        private void AnswerCall(HttpListenerContext context)
        {
            var call = new Call(this, context);
            var pushed = new List<PushMessage>();
            try
            {
                var path = context.Request.Url.AbsolutePath;
                var match = _routes.Select(r => (route: r, match: r.Pattern.Match(path)))
                    .FirstOrDefault(r => r.match.Success && (r.route.Method == null || string.Equals(r.route.Method, context.Request.HttpMethod, StringComparison.OrdinalIgnoreCase)));
                if (match.route == null)
                {
                    call.Fail(404, "No such call: " + path);
                }
                else
                {
                    foreach (var name in match.route.Pattern.GetGroupNames().Where(n => !char.IsDigit(n[0])))
                        call.RouteValues[name] = Uri.UnescapeDataString(match.match.Groups[name].Value);
                    lock (State)
                    {
                        Call.Current = call;
                        var pushes = State.Pushes.Count;
                        try
                        {
                            match.route.Handler(call);
                        }
                        finally
                        {
                            Call.Current = null;
                            pushed.AddRange(State.Pushes.Skip(pushes));
                        }
                    }
                }
            }
            catch (ServerException e)
            {
                call.Error(e);
            }
            catch (Exception e)
            {
                call.Fail(500, e.GetType().Name + ": " + e.Message);
                _log.WriteLine(e);
            }
            finally
            {
                call.Finish();
                lock (_log)
                {
                    _log.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + " " + context.Response.StatusCode);
                    foreach (var push in pushed)
                        _log.WriteLine("  push to " + push.Token + ": message=" + push.Data["message"]);
                    foreach (var note in call.Notes)
                        _log.WriteLine("  " + note);
                    _log.Flush();
                }
            }
        }

        public void Dispose()
        {
            try
            {
                _listener?.Stop();
                _listener?.Close();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private class Route
        {
            public string Method;
            public Regex Pattern;
            public Handler Handler;
        }
    }
}
