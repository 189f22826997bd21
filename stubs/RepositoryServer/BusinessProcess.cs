// Part of the repository server stand-in: BusinessProcess.ashx, the workflows started on
// repository entries (the processes of the --definitions file, started on entries; each start
// makes an instance with its history and the instructions of the steps still to come), and the
// forms-notification subscription (Connection.ashx, or the forms server's own from 10.3).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Obnevio.Mobile.Core.Model.BusinessLayer.BusinessProcess;
using Obnevio.Mobile.Core.Network.BusinessProcess;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.Forms.DataContract;

namespace RepositoryServer
{
    /// <summary>A workflow instance started on entries of a repository.</summary>
    public class Workflow
    {
        public long Id { get; set; }
        public FormProcess Process { get; set; }
        public List<int> EntryIds { get; set; }
        public string Initiator { get; set; }
        public DateTime Started { get; set; }
        public List<BpeHistoryItem> History { get; } = new List<BpeHistoryItem>();
    }

    public partial class Repository
    {
        /// <summary>The workflows started on this repository's entries.</summary>
        public List<Workflow> Workflows { get; } = new List<Workflow>();
    }

    /// <summary>A push message for a subscribed device: what the cloud would deliver to its token.</summary>
    public class PushMessage
    {
        public string Token { get; set; }
        public string DeviceId { get; set; }
        /// <summary>The data payload: "message" → the notification contract as JSON.</summary>
        public Dictionary<string, string> Data { get; set; }
    }

    public partial class ServerState
    {
        /// <summary>The forms-notification subscriptions: device id → (token, forms server, sid).</summary>
        public Dictionary<string, SubscribeFormsNotificationRequest> FormsSubscriptions { get; } = new Dictionary<string, SubscribeFormsNotificationRequest>();

        /// <summary>The push messages sent to subscribed devices, in order (no cloud carries them; the host delivers them).</summary>
        public List<PushMessage> Pushes { get; } = new List<PushMessage>();

        /// <summary>
        /// Tells the devices of the task's users (its owner, else its approving users) about it:
        /// a forms notification contract with the task's parameters, topic Task.New or Task.Reassign.
        /// </summary>
        public void PushTask(WorkerResume resume, string topic)
        {
            var users = resume.Owner != null ? new List<string> { resume.Owner } : resume.ApproverUsers.Concat(resume.ApproverTeams.SelectMany(t => t.Members.Concat(t.Admins))).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            foreach (var name in users)
            {
                var user = Forms.User(name);
                if (user == null)
                    continue;
                var task = new FormsTaskParameters
                {
                    Event = topic,
                    Task = new FormsTask
                    {
                        ResumeId = resume.Id,
                        ResumeStatus = resume.Owner == null ? 0 : 1,
                        StepName = resume.Step.Name,
                        InstanceName = resume.Instance.Title,
                        BusinessProcessName = resume.Instance.Process.Name,
                        Priority = resume.Priority,
                        DueDate = resume.DueDate,
                        FormId = resume.Step.Process.FormId,
                        TaskOwner = new FormsUser { Sid = user.Sid, DisplayName = user.Name, UserName = user.Name },
                    },
                };
                var contract = new NotificationContract
                {
                    Id = Guid.NewGuid(),
                    RecipientSid = user.Sid,
                    Application = "LFForms",
                    Topic = topic,
                    Message = JsonConvert.SerializeObject(task, Call.JsonSettings),
                    DateNotified = DateTime.UtcNow,
                };
                foreach (var subscription in FormsSubscriptions.Values.Where(s => s.Sid == user.Sid))
                    Pushes.Add(new PushMessage { Token = subscription.RegToken, DeviceId = subscription.DeviceId, Data = new Dictionary<string, string> { ["message"] = JsonConvert.SerializeObject(contract, Call.JsonSettings) } });
            }
        }
    }

