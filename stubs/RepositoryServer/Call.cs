// Part of the repository server stand-in: one request and its reply.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RepositoryServer
{
    /// <summary>An error reply: a JSON object without "d", with Message, Code and Source.</summary>
    public class ServerException : Exception
    {
        public int Code { get; }
        public string Source2 { get; }
        public int Status { get; }

        public ServerException(string message, int code = 0, string source = "AddOn", int status = 500) : base(message)
        {
            Code = code;
            Source2 = source;
            Status = status;
        }
    }

    /// <summary>A file part of a multipart request.</summary>
    public class PostedFile
    {
        public string FieldName;
        public string FileName;
        public string ContentType;
        public byte[] Data;
    }

    /// <summary>
    /// One request: its body as JSON (mobile calls send {"args":…}), its query, form and files,
    /// the caller's session, and the ways to reply.
    /// </summary>
    public class Call
    {
        public static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            DateFormatHandling = DateFormatHandling.IsoDateFormat,
        };

        private readonly HttpListenerContext _context;
        private byte[] _body;
        private JToken _json;
        private Dictionary<string, string> _form;
        private List<PostedFile> _files;
        private bool _replied;

        /// <summary>The call being answered on this thread (row parts read the caller's user from it).</summary>
        [ThreadStatic]
        public static Call Current;

        public Server Server { get; }
        public ServerState State => Server.State;
        public HttpListenerRequest Request => _context.Request;
        public HttpListenerResponse Response => _context.Response;
        public Dictionary<string, string> RouteValues { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>Lines the server prints under the request (what the call kept).</summary>
        public List<string> Notes { get; } = new List<string>();

        public Call(Server server, HttpListenerContext context)
        {
            Server = server;
            _context = context;
        }

        public byte[] Body
        {
            get
            {
                if (_body == null)
                {
                    using (var memory = new MemoryStream())
                    {
                        Request.InputStream.CopyTo(memory);
                        _body = memory.ToArray();
                    }
                }
                return _body;
            }
        }

        public string BodyText => Encoding.UTF8.GetString(Body);

        /// <summary>The body as JSON (null when it is empty or not JSON).</summary>
        public JToken Json
        {
            get
            {
                if (_json == null && Body.Length > 0)
                {
                    try
                    {
                        _json = JToken.Parse(BodyText);
                    }
                    catch (JsonException)
                    {
                    }
                }
                return _json;
            }
        }

        /// <summary>
        /// The arguments of a mobile call: "args" of the body (some calls wrap them once more in
        /// "args"); an empty object when there are none.
        /// </summary>
        public JObject Args
        {
            get
            {
                var args = (Json as JObject)?["args"] as JObject ?? (Json as JObject) ?? new JObject();
                if (args.Count == 1 && args["args"] is JObject inner)
                    return inner;
                return args;
            }
        }

        /// <summary>An argument by name (without regard to case), converted; the default when absent.</summary>
        public T Arg<T>(string name, T fallback = default)
        {
            var token = Args.GetValue(name, StringComparison.OrdinalIgnoreCase);
            if (token == null || token.Type == JTokenType.Null)
                return fallback;
            return token.ToObject<T>();
        }

        /// <summary>The arguments read into one of the client's request classes.</summary>
        public T ArgsAs<T>()
        {
            return Args.ToObject<T>();
        }

        public string Query(string name)
        {
            return Request.QueryString[name];
        }

        /// <summary>The fields of a url-encoded or multipart form body.</summary>
        public Dictionary<string, string> Form
        {
            get
            {
                if (_form == null)
                    ReadForm();
                return _form;
            }
        }

        /// <summary>The file parts of a multipart body.</summary>
        public List<PostedFile> Files
        {
            get
            {
                if (_files == null)
                    ReadForm();
                return _files;
            }
        }

        private void ReadForm()
        {
            _form = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            _files = new List<PostedFile>();
            var type = Request.ContentType ?? "";
            if (type.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
            {
                var fields = HttpUtility.ParseQueryString(BodyText);
                foreach (string key in fields.AllKeys.Where(k => k != null))
                    _form[key] = fields[key];
            }
            else if (type.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase))
            {
                var boundary = type.Split(';').Select(p => p.Trim()).FirstOrDefault(p => p.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase))?.Substring(9).Trim('"');
                if (boundary != null)
                    Multipart.Read(Body, boundary, _form, _files);
            }
        }

        /// <summary>The session named by the ASP.NET_SessionId cookie, if it is live.</summary>
        public Session Session
        {
            get
            {
                var id = Cookie("ASP.NET_SessionId");
                return id != null && State.Sessions.TryGetValue(id, out var session) ? session : null;
            }
        }

        public string Cookie(string name)
        {
            var header = Request.Headers["Cookie"];
            if (header == null)
                return null;
            foreach (var part in header.Split(';'))
            {
                int equals = part.IndexOf('=');
                if (equals > 0 && part.Substring(0, equals).Trim() == name)
                    return part.Substring(equals + 1).Trim();
            }
            return null;
        }

        public void SetCookie(string name, string value, string path = "/")
        {
            Response.Headers.Add("Set-Cookie", name + "=" + value + "; Path=" + path);
        }

        /// <summary>Replies {"d": value}.</summary>
        public void Reply(object value)
        {
            if (_replied)
                return;
            ReplyJson(new JObject { ["d"] = value == null ? JValue.CreateNull() : JToken.FromObject(value, JsonSerializer.Create(JsonSettings)) });
        }

        /// <summary>Replies the value as bare JSON.</summary>
        public void ReplyJson(object value, int status = 200)
        {
            ReplyText(JsonConvert.SerializeObject(value, JsonSettings), "application/json; charset=utf-8", status);
        }

        public void ReplyText(string text, string contentType = "text/plain; charset=utf-8", int status = 200)
        {
            ReplyBytes(Encoding.UTF8.GetBytes(text ?? ""), contentType, null, status);
        }

        public void ReplyBytes(byte[] bytes, string contentType, string fileName = null, int status = 200)
        {
            if (_replied)
                return;
            _replied = true;
            Response.StatusCode = status;
            Response.ContentType = contentType;
            if (fileName != null)
                Response.Headers.Add("Content-Disposition", "attachment; filename=\"" + fileName + "\"");
            Response.ContentLength64 = bytes.Length;
            Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        public void Redirect(string location, int status = 302)
        {
            if (_replied)
                return;
            _replied = true;
            Response.StatusCode = status;
            Response.Headers.Add("Location", location);
            Response.ContentLength64 = 0;
        }

        /// <summary>The error object the client reads into its Error class.</summary>
        public void Error(ServerException e)
        {
            ReplyJson(new JObject { ["Message"] = e.Message, ["Code"] = e.Code, ["Source"] = e.Source2 }, e.Status);
        }

        public void Fail(int status, string message)
        {
            ReplyJson(new JObject { ["Message"] = message, ["Code"] = 0, ["Source"] = "AddOn" }, status);
        }

        public void Finish()
        {
            if (!_replied)
                ReplyText("");
            try
            {
                Response.OutputStream.Close();
            }
            catch (Exception)
            {
            }
        }
    }
}
