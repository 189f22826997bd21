// Part of the repository server stand-in: Connection.ashx, the repository list, sign-in to the
// repository and to the forms server, sign-out, switching, password changes and notification
// subscriptions of the mobile server; and /admin/, where whoever runs the server ends sessions
// and expires passwords.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Session;

namespace RepositoryServer
{
    public class ConnectionArea : IArea
    {
        /// <summary>The web-service version the server reports (the jobs' branches need 10.4.2).</summary>
        public const string WSVersion = "10.4.2";
        public const string ServerVersion = "10.4.0";

        public void Register(Server server)
        {
            server.Mobile("Connection.ashx/GetRepositoryList", call => RepositoryList(call), anonymous: true);
            server.Mobile("Connection.ashx/LoginWithDeviceType", call =>
            {
                var request = call.ArgsAs<LoginRequest>();
                var repository = FindRepository(call.State, request.repository);
                var session = call.State.NewSession(CheckPassword(call.State, request.username, request.password), repository);
                call.SetCookie("ASP.NET_SessionId", session.Id);
                return LoginReply(session, call.State);
            }, anonymous: true);
            server.Mobile("Connection.ashx/LoginToFormServer", call =>
            {
                var request = call.ArgsAs<LoginToFormsRequest>();
                CheckFormsUrl(call, request.formServer);
                var session = call.State.NewSession(CheckPassword(call.State, request.username, request.password), null);
                call.SetCookie("ASP.NET_SessionId", session.Id);
                return FormsReply(call, session);
            }, anonymous: true);
            server.Mobile("Connection.ashx/LoginToServers", call => LoginToServers(call, call.ArgsAs<LoginToServersRequest>()), anonymous: true);
            server.Mobile("Connection.ashx/IsFormAccountAllowed", call =>
            {
                var request = call.ArgsAs<IsFormAccountAllowedRequest>();
                return call.Server.Options.Forms && SameUrl(request.formserver, FormsUrl(call)) && request.username != null && call.State.Users.ContainsKey(request.username);
            }, anonymous: true);
            server.Mobile("Connection.ashx/SwitchRepository", call =>
            {
                var request = call.ArgsAs<LoginRequest>();
                var repository = FindRepository(call.State, request.repository);
                var user = CheckPassword(call.State, request.username, request.password);
                var session = call.Session;
                if (session == null || session.User != user)
                    session = call.State.NewSession(user, repository);
                session.Repository = repository;
                call.SetCookie("ASP.NET_SessionId", session.Id);
                return LoginReply(session, call.State);
            }, anonymous: true);
            server.Mobile("Connection.ashx/SwitchForms", call =>
            {
                var request = call.ArgsAs<LoginToFormsRequest>();
                CheckFormsUrl(call, request.formServer);
                var session = call.Session ?? throw new ServerException("Session timeout", 9, "AddOn");
                // The app sends the saved password only with remember-me; else the session's own
                // sign-in stands for the user.
                if (!string.IsNullOrEmpty(request.password))
                    CheckPassword(call.State, session.User.Name, request.password);
                call.SetCookie("ASP.NET_SessionId", session.Id);
                return FormsReply(call, session);
            }, anonymous: true);
            server.Mobile("Connection.ashx/ChangePassword", call =>
            {
                var request = call.ArgsAs<ChangePasswordRequest>();
                var user = CheckPassword(call.State, request.username, request.oldpassword, allowExpired: true);
                if (string.IsNullOrEmpty(request.newpassword) || request.newpassword == request.oldpassword)
                    throw new ServerException("The new password must differ from the old one.", 6, "AddOn");
                user.Password = request.newpassword;
                user.PasswordExpired = false;
                return true;
            }, anonymous: true);
            server.Mobile("Connection.ashx/IsLoggedIn", call => call.Session != null, anonymous: true);
            server.Mobile("Connection.ashx/LogOut", call =>
            {
                var session = call.Session;
                if (session != null)
                    call.State.EndSession(session);
                return true;
            }, anonymous: true);
            server.Mobile("Connection.ashx/SendDeviceInfo", call => true);
            server.Mobile("Connection.ashx/SubscribeRepoNotification", call =>
            {
                var request = call.ArgsAs<SubscribeRepoNotificationRequest>();
                call.State.RepoNotificationDevices[request.DeviceId ?? ""] = new NotificationDevice { Token = request.RegToken, User = call.Session.User, Repository = call.State.Repository(request.Repo) ?? call.Session.Repository };
                return true;
            });
            // Keyed by the device, and sent once the app has signed out (on its logout message).
            server.Mobile("Connection.ashx/UnsubscribeRepoNotification", call => call.State.RepoNotificationDevices.Remove(call.Arg<string>("deviceid") ?? ""), anonymous: true);

            // Ends the sessions of ?user=NAME (of every user without it): the app's next call
            // gets the session timeout error.
            server.Map("POST", "/admin/EndSessions", call =>
            {
                var user = call.Query("user");
                var ended = call.State.Sessions.Values.Where(s => user == null || string.Equals(s.User.Name, user, StringComparison.OrdinalIgnoreCase)).ToList();
                ended.ForEach(call.State.EndSession);
                call.ReplyText("Ended " + ended.Count + " session(s)\n");
            });
            // Expires the password of ?user=NAME: the next sign-in asks for a new one.
            server.Map("POST", "/admin/ExpirePassword", call =>
            {
                var user = call.State.Users.TryGetValue(call.Query("user") ?? "", out var found) ? found : throw new ServerException("No such user", 0, "AddOn", 404);
                user.PasswordExpired = true;
                call.ReplyText("The password of " + user.Name + " has expired\n");
            });
        }

