// Part of the repository server stand-in: Annotation.ashx (a document's annotations, saving the
// client's changes, stamps, annotation reasons), the stamp image page and the sticky-note history.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Annotation;
using SkiaSharp;

namespace RepositoryServer
{
    /// <summary>An annotation on a page of a document, kept by its page id and its id.</summary>
    public class PageAnnotation
    {
        public long PageId { get; set; }
        public int Id { get; set; }
        public AnnotationType Type { get; set; }
        public string Creator { get; set; }
        public DateTime Created { get; set; } = DateTime.UtcNow;
        public DateTime Modified { get; set; } = DateTime.UtcNow;
        public string Comment { get; set; } = "";
        public int ZOrder { get; set; }
        public int ReasonId { get; set; }
        public bool Private { get; set; }
        public bool Protected { get; set; }
        /// <summary>The type's details as the client reads them (Text, Color, Rectangle, Points, …).</summary>
        public JObject MoreInfo { get; set; } = new JObject();
        /// <summary>The texts a sticky note has had, oldest first.</summary>
        public List<StickyNoteHistoryEntry> History { get; } = new List<StickyNoteHistoryEntry>();
    }

    public partial class Entry
    {
        public List<PageAnnotation> Annotations { get; } = new List<PageAnnotation>();
    }

    public partial class User
    {
        /// <summary>The stamps the user put on pages last, newest first, with their colours.</summary>
        public List<(int StampId, int Color)> RecentStamps { get; } = new List<(int, int)>();
    }

    /// <summary>A stamp of the --definitions section "stamps".</summary>
    public class StampDefinition
    {
        public int Id;
        public string Name;
        public bool Personal;
    }

