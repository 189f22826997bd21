// Part of the repository server stand-in: the forms server's processes and what a user does with
// them: the process list and its counts, favourites, the manual trigger, the form page of a
// process's first step or of a task, form/submit (an instance moves to its next step, whose
// assignee gets a worker resume) and attachments. The processes and teams come from the
// --definitions file ("processes", "teams").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using Newtonsoft.Json.Linq;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.Forms.DataContract;

namespace RepositoryServer
{
    public partial class ServerState
    {
        private FormsState _forms;

        /// <summary>The forms server's processes, teams, instances and tasks.</summary>
        public FormsState Forms => _forms ??= new FormsState(this);
    }

    public partial class User
    {
        /// <summary>The user's id on the forms server.</summary>
        public int FormsId { get; set; }
    }

    /// <summary>A field of a process's form.</summary>
    public class FormField
    {
        public int Id { get; set; }
        public string Name { get; set; }
        /// <summary>text, number, date, list, file …</summary>
        public string Type { get; set; } = "text";
        public List<string> Values { get; set; } = new List<string>();
        public bool Required { get; set; }
        /// <summary>The input's name on the form page: "Field{Id}".</summary>
        public string InputName => "Field" + Id;
    }

    /// <summary>A step of a process: the first (the starting form) or a task step.</summary>
    public class FormStep
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public FormProcess Process { get; set; }
        public bool IsFirst { get; set; }
        /// <summary>The user the task goes to (null for a team's task).</summary>
        public string User { get; set; }
        /// <summary>The team the task goes to or is worked in (null for none).</summary>
        public FormTeam Team { get; set; }
        /// <summary>The task goes straight to its user as owner (no claim needed).</summary>
        public bool Direct { get; set; }
        public bool AutoOffline { get; set; }
    }

    /// <summary>A process of the forms server (one top-level process, one form shared by its steps).</summary>
    public class FormProcess
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string FriendlyName { get; set; }
        public string Instructions { get; set; } = "";
        /// <summary>"Manual" processes start from their form; "Auto" ones are not listed.</summary>
        public string StartMode { get; set; } = "Form";
        public List<FormField> Fields { get; } = new List<FormField>();
        public List<FormStep> Steps { get; } = new List<FormStep>();
        public HashSet<string> FavoriteOf { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>The form of every step has the process's id.</summary>
        public int FormId => Id;
        public FormStep FirstStep => Steps[0];
    }

    public class FormTeam
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public List<string> Members { get; } = new List<string>();
        public List<string> Admins { get; } = new List<string>();

        public bool HasMember(string user) => Members.Concat(Admins).Contains(user, StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>What happened in an instance: a step's submission, a claim, a reassignment …</summary>
    public class FormHistory
    {
        public int Id { get; set; }
        public FormStep Step { get; set; }
        public string User { get; set; }
        public string Action { get; set; }
        public string Comment { get; set; }
        public DateTime Start { get; set; }
        public DateTime? Finish { get; set; }
        public FormSubmission Submission { get; set; }
    }

    /// <summary>A form sent on a step (or kept as a draft).</summary>
    public class FormSubmission
    {
        public int Id { get; set; }
        public FormInstance Instance { get; set; }
        public FormStep Step { get; set; }
        public string User { get; set; }
        public DateTime Date { get; set; }
        public string Action { get; set; }
        public bool IsDraft { get; set; }
        public Dictionary<string, string> Values { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public List<FormFile> Files { get; } = new List<FormFile>();
    }

    /// <summary>An instance of a process: its data and history.</summary>
    public class FormInstance
    {
        public int Id { get; set; }
        public FormProcess Process { get; set; }
        public string Title { get; set; }
        public string Initiator { get; set; }
        public DateTime Start { get; set; }
        public DateTime? End { get; set; }
        /// <summary>The step it waits on (null when complete).</summary>
        public FormStep Current { get; set; }
        public Dictionary<string, string> Data { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public List<FormFile> Files { get; } = new List<FormFile>();
        public List<FormHistory> History { get; } = new List<FormHistory>();
        public bool IsComplete => Current == null;
    }

    /// <summary>A task: an instance waiting on a step, for its approvers.</summary>
    public class WorkerResume
    {
        public string Id { get; set; }
        public FormInstance Instance { get; set; }
        public FormStep Step { get; set; }
        public List<string> ApproverUsers { get; } = new List<string>();
        public List<FormTeam> ApproverTeams { get; } = new List<FormTeam>();
        public FormTeam Team { get; set; }
        public string Owner { get; set; }
        public DateTime? DueDate { get; set; }
        public DateTime Created { get; set; }
        public int Priority { get; set; } = 1;
        public FormSubmission Draft { get; set; }
        public bool Done { get; set; }

        public bool IsApprover(string user) => ApproverUsers.Contains(user, StringComparer.OrdinalIgnoreCase) || ApproverTeams.Any(t => t.HasMember(user));
    }

    /// <summary>An uploaded attachment.</summary>
    public class FormFile
    {
        public int Id { get; set; }
        public string Field { get; set; }
        public string Name { get; set; }
        public string ContentType { get; set; }
        public byte[] Data { get; set; }
    }

    /// <summary>A form page as loaded: its uqid names the files uploaded for it.</summary>
    public class FormPage
    {
        public string Uqid { get; set; }
        public FormProcess Process { get; set; }
        public WorkerResume Resume { get; set; }
        public FormSubmission Draft { get; set; }
        public List<FormFile> Files { get; } = new List<FormFile>();
    }

    /// <summary>The forms server's state.</summary>
    public class FormsState
    {
        private int _nextId = 1;

        public ServerState Server { get; }
        public List<FormProcess> Processes { get; } = new List<FormProcess>();
        public List<FormTeam> Teams { get; } = new List<FormTeam>();
        public List<FormInstance> Instances { get; } = new List<FormInstance>();
        public List<WorkerResume> Resumes { get; } = new List<WorkerResume>();
        public List<FormSubmission> Submissions { get; } = new List<FormSubmission>();
        public Dictionary<string, FormPage> Pages { get; } = new Dictionary<string, FormPage>();
        public Dictionary<int, FormFile> Files { get; } = new Dictionary<int, FormFile>();

        public FormsState(ServerState server)
        {
            Server = server;
            int userId = 1;
            foreach (var user in server.Users.Values)
                user.FormsId = userId++;
            foreach (JObject team in (server.Definitions["teams"] as JArray ?? new JArray()).OfType<JObject>())
            {
                var formTeam = new FormTeam { Id = Teams.Count + 1, Name = (string)team["name"] };
                formTeam.Members.AddRange((team["members"] as JArray ?? new JArray()).Select(m => (string)m));
                formTeam.Admins.AddRange((team["admins"] as JArray ?? new JArray()).Select(m => (string)m));
                Teams.Add(formTeam);
            }
            foreach (JObject definition in (server.Definitions["processes"] as JArray ?? new JArray()).OfType<JObject>())
            {
                var process = new FormProcess
                {
                    Id = Processes.Count + 1,
                    Name = (string)definition["name"],
                    FriendlyName = (string)definition["friendlyName"],
                    Instructions = (string)definition["instructions"] ?? "",
                    StartMode = (string)definition["startMode"] ?? "Form",
                };
                foreach (JObject field in (definition["fields"] as JArray ?? new JArray()).OfType<JObject>())
                {
                    process.Fields.Add(new FormField
                    {
                        Id = process.Fields.Count + 1,
                        Name = (string)field["name"],
                        Type = (string)field["type"] ?? "text",
                        Values = (field["values"] as JArray ?? new JArray()).Select(v => (string)v).ToList(),
                        Required = (bool?)field["required"] ?? false,
                    });
                }
                process.Steps.Add(new FormStep { Id = process.Id * 100 + 1, Name = (string)definition["firstStep"] ?? "Submit", Process = process, IsFirst = true, AutoOffline = (bool?)definition["autoOffline"] ?? false });
                foreach (JObject step in (definition["steps"] as JArray ?? new JArray()).OfType<JObject>())
                {
                    var teamName = (string)step["team"];
                    process.Steps.Add(new FormStep
                    {
                        Id = process.Id * 100 + process.Steps.Count + 1,
                        Name = (string)step["name"],
                        Process = process,
                        User = (string)step["user"],
                        Team = teamName == null ? null : Teams.FirstOrDefault(t => string.Equals(t.Name, teamName, StringComparison.OrdinalIgnoreCase)) ?? throw new ArgumentException("no team " + teamName),
                        Direct = (bool?)step["direct"] ?? false,
                        AutoOffline = (bool?)step["autoOffline"] ?? false,
                    });
                }
                Processes.Add(process);
            }
        }

        public int NextId() => _nextId++;

        public FormProcess Process(int id) => Processes.FirstOrDefault(p => p.Id == id) ?? throw new ServerException("The business process " + id + " does not exist.", 404, "Forms", 404);

        public FormProcess Process(string idOrName) => int.TryParse(idOrName, out var id) ? Process(id)
            : Processes.FirstOrDefault(p => string.Equals(p.FriendlyName ?? p.Name, idOrName, StringComparison.OrdinalIgnoreCase)) ?? throw new ServerException("The business process " + idOrName + " does not exist.", 404, "Forms", 404);

        public FormStep Step(int id) => Processes.SelectMany(p => p.Steps).FirstOrDefault(s => s.Id == id);

        public FormInstance Instance(int id) => Instances.FirstOrDefault(i => i.Id == id) ?? throw new ServerException("The instance " + id + " does not exist.", 404, "Forms", 404);

        public WorkerResume Resume(string id) => Resumes.FirstOrDefault(r => r.Id == id) ?? throw new ServerException("The task " + id + " does not exist.", 404, "Forms", 404);

        public FormTeam Team(int id) => Teams.FirstOrDefault(t => t.Id == id) ?? throw new ServerException("The team " + id + " does not exist.", 404, "Forms", 404);

        public User User(string name) => name != null && Server.Users.TryGetValue(name, out var user) ? user : null;

        public User UserBySid(string sid) => Server.Users.Values.FirstOrDefault(u => u.Sid == sid);

        /// <summary>
        /// Starts an instance with the first step's submission and moves it on; returns the worker
        /// resume of its next step (null when the process has no more steps).
        /// </summary>
        public WorkerResume Start(FormProcess process, string user, FormSubmission submission)
        {
            var instance = new FormInstance { Id = NextId(), Process = process, Initiator = user, Start = DateTime.UtcNow, Current = process.FirstStep };
            instance.Title = process.Name + " - " + instance.Id;
            Instances.Add(instance);
            return Complete(instance, process.FirstStep, user, submission, "Submit");
        }

        /// <summary>
        /// Records the step's submission in the instance and moves it to the next step, giving its
        /// assignee a worker resume; returns that resume (null when the instance is complete).
        /// </summary>
        public WorkerResume Complete(FormInstance instance, FormStep step, string user, FormSubmission submission, string action)
        {
            var now = DateTime.UtcNow;
            if (submission != null)
            {
                submission.Instance = instance;
                submission.Step = step;
                submission.User = user;
                submission.Date = now;
                submission.Action = action;
                submission.IsDraft = false;
                if (!Submissions.Contains(submission))
                    Submissions.Add(submission);
                foreach (var value in submission.Values)
                    instance.Data[value.Key] = value.Value;
                instance.Files.AddRange(submission.Files);
            }
            var started = instance.History.LastOrDefault(h => h.Step == step && h.Finish == null);
            if (started == null)
                instance.History.Add(started = new FormHistory { Id = NextId(), Step = step, Start = instance.Start });
            started.User = user;
            started.Action = action;
            started.Finish = now;
            started.Submission = submission;
            foreach (var done in Resumes.Where(r => r.Instance == instance && r.Step == step && !r.Done))
                done.Done = true;
            var steps = instance.Process.Steps;
            var next = action == "Reject" ? null : steps.ElementAtOrDefault(steps.IndexOf(step) + 1);
            instance.Current = next;
            if (next == null)
            {
                instance.End = now;
                return null;
            }
            instance.History.Add(new FormHistory { Id = NextId(), Step = next, Start = now });
            var resume = new WorkerResume { Id = NextId().ToString(CultureInfo.InvariantCulture), Instance = instance, Step = next, Team = next.Team, Created = now };
            if (next.User != null)
                resume.ApproverUsers.Add(next.User);
            else if (next.Team != null)
                resume.ApproverTeams.Add(next.Team);
            if (next.Direct && next.User != null)
                resume.Owner = next.User;
            Resumes.Add(resume);
            Server.PushTask(resume, "Task.New");
            return resume;
        }
    }

    public class FormsArea : IArea
    {
        public void Register(Server server)
        {
            server.Forms("GET", "webapi/v1/businessprocess/count", call =>
            {
                var user = FormsSignInArea.FormsUser(call);
                var listed = Listed(call.State.Forms, call.Query("filter"), null).ToList();
                call.ReplyJson(new BusinessProcessCountsDC
                {
                    CountOfAllBP = listed.Count,
                    CountOfPublishedBP = listed.Count,
                    CountOfFavoriteBP = listed.Count(p => p.FavoriteOf.Contains(user.Name)),
                    CountOfFavoritePublishedBP = listed.Count(p => p.FavoriteOf.Contains(user.Name)),
                });
            });
            server.Forms("GET", "webapi/v1/businessprocess", call =>
            {
                var user = FormsSignInArea.FormsUser(call);
                var forms = call.State.Forms;
                var listed = Listed(forms, call.Query("filter"), call.Query("offline"))
                    .Where(p => call.Query("category") != "favorite" || p.FavoriteOf.Contains(user.Name))
                    .OrderBy(p => call.Query("sort") == "favorites" && p.FavoriteOf.Contains(user.Name) ? 0 : 1)
                    .ThenBy(p => p.Name, StringComparer.CurrentCultureIgnoreCase).ToList();
                call.ReplyJson(new BusinessProcessDCListResponse
                {
                    TotalCount = listed.Count,
                    BusinessProcessDCList = Page(listed, call).Select(p => ToDC(forms, p, user.Name)).ToList(),
                });
            });
            server.Forms("GET", "webapi/v1/businessprocess/{id}/thumbnail", call =>
            {
                var process = call.State.Forms.Process(int.Parse(call.RouteValues["id"], CultureInfo.InvariantCulture));
                call.ReplyBytes(Thumbnail(process), "image/png");
            });
            server.Forms("PUT", "webapi/v1/businessprocess/{id}/favorite", call =>
            {
                var user = FormsSignInArea.FormsUser(call);
                var process = call.State.Forms.Process(int.Parse(call.RouteValues["id"], CultureInfo.InvariantCulture));
                if (call.Json?.Type == JTokenType.Boolean && (bool)call.Json)
                    process.FavoriteOf.Add(user.Name);
                else if (call.Json?.Type == JTokenType.Boolean)
                    process.FavoriteOf.Remove(user.Name);
                else
                    throw new ServerException("The body must be true or false.", 400, "Forms", 400);
                call.ReplyJson(true);
            });
            server.Forms("POST", "BusinessProcess/ManualTrigger", call =>
            {
                var user = FormsSignInArea.FormsUser(call);
                var forms = call.State.Forms;
                var id = call.Arg<int>("mainProcessId");
                var process = forms.Processes.FirstOrDefault(p => p.Id == id);
                if (process == null)
                {
                    call.ReplyJson(new BusinessProcessManualTriggerResponse { Status = "error", Message = "The process " + id + " does not exist." });
                    return;
                }
                forms.Start(process, user.Name, null);
                call.ReplyJson(new BusinessProcessManualTriggerResponse { Status = "success", Message = process.Name + " started." });
            });

            // The form pages: a process's first step, a task, a submission, a draft.
            server.Forms("GET", "{bp}", call =>
            {
                var user = FormsSignInArea.FormsUser(call);
                var process = call.State.Forms.Process(call.RouteValues["bp"]);
                call.ReplyText(FormPageHtml(call, NewPage(call.State.Forms, process, null, null), null), "text/html; charset=utf-8");
            });
            server.Forms("GET", "form/avsubmission", call =>
            {
                var user = FormsSignInArea.FormsUser(call);
                var forms = call.State.Forms;
                if (call.Query("submissionId") != null)
                {
                    var id = int.Parse(call.Query("submissionId"), CultureInfo.InvariantCulture);
                    var submission = forms.Submissions.FirstOrDefault(s => s.Id == id && !s.IsDraft) ?? throw new ServerException("The submission does not exist.", 404, "Forms", 404);
                    call.ReplyText(FormPageHtml(call, new FormPage { Process = submission.Instance.Process }, submission), "text/html; charset=utf-8");
                    return;
                }
                var resume = TaskFor(forms, call.Query("routingResumeId"), user.Name);
                call.ReplyText(FormPageHtml(call, NewPage(forms, resume.Instance.Process, resume, resume.Draft), resume.Draft), "text/html; charset=utf-8");
            });
            server.Forms("GET", "form/approval/{resumeId}", call =>
            {
                var user = FormsSignInArea.FormsUser(call);
                var resume = TaskFor(call.State.Forms, call.RouteValues["resumeId"], user.Name);
                call.ReplyText(FormPageHtml(call, NewPage(call.State.Forms, resume.Instance.Process, resume, resume.Draft), resume.Draft), "text/html; charset=utf-8");
            });
            server.Forms("GET", "form/resume/{formId}/{draftId}", call =>
            {
                var user = FormsSignInArea.FormsUser(call);
                var forms = call.State.Forms;
                var id = int.Parse(call.RouteValues["draftId"], CultureInfo.InvariantCulture);
                var draft = forms.Submissions.FirstOrDefault(s => s.Id == id && s.IsDraft && string.Equals(s.User, user.Name, StringComparison.OrdinalIgnoreCase)) ?? throw new ServerException("The draft does not exist.", 404, "Forms", 404);
                var resume = forms.Resumes.FirstOrDefault(r => r.Draft == draft);
                call.ReplyText(FormPageHtml(call, NewPage(forms, draft.Step.Process, resume, draft), draft), "text/html; charset=utf-8");
            });
            server.Forms("GET", "home/{*rest}", call =>
            {
                FormsSignInArea.FormsUser(call);
                call.ReplyText("<html><head><title>Forms</title></head><body><p>" + WebUtility.HtmlEncode(call.Query("message") ?? "Done.") + "</p></body></html>", "text/html; charset=utf-8");
            });
            server.Forms("POST", "form/submit", Submit);
            server.Forms("GET", "Content/forms.css", call => call.ReplyText(".form-q { margin: 8px 0; } .err_page { color: #b00; }", "text/css"));
            // What a form page needs offline (its application cache manifest): the page's stylesheet.
            server.Forms("GET", "Content/manifest/{form}.appcache", call =>
            {
                var process = call.State.Forms.Process(int.Parse(call.RouteValues["form"], CultureInfo.InvariantCulture));
                call.ReplyText("CACHE MANIFEST\n# " + process.Name + "\nCACHE:\n/Forms/Content/forms.css\n", "text/cache-manifest");
            });

            // Attachments.
            server.Forms("POST", "handlers/fileupload.ashx", call =>
            {
                FormsSignInArea.FormsUser(call);
                var forms = call.State.Forms;
                var field = call.Query("field") ?? throw new ServerException("No field.", 400, "Forms", 400);
                var modern = call.Query("uqid") == null;
                FormPage page = null;
                if (!modern && !forms.Pages.TryGetValue(call.Query("uqid"), out page))
                    throw new ServerException("The form page has expired; load it again.", 400, "Forms", 400);
                if (modern)
                    forms.Process(int.Parse(call.Query("formId") ?? "0", CultureInfo.InvariantCulture));
                var files = call.Files.Select(f => new FormFile { Id = forms.NextId(), Field = field, Name = f.FileName, ContentType = f.ContentType, Data = f.Data }).ToList();
                if (files.Count == 0)
                    throw new ServerException("No file was sent.", 400, "Forms", 400);
                foreach (var file in files)
                {
                    forms.Files[file.Id] = file;
                    page?.Files.Add(file);
                }
                if (modern)
                    call.ReplyJson(files.Select(f => new { id = f.Id, name = f.Name, size = f.Data.Length, contentType = f.ContentType }).ToList());
                else
                    call.ReplyText(string.Concat(files.Select(f => "<li class=\"file\"><a aid=\"" + f.Id + "\" href=\"handlers/downloadattachment.ashx?req=DownLoad&amp;aid=" + f.Id + "\" target=\"_blank\">" + WebUtility.HtmlEncode(f.Name) + "</a> (" + f.Data.Length + " bytes)</li>")), "text/html; charset=utf-8");
            });
            server.Forms("GET", "handlers/downloadattachment.ashx", call =>
            {
                FormsSignInArea.FormsUser(call);
                var id = int.Parse(call.Query("aid") ?? "0", CultureInfo.InvariantCulture);
                var file = call.State.Forms.Files.TryGetValue(id, out var found) ? found : throw new ServerException("The attachment does not exist.", 404, "Forms", 404);
                call.ReplyBytes(file.Data, file.ContentType ?? "application/octet-stream", file.Name);
            });
        }

        /// <summary>The processes a user may start, by the name filter (and only those kept offline).</summary>
        private static IEnumerable<FormProcess> Listed(FormsState forms, string filter, string offline)
        {
            return forms.Processes.Where(p => string.IsNullOrEmpty(filter) || (p.FriendlyName ?? p.Name).IndexOf(filter, StringComparison.CurrentCultureIgnoreCase) >= 0 || p.Name.IndexOf(filter, StringComparison.CurrentCultureIgnoreCase) >= 0)
                .Where(p => offline != "onlyAutoOffline" || p.FirstStep.AutoOffline);
        }

        /// <summary>The rows of the query's offset and limit (-1 or none: all).</summary>
        public static IEnumerable<T> Page<T>(IEnumerable<T> rows, Call call)
        {
            int offset = int.TryParse(call.Query("offset"), out var o) ? o : 0;
            int limit = int.TryParse(call.Query("limit"), out var l) ? l : -1;
            rows = rows.Skip(Math.Max(offset, 0));
            return limit < 0 ? rows : rows.Take(limit);
        }

        public static StepDC StepDC(FormStep step)
        {
            return new StepDC
            {
                ProcessId = step.Process.Id,
                Id = step.Id,
                IsFirstStep = step.IsFirst,
                Name = step.Name,
                StepType = step.IsFirst ? "startEvent" : "userTask",
                AssociatedForm = step.Process.FormId,
                IsReassignEnabled = !step.IsFirst,
                DirectApproval = !step.IsFirst,
                AutoOffline = step.AutoOffline,
                SubmitString = "Submit",
                ApprovalString = "Approve",
                RejectString = "Reject",
                SubmitBool = step.IsFirst,
                ApprovalBool = !step.IsFirst,
                RejectBool = !step.IsFirst,
            };
        }

        public static BusinessProcessDC ToDC(FormsState forms, FormProcess process, string user)
        {
            var instances = forms.Instances.Where(i => i.Process == process).ToList();
            return new BusinessProcessDC
            {
                Id = process.Id,
                Name = process.Name,
                FriendlyName = process.FriendlyName,
                Description = process.Instructions,
                IsFavorite = process.FavoriteOf.Contains(user),
                IsActivated = true,
                TotalMainInstanceCount = instances.Count,
                MainInstanceInProgressCount = instances.Count(i => !i.IsComplete),
                ProcessList = new List<TopLevelProcessDC>
                {
                    new TopLevelProcessDC
                    {
                        Id = process.Id,
                        Name = process.Name,
                        StartModeList = new List<ProcessStartMode> { new ProcessStartMode { Mode = process.StartMode, Thumbnail = "webapi/v1/businessprocess/" + process.Id + "/thumbnail" } },
                        RoutingObjectList = new RoutingObjectDC { StepList = process.Steps.Select(StepDC).ToList(), TransitionList = new List<TransitionDC>() },
                    },
                },
            };
        }

        /// <summary>A square of the process's colour with a lighter disc: its icon in the list.</summary>
        private static byte[] Thumbnail(FormProcess process)
        {
            uint hash = 2166136261;
            foreach (var c in process.Name)
                hash = (hash ^ c) * 16777619;
            using (var surface = SkiaSharp.SKSurface.Create(new SkiaSharp.SKImageInfo(64, 64)))
            {
                surface.Canvas.Clear(new SkiaSharp.SKColor((byte)hash, (byte)(hash >> 8), (byte)(hash >> 16)));
                using (var paint = new SkiaSharp.SKPaint { Color = SkiaSharp.SKColors.White.WithAlpha(160), IsAntialias = true })
                    surface.Canvas.DrawCircle(32, 32, 20, paint);
                using (var image = surface.Snapshot())
                using (var data = image.Encode(SkiaSharp.SKEncodedImageFormat.Png, 100))
                    return data.ToArray();
            }
        }

        /// <summary>The task with the resume id, if the user may work on it (owner, or approver while unclaimed).</summary>
        public static WorkerResume TaskFor(FormsState forms, string resumeId, string user)
        {
            var resume = forms.Resume(resumeId ?? "");
            if (resume.Done)
                throw new ServerException("The task has already been completed.", 410, "Forms", 410);
            if (!string.Equals(resume.Owner, user, StringComparison.OrdinalIgnoreCase) && !(resume.Owner == null && resume.IsApprover(user)) && !(resume.Team != null && resume.Team.Admins.Contains(user, StringComparer.OrdinalIgnoreCase)))
                throw new ServerException("You are not assigned to this task.", 403, "Forms", 403);
            return resume;
        }

        /// <summary>A page load: a fresh uqid that names the files uploaded for it.</summary>
        private static FormPage NewPage(FormsState forms, FormProcess process, WorkerResume resume, FormSubmission draft)
        {
            var page = new FormPage { Uqid = Guid.NewGuid().ToString(), Process = process, Resume = resume, Draft = draft };
            forms.Pages[page.Uqid] = page;
            return page;
        }

        /// <summary>
        /// The form page's script for the app: in the app's form screen offline (the saved copy,
        /// a file, with the app's bridge lf) a submit hands the form to the app, which stores it
        /// for the sync: lf.notify({method:"submit", formData (url-encoded, as a post sends it),
        /// formHtml (the form's inner HTML with the values typed), validated (no required value
        /// missing), action (the button's)}). Online the form posts as it is.
        /// </summary>
        private const string OfflineSubmitScript = @"<script>
document.getElementById('form1').addEventListener('submit', function (event) {
    if (typeof lf === 'undefined' || location.protocol !== 'file:')
        return;
    event.preventDefault();
    var form = event.target, data = [], validated = true;
    for (var i = 0; i < form.elements.length; i++) {
        var control = form.elements[i];
        if (!control.name || control.disabled || ['file', 'submit', 'button', 'reset'].indexOf(control.type) >= 0
            || ((control.type === 'checkbox' || control.type === 'radio') && !control.checked))
            continue;
        if (control.required && !control.value)
            validated = false;
        data.push(encodeURIComponent(control.name) + '=' + encodeURIComponent(control.value));
    }
    var submitter = event.submitter;
    lf.notify(JSON.stringify({ method: 'submit', formData: data.join('&'), formHtml: form.innerHTML, validated: validated,
        action: submitter && submitter.name === 'action' ? submitter.value : 'Submit' }));
});
</script>";

        /// <summary>
        /// The form page: a plain HTML form of the process's fields (filled from the instance, a
        /// draft or a submission), with the uqid input, the step's buttons and the offline submit
        /// script.
        /// </summary>
        private static string FormPageHtml(Call call, FormPage page, FormSubmission values)
        {
            var process = page.Process;
            var step = page.Resume?.Step ?? values?.Step ?? process.FirstStep;
            var root = ConnectionArea.FormsUrl(call);
            var html = new StringBuilder();
            html.Append("<!DOCTYPE html><html manifest=\"/Forms/Content/manifest/" + process.FormId + ".appcache\"><head><title>" + WebUtility.HtmlEncode(process.Name) + "</title>");
            html.Append("<link rel=\"stylesheet\" href=\"/Forms/Content/forms.css\" /></head><body>");
            html.Append("<div id=\"topnav\">" + WebUtility.HtmlEncode(step.Name) + "</div>");
            // The action is root-relative: the app turns the /Forms/ paths of a page it keeps
            // offline into paths of its saved copy.
            html.Append("<form id=\"form1\" method=\"post\" action=\"/Forms/form/submit\" data-contentroot=\"" + root + "\"" + (process.Fields.Any(f => f.Type == "file") ? " enctype=\"multipart/form-data\"" : "") + ">");
            if (page.Uqid != null)
                html.Append("<input type=\"hidden\" name=\"uqid\" value=\"" + page.Uqid + "\" />");
            html.Append("<input type=\"hidden\" name=\"formId\" value=\"" + process.FormId + "\" />");
            html.Append("<input type=\"hidden\" name=\"stepId\" value=\"" + step.Id + "\" />");
            if (page.Resume != null)
            {
                html.Append("<input type=\"hidden\" name=\"routingResumeId\" value=\"" + page.Resume.Id + "\" />");
                html.Append("<input type=\"hidden\" name=\"instanceId\" value=\"" + page.Resume.Instance.Id + "\" />");
            }
            var data = page.Resume?.Instance.Data ?? values?.Values ?? new Dictionary<string, string>();
            if (values != null)
                data = values.Values;
            foreach (var field in process.Fields)
            {
                data.TryGetValue(field.InputName, out var value);
                html.Append("<div class=\"form-q\"><label for=\"" + field.InputName + "\">" + WebUtility.HtmlEncode(field.Name) + (field.Required ? " *" : "") + "</label>");
                if (field.Type == "file")
                    html.Append("<input class=\"fileuploader\" type=\"file\" id=\"" + field.InputName + "\" name=\"File_" + field.InputName + "\" />");
                else if (field.Type == "list")
                    html.Append("<select id=\"" + field.InputName + "\" name=\"" + field.InputName + "\">" + string.Concat(field.Values.Select(v => "<option" + (v == value ? " selected" : "") + ">" + WebUtility.HtmlEncode(v) + "</option>")) + "</select>");
                else
                    html.Append("<input id=\"" + field.InputName + "\" name=\"" + field.InputName + "\" type=\"" + (field.Type == "number" ? "number" : field.Type == "date" ? "date" : "text") + "\" value=\"" + WebUtility.HtmlEncode(value ?? "") + "\"" + (field.Required ? " required" : "") + " />");
                html.Append("</div>");
            }
            if (values == null || values.IsDraft)
            {
                if (step.IsFirst)
                    html.Append("<input type=\"submit\" class=\"btn-primary\" name=\"action\" value=\"Submit\" />");
                else
                    html.Append("<input type=\"submit\" class=\"btn-primary\" name=\"action\" value=\"Approve\" /><input type=\"submit\" name=\"action\" value=\"Reject\" />");
                html.Append("<input type=\"submit\" class=\"btn-primary\" name=\"action\" value=\"Retain\" />");
            }
            html.Append("</form>");
            html.Append(OfflineSubmitScript);
            html.Append("</body></html>");
            return html.ToString();
        }

        /// <summary>
        /// form/submit: the page's fields by uqid, with the files uploaded for it and those posted
        /// with it. Submit/Approve/Reject complete the step (a start makes an instance) and
        /// redirect: to the next task when it is the user's own, else home; __SaveDraft/__SaveAction
        /// keep a draft and reply with its resume link. A missing required value replies the error
        /// page.
        /// </summary>
        private static void Submit(Call call)
        {
            var user = FormsSignInArea.FormsUser(call);
            var forms = call.State.Forms;
            var uqid = call.Form.TryGetValue("uqid", out var u) ? u : null;
            if (uqid == null || !forms.Pages.TryGetValue(uqid, out var page))
            {
                ErrorPage(call, "The form has expired. Load it again and resubmit.");
                return;
            }
            var action = call.Form.TryGetValue("action", out var a) && !string.IsNullOrEmpty(a) ? a : "Submit";
            var draft = action.StartsWith("__Save", StringComparison.OrdinalIgnoreCase);
            var submission = page.Draft ?? new FormSubmission { Id = forms.NextId() };
            submission.Values.Clear();
            foreach (var field in page.Process.Fields)
            {
                if (call.Form.TryGetValue(field.InputName, out var value))
                    submission.Values[field.InputName] = value;
            }
            submission.Files.Clear();
            submission.Files.AddRange(page.Files);
            // A file input's file sent with the form (a browser with no script posts it so).
            foreach (var posted in call.Files.Where(f => f.Data.Length > 0))
            {
                var file = new FormFile { Id = forms.NextId(), Field = posted.FieldName.StartsWith("File_", StringComparison.Ordinal) ? posted.FieldName.Substring(5) : posted.FieldName, Name = posted.FileName, ContentType = posted.ContentType, Data = posted.Data };
                forms.Files[file.Id] = file;
                submission.Files.Add(file);
            }
            if (call.Form.TryGetValue("tfa_draftname", out var draftName))
                submission.Action = draftName;
            if (!draft && action != "Reject")
            {
                var missing = page.Process.Fields.Where(f => f.Required && f.Type != "file" && string.IsNullOrWhiteSpace(submission.Values.TryGetValue(f.InputName, out var v) ? v : null)).Select(f => f.Name).ToList();
                if (missing.Count > 0)
                {
                    ErrorPage(call, "A value is required: " + string.Join(", ", missing) + ".");
                    return;
                }
            }
            forms.Pages.Remove(uqid);
            var root = ConnectionArea.FormsUrl(call);
            if (draft)
            {
                submission.IsDraft = true;
                submission.User = user.Name;
                submission.Date = DateTime.UtcNow;
                submission.Step = page.Resume?.Step ?? page.Process.FirstStep;
                if (page.Resume != null)
                {
                    page.Resume.Draft = submission;
                    page.Resume.Owner ??= user.Name;
                }
                if (!forms.Submissions.Contains(submission))
                    forms.Submissions.Add(submission);
                call.ReplyText("<html><head><title>Draft saved</title></head><body><p>Your draft was saved.</p><a href=\"" + root + "/form/resume/" + page.Process.FormId + "/" + submission.Id + "\">Resume</a></body></html>", "text/html; charset=utf-8");
                return;
            }
            WorkerResume next;
            FormInstance instance;
            if (page.Resume == null)
            {
                next = forms.Start(page.Process, user.Name, submission);
                instance = forms.Instances.Last();
            }
            else
            {
                var resume = TaskFor(forms, page.Resume.Id, user.Name);
                instance = resume.Instance;
                next = forms.Complete(instance, resume.Step, user.Name, submission, action);
            }
            if (next != null && string.Equals(next.Owner, user.Name, StringComparison.OrdinalIgnoreCase))
                call.Redirect(root + "form/approval/" + next.Id + "?instanceId=" + instance.Id);
            else
                call.Redirect(root + "home/confirmation?instanceId=" + instance.Id + "&message=" + Uri.EscapeDataString("Thank you. Your form was submitted."));
        }

        /// <summary>The forms error page the app reads (title Error, div.err_page p.lf-body-1).</summary>
        public static void ErrorPage(Call call, string message)
        {
            call.ReplyText("<html><head><title>Error</title></head><body><div class=\"err_page\"><p class=\"lf-body-1\">" + WebUtility.HtmlEncode(message) + "</p></div></body></html>", "text/html; charset=utf-8");
        }
    }
}