        /// <summary>
        /// The repositories and, with --forms, the forms server on this listener, as the address
        /// the app used names it ("http://localhost:PORT/Forms/").
        /// </summary>
        public static GetRepositoryListResponse RepositoryList(Call call)
        {
            var state = call.State;
            var forms = call.Server.Options.Forms ? new List<string> { FormsUrl(call) } : new List<string>();
            return new GetRepositoryListResponse
            {
                RepositoryList = state.Repositories.Select(r => r.Name).ToList(),
                RepositoryObjects = state.Repositories.Select((r, i) => new RepositoryDC { Name = r.Name, IsDefault = i == 0, UseSSO = false, Domain = false }).ToList(),
                DefaultRepository = state.Repositories[0].Name,
                DisableRememberMe = state.Repositories.Select(r => false).ToList(),
                FormServers = forms,
                FormServerObjects = forms.Select(url => new FormServerDC { Name = "Forms", ServerUrl = url, IsDefault = true, UseSSO = false }).ToList(),
                WSVersion = WSVersion,
                HasLFDSConfigured = false,
                LFDSServerLoginLink = "",
                OrganizationList = new List<string>(),
            };
        }

        /// <summary>The forms server's address on this listener, as the caller reaches the listener.</summary>
        public static string FormsUrl(Call call)
        {
            return "http://" + call.Request.Url.Authority + "/Forms/";
        }

        private static bool SameUrl(string a, string b)
        {
            return a != null && string.Equals(a.TrimEnd('/'), b.TrimEnd('/'), StringComparison.OrdinalIgnoreCase);
        }

        private static void CheckFormsUrl(Call call, string url)
        {
            if (!call.Server.Options.Forms || !SameUrl(url, FormsUrl(call)))
                throw new ServerException("The forms server \"" + url + "\" was not found.", 6, "Forms");
        }

        private static Repository FindRepository(ServerState state, string name)
        {
            return state.Repository(name) ?? throw new ServerException("The repository \"" + name + "\" was not found. [9002]", 6);
        }