    public class BusinessProcessArea : IArea
    {
        public void Register(Server server)
        {
            server.Mobile("BusinessProcess.ashx/GetStartableProcesses", call =>
            {
                var request = call.ArgsAs<GetStartableProcessesRequest>();
                foreach (var id in request.entryIDs ?? new List<int>())
                    call.Session.Repository.Get(id);
                var user = call.Session.User.Name;
                return call.State.Forms.Processes.Select(p => new BusinessProcess
                {
                    Id = p.Id,
                    Name = p.Name,
                    Instructions = p.Instructions,
                    IsFavorite = p.FavoriteOf.Contains(user),
                    CanStart = true,
                    CanView = true,
                }).ToList();
            });
            server.Mobile("BusinessProcess.ashx/StartProcess", call =>
            {
                var request = call.ArgsAs<StartProcessRequest>();
                var repository = call.Session.Repository;
                var entries = (request.entryIDs ?? new List<int>()).Select(repository.Get).ToList();
                if (entries.Count == 0)
                    throw new ServerException("No entry to start the process on. [9035]", 9035);
                var process = call.State.Forms.Processes.FirstOrDefault(p => p.Id == request.processId) ?? throw new ServerException("The business process does not exist. [9036]", 9036);
                var now = DateTime.UtcNow;
                var workflow = new Workflow { Id = call.State.Forms.NextId(), Process = process, EntryIds = entries.Select(e => e.Id).ToList(), Initiator = call.Session.User.Name, Started = now };
                workflow.History.Add(new BpeHistoryItem
                {
                    StepName = process.FirstStep.Name,
                    Description = "Started by " + workflow.Initiator + " on " + string.Join(", ", entries.Select(e => e.Name)),
                    Date = now,
                });
                repository.Workflows.Add(workflow);
                return "";
            });
            server.Mobile("BusinessProcess.ashx/GetBusinessProcessesByEntry", call =>
            {
                var entry = call.Session.Repository.Get(call.Arg<int>("entryId"));
                return call.Session.Repository.Workflows.Where(w => w.EntryIds.Contains(entry.Id)).Select(w => new BpEntity
                {
                    BpeId = w.Id,
                    Title = w.Process.Name,
                    Status = w.Process.Steps.Count > 1 ? "Running" : "Completed",
                    IconIndex = 0,
                }).ToList();
            });
            server.Mobile("BusinessProcess.ashx/GetBpeHistory", call =>
            {
                var id = call.Arg<long>("bpeid");
                var workflow = call.Session.Repository.Workflows.FirstOrDefault(w => w.Id == id) ?? throw new ServerException("The process instance does not exist. [9037]", 9037);
                return new BpeInfo
                {
                    Id = workflow.Id,
                    Title = workflow.Process.Name,
                    History = workflow.History.ToArray(),
                    Instructions = workflow.Process.Steps.Skip(1).Select(s => new BpStepInstructions
                    {
                        StepName = s.Name,
                        Participants = new[] { s.User ?? s.Team?.Name }.Where(p => p != null).ToArray(),
                        Children = new BpStepInstructions[0],
                    }).ToArray(),
                };
            });
            server.Mobile("BusinessProcess.ashx/AddFavoriteProcess", call => Favorite(call, true));
            server.Mobile("BusinessProcess.ashx/RemoveFavoriteProcess", call => Favorite(call, false));

            server.Mobile("Connection.ashx/SubscribeFormsNotification", call =>
            {
                var request = call.ArgsAs<SubscribeFormsNotificationRequest>();
                if (string.IsNullOrEmpty(request.DeviceId) || string.IsNullOrEmpty(request.RegToken))
                    throw new ServerException("The device id and registration token are needed.");
                call.State.FormsSubscriptions[request.DeviceId] = request;
                return true;
            });
            // Keyed by the device, and sent once the app has signed out.
            server.Mobile("Connection.ashx/UnsubscribeFormsNotification", call => call.State.FormsSubscriptions.Remove(call.Arg<string>("deviceid") ?? ""), anonymous: true);
            // Forms 10.3 and later: the device registers with the forms server itself.
            server.Forms("POST", "webapi/v1/notification/GetPushNotificationTokenGeneral", call =>
            {
                var user = FormsSignInArea.FormsUser(call);
                var sid = call.Arg<string>("Sid");
                var deviceId = call.Arg<string>("DeviceId");
                var token = call.Arg<string>("DeviceName");
                if (sid != user.Sid)
                    throw new ServerException("The sid is not the signed-in user's.", 403, "Forms", 403);
                if (string.IsNullOrEmpty(deviceId) || string.IsNullOrEmpty(token))
                    throw new ServerException("The device id and registration token are needed.", 400, "Forms", 400);
                call.State.FormsSubscriptions[deviceId] = new SubscribeFormsNotificationRequest { DeviceId = deviceId, RegToken = token, Sid = sid, FormServer = ConnectionArea.FormsUrl(call) };
                call.ReplyJson(new PushServiceRegisterResponse { Token = token, Application = "LFForms", GroupName = sid });
            });
        }

        private static bool Favorite(Call call, bool favorite)
        {
            var id = call.Arg<int>("processId");
            var process = call.State.Forms.Processes.FirstOrDefault(p => p.Id == id) ?? throw new ServerException("The business process does not exist. [9036]", 9036);
            if (favorite)
                process.FavoriteOf.Add(call.Session.User.Name);
            else
                process.FavoriteOf.Remove(call.Session.User.Name);
            return true;
        }
    }
}