    public class AnnotationArea : IArea
    {
        public void Register(Server server)
        {
            server.Mobile("Annotation.ashx/GetAllAnnotations", call =>
            {
                var entry = DocumentArea.Document(call, "documentId");
                return new JObject { ["Annotations"] = new JArray(entry.Annotations
                    .Where(a => entry.Pages.Any(p => p.Id == a.PageId))
                    .OrderBy(a => entry.Pages.FindIndex(p => p.Id == a.PageId)).ThenBy(a => a.Id)
                    .Select(a => ToJson(call.State, entry, a, call.Session.User))) };
            });
            server.Mobile("Annotation.ashx/SaveAnnotations", call =>
            {
                var request = call.ArgsAs<SaveAnnotationRequest>();
                var entry = call.Session.Repository.Get(request.documentId);
                if (entry.LockedBy != null && entry.LockedBy != call.Session.User.Name)
                    throw new ServerException("The document is locked by " + entry.LockedBy + ". [9030]", 9030);
                foreach (var pageChanges in request.annchanges ?? new AnnotationChanges[0])
                {
                    if (!entry.Pages.Any(p => p.Id == pageChanges.AnnPageID))
                        throw new ServerException("The page " + pageChanges.AnnPageID + " does not exist. [9034]", 9034);
                    foreach (var change in pageChanges.AnnChanges ?? new List<AnnotationChangeInfo>())
                        Apply(call.State, entry, pageChanges.AnnPageID, change, call.Session.User);
                }
                entry.Modified = DateTime.UtcNow;
                return true;
            });
            server.Mobile("Annotation.ashx/GetStampListing", call =>
            {
                var stamps = Stamps(call.State);
                return new GetStampListingResponse
                {
                    Stamps = stamps.Select(s => new StampGridItem { StampID = s.Id, StampName = s.Name, IsPublic = !s.Personal, PublicLabel = s.Personal ? "" : "Common", Data1 = "" }).ToArray(),
                    RecentStamps = call.Session.User.RecentStamps.Select(r => (recent: r, stamp: stamps.FirstOrDefault(s => s.Id == r.StampId))).Where(r => r.stamp != null)
                        .Select(r => new ColorStampGridItem { StampID = r.stamp.Id, StampName = r.stamp.Name, IsPublic = !r.stamp.Personal, PublicLabel = r.stamp.Personal ? "" : "Common", Data1 = "", Color = r.recent.Color }).ToArray(),
                };
            });
            server.Mobile("Annotation.ashx/GetAllAnnotationReasons", call => AnnotationReasons(call.State)
                .Select(r => new WebAnnotationReason { AnnotationReasonId = r.ReasonID, AnnotationReason = r.ReasonText }).ToArray());
            server.Mobile("Listing.ashx/StickyNoteHistoryListing", call =>
            {
                var entry = DocumentArea.Document(call, "documentId");
                var pageId = call.Arg<string>("strPageId");
                var note = entry.Annotations.FirstOrDefault(a => a.PageId.ToString() == pageId && a.Id == call.Arg<int>("stickyNoteId"));
                var history = note?.History.AsEnumerable().Reverse().ToArray() ?? new StickyNoteHistoryEntry[0];
                // The entries' fields only: their DateString is the client's, formatted through the app's container.
                return new { ResultLength = history.Length, Result = history.Select(h => new { h.User, h.Date, h.Text }) };
            });
            server.MobilePage("StampImage.aspx", call =>
            {
                var stamps = Stamps(call.State);
                var id = call.Query("i") ?? "";
                StampDefinition stamp = null;
                if (int.TryParse(id.TrimStart('P', 'p'), out var stampId))
                    stamp = stamps.FirstOrDefault(s => s.Id == stampId && s.Personal == id.StartsWith("P", StringComparison.OrdinalIgnoreCase));
                int color = int.TryParse(call.Query("color"), out var c) ? c : 0;
                int rotation = int.TryParse(call.Query("ro"), out var r) ? r : 0;
                if (stamp == null && int.TryParse(call.Query("d"), out var docId) && long.TryParse(call.Query("pid"), out var pageId) && int.TryParse(call.Query("annId"), out var annId))
                {
                    var annotation = call.Session.Repository.Get(docId).Annotations.FirstOrDefault(a => a.PageId == pageId && a.Id == annId);
                    stamp = stamps.FirstOrDefault(s => s.Id.ToString() == (string)annotation?.MoreInfo["StampID"]);
                }
                if (stamp == null)
                    throw new ServerException("The stamp " + id + " was not found. [9001]", 9001, status: 404);
                call.ReplyBytes(Imaging.StampImage(stamp.Name, color, rotation), "image/png");
            });
        }

        /// <summary>The stamps of the definitions: names, or objects {name, personal}; ids 1, 2, ….</summary>
        public static List<StampDefinition> Stamps(ServerState state)
        {
            return (state.Definitions["stamps"] as JArray ?? new JArray()).Select((item, i) => item.Type == JTokenType.Object
                ? new StampDefinition { Id = i + 1, Name = (string)item["name"] ?? "", Personal = (bool?)item["personal"] ?? false }
                : new StampDefinition { Id = i + 1, Name = (string)item }).ToList();
        }

        /// <summary>The annotation reasons of the definitions (section "annotationReasons").</summary>
        public static List<AuditReason> AnnotationReasons(ServerState state)
        {
            return DocumentArea.Reasons(state.Definitions["annotationReasons"]);
        }

        /// <summary>An annotation as GetAllAnnotations gives it: Page is the page's 1-based number.</summary>
        private static JObject ToJson(ServerState state, Entry entry, PageAnnotation a, User user)
        {
            return new JObject
            {
                ["ID"] = a.Id,
                ["Type"] = a.Type.ToString(),
                ["Page"] = entry.Pages.FindIndex(p => p.Id == a.PageId) + 1,
                ["PageID"] = a.PageId.ToString(),
                ["Comment"] = a.Comment,
                ["CreatorName"] = a.Creator,
                ["IsCreator"] = a.Creator == user.Name,
                ["Created"] = a.Created,
                ["LastModified"] = a.Modified.ToString("o"),
                ["LastModifiedTicks"] = a.Modified.Ticks,
                ["UserCanChange"] = !a.Protected || a.Creator == user.Name,
                ["Private"] = a.Private,
                ["Protected"] = a.Protected,
                ["ZOrder"] = a.ZOrder,
                ["AnnotationReasonID"] = a.ReasonId,
                ["AnnotationReason"] = AnnotationReasons(state).FirstOrDefault(r => r.ReasonID == a.ReasonId)?.ReasonText ?? "",
                ["MoreInfo"] = a.MoreInfo.DeepClone(),
            };
        }

