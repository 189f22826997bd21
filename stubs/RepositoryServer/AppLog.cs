// Part of the repository server stand-in: the app's logs. A user named by --app-logging is told
// at sign-in that app logging is on (AppLoggingEnabled), so the app keeps its log lines and its
// settings offer the log level; AppLog.ashx/UploadAppLogs keeps the lines uploaded, by user,
// prints their count under the request and answers the ids it kept (which the app then deletes).
using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Network.Log;

namespace RepositoryServer
{
    public partial class User
    {
        /// <summary>Whether the sign-in turns app logging on for the user (--app-logging).</summary>
        public bool AppLogging { get; set; }
    }

    public partial class ServerState
    {
        /// <summary>The app log lines uploaded, by user name, in the order they came.</summary>
        public Dictionary<string, List<AppLog>> AppLogs { get; } = new Dictionary<string, List<AppLog>>(StringComparer.OrdinalIgnoreCase);
    }

    public class AppLogArea : IArea
    {
        public void Register(Server server)
        {
            server.Mobile("AppLog.ashx/UploadAppLogs", call =>
            {
                var logs = call.ArgsAs<UploadAppLogsRequest>().appLogs ?? new List<AppLog>();
                var user = call.Session.User.Name;
                if (!call.State.AppLogs.TryGetValue(user, out var kept))
                    call.State.AppLogs[user] = kept = new List<AppLog>();
                kept.AddRange(logs);
                call.Notes.Add("app logs from " + user + ": " + logs.Count + " kept (" + kept.Count + " in all)");
                return logs.Select(l => l.Id).ToList();
            });
        }
    }
}
