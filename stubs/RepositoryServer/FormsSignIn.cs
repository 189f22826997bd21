// Part of the repository server stand-in: the forms server's sign-in (under /Forms/): the probe
// of its address, its version page, the anti-forgery token, its own sign-in page, the signed-in
// user's settings and record, and sign-out. A forms sign-in is a ticket, sent back by the app as
// the .LFFORMSAUTH cookie; LoginToFormServer/LoginToServers of the mobile server hand one out too.
using System;
using System.Collections.Generic;
using System.Net;
using Obnevio.Mobile.Core.Network.Forms.DataContract;

namespace RepositoryServer
{
    public class FormsSignInArea : IArea
    {
        public const string TicketCookie = ".LFFORMSAUTH";

        /// <summary>What other areas add to the user record of webapi/v1/user/{sid} (drafts, teams, task counts).</summary>
        public static readonly List<Action<Call, User, UserDC>> UserParts = new List<Action<Call, User, UserDC>>();

        public void Register(Server server)
        {
            // The app probes the address without following redirects: a forms sign-in page of
            // its own (no directory server) means no single sign-on.
            server.Forms("GET", "", call =>
            {
                if (SignedIn(call) == null && !AcsArea.SignInToCloudForms(call))
                    call.Redirect("/Forms/account/login?ReturnUrl=%2fForms%2f");
                else
                    call.ReplyText("<html><head><title>Forms</title></head><body></body></html>", "text/html; charset=utf-8");
            });
            server.Forms("GET", "Home/About", call => call.ReplyText("<html><head><title>About</title></head><body>Forms Version " + call.Server.Options.FormsVersion + ".0</body></html>", "text/html; charset=utf-8"));
            server.Forms("GET", "webapi/v1/csrftoken", call =>
            {
                var token = ServerState.NewToken();
                call.State.FormsCsrfTokens.Add(token);
                call.ReplyJson(token);
            });
            server.Forms("GET", "account/login", call => call.ReplyText(LoginPage(call, ""), "text/html; charset=utf-8"));
            server.Forms("POST", "account/login", call =>
            {
                var form = call.Form;
                form.TryGetValue("__RequestVerificationToken", out var token);
                if (token == null || !call.State.FormsCsrfTokens.Remove(token))
                    throw new ServerException("The anti-forgery token is missing or used.", 400, "Forms", 400);
                form.TryGetValue("UserName", out var name);
                form.TryGetValue("Password", out var password);
                if (name == null || !call.State.Users.TryGetValue(name, out var user) || user.Password != password)
                {
                    call.ReplyText(LoginPage(call, "Invalid user name or password."), "text/html; charset=utf-8");
                    return;
                }
                var ticket = ServerState.NewToken();
                call.State.FormsTickets[ticket] = user;
                call.SetCookie(TicketCookie, ticket, "/Forms");
                call.Redirect("/Forms/");
            });
            server.Forms("GET", "UserSettings/GetUserSettings", call =>
            {
                var user = FormsUser(call);
                call.ReplyJson(new UserSettingsDC { Name = user.Name, Email = "", Sid = user.Sid });
            });
            server.Forms("GET", "webapi/v1/user/{sid}", call =>
            {
                var user = FormsUser(call);
                var sid = call.RouteValues["sid"];
                if (sid != user.Sid && !string.Equals(sid, "current", StringComparison.OrdinalIgnoreCase))
                    throw new ServerException("No access to the user " + sid + ".", 403, "Forms", 403);
                var record = new UserDC
                {
                    ID = new List<User>(call.State.Users.Values).IndexOf(user) + 1,
                    Sid = user.Sid,
                    DisplayName = user.Name,
                    FullName = user.Name,
                    Email = "",
                    Drafts = new List<DraftDC>(),
                    Teams = new List<TeamDC>(),
                    MyTaskOwnedCount = 0,
                    MyTaskAvailableCount = 0,
                };
                lock (UserParts)
                {
                    foreach (var part in UserParts)
                        part(call, user, record);
                }
                call.ReplyJson(record);
            });
            server.Forms("POST", "Account/LogOff", call =>
            {
                var ticket = call.Cookie(TicketCookie);
                if (ticket != null)
                    call.State.FormsTickets.Remove(ticket);
                call.ReplyText("");
            });
        }

        /// <summary>The user of the request's forms ticket, or null.</summary>
        public static User SignedIn(Call call)
        {
            var ticket = call.Cookie(TicketCookie);
            return ticket != null && call.State.FormsTickets.TryGetValue(ticket, out var user) ? user : null;
        }

        /// <summary>The user of the request's forms ticket, or the forms server's 401 error.</summary>
        public static User FormsUser(Call call)
        {
            return SignedIn(call) ?? throw new ServerException("Not signed in to the forms server.", 401, "Forms", 401);
        }

        private static string LoginPage(Call call, string error)
        {
            var token = ServerState.NewToken();
            call.State.FormsCsrfTokens.Add(token);
            return "<html><head><title>Sign in</title></head><body><form method=\"post\" action=\"/Forms/account/login\">"
                + "<p>" + WebUtility.HtmlEncode(error) + "</p>"
                + "<input name=\"__RequestVerificationToken\" type=\"hidden\" value=\"" + token + "\" />"
                + "<input name=\"UserName\" /><input name=\"Password\" type=\"password\" /><input name=\"RememberMe\" type=\"checkbox\" value=\"true\" />"
                + "</form></body></html>";
        }
    }

    public partial class ServerState
    {
        /// <summary>Anti-forgery tokens the forms server handed out and not yet taken back.</summary>
        public HashSet<string> FormsCsrfTokens { get; } = new HashSet<string>();
    }
}
