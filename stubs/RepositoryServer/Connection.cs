// Part of the repository server stand-in: Connection.ashx, the repository list, sign-in and
// sign-out of the mobile server.
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Network;

namespace RepositoryServer
{
    public class ConnectionArea : IArea
    {
        /// <summary>The web-service version the server reports (the jobs' branches need 10.4.2).</summary>
        public const string WSVersion = "10.4.2";
        public const string ServerVersion = "10.4.0";

        public void Register(Server server)
        {
            server.Mobile("Connection.ashx/GetRepositoryList", call => RepositoryList(call.State), anonymous: true);
            server.Mobile("Connection.ashx/LoginWithDeviceType", call =>
            {
                var request = call.ArgsAs<LoginRequest>();
                var repository = call.State.Repository(request.repository) ?? throw new ServerException("The repository \"" + request.repository + "\" was not found. [9002]", 6);
                var user = CheckPassword(call.State, request.username, request.password);
                var session = call.State.NewSession(user, repository);
                call.SetCookie("ASP.NET_SessionId", session.Id);
                return LoginReply(session);
            }, anonymous: true);
            server.Mobile("Connection.ashx/LogOut", call =>
            {
                var session = call.Session;
                if (session != null)
                    call.State.Sessions.Remove(session.Id);
                return true;
            }, anonymous: true);
            server.Mobile("Connection.ashx/SendDeviceInfo", call => true);
        }

        public static GetRepositoryListResponse RepositoryList(ServerState state)
        {
            return new GetRepositoryListResponse
            {
                RepositoryList = state.Repositories.Select(r => r.Name).ToList(),
                RepositoryObjects = state.Repositories.Select((r, i) => new RepositoryDC { Name = r.Name, IsDefault = i == 0, UseSSO = false, Domain = false }).ToList(),
                DefaultRepository = state.Repositories[0].Name,
                DisableRememberMe = state.Repositories.Select(r => false).ToList(),
                WSVersion = WSVersion,
                HasLFDSConfigured = false,
                LFDSServerLoginLink = "",
                OrganizationList = new List<string>(),
            };
        }

        /// <summary>The account, or the error a wrong user name or password gets.</summary>
        public static User CheckPassword(ServerState state, string username, string password)
        {
            if (username == null || !state.Users.TryGetValue(username, out var user) || user.Password != password)
                throw new ServerException("Invalid user name or password. [9010]", 6, "AddOn");
            return user;
        }

        /// <summary>What a sign-in to a repository replies: the account and every right.</summary>
        public static LoginResponse LoginReply(Session session)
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
            };
        }
    }
}
