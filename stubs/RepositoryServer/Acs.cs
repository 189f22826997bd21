// Part of the repository server stand-in: stands in for the cloud sign-in service (ACS) and the
// cloud's handler list, on the same listener, so that the app's cloud sign-in code runs when its
// cloud address reaches this listener (the device's ANDROID_HOSTS maps the cloud's host name here,
// or its CloudUrl setting is http://localhost:PORT/Mobile/; the app derives /embedded/, /acs/,
// /ACS/ and /rws/ from it). The embedded sign-in page is a plain form of user name and password;
// a sign-in opens a session of the page, whose /embedded/callback page gives the app, by script,
// the session key, the service endpoints and a SAML assertion of the user's claims. Every server
// user is a trustee of one customer whose global id is its SID.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Newtonsoft.Json;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Session;

namespace RepositoryServer
{
    public class AcsArea : IArea
    {
        /// <summary>The cloud customer every server user belongs to.</summary>
        public const long CustomerId = 1;
        /// <summary>The cloud region of the customer.</summary>
        public const string Region = "us-local";
        private const string Claims = "http://obnevio.com/identity/claims/catalyst/";

        public void Register(Server server)
        {
            // The embedded sign-in page; a wrong user name or password shows it again with the refusal.
            server.Map("GET", "/embedded", call => call.ReplyText(SignInPage(null), "text/html; charset=utf-8"));
            server.Map("POST", "/embedded", call =>
            {
                call.Form.TryGetValue("username", out var name);
                call.Form.TryGetValue("password", out var password);
                if (name == null || !call.State.Users.TryGetValue(name, out var user) || user.Password != password)
                {
                    call.ReplyText(SignInPage("The user name or password is incorrect."), "text/html; charset=utf-8");
                    return;
                }
                call.SetCookie("AcsSession", NewSessionKey(call.State, user), "/embedded");
                call.Redirect("/embedded/callback");
            });
            // The page the sign-in ends on: its script gives the page session's key, the service
            // endpoints and the SAML assertion of the user's claims.
            server.Map("GET", "/embedded/callback", call =>
            {
                var key = call.Cookie("AcsSession") ?? "";
                if (!call.State.AcsSessionKeys.TryGetValue(key, out var user))
                {
                    call.Redirect("/embedded/");
                    return;
                }
                var root = "http://" + call.Request.Url.Authority + "/";
                var endpoints = JsonConvert.SerializeObject(new { ACS = root + "ACS/", SignOut = root + "embedded/signout", Mobile = root + "Mobile/" });
                XNamespace saml = "urn:oasis:names:tc:SAML:2.0:assertion";
                var assertion = new XElement(saml + "Assertion", new XAttribute("Version", "2.0"), new XAttribute("IssueInstant", DateTime.UtcNow.ToString("o")),
                    new XElement(saml + "AttributeStatement",
                        Claim(saml, Claims + "globalid", user.Sid),
                        Claim(saml, Claims + "customerid", CustomerId.ToString()),
                        Claim(saml, Claims + "awsregion", Region),
                        Claim(saml, "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/emailaddress", user.Name + "@" + call.Request.Url.Host),
                        new XElement(saml + "Attribute", new XAttribute("Name", Claims + "roles"), call.State.Repositories.Select(r => new XElement(saml + "AttributeValue", "r-CreateSession:" + r.Name)))));
                var js = new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeHtml };
                call.ReplyText("<html><head><title>Signed in</title><script>"
                    + "function getSessionKey() { return " + JsonConvert.SerializeObject(key, js) + "; }"
                    + "function getServiceEndpoints() { return " + JsonConvert.SerializeObject(endpoints, js) + "; }"
                    + "function getSamlToken() { return " + JsonConvert.SerializeObject(assertion.ToString(SaveOptions.DisableFormatting), js) + "; }"
                    + "</script></head><body><p>Signed in as " + WebUtility.HtmlEncode(user.Name) + ".</p></body></html>", "text/html; charset=utf-8");
            });
            // Signing out of the page ends its session (the session key stays the app's).
            server.Map("GET", "/embedded/signout", call =>
            {
                call.Response.Headers.Add("Set-Cookie", "AcsSession=; Path=/embedded; Expires=Thu, 01 Jan 1970 00:00:00 GMT");
                call.Redirect("/embedded/");
            });
            // The region's address of a service: the mobile server and the sign-in service are
            // both this listener.
            server.Map("GET", "/acs/regionresolver", call =>
            {
                var service = (call.Query("service") ?? "").ToLowerInvariant();
                var root = "http://" + call.Request.Url.Authority + "/";
                if (service == "mobile")
                    call.ReplyText(root + "Mobile/");
                else if (service == "acs")
                    call.ReplyText(root + "acs/");
                else
                    throw new ServerException("No such service: " + service, 0, "AddOn", 404);
            });
            // A user key (32 characters) for the trustee of the session key, to sign in again later.
            server.Map("POST", "/acs/trusteegenerateuserkey/{globalId}", call =>
            {
                var user = Trustee(call, call.RouteValues["globalId"]);
                if (!IsSessionKeyOf(call.State, user, call.Request.Headers["X-Lf-Acs-SessionKey"]))
                    throw new ServerException("The session key is not valid.", 0, "AddOn", 401);
                var key = Guid.NewGuid().ToString("N");
                call.State.AcsUserKeys[key] = user;
                call.ReplyText(key);
            });
            // A new session key for the trustee of a user key.
            server.Map("POST", "/acs/loginwithuserkey/{trusteeId}", call =>
            {
                var user = Trustee(call, call.RouteValues["trusteeId"]);
                var key = call.Request.Headers["X-Lf-User-Key"] ?? "";
                if (!call.State.AcsUserKeys.TryGetValue(key, out var owner) || owner != user)
                    throw new ServerException("The user key is not valid.", 0, "AddOn", 401);
                call.ReplyText(NewSessionKey(call.State, user));
            });
            // The customer's resources of the asked types: the forms server (type 2) with --forms.
            server.Map("GET", "/ACS/GetResourceList/{customerId}", call =>
            {
                if (call.State.AcsSessionKeys.ContainsKey(call.Query("sessionKey") ?? "") == false)
                    throw new ServerException("The session key is not valid.", 0, "AddOn", 401);
                long.TryParse(call.RouteValues["customerId"], out var customer);
                var types = (call.Query("resourceTypes") ?? "").Split(',').Select(t => t.Trim()).ToList();
                var items = new List<CatalystResourceData>();
                if (call.Server.Options.Forms && types.Contains(((int)CatalystResourceType.Form).ToString()))
                    items.Add(new CatalystResourceData { CustomerID = customer, ID = ConnectionArea.FormsUrl(call), ResourceType = (int)CatalystResourceType.Form });
                call.ReplyJson(new GetResourceListResponse { Items = items, Count = items.Count.ToString(), NextPageLink = "" });
            });
            // The cloud's own handlers (none), so every call goes to the mobile server.
            server.Map("POST", "/rws/BlueGreen/GetAvalibleHandlers", call =>
                call.ReplyJson(new RWSAvailableHandlersResponse { IsWhiteList = true, list = new Dictionary<int, string>() }));
        }