        /// <summary>Applies one change of SaveAnnotations to the annotation it names.</summary>
        private static void Apply(ServerState state, Entry entry, long pageId, AnnotationChangeInfo change, User user)
        {
            int id = int.TryParse(change.AnnID, out var n) ? n : throw new ServerException("Bad annotation id " + change.AnnID);
            var value = change.AnnValue is JToken token ? token : change.AnnValue == null ? JValue.CreateNull() : JToken.FromObject(change.AnnValue);
            var annotation = entry.Annotations.FirstOrDefault(a => a.PageId == pageId && a.Id == id);
            if (change.AnnProperty == "Create")
            {
                if (annotation != null)
                    throw new ServerException("The annotation " + id + " already exists on the page.");
                var type = (AnnotationType)(int)value;
                annotation = new PageAnnotation { PageId = pageId, Id = id, Type = type, Creator = user.Name, MoreInfo = NewMoreInfo(type) };
                entry.Annotations.Add(annotation);
                return;
            }
            if (annotation == null)
                throw new ServerException("The annotation " + id + " does not exist on the page. [9001]", 9001);
            annotation.Modified = DateTime.UtcNow;
            var more = annotation.MoreInfo;
            switch (change.AnnProperty)
            {
                case "Remove":
                    entry.Annotations.Remove(annotation);
                    break;
                case "Comment":
                    annotation.Comment = (string)value ?? "";
                    break;
                case "ZOrder":
                    annotation.ZOrder = (int)value;
                    break;
                case "AnnReasonID":
                    annotation.ReasonId = (int)value;
                    break;
                case "IsPrivate":
                    annotation.Private = (int)value != 0;
                    break;
                case "Protected":
                    annotation.Protected = (int)value != 0;
                    break;
                case "Color":
                case "FillColor":
                    more[annotation.Type == AnnotationType.Rectangle || annotation.Type == AnnotationType.TextBox ? change.AnnProperty : "Color"] = (int)value;
                    break;
                case "X":
                case "Y":
                    var position = more["Position"] as JObject ?? new JObject { ["X"] = 0, ["Y"] = 0 };
                    position[change.AnnProperty] = (int)value;
                    more["Position"] = position;
                    break;
                case "Text":
                    more["Text"] = (string)value ?? "";
                    if (annotation.Type == AnnotationType.Note)
                        annotation.History.Add(new StickyNoteHistoryEntry { User = user.Name, Date = DateTime.UtcNow, Text = (string)value ?? "" });
                    break;
                case "StampID":
                    var stamp = Stamps(state).FirstOrDefault(s => s.Id.ToString() == (string)value) ?? throw new ServerException("The stamp " + value + " was not found. [9001]", 9001);
                    more["StampID"] = stamp.Id.ToString();
                    more["StampName"] = stamp.Name;
                    more["IsPersonal"] = stamp.Personal;
                    more["IsCommon"] = !stamp.Personal;
                    user.RecentStamps.RemoveAll(r => r.StampId == stamp.Id);
                    user.RecentStamps.Insert(0, (stamp.Id, (int?)more["Color"] ?? 0));
                    break;
                case "Rotation":
                case "Opacity":
                case "Thickness":
                case "LineStyle":
                case "Direction":
                    more[change.AnnProperty] = (int)value;
                    break;
                case "Position":
                    more["Rectangle"] = Rectangle(value);
                    break;
                case "SetPoints":
                    // "X,Y;X,Y;…", a stroke break written as "0;" (kept as a null point).
                    var points = ((string)value ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(','));
                    more["Points"] = new JArray(points.Select(xy => xy.Length == 2 ? new JObject { ["X"] = int.Parse(xy[0]), ["Y"] = int.Parse(xy[1]) } : (JToken)JValue.CreateNull()));
                    break;
                case "AddRectangle":
                    var rectangles = more["Rectangles"] as JArray ?? new JArray();
                    rectangles.Add(Rectangle(value));
                    more["Rectangles"] = rectangles;
                    more["hasRectangles"] = true;
                    break;
                case "EditRectangle":
                    // "index;top;bottom;left;right" (1-based index).
                    var parts = ((string)value ?? "").Split(';');
                    var list = more["Rectangles"] as JArray ?? new JArray();
                    if (parts.Length == 5 && int.TryParse(parts[0], out var index) && index >= 1 && index <= list.Count)
                        list[index - 1] = Rectangle(string.Join(";", parts.Skip(1)));
                    break;
                case "Translate":
                    // "dx;dy": the annotation moved by that much.
                    var offset = ((string)value ?? "").Split(';').Select(int.Parse).ToArray();
                    foreach (var point in (more["Points"] as JArray ?? new JArray()).OfType<JObject>())
                    {
                        point["X"] = (int)point["X"] + offset[0];
                        point["Y"] = (int)point["Y"] + offset[1];
                    }
                    foreach (var rect in (more["Rectangles"] as JArray ?? new JArray()).OfType<JObject>().Concat(more["Rectangle"] is JObject one ? new[] { one } : new JObject[0]))
                    {
                        rect["Left"] = (int)rect["Left"] + offset[0];
                        rect["Right"] = (int)rect["Right"] + offset[0];
                        rect["Top"] = (int)rect["Top"] + offset[1];
                        rect["Bottom"] = (int)rect["Bottom"] + offset[1];
                    }
                    break;
                case "TextSection":
                    var section = ((string)value ?? "").Split(';');
                    more["textStartPos"] = int.Parse(section[0]);
                    more["textEndPos"] = int.Parse(section[1]);
                    more["hasTextPos"] = true;
                    break;
                default:
                    more[change.AnnProperty] = value.DeepClone();
                    break;
            }
        }

