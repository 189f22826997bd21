// Part of the repository server stand-in: stands in for the cloud sign-in service (ACS) and the
// cloud's handler list, on the same listener, so that the app's cloud sign-in code runs when its
// CloudUrl setting is http://localhost:PORT/Mobile/ (the app derives /acs/, /ACS/ and /rws/ from
// it). No sign-in page is served: the page's sign-in hands the app a session key; here session
// keys come from /acs/loginwithuserkey. Every server user is a trustee whose global id is its SID.
using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Session;

namespace RepositoryServer
{
    public class AcsArea : IArea
    {
        public void Register(Server server)
        {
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