        /// <summary>
        /// The account, or the error a wrong user name or password gets; a password the
        /// administrator expired gets Code 8 (the app then asks for a new one). A cloud sign-in
        /// sends a session key of the cloud sign-in stand-in as the password, without a user name
        /// after the cloud's sign-in page (the key's user then).
        /// </summary>
        public static User CheckPassword(ServerState state, string username, string password, bool allowExpired = false)
        {
            if (string.IsNullOrEmpty(username) && password != null && state.AcsSessionKeys.TryGetValue(Uri.UnescapeDataString(password), out var owner))
                username = owner.Name;
            if (username == null || !state.Users.TryGetValue(username, out var user) || (user.Password != password && !AcsArea.IsSessionKeyOf(state, user, password)))
                throw new ServerException("Invalid user name or password. [9010]", 6, "AddOn");
            if (user.PasswordExpired && !allowExpired)
                throw new ServerException("The password has expired and must be changed.", 8, "LAUTHSERV");
            return user;
        }

        /// <summary>
        /// What a sign-in to a repository replies: the account, every right and the document
        /// viewer's toolbar of the --definitions section "documentToolbar" (the app's own without it)
        /// and app logging, on for the users --app-logging names, and the Google API key of --maps-key.
        /// </summary>
        public static LoginResponse LoginReply(Session session, ServerState state)
        {
            return new LoginResponse
            {
                LoggedIn = true,
                Username = session.User.Name,
                UserSID = session.User.Sid,
                RepoGUID = session.Repository.Guid,
                RepoDisplayName = session.Repository.Name,
                ServerVersion = ServerVersion,
                WSVersion = WSVersion,
                Features = string.Join("|", System.Enum.GetNames(typeof(Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.FeatureRight))),
                PrivilegesFlag = "",
                CanEditTag = true,
                ServerHasDigitalSignature = true,
                VersionTracking = true,
                Volumes = "1:DEFAULT",
                DefaultVolumeID = 1,
                VolumeId = 1,
                GeoFieldId = 0,
                CloudImportServicesUrl = CloudImportArea.UrlFor(session),
                CustomizedDocumentViewerToolbarActions = state.Definitions["documentToolbar"]?.ToObject<string[]>(),
                AppLoggingEnabled = session.User.AppLogging,
                GoogleAPIKey = Call.Current?.Server.Options.MapsKey,
            };
        }

        /// <summary>
        /// Signs the session in to the forms server: a new forms ticket, which the app keeps as
        /// the .LFFORMSAUTH cookie of the forms address (the session cookie it copies there itself).
        /// </summary>
        public static LoginToFormsResponse FormsReply(Call call, Session session)
        {
            var state = call.State;
            if (session.FormsTicket != null)
                state.FormsTickets.Remove(session.FormsTicket);
            session.FormsTicket = ServerState.NewToken();
            state.FormsTickets[session.FormsTicket] = session.User;
            return new LoginToFormsResponse
            {
                LoggedIn = true,
                AuthCookie = session.FormsTicket,
                Version = call.Server.Options.FormsVersion,
                DisplayName = session.User.Name,
                FullName = session.User.Name,
                Email = "",
                Sid = session.User.Sid,
            };
        }

