// Part of the repository server stand-in: what the app needs to keep forms offline and send them
// later: the starting form and task forms with their fields and lookup rules, the
// signature thumbnail, the lookup tables (their definition and rows encrypted as the app's
// SecurityUtil decrypts them: AES-CBC, key SHA-256 of the fixed key text, IV MD5 of
// database id + form id + resume id), the page's autopopulate and lookup calls.
//
// A process's lookup tables come from its "lookups" in the --definitions file: each a table
// ("name", "columns", "rows") that fills the field named by "populate" from the column of the same
// position when the field named by "trigger" matches the first column.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Offline;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.Forms.DataContract;

namespace RepositoryServer
{
    /// <summary>A lookup table of a process and the rule that fills a field from it.</summary>
    public class FormLookup
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public List<string> Columns { get; } = new List<string>();
        public List<List<string>> Rows { get; } = new List<List<string>>();
        public FormField Trigger { get; set; }
        public List<FormField> Populate { get; } = new List<FormField>();
        public DateTime Modified { get; set; } = DateTime.UtcNow;
    }

    public class OfflineFormsArea : IArea
    {
        /// <summary>The key text both sides derive the AES key from (SecurityUtil's GetKey).</summary>
        public const string ExternalDatabaseKey = "EXTERNAL_DATABASE_KEY_PLACEHOLDER";

        private static readonly Dictionary<FormProcess, List<FormLookup>> LookupsOf = new Dictionary<FormProcess, List<FormLookup>>();

        public void Register(Server server)
        {
            server.Forms("GET", "webapi/v1/user/current/signature/thumbnail", call =>
            {
                FormsSignInArea.FormsUser(call);
                call.ReplyJson(new SignatureDC { NeverSaved = true, IsAuthenticated = true });
            });
            server.Forms("GET", "webapi/v1/businessprocess/{id}/startingform", call =>
            {
                FormsSignInArea.FormsUser(call);
                var process = call.State.Forms.Process(int.Parse(call.RouteValues["id"], CultureInfo.InvariantCulture));
                call.ReplyJson(FormDC(call.State, process));
            });
            server.Forms("POST", "webapi/v1/form/GetMultiple", call =>
            {
                var user = FormsSignInArea.FormsUser(call);
                var forms = call.State.Forms;
                var wanted = (call.Json as JArray ?? new JArray()).OfType<JObject>().ToList();
                call.ReplyJson(wanted.Select(w =>
                {
                    var resumeId = (string)w.GetValue("workerResumeId", StringComparison.OrdinalIgnoreCase);
                    if (!string.IsNullOrEmpty(resumeId))
                        FormsArea.TaskFor(forms, resumeId, user.Name);
                    return FormDC(call.State, forms.Process(int.Parse((string)w.GetValue("formId", StringComparison.OrdinalIgnoreCase) ?? "0", CultureInfo.InvariantCulture)));
                }).ToList());
            });
            server.Forms("GET", "webapi/v1/form/{id}", call =>
            {
                var user = FormsSignInArea.FormsUser(call);
                var forms = call.State.Forms;
                if (call.Query("workerResumeId") != null)
                    FormsArea.TaskFor(forms, call.Query("workerResumeId"), user.Name);
                call.ReplyJson(FormDC(call.State, forms.Process(int.Parse(call.RouteValues["id"], CultureInfo.InvariantCulture))));
            });
            server.Forms("GET", "api/lookup/lookup", call =>
            {
                FormsSignInArea.FormsUser(call);
                var process = call.State.Forms.Process(int.Parse(call.Query("formId") ?? "0", CultureInfo.InvariantCulture));
                call.ReplyJson(new GetLookupResponse
                {
                    Lookups = Lookups(call.State, process).Select(l => new LookupRule
                    {
                        LookupRuleId = l.Id,
                        TriggerField = new List<int> { l.Trigger.Id },
                        FieldPassed = new List<int> { l.Trigger.Id },
                        FieldPopulated = l.Populate.Select(f => f.Id).ToList(),
                        DataSourceId = l.Id,
                        DbTable = l.Name,
                        Name = l.Name,
                    }).ToList(),
                    Fields = process.Fields.Select(FieldDC).ToList(),
                });
            });
            server.Forms("GET", "webapi/v1/form/{id}/externaldatabases", call =>
            {
                var user = FormsSignInArea.FormsUser(call);
                var process = call.State.Forms.Process(int.Parse(call.RouteValues["id"], CultureInfo.InvariantCulture));
                call.ReplyJson(Lookups(call.State, process).Select(DatabaseDC).ToList());
            });
            server.Forms("GET", "webapi/v1/externaldatabase/{id}/definition", call =>
            {
                FormsSignInArea.FormsUser(call);
                var formId = call.Query("formId") ?? "";
                var lookup = Lookup(call.State, call.RouteValues["id"], formId);
                var definition = new ExternalDatabaseDefinitionDC
                {
                    Table = DatabaseDC(lookup),
                    ColumnDefinitions = lookup.Columns.Select(c => new ExternalDatabaseTableColumnDefinitionDC { Name = c, Type = "string" }).ToList(),
                    TotalRows = lookup.Rows.Count,
                };
                var json = JsonConvert.SerializeObject(definition, Call.JsonSettings);
                var iv = lookup.Id.ToString(CultureInfo.InvariantCulture) + formId + call.Query("resumeId");
                call.ReplyJson(new EncryptedDC { Data = Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(json), Encoding.ASCII, iv)) });
            });
            server.Forms("GET", "handlers/downloadExternalTable.ashx", call =>
            {
                FormsSignInArea.FormsUser(call);
                var formId = call.Query("fid") ?? "";
                var lookup = Lookup(call.State, call.Query("tid"), formId);
                var rows = string.Concat(lookup.Rows.Select(r => JsonConvert.SerializeObject(r)));
                var iv = lookup.Id.ToString(CultureInfo.InvariantCulture) + formId + call.Query("rid");
                call.ReplyBytes(Encrypt(Encoding.UTF8.GetBytes(rows), Encoding.UTF8, iv), "application/octet-stream");
            });

            // The page's calls while a form is filled: values computed from the lookup tables.
            server.Forms("POST", "form/autopopulate", call =>
            {
                FormsSignInArea.FormsUser(call);
                Page(call);
                call.ReplyJson(new List<FieldPopulation>());
            });
            server.Forms("POST", "form/lookup", call =>
            {
                FormsSignInArea.FormsUser(call);
                var page = Page(call);
                var ruleId = call.Arg<int>("ruleId");
                var lookup = Lookups(call.State, page.Process).FirstOrDefault(l => l.Id == ruleId) ?? throw new ServerException("[LFF378-Lookupfailed] No such lookup rule.", 404, "Forms", 404);
                var value = LookupValue(call.Arg<string>("data"), lookup.Trigger);
                var row = lookup.Rows.FirstOrDefault(r => r.Count > 0 && string.Equals(r[0], value, StringComparison.OrdinalIgnoreCase));
                if (row == null)
                    throw new ServerException("[LFF378-Lookupfailed] No match for \"" + value + "\".", 404, "Forms", 404);
                call.ReplyJson(lookup.Populate.Select((f, i) => new FieldPopulation { FieldId = f.Id, FieldType = f.Type, FieldValues = new List<string> { row.ElementAtOrDefault(i + 1) ?? "" }, Column = i + 1 }).ToList());
            });
        }

        /// <summary>The page of the call's uniqueid (a page load's uqid).</summary>
        private static FormPage Page(Call call)
        {
            var uqid = call.Arg<string>("uniqueid") ?? "";
            return call.State.Forms.Pages.TryGetValue(uqid, out var page) ? page : throw new ServerException("The form has expired. Load it again.", 400, "Forms", 400);
        }

        /// <summary>The trigger's value out of the lookup's data (JSON of field values, or the value itself).</summary>
        private static string LookupValue(string data, FormField trigger)
        {
            if (string.IsNullOrEmpty(data))
                return "";
            try
            {
                var token = JToken.Parse(data);
                var found = token.SelectTokens("$..*").OfType<JProperty>().FirstOrDefault(p => p.Name == trigger.Id.ToString(CultureInfo.InvariantCulture) || p.Name == trigger.InputName);
                if (found != null)
                    return found.Value is JArray array ? (string)array.FirstOrDefault() : (string)found.Value;
                return token is JArray list ? (string)list.FirstOrDefault() : token.Type == JTokenType.String ? (string)token : data;
            }
            catch (JsonException)
            {
                return data;
            }
        }

        private static List<FormLookup> Lookups(ServerState state, FormProcess process)
        {
            lock (LookupsOf)
            {
                if (LookupsOf.TryGetValue(process, out var known))
                    return known;
                var list = new List<FormLookup>();
                var definition = (state.Definitions["processes"] as JArray)?.OfType<JObject>().ElementAtOrDefault(process.Id - 1);
                foreach (JObject table in (definition?["lookups"] as JArray ?? new JArray()).OfType<JObject>())
                {
                    var lookup = new FormLookup { Id = process.Id * 100 + list.Count + 1, Name = (string)table["name"] };
                    lookup.Columns.AddRange((table["columns"] as JArray ?? new JArray()).Select(c => (string)c));
                    lookup.Rows.AddRange((table["rows"] as JArray ?? new JArray()).OfType<JArray>().Select(r => r.Select(v => (string)v).ToList()));
                    lookup.Trigger = FieldNamed(process, (string)table["trigger"]);
                    lookup.Populate.AddRange((table["populate"] as JArray ?? new JArray()).Select(f => FieldNamed(process, (string)f)));
                    list.Add(lookup);
                }
                LookupsOf[process] = list;
                return list;
            }
        }

        private static FormField FieldNamed(FormProcess process, string name)
        {
            return process.Fields.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase)) ?? throw new ArgumentException("The process " + process.Name + " has no field " + name);
        }

        /// <summary>The lookup table with the id on the form with the id.</summary>
        private static FormLookup Lookup(ServerState state, string id, string formId)
        {
            var process = state.Forms.Process(int.Parse(string.IsNullOrEmpty(formId) ? "0" : formId, CultureInfo.InvariantCulture));
            return Lookups(state, process).FirstOrDefault(l => l.Id.ToString(CultureInfo.InvariantCulture) == id) ?? throw new ServerException("The lookup table " + id + " does not exist.", 404, "Forms", 404);
        }

        private static ExternalDatabaseDC DatabaseDC(FormLookup lookup)
        {
            return new ExternalDatabaseDC { Id = lookup.Id, Type = 1, Server = "localhost", Database = "Lookups", TableName = lookup.Name, TotalRows = lookup.Rows.Count, LastDefinitionModified = lookup.Modified, LastDataModified = lookup.Modified };
        }

        private static FieldDC FieldDC(FormField field)
        {
            return new FieldDC { Id = field.Id, Label = field.Name, Type = field.Type, IsRequired = field.Required, IsReadonly = false };
        }

        /// <summary>The form of a process (every step shows it): its fields and lookup rules.</summary>
        private static FormDC FormDC(ServerState state, FormProcess process)
        {
            return new FormDC
            {
                Id = process.FormId,
                FormType = "classic",
                Name = process.Name,
                DateUpdated = DateTime.UtcNow.Date,
                IsResponsive = true,
                FieldDCList = process.Fields.Select(FieldDC).ToList(),
                FieldRuleDCList = new List<FieldRuleDC>(),
                LookUpRulesList = Lookups(state, process).Select(l => new LookupRuleDC
                {
                    ExternalDatabase = DatabaseDC(l),
                    LookupRuleID = l.Id,
                    TokenMatches = new List<LookupTokenMatchDC>(),
                    PopulatedParentFieldList = l.Populate.Select((f, i) => new LookupPopulatedParentFieldDC { Id = i + 1, FieldPopulated = f.Id }).ToList(),
                    Position = 0,
                    SortBy = l.Columns.FirstOrDefault(),
                    IsSortAscending = true,
                }).ToList(),
            };
        }

        /// <summary>AES-CBC with PKCS7, the key SHA-256 of the key text and the IV MD5 of the IV text, as SecurityUtil decrypts.</summary>
        public static byte[] Encrypt(byte[] plain, Encoding encoding, string iv)
        {
            using (var aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = SHA256.HashData(encoding.GetBytes(ExternalDatabaseKey));
                aes.IV = MD5.HashData(encoding.GetBytes(iv ?? ""));
                using (var encryptor = aes.CreateEncryptor())
                    return encryptor.TransformFinalBlock(plain, 0, plain.Length);
            }
        }
    }
}
