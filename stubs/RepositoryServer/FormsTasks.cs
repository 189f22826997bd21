// Part of the repository server stand-in: the forms server's tasks and history: worker resumes
// (claim, release, reassign, due date, direct approval, drafts), submissions, users, teams with
// the caller's rights, and instances with their history and data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.Forms.DataContract;

namespace RepositoryServer
{
    public class FormsTasksArea : IArea
    {
        /// <summary>A team admin may reassign, edit due dates and see task counts; a member may claim and reassign.</summary>
        private const long AdminRights = (long)(TeamAdminRights.ReassignTasks | TeamAdminRights.EditDueDate | TeamAdminRights.ViewTaskCount);
        private const long MemberRights = (long)(TeamMemberRights.ClaimTasks | TeamMemberRights.ReassignTasks);

        public void Register(Server server)
        {
            lock (FormsSignInArea.UserParts)
                FormsSignInArea.UserParts.Add(UserPart);

            server.Forms("GET", "webapi/v1/workerresume", call =>
            {
                var user = FormsSignInArea.FormsUser(call);
                var forms = call.State.Forms;
                if (call.Query("id") != null)
                {
                    var resume = forms.Resume(call.Query("id"));
                    if (!CanSee(resume, user.Name))
                        throw new ServerException("You are not assigned to this task.", 403, "Forms", 403);
                    call.ReplyJson(ResumeDC(forms, resume, user.Name));
                    return;
                }
                var rows = Filter(forms.Resumes.Where(r => !r.Done), call, user.Name).ToList();
                call.ReplyJson(new WorkerResumeDCListResponse { TotalCount = rows.Count, WorkerResumeDCList = FormsArea.Page(rows, call).Select(r => ResumeDC(forms, r, user.Name)).ToList() });
            });
            server.Forms("GET", "webapi/v1/submission", call =>
            {
                var user = FormsSignInArea.FormsUser(call);
                var teams = TeamIds(call);
                var rows = call.State.Forms.Submissions.Where(s => !s.IsDraft && Same(s.User, user.Name))
                    .Where(s => teams == null || (s.Step.Team != null && teams.Contains(s.Step.Team.Id)))
                    .OrderByDescending(s => s.Date).ToList();
                call.ReplyJson(new SubmissionDCListResponse { TotalCount = rows.Count, SubmissionsDCList = FormsArea.Page(rows, call).Select(s => SubmissionDC(call.State.Forms, s)).ToList() });
            });
            server.Forms("DELETE", "webapi/v1/submission", call =>
            {
                var user = FormsSignInArea.FormsUser(call);
                var forms = call.State.Forms;
                var id = int.Parse(call.Query("id") ?? "0", CultureInfo.InvariantCulture);
                var draft = forms.Submissions.FirstOrDefault(s => s.Id == id && s.IsDraft && Same(s.User, user.Name)) ?? throw new ServerException("The draft does not exist.", 404, "Forms", 404);
                DropDraft(forms, draft);
                call.ReplyJson(true);
            });
            server.Forms("GET", "webapi/v1/user", call =>
            {
                FormsSignInArea.FormsUser(call);
                var forms = call.State.Forms;
                var filter = call.Query("filter");
                var teamFilter = (call.Query("teamFilter") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(t => forms.Team(int.Parse(t, CultureInfo.InvariantCulture))).ToList();
                var users = call.State.Users.Values
                    .Where(u => string.IsNullOrEmpty(filter) || u.Name.IndexOf(filter, StringComparison.CurrentCultureIgnoreCase) >= 0)
                    .Where(u => teamFilter.Count == 0 || teamFilter.Any(t => t.HasMember(u.Name))).ToList();
                call.ReplyJson(new GetUsersResponse { TotalCount = users.Count, Users = FormsArea.Page(users, call).Select(UserDC).ToList() });
            });
            server.Forms("GET", "webapi/v1/team", call =>
            {
                var user = FormsSignInArea.FormsUser(call);
                var forms = call.State.Forms;
                if (call.Query("id") != null)
                {
                    call.ReplyJson(TeamDC(forms, forms.Team(int.Parse(call.Query("id"), CultureInfo.InvariantCulture)), user.Name));
                    return;
                }
                var teams = forms.Teams.OrderBy(t => t.Name, StringComparer.CurrentCultureIgnoreCase).ToList();
                call.ReplyJson(new TeamDCListResponse { TotalCount = teams.Count, TeamDCList = FormsArea.Page(teams, call).Select(t => TeamDC(forms, t, user.Name)).ToList() });
            });

            // Task actions: each resume gets its own result.
            server.Forms("POST", "webapi/v1/task/ClaimTasks", call => Bulk(call, call.Arg<string>("string"), (forms, resume, user) =>
            {
                if (resume.Owner != null)
                    throw new ServerException("The task has already been claimed by " + resume.Owner + ".");
                if (!resume.IsApprover(user) && !(resume.Team != null && resume.Team.HasMember(user)))
                    throw new ServerException("You may not claim this task.");
                resume.Owner = user;
                Record(forms, resume, user, "Claim", null);
            }));
            server.Forms("POST", "webapi/v1/task/ReleaseTasks", call =>
            {
                var keepDraft = call.Arg<bool>("keepDraft");
                Bulk(call, call.Arg<string>("resumeIds") ?? call.Arg<string>("string"), (forms, resume, user) =>
                {
                    if (!Same(resume.Owner, user) && !IsAdmin(resume, user))
                        throw new ServerException("The task is not yours to release.");
                    resume.Owner = null;
                    if (!keepDraft && resume.Draft != null)
                        DropDraft(forms, resume.Draft);
                    Record(forms, resume, user, "Release", null);
                });
            });
            server.Forms("POST", "webapi/v1/task/ReassignTask", call =>
            {
                var approvers = call.Arg<List<ApproverDC>>("approvers") ?? new List<ApproverDC>();
                var comment = call.Arg<string>("Comment");
                var keepDraft = call.Arg<bool>("keepDraft");
                Bulk(call, call.Arg<string>("resumeIds"), (forms, resume, user) => Reassign(forms, resume, user, approvers, comment, keepDraft));
            });
            server.Forms("POST", "webapi/v1/task/EditTaskDueDate", call =>
            {
                var due = ParseDueDate(call.Arg<string>("dueDate"));
                Bulk(call, call.Arg<string>("resumeIds"), (forms, resume, user) => EditDueDate(forms, resume, user, due));
            });
            server.Forms("POST", "webapi/v1/task/DirectApproval", call =>
            {
                var action = call.Arg<string>("action") ?? throw new ServerException("No action.", 400, "Forms", 400);
                Bulk(call, call.Arg<string>("resumeIds"), (forms, resume, user) =>
                {
                    if (!Same(resume.Owner, user) && !(resume.Owner == null && resume.IsApprover(user)))
                        throw new ServerException("You are not assigned to this task.");
                    var submission = new FormSubmission { Id = forms.NextId() };
                    foreach (var value in resume.Instance.Data)
                        submission.Values[value.Key] = value.Value;
                    if (resume.Draft != null)
                        forms.Submissions.Remove(resume.Draft);
                    forms.Complete(resume.Instance, resume.Step, user, submission, action.Equals("reject", StringComparison.OrdinalIgnoreCase) ? "Reject" : action.Equals("submit", StringComparison.OrdinalIgnoreCase) ? "Submit" : "Approve");
                });
            });
            server.Forms("POST", "webapi/v1/workerresume/{id}/reassigntask", call =>
            {
                var user = FormsSignInArea.FormsUser(call);
                var forms = call.State.Forms;
                Reassign(forms, forms.Resume(call.RouteValues["id"]), user.Name, call.Arg<List<ApproverDC>>("approvers") ?? new List<ApproverDC>(), call.Arg<string>("Comment"), true);
                call.ReplyJson(new JObject());
            });
            server.Forms("POST", "webapi/v1/workerresume/{id}/editduedatetask", call =>
            {
                var user = FormsSignInArea.FormsUser(call);
                var forms = call.State.Forms;
                EditDueDate(forms, forms.Resume(call.RouteValues["id"]), user.Name, ParseDueDate(call.Arg<string>("dueDate")));
                call.ReplyJson(new JObject());
            });

            // History.
            server.Forms("GET", "webapi/v1/instance/actionhistoryaccess", call =>
            {
                var user = FormsSignInArea.FormsUser(call);
                var instance = call.State.Forms.Instance(int.Parse(call.Query("instanceId") ?? "0", CultureInfo.InvariantCulture));
                call.ReplyJson(new ActionHistoryAccessResponse { ActionHistoryAccess = Involved(call.State.Forms, instance, user.Name) });
            });
            server.Forms("GET", "webapi/v1/instance", call =>
            {
                var user = FormsSignInArea.FormsUser(call);
                var forms = call.State.Forms;
                var rows = forms.Instances.Where(i => Involved(forms, i, user.Name));
                if (call.Query("startedBy") == "self")
                    rows = rows.Where(i => Same(i.Initiator, user.Name));
                if (call.Query("submissionBy") == "self")
                    rows = rows.Where(i => i.History.Any(h => Same(h.User, user.Name)) || Same(i.Initiator, user.Name));
                if (string.Equals(call.Query("excludeSelfInitiator"), "true", StringComparison.OrdinalIgnoreCase))
                    rows = rows.Where(i => !Same(i.Initiator, user.Name));
                var text = new[] { "filterByTitle", "filterByBPName", "filterByInstanceName", "filterByInitiatorName", "filterByStepName" }.Select(call.Query).FirstOrDefault(v => !string.IsNullOrEmpty(v));
                if (text != null)
                    rows = rows.Where(i => new[] { i.Title, i.Process.Name, i.Initiator, i.Current?.Name }.Any(v => v != null && v.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0));
                var sort = call.Query("sort") ?? "";
                var list = (sort.StartsWith("initiator") ? rows.OrderBy(i => i.Initiator) : sort.StartsWith("bpname") || sort.StartsWith("name") ? rows.OrderBy(i => i.Process.Name) : rows.OrderByDescending(i => i.Start)).ToList();
                if (sort.EndsWith("_des") || sort.EndsWith("_desc"))
                    list.Reverse();
                call.ReplyJson(new MainInstanceDCListResponse { TotalCount = list.Count, MainInstanceDCList = FormsArea.Page(list, call).Select(i => InstanceDC(forms, i, user.Name, false)).ToList() });
            });
            server.Forms("GET", "webapi/v1/instance/{id}", call =>
            {
                var user = FormsSignInArea.FormsUser(call);
                var forms = call.State.Forms;
                var instance = forms.Instance(int.Parse(call.RouteValues["id"], CultureInfo.InvariantCulture));
                if (!Involved(forms, instance, user.Name))
                    throw new ServerException("You may not see this instance.", 403, "Forms", 403);
                call.ReplyJson(InstanceDC(forms, instance, user.Name, true));
            });
            server.Forms("GET", "webapi/v1/Data", call =>
            {
                var user = FormsSignInArea.FormsUser(call);
                var forms = call.State.Forms;
                Dictionary<string, string> data;
                List<FormFile> files;
                FormProcess process;
                if (call.Query("submissionId") != null)
                {
                    var id = int.Parse(call.Query("submissionId"), CultureInfo.InvariantCulture);
                    var submission = forms.Submissions.FirstOrDefault(s => s.Id == id) ?? throw new ServerException("The submission does not exist.", 404, "Forms", 404);
                    data = submission.Values;
                    files = submission.Files;
                    process = submission.Step.Process;
                }
                else
                {
                    var instance = forms.Instance(int.Parse(call.Query("instanceId") ?? "0", CultureInfo.InvariantCulture));
                    if (!Involved(forms, instance, user.Name))
                        throw new ServerException("You may not see this instance.", 403, "Forms", 403);
                    data = instance.Data;
                    files = instance.Files;
                    process = instance.Process;
                }
                var set = new JObject();
                foreach (var field in process.Fields)
                {
                    if (data.TryGetValue(field.InputName, out var value))
                        set[field.Name] = new JObject { ["@type"] = field.Type == "number" ? "float" : "text", ["#text"] = value, ["@a_id"] = field.Id.ToString(CultureInfo.InvariantCulture) };
                    // A file field: its attachments by attachment id, each with its id and name.
                    var attached = files.Where(f => f.Field == field.InputName).ToList();
                    if (field.Type == "file" && attached.Count > 0)
                    {
                        var answer = new JObject { ["@type"] = "file", ["@a_id"] = field.Id.ToString(CultureInfo.InvariantCulture) };
                        foreach (var file in attached)
                            answer[file.Id.ToString(CultureInfo.InvariantCulture)] = new JObject { ["@attachment_id"] = file.Id.ToString(CultureInfo.InvariantCulture), ["#text"] = file.Name };
                        set[field.Name] = answer;
                    }
                }
                call.ReplyJson(new JObject { ["dataSet"] = set });
            });
        }

        private static bool Same(string a, string b) => a != null && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        private static bool IsAdmin(WorkerResume resume, string user) => resume.Team != null && resume.Team.Admins.Contains(user, StringComparer.OrdinalIgnoreCase);

        private static bool CanSee(WorkerResume resume, string user) => Same(resume.Owner, user) || resume.IsApprover(user) || (resume.Team != null && resume.Team.HasMember(user));

        /// <summary>The user started the instance, worked on it or may work on its task.</summary>
        private static bool Involved(FormsState forms, FormInstance instance, string user)
        {
            return Same(instance.Initiator, user) || instance.History.Any(h => Same(h.User, user)) || forms.Resumes.Any(r => r.Instance == instance && CanSee(r, user));
        }

        private static List<int> TeamIds(Call call)
        {
            var ids = call.Query("teamIds");
            return string.IsNullOrEmpty(ids) ? null : ids.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(t => int.Parse(t, CultureInfo.InvariantCulture)).ToList();
        }

        /// <summary>The list's filters: assigned to the user or all (of the teams), owned by the user, anyone or no one.</summary>
        private static IEnumerable<WorkerResume> Filter(IEnumerable<WorkerResume> resumes, Call call, string user)
        {
            var teams = TeamIds(call);
            if (teams != null)
                resumes = resumes.Where(r => r.Team != null && teams.Contains(r.Team.Id));
            resumes = call.Query("filterByAssignedUsers") == "all" ? resumes.Where(r => CanSee(r, user) || IsAdmin(r, user)) : resumes.Where(r => Same(r.Owner, user) || r.IsApprover(user));
            switch (call.Query("filterByTaskOwner"))
            {
                case "self":
                    resumes = resumes.Where(r => Same(r.Owner, user));
                    break;
                case "all":
                    resumes = resumes.Where(r => r.Owner != null);
                    break;
                case "none":
                    resumes = resumes.Where(r => r.Owner == null);
                    break;
            }
            if (call.Query("offline") == "onlyAutoOffline")
                resumes = resumes.Where(r => r.Step.AutoOffline);
            var text = new[] { "filterByStepName", "filterByBPName", "filterByInstanceName", "filterByInitiatorName" }.Select(call.Query).FirstOrDefault(v => !string.IsNullOrEmpty(v));
            if (text != null)
                resumes = resumes.Where(r => new[] { r.Step.Name, r.Instance.Process.Name, r.Instance.Title, r.Instance.Initiator }.Any(v => v.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0));
            var sort = call.Query("sort") ?? "";
            var sorted = sort.StartsWith("duedate") ? resumes.OrderBy(r => r.DueDate ?? DateTime.MaxValue) : sort.StartsWith("stepname") || sort.StartsWith("name") ? resumes.OrderBy(r => r.Step.Name) : resumes.OrderByDescending(r => r.Created);
            return sort.EndsWith("_des") && !sort.StartsWith("date") ? sorted.Reverse() : sorted;
        }

        /// <summary>
        /// Runs the action on each resume id ("r1,r2") for the signed-in user and replies one
        /// result each (failures carry their message).
        /// </summary>
        private static void Bulk(Call call, string resumeIds, Action<FormsState, WorkerResume, string> action)
        {
            var user = FormsSignInArea.FormsUser(call);
            var forms = call.State.Forms;
            var ids = (resumeIds ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            if (ids.Length == 0)
                throw new ServerException("No task was named.", 400, "Forms", 400);
            var results = new List<BulkActionResultDC>();
            foreach (var id in ids)
            {
                try
                {
                    var resume = forms.Resume(id);
                    if (resume.Done)
                        throw new ServerException("The task has already been completed.");
                    action(forms, resume, user.Name);
                    results.Add(new BulkActionResultDC { ResumeId = id, IsSuccess = true });
                }
                catch (ServerException e)
                {
                    results.Add(new BulkActionResultDC { ResumeId = id, IsSuccess = false, ErrorMessage = e.Message, ErrorCode = e.Code.ToString(CultureInfo.InvariantCulture) });
                }
            }
            call.ReplyJson(results, results.All(r => r.IsSuccess) ? 200 : 400);
        }

        private static void Record(FormsState forms, WorkerResume resume, string user, string action, string comment)
        {
            var now = DateTime.UtcNow;
            resume.Instance.History.Insert(resume.Instance.History.Count - 1, new FormHistory { Id = forms.NextId(), Step = resume.Step, User = user, Action = action, Comment = comment, Start = now, Finish = now });
        }

        private static void DropDraft(FormsState forms, FormSubmission draft)
        {
            forms.Submissions.Remove(draft);
            foreach (var resume in forms.Resumes.Where(r => r.Draft == draft))
                resume.Draft = null;
        }

        private static void Reassign(FormsState forms, WorkerResume resume, string user, List<ApproverDC> approvers, string comment, bool keepDraft)
        {
            if (!Same(resume.Owner, user) && !IsAdmin(resume, user))
                throw new ServerException("You may not reassign this task.");
            if (approvers.Count == 0)
                throw new ServerException("No one to reassign the task to.");
            var users = new List<string>();
            var teams = new List<FormTeam>();
            foreach (var approver in approvers)
            {
                if (approver.team_id.HasValue)
                    teams.Add(forms.Team(approver.team_id.Value));
                else
                    users.Add((forms.UserBySid(approver.sid) ?? forms.Server.Users.Values.FirstOrDefault(u => u.FormsId == approver.user_id) ?? throw new ServerException("No such user.")).Name);
            }
            resume.ApproverUsers.Clear();
            resume.ApproverUsers.AddRange(users);
            resume.ApproverTeams.Clear();
            resume.ApproverTeams.AddRange(teams);
            if (teams.Count == 1)
                resume.Team = teams[0];
            resume.Owner = users.Count == 1 && teams.Count == 0 ? users[0] : null;
            if (!keepDraft && resume.Draft != null)
                DropDraft(forms, resume.Draft);
            Record(forms, resume, user, "Reassign", comment);
            forms.Server.PushTask(resume, "Task.Reassign");
        }

        /// <summary>"yyyy-MM-ddThh:mm tt" as the app sends it (also ISO); null or empty clears it.</summary>
        private static DateTime? ParseDueDate(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            if (DateTime.TryParseExact(text, new[] { "yyyy-MM-dd'T'hh:mm tt", "yyyy-MM-dd'T'h:mm tt" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var due) || DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out due))
                return due;
            throw new ServerException("The due date \"" + text + "\" is not a date.", 400, "Forms", 400);
        }

        private static void EditDueDate(FormsState forms, WorkerResume resume, string user, DateTime? due)
        {
            if (!IsAdmin(resume, user))
                throw new ServerException("Only an admin of the task's team may change its due date.");
            resume.DueDate = due;
            Record(forms, resume, user, "DueDate", due?.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture));
        }

        public static UserDC UserDC(User user)
        {
            return user == null ? null : new UserDC { ID = user.FormsId, Sid = user.Sid, DisplayName = user.Name, FullName = user.Name, Email = "", IsActivated = true };
        }

        private static UserDC UserDC(FormsState forms, string name) => UserDC(forms.User(name));

        public static TeamDC TeamDC(FormsState forms, FormTeam team, string viewer)
        {
            if (team == null)
                return null;
            var open = forms.Resumes.Where(r => !r.Done && r.Team == team).ToList();
            return new TeamDC
            {
                Id = team.Id,
                Name = team.Name,
                Description = "",
                Members = team.Members.Concat(team.Admins).Distinct(StringComparer.OrdinalIgnoreCase).Select(m => new TeamMemberDC
                {
                    Id = forms.User(m)?.FormsId ?? 0,
                    TeamId = team.Id,
                    AdminRights = team.Admins.Contains(m, StringComparer.OrdinalIgnoreCase) ? AdminRights : 0,
                    MemberRights = MemberRights,
                    User = UserDC(forms, m),
                }).ToList(),
                YourMemberRights = team.HasMember(viewer) ? MemberRights : 0,
                YourAdminRights = team.Admins.Contains(viewer, StringComparer.OrdinalIgnoreCase) ? AdminRights : 0,
                MyTaskOwnedCount = open.Count(r => Same(r.Owner, viewer)),
                MyTaskAvailableCount = open.Count(r => r.Owner == null && r.IsApprover(viewer)),
            };
        }

        public static WorkerResumeDC ResumeDC(FormsState forms, WorkerResume resume, string viewer)
        {
            return new WorkerResumeDC
            {
                ResumeId = resume.Id,
                WorkerInstanceId = resume.Instance.Id,
                StepId = resume.Step.Id,
                StepName = resume.Step.Name,
                FormId = resume.Step.Process.FormId,
                DraftId = resume.Draft?.Id,
                Status = resume.Owner == null ? 0 : 1,
                Priority = resume.Priority,
                DueDate = resume.DueDate,
                TeamId = resume.Team?.Id,
                Team = TeamDC(forms, resume.Team, viewer),
                Owner = UserDC(forms, resume.Owner),
                ApproverList = resume.ApproverUsers.Select(u => JObject.FromObject(UserDC(forms, u) ?? new UserDC { DisplayName = u, Sid = "" }))
                    .Concat(resume.ApproverTeams.Select(t => JObject.FromObject(TeamDC(forms, t, viewer)))).ToList(),
                WorkerInstance = new WorkerInstanceDC { InstanceId = resume.Instance.Id, BpInstanceId = resume.Instance.Id, CurrentProcessId = resume.Step.Process.Id, CurrentStepId = resume.Step.Id, Status = 1, UpdateDate = resume.Created, Step = FormsArea.StepDC(resume.Step), CurrentPriority = resume.Priority },
                Instance = InstanceDC(forms, resume.Instance, viewer, false),
            };
        }

        public static SubmissionDC SubmissionDC(FormsState forms, FormSubmission submission)
        {
            return new SubmissionDC
            {
                Id = submission.Id,
                ProcessId = submission.Step.Process.Id,
                StepId = submission.Step.Id,
                FormId = submission.Step.Process.FormId,
                DateCreated = submission.Date,
                CreatedBy = UserDC(forms, submission.User),
                Status = submission.IsDraft ? SubmissionStatus.Draft : SubmissionStatus.Unknown,
                IsDraft = submission.IsDraft,
                Action = submission.Action,
                Step = FormsArea.StepDC(submission.Step),
                MainInstance = submission.Instance == null ? null : InstanceDC(forms, submission.Instance, submission.User, false),
                WorkerInstanceId = submission.Instance?.Id ?? 0,
            };
        }

        public static MainInstanceDC InstanceDC(FormsState forms, FormInstance instance, string viewer, bool detail)
        {
            var dc = new MainInstanceDC
            {
                ID = instance.Id,
                ProcessId = instance.Process.Id,
                BPID = instance.Process.Id,
                BPName = instance.Process.Name,
                Title = instance.Title,
                Initiator = UserDC(forms, instance.Initiator),
                StartDate = instance.Start,
                EndDate = instance.End,
                LatestStepStartDate = instance.History.LastOrDefault()?.Start,
                LastUpdateTime = instance.History.Max(h => h.Finish ?? h.Start),
                Status = instance.IsComplete ? 2 : 1,
                CurrentStepsCount = instance.IsComplete ? 0 : 1,
                DataAdminRights = Same(instance.Initiator, viewer),
            };
            if (detail)
            {
                dc.WorkerInstances = new List<WorkerInstanceDC>
                {
                    new WorkerInstanceDC
                    {
                        InstanceId = instance.Id,
                        BpInstanceId = instance.Id,
                        CurrentProcessId = instance.Process.Id,
                        CurrentStepId = instance.Current?.Id ?? 0,
                        Status = instance.IsComplete ? 2 : 1,
                        UpdateDate = dc.LastUpdateTime,
                        Step = instance.Current == null ? null : FormsArea.StepDC(instance.Current),
                        WorkerInstanceHistories = instance.History.Select(h => new WorkerInstanceHistoryDC
                        {
                            HistoryId = h.Id,
                            InstanceId = instance.Id,
                            ProcessId = instance.Process.Id,
                            StepId = h.Step.Id,
                            StartDate = h.Start,
                            Finishdate = h.Finish,
                            Status = h.Finish == null ? "running" : "complete",
                            Comment = h.Comment,
                            SubmissionId = h.Submission?.Id,
                            Submission = h.Submission == null ? null : SubmissionDC(forms, h.Submission),
                            Step = FormsArea.StepDC(h.Step),
                            TeamAssignedId = h.Step.Team?.Id,
                            OwnerClaimed = UserDC(forms, h.User),
                        }).ToList(),
                        WorkerResumes = forms.Resumes.Where(r => r.Instance == instance && !r.Done).Select(r => ResumeDC(forms, r, viewer)).ToList(),
                    },
                };
            }
            return dc;
        }

        /// <summary>What user/{sid} adds: the user's drafts and teams, and the task counts.</summary>
        private static void UserPart(Call call, User user, UserDC record)
        {
            var forms = call.State.Forms;
            var open = forms.Resumes.Where(r => !r.Done).ToList();
            record.ID = user.FormsId;
            record.Drafts = forms.Submissions.Where(s => s.IsDraft && Same(s.User, user.Name)).Select(s =>
            {
                var resume = forms.Resumes.FirstOrDefault(r => r.Draft == s);
                return new DraftDC
                {
                    Id = s.Id,
                    ProcessId = s.Step.Process.Id,
                    BusinessProcessId = s.Step.Process.Id,
                    BusinessProcessName = s.Step.Process.Name,
                    FormId = s.Step.Process.FormId,
                    DateCreated = s.Date,
                    CreatedBy = UserDC(user),
                    Status = SubmissionStatus.Draft,
                    DraftName = s.Action ?? s.Step.Process.Name,
                    WorkerResume = resume == null ? null : ResumeDC(forms, resume, user.Name),
                };
            }).ToList();
            record.Teams = forms.Teams.Where(t => t.HasMember(user.Name)).Select(t => TeamDC(forms, t, user.Name)).ToList();
            record.MyTaskOwnedCount = open.Count(r => Same(r.Owner, user.Name));
            record.MyTaskAvailableCount = open.Count(r => r.Owner == null && r.IsApprover(user.Name));
        }
    }
}
