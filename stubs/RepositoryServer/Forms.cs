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
            return resume;
        }
    }
}
