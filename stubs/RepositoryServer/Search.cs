// Part of the repository server stand-in: CreateSearch.ashx and RunSearch.ashx (quick, advanced,
// saved and location searches) and their listing pages.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer.Search;
using Obnevio.Mobile.Core.Network.Search;

namespace RepositoryServer
{
    /// <summary>
    /// A search keeps its criteria (the client's attributes: ID and key/value pairs) from its
    /// creation; running it finds the live entries that meet them all, which its listing pages show.
    /// </summary>
    public class SearchArea : IArea
    {
        public void Register(Server server)
        {
            server.Mobile("CreateSearch.ashx/CreateAdvancedSearchbyJson", call =>
            {
                var query = JObject.Parse(call.Arg<string>("jsonquery") ?? "{}");
                return NewSearch(call, (query["Attribute"] as JArray ?? new JArray()).OfType<JObject>()
                    .Select(a => a.Properties().ToDictionary(p => p.Name, p => (string)p.Value, StringComparer.OrdinalIgnoreCase)).ToList());
            });
            server.Mobile("CreateSearch.ashx/CreateQuickSearch", call =>
            {
                var basic = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) { ["ID"] = "Basic", ["BasicString"] = call.Arg<string>("searchString") ?? "" };
                foreach (var flag in new[] { "Text", "Names", "Fields", "Annotations" })
                {
                    if (call.Arg<bool>("search" + flag))
                        basic["Search" + flag] = "1";
                }
                var attributes = new List<Dictionary<string, string>> { basic };
                if (call.Arg<bool>("searchCurrentFolder"))
                    attributes.Add(new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) { ["ID"] = "SearchFolder", ["Path"] = call.Arg<string>("currentFolderString") ?? "1" });
                return NewSearch(call, attributes);
            });
            server.Mobile("CreateSearch.ashx/CreateSavedSearch", call =>
            {
                var guid = call.Arg<string>("searchGuidString");
                var name = call.Arg<string>("searchName");
                var saved = SavedOf(call).FirstOrDefault(s => !string.IsNullOrEmpty(guid) ? s.SearchGuid == guid : s.Name == name)
                    ?? throw new ServerException("The saved search \"" + name + "\" was not found. [9001]", 9001);
                return NewSearch(call, FromXml(saved.Data));
            });
            server.Mobile("RunSearch.ashx/RunSearch", call =>
            {
                var search = Find(call, call.Arg<string>("searchId"));
                search.Results = Run(call.State, call.Session.Repository, search.Attributes).Select(e => e.Id).ToList();
                return new RunSearchResponse { SearchCacheId = search.Id, Streamed = false, NoResultsFound = search.Results.Count == 0, Status = "Completed" };
            });
            server.Mobile("Listing.ashx/GetSearchListingPage", call =>
            {
                var search = Find(call, call.Arg<string>("searchHandle"));
                var entries = ListingArea.LiveOf(call.Session.Repository, search.Results ?? new List<int>()).ToList();
                var lsort = call.Arg<int>("lsort");
                if (lsort != 8)
                    entries = ListingArea.Sort(entries, lsort).ToList();
                return new GetSearchListingPageResponse { Total = entries.Count, Streamed = false, Rows = ListingArea.Page(entries, call.Arg<int>("pageIndex"), call.Arg<int>("pageSize")).Select(e => e.ToRow()).ToList() };
            });
            server.Mobile("CreateSearch.ashx/CancelSearch", call => call.State.Searches.Remove(call.Arg<string>("searchId") ?? "") || true);
            server.Mobile("CreateSearch.ashx/DestroySearchListing", call => call.State.Searches.Remove(call.Arg<string>("searchId") ?? "") || true);
            server.Mobile("CreateSearch.ashx/GetDetailedSavedSearches", call => SavedOf(call).ToList());
            server.Mobile("CreateSearch.ashx/GetSavedSesarches", call => SavedOf(call).Select(s => s.Name).ToList());
            server.Mobile("CreateSearch.ashx/SaveSearchXML", call =>
            {
                var name = (call.Arg<string>("searchName") ?? "").Trim();
                if (name.Length == 0)
                    throw new ServerException("The name is not valid. [9006]", 9006);
                FromXml(call.Arg<string>("searchXml"));
                var saved = call.Session.Repository.SavedSearches;
                var old = saved.FirstOrDefault(s => (s.Owner == call.Session.User.Name || s.Item.Type != ObjectOwnerType.CURRENT_USER) && string.Equals(s.Item.Name, name, StringComparison.OrdinalIgnoreCase));
                if (old != null && !call.Arg<bool>("overwrite"))
                    throw new ServerException("A saved search named \"" + name + "\" already exists. [9002]", 9002);
                saved.Remove(old);
                var type = (ObjectOwnerType)call.Arg("type", (int)ObjectOwnerType.CURRENT_USER);
                saved.Add(new SavedSearch
                {
                    Owner = call.Session.User.Name,
                    Item = new SavedSearchItem
                    {
                        Name = name,
                        Data = call.Arg<string>("searchXml"),
                        Type = type,
                        GroupSids = call.Arg<string[]>("groupSids"),
                        SearchGuid = old?.Item.SearchGuid ?? (string.IsNullOrEmpty(call.Arg<string>("searchGuidString")) ? Guid.NewGuid().ToString() : call.Arg<string>("searchGuidString")),
                        IsGlobalType = type == ObjectOwnerType.EVERYONE,
                    },
                });
                return true;
            });
        }

        private static string NewSearch(Call call, List<Dictionary<string, string>> attributes)
        {
            var search = new ServerSearch { Id = Guid.NewGuid().ToString("N"), Attributes = attributes, Session = call.Session.Id };
            call.State.Searches[search.Id] = search;
            return search.Id;
        }

        private static ServerSearch Find(Call call, string id)
        {
            return id != null && call.State.Searches.TryGetValue(id, out var search) && search.Session == call.Session.Id ? search : throw new ServerException("The search was not found. [9001]", 9001);
        }

        /// <summary>The saved searches the user sees: their own and those saved for everyone or a group.</summary>
        private static IEnumerable<SavedSearchItem> SavedOf(Call call)
        {
            return call.Session.Repository.SavedSearches.Where(s => s.Owner == call.Session.User.Name || s.Item.Type != ObjectOwnerType.CURRENT_USER).Select(s => s.Item);
        }

        /// <summary>The attributes of a saved search's XML: &lt;Attribute ID="…"&gt;&lt;Key&gt;value&lt;/Key&gt;…&lt;/Attribute&gt;….</summary>
        private static List<Dictionary<string, string>> FromXml(string xml)
        {
            try
            {
                return XElement.Parse("<Search>" + xml + "</Search>").Elements("Attribute").Select(a =>
                {
                    var attribute = a.Elements().ToDictionary(e => e.Name.LocalName, e => e.Value, StringComparer.OrdinalIgnoreCase);
                    attribute["ID"] = (string)a.Attribute("ID") ?? "";
                    return attribute;
                }).ToList();
            }
            catch (System.Xml.XmlException e)
            {
                throw new ServerException("The search is not valid: " + e.Message + " [9006]", 9006);
            }
        }

        /// <summary>
        /// The live entries (not the root) that meet every attribute, folders first, by name.
        /// </summary>
        public static List<Entry> Run(ServerState state, Repository repository, List<Dictionary<string, string>> attributes)
        {
            var found = repository.Entries.Values.Where(e => !e.IsDeleted && e.Id != 1);
            foreach (var attribute in attributes)
            {
                attribute.TryGetValue("ID", out var id);
                switch (id)
                {
                    case "Basic":
                        found = found.Where(Basic(attribute)).ToList();
                        break;
                    case "SearchFolder":
                        var folder = FolderOf(repository, Value(attribute, "Path"));
                        var deep = Value(attribute, "Subfolders") != "0";
                        found = folder == null ? Enumerable.Empty<Entry>() : found.Where(e => Within(e, folder, deep)).ToList();
                        break;
                    case "Template":
                        if (int.TryParse(Value(attribute, "TemplateID"), out var templateId) && templateId > 0)
                            found = found.Where(e => e.TemplateId == templateId).ToList();
                        foreach (var criteria in attribute.Where(a => a.Key.StartsWith("f") && a.Key.IndexOf('.') > 1).GroupBy(a => a.Key.Substring(1, a.Key.IndexOf('.') - 1)).ToList())
                        {
                            if (int.TryParse(criteria.Key, out var fieldId))
                                found = found.Where(FieldMeets(fieldId, criteria.ToDictionary(c => c.Key.Substring(c.Key.IndexOf('.') + 1), c => c.Value, StringComparer.OrdinalIgnoreCase))).ToList();
                        }
                        break;
                    case "GeoLocation":
                        if (double.TryParse(Value(attribute, "PointLatitude"), NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
                            && double.TryParse(Value(attribute, "PointLongitude"), NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude))
                        {
                            var distance = double.TryParse(Value(attribute, "Distance"), NumberStyles.Float, CultureInfo.InvariantCulture, out var metres) ? metres : 1000;
                            found = found.Where(e => e.GeoPoint != null && e.GeoPoint.MetresTo(latitude, longitude) <= distance).ToList();
                        }
                        else
                        {
                            found = found.Where(e => e.GeoPoint != null).ToList();
                        }
                        break;
                    default:
                        // A field on its own: "f<type>:<field name>".
                        var field = id != null && id.Length > 3 && id[0] == 'f' && id[2] == ':' ? state.Fields.FirstOrDefault(f => string.Equals(f.Name, id.Substring(3), StringComparison.OrdinalIgnoreCase)) : null;
                        if (field != null)
                            found = found.Where(FieldMeets(field.Id, attribute)).ToList();
                        break;
                }
            }
            return ListingArea.Sort(found, 0).ToList();
        }

        /// <summary>
        /// A field's criteria as the client writes them ("f&lt;field id&gt;.&lt;key&gt;" in a template's):
        /// String (contained); Number1 by Comparison (Exactly, GreaterThan, LessThan, Between up to
        /// Number2); a date's SpanType (Exactly: on DateExact; Before or After Date1; Between Date1
        /// and Date2; Relative: from today to Number Units before it, or after it if IsFuture is
        /// "1"); a time's Comparison (Exactly: on Time1; After Time1; Before Time2; Between Time1
        /// and Time2). One of the entry's values meets them; "Any" (no criterion) lets every entry
        /// through.
        /// </summary>
        private static Func<Entry, bool> FieldMeets(int fieldId, Dictionary<string, string> criteria)
        {
            if (!string.IsNullOrEmpty(Value(criteria, "String")))
                return e => FieldHas(e, fieldId, Value(criteria, "String"));
            var (number1, number2) = (Number(Value(criteria, "Number1")), Number(Value(criteria, "Number2")));
            var (date1, date2, exact) = (Date(Value(criteria, "Date1")), Date(Value(criteria, "Date2")), Date(Value(criteria, "DateExact")));
            var (time1, time2) = (Time(Value(criteria, "Time1")), Time(Value(criteria, "Time2")));
            var count = int.TryParse(Value(criteria, "Number"), out var n) ? (Value(criteria, "IsFuture") == "1" ? n : -n) : 0;
            var today = DateTime.Today;
            var then = Value(criteria, "Unit") switch { "Weeks" => today.AddDays(7 * count), "Months" => today.AddMonths(count), "Years" => today.AddYears(count), _ => today.AddDays(count) };
            var (from, to) = then < today ? (then, today) : (today, then);
            Func<string, bool> meets = number1 == null ? null : Value(criteria, "Comparison") switch
            {
                "Exactly" => v => Number(v) == number1,
                "GreaterThan" => v => Number(v) > number1,
                "LessThan" => v => Number(v) < number1,
                "Between" => v => Number(v) >= number1 && Number(v) <= number2,
                _ => null,
            };
            meets ??= Value(criteria, "SpanType") switch
            {
                "Exactly" => v => Date(v) is DateTime date && date.Date == exact,
                "Before" => v => Date(v) < date1,
                "After" => v => Date(v) > date1,
                "Between" => v => Date(v) >= date1 && Date(v) <= date2,
                "Relative" => v => Date(v)?.Date >= from && Date(v)?.Date <= to,
                _ => null,
            };
            meets ??= time1 == null && time2 == null ? null : Value(criteria, "Comparison") switch
            {
                "Exactly" => v => Time(v) == time1,
                "After" => v => Time(v) > time1,
                "Before" => v => Time(v) < time2,
                "Between" => v => Time(v) >= time1 && Time(v) <= time2,
                _ => null,
            };
            return meets == null ? e => true : e => e.FieldValues.TryGetValue(fieldId, out var values) && values.Any(meets);
        }

        private static double? Number(string text)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : null;
        }

        /// <summary>A date as the client saves it ("2024-03-05", "2024-03-05T14:30:00") or searches it ("2024/03/05").</summary>
        private static DateTime? Date(string text)
        {
            return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : null;
        }

        /// <summary>A time as the client saves it ("09:30:00") or searches it ("9:30:0").</summary>
        private static TimeSpan? Time(string text)
        {
            return TimeSpan.TryParse(text, CultureInfo.InvariantCulture, out var time) ? time : null;
        }

        private static bool FieldHas(Entry entry, int fieldId, string text)
        {
            text = text.Replace("*", "").Trim();
            return entry.FieldValues.TryGetValue(fieldId, out var values) && values.Any(v => (v ?? "").IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        private static string Value(Dictionary<string, string> attribute, string key)
        {
            return attribute.TryGetValue(key, out var value) ? value : null;
        }

        /// <summary>
        /// Each word of BasicString (quotes and wildcards dropped) is in the entry's name, its pages'
        /// text or its field values, as the flags choose (none set: all three).
        /// </summary>
        private static Func<Entry, bool> Basic(Dictionary<string, string> attribute)
        {
            var words = (Value(attribute, "BasicString") ?? "").Replace("\"", " ").Replace("*", " ").Replace("?", " ")
                .Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            var names = Value(attribute, "SearchNames") == "1";
            var text = Value(attribute, "SearchText") == "1";
            var fields = Value(attribute, "SearchFields") == "1";
            if (!names && !text && !fields && Value(attribute, "SearchAnnotations") != "1")
                names = text = fields = true;
            return entry => words.All(word =>
                (names && entry.Name.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0)
                || (fields && entry.FieldValues.Values.Any(values => values.Any(v => (v ?? "").IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0)))
                || (text && entry.Pages.Any(p => (p.Text ?? "").IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0)));
        }

        /// <summary>The folder of an id ("12") or a path ("\A\B").</summary>
        private static Entry FolderOf(Repository repository, string path)
        {
            if (int.TryParse(path, out var id))
                return repository.Entries.TryGetValue(id, out var byId) && byId.IsFolder && !byId.IsDeleted ? byId : null;
            var folder = repository.Root;
            foreach (var name in (path ?? "").Split('\\', StringSplitOptions.RemoveEmptyEntries))
            {
                folder = repository.Children(folder.Id).FirstOrDefault(e => e.IsFolder && string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase));
                if (folder == null)
                    return null;
            }
            return folder;
        }

        private static bool Within(Entry entry, Entry folder, bool deep)
        {
            if (!deep)
                return entry.ParentId == folder.Id;
            return entry.Repository.Ancestors(entry).Any(a => a.Id == folder.Id);
        }
    }

    /// <summary>A created search: its criteria and, once run, the ids found.</summary>
    public class ServerSearch
    {
        public string Id { get; set; }
        public string Session { get; set; }
        public List<Dictionary<string, string>> Attributes { get; set; }
        public List<int> Results { get; set; }
    }

    /// <summary>A saved search: its owner and what the client reads of it (Data is the saved XML).</summary>
    public class SavedSearch
    {
        public string Owner { get; set; }
        public SavedSearchItem Item { get; set; }
    }

    public partial class ServerState
    {
        /// <summary>The searches created in the sessions, by id.</summary>
        public Dictionary<string, ServerSearch> Searches { get; } = new Dictionary<string, ServerSearch>();
    }

    public partial class Repository
    {
        public List<SavedSearch> SavedSearches { get; } = new List<SavedSearch>();
    }
}