        /// <summary>A rectangle from {Left,Top,Right,Bottom} or from "top;bottom;left;right".</summary>
        private static JObject Rectangle(JToken value)
        {
            if (value is JObject rect)
                return new JObject { ["Left"] = (int)rect["Left"], ["Top"] = (int)rect["Top"], ["Right"] = (int)rect["Right"], ["Bottom"] = (int)rect["Bottom"] };
            var n = ((string)value ?? "").Split(';').Select(int.Parse).ToArray();
            return new JObject { ["Top"] = n[0], ["Bottom"] = n[1], ["Left"] = n[2], ["Right"] = n[3] };
        }

        private static JObject NewMoreInfo(AnnotationType type)
        {
            switch (type)
            {
                case AnnotationType.Note:
                    return new JObject { ["Text"] = "", ["Color"] = 0, ["Position"] = new JObject { ["X"] = 0, ["Y"] = 0 } };
                case AnnotationType.Stamp:
                    return new JObject { ["StampID"] = "", ["StampName"] = "", ["Rotation"] = 0, ["Opacity"] = 100, ["Color"] = 0, ["IsPersonal"] = false, ["IsCommon"] = true };
                case AnnotationType.Highlight:
                case AnnotationType.Redaction:
                case AnnotationType.Strikeout:
                case AnnotationType.Underline:
                    return new JObject { ["Color"] = 0, ["Rectangles"] = new JArray(), ["hasRectangles"] = false, ["hasTextPos"] = false, ["textStartPos"] = 0, ["textEndPos"] = 0 };
                case AnnotationType.FreeHand:
                case AnnotationType.Polyline:
                    return new JObject { ["Color"] = 0, ["Thickness"] = 1, ["Opacity"] = 100, ["Points"] = new JArray() };
                default:
                    return new JObject();
            }
        }
    }
}