        /// <summary>
        /// The cloud's forms sign a web view in that carries the cloud sign-in's cookie (WAMACSAuth,
        /// a session key): a forms ticket and the cookies of the cloud's forms session (APPSTS,
        /// APIKEY, APIID), then back to the forms address. False when the cookie is not a session key.
        /// </summary>
        public static bool SignInToCloudForms(Call call)
        {
            var key = call.Cookie("WAMACSAuth");
            if (key == null || !call.State.AcsSessionKeys.TryGetValue(Uri.UnescapeDataString(key), out var user))
                return false;
            var ticket = ServerState.NewToken();
            call.State.FormsTickets[ticket] = user;
            call.SetCookie(FormsSignInArea.TicketCookie, ticket, "/Forms");
            call.SetCookie("APPSTS", ticket);
            call.SetCookie("APIKEY", ServerState.NewToken());
            call.SetCookie("APIID", user.Sid);
            call.Redirect("/Forms/");
            return true;
        }

        private static string SignInPage(string refusal)
        {
            return "<html><head><title>Sign in</title></head><body>"
                + (refusal == null ? "" : "<p id=\"error\">" + WebUtility.HtmlEncode(refusal) + "</p>")
                + "<form method=\"post\" action=\"/embedded/\"><input type=\"text\" name=\"username\"/><input type=\"password\" name=\"password\"/><input type=\"submit\" value=\"Sign in\"/></form></body></html>";
        }

        private static XElement Claim(XNamespace saml, string name, string value)
        {
            return new XElement(saml + "Attribute", new XAttribute("Name", name), new XElement(saml + "AttributeValue", value));
        }

        private static User Trustee(Call call, string globalId)
        {
            return call.State.Users.Values.FirstOrDefault(u => u.Sid == globalId) ?? throw new ServerException("No such trustee: " + globalId, 0, "AddOn", 404);
        }

        /// <summary>A new session key of the user; the mobile server takes it in place of the password.</summary>
        public static string NewSessionKey(ServerState state, User user)
        {
            var key = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
            state.AcsSessionKeys[key] = user;
            return key;
        }

        /// <summary>Whether the text is a session key of the user (keys may arrive URL-encoded).</summary>
        public static bool IsSessionKeyOf(ServerState state, User user, string key)
        {
            return key != null && state.AcsSessionKeys.TryGetValue(Uri.UnescapeDataString(key), out var owner) && owner == user;
        }
    }

    public partial class ServerState
    {
        /// <summary>Cloud session keys → their user.</summary>
        public Dictionary<string, User> AcsSessionKeys { get; } = new Dictionary<string, User>();
        /// <summary>Cloud user keys → their user.</summary>
        public Dictionary<string, User> AcsUserKeys { get; } = new Dictionary<string, User>();
    }
}