        /// <summary>
        /// Signs in to the repositories and forms servers named at once: each server reports its
        /// own result; a refused one has LoggedIn false and the error. Any sign-in makes the
        /// session, with the first repository signed in to. An expired password refuses the
        /// repositories only (the forms server's own sign-in still takes it), so the app asks for
        /// a new one.
        /// </summary>
        private static LoginToServersResponse LoginToServers(Call call, LoginToServersRequest request)
        {
            var state = call.State;
            User user = null;
            ServerException refused = null, formsRefused = null;
            try
            {
                user = CheckPassword(state, request.username, request.password, allowExpired: true);
                CheckPassword(state, request.username, request.password);
            }
            catch (ServerException e)
            {
                refused = e;
                formsRefused = user == null ? e : null;
            }
            var repositories = (request.repositories ?? new List<string>()).Select(name => (name, repository: refused == null ? state.Repository(name) : null)).ToList();
            var signedIn = repositories.FirstOrDefault(r => r.repository != null).repository;
            var formsOk = formsRefused == null && call.Server.Options.Forms;
            Session session = null;
            if (user != null && (signedIn != null || (request.formServers ?? new List<string>()).Any(url => formsOk && SameUrl(url, FormsUrl(call)))))
            {
                session = state.NewSession(user, signedIn);
                call.SetCookie("ASP.NET_SessionId", session.Id);
            }
            // The mobile server's own settings (web-service version, cloud import address, …), as
            // the sign-in to the first repository gives them; the app reads them from the top.
            var reply = signedIn != null ? JObject.FromObject(LoginReply(session, state)).ToObject<LoginToServersResponse>() : new LoginToServersResponse { WSVersion = WSVersion };
            reply.Repositories = new List<LoginToServersResponse.RepositoryDC>();
            reply.FormServers = new List<LoginToServersResponse.FormServerDC>();
            foreach (var (name, repository) in repositories)
            {
                var dc = repository != null ? JObject.FromObject(LoginReply(new Session { User = user, Repository = repository }, state)).ToObject<LoginToServersResponse.RepositoryDC>() : new LoginToServersResponse.RepositoryDC();
                dc.Repository = name;
                if (repository == null)
                    dc.Errors = new List<Obnevio.Mobile.Core.Model.Error> { ToError(refused ?? new ServerException("The repository \"" + name + "\" was not found. [9002]", 6)) };
                reply.Repositories.Add(dc);
            }
            foreach (var url in request.formServers ?? new List<string>())
            {
                var ok = formsOk && SameUrl(url, FormsUrl(call));
                var dc = ok ? JObject.FromObject(FormsReply(call, session)).ToObject<LoginToServersResponse.FormServerDC>() : new LoginToServersResponse.FormServerDC();
                dc.FormServer = url;
                if (!ok)
                    dc.Errors = new List<Obnevio.Mobile.Core.Model.Error> { ToError(formsRefused ?? new ServerException("The forms server \"" + url + "\" was not found.", 6, "Forms")) };
                reply.FormServers.Add(dc);
            }
            return reply;
        }

        private static Obnevio.Mobile.Core.Model.Error ToError(ServerException e)
        {
            return new JObject { ["Message"] = e.Message, ["Code"] = e.Code, ["Source"] = e.Source2 }.ToObject<Obnevio.Mobile.Core.Model.Error>();
        }
    }

    public partial class User
    {
        /// <summary>Set by /admin/ExpirePassword; the next sign-in asks for a new password.</summary>
        public bool PasswordExpired { get; set; }
    }

    public partial class Session
    {
        /// <summary>The forms ticket (.LFFORMSAUTH) of the session's forms sign-in; null for none.</summary>
        public string FormsTicket { get; set; }
    }

    /// <summary>A device subscribed to the repository's notifications.</summary>
    public class NotificationDevice
    {
        public string Token { get; set; }
        public User User { get; set; }
        public Repository Repository { get; set; }
    }

    public partial class ServerState
    {
        /// <summary>Forms tickets (.LFFORMSAUTH cookie values) → the signed-in user.</summary>
        public Dictionary<string, User> FormsTickets { get; } = new Dictionary<string, User>();
        /// <summary>Devices subscribed through SubscribeRepoNotification, by device id.</summary>
        public Dictionary<string, NotificationDevice> RepoNotificationDevices { get; } = new Dictionary<string, NotificationDevice>();

        /// <summary>Ends the session and its forms sign-in.</summary>
        public void EndSession(Session session)
        {
            Sessions.Remove(session.Id);
            if (session.FormsTicket != null)
                FormsTickets.Remove(session.FormsTicket);
        }
    }
}
