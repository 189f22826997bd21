// Part of the repository server stand-in: Document.ashx (document and page info, page text,
// rotating, deleting and moving pages, setting page text, words under a rectangle), the
// electronic file (GetEdocInfo, GetExportFileEdoc.aspx) and the lock and check-in of
// Entry.ashx.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Document;

namespace RepositoryServer
{
    public class DocumentArea : IArea
    {
        public void Register(Server server)
        {
            Entry.RowParts.Add((entry, row) => row["IsLocked"] = entry.LockedBy != null);

            server.Mobile("Document.ashx/GetDocumentInfo", call =>
            {
                var repository = call.Session.Repository;
                var entry = repository.Get(call.Arg<int>("docID"));
                return new GetDocumentInfoResponse
                {
                    ID = entry.Id,
                    Name = entry.Name,
                    Flags = (entry.Edoc != null ? 16 : 0) | (entry.IsFolder ? 256 : 0),
                    NumPages = entry.Pages.Count,
                    MimeType = entry.EdocMimeType ?? "",
                    WOPIToken = "",
                    Ancestors = new GetListingPageResponse { Rows = repository.Ancestors(entry).Select(a => a.ToRow()).ToList() },
                    Entry = new Dictionary<string, object>
                    {
                        ["ID"] = entry.Id,
                        ["HasImage"] = entry.Pages.Any(p => p.Image != null),
                        ["HasText"] = entry.Pages.Any(p => !string.IsNullOrEmpty(p.Text)),
                        ["HasEdoc"] = entry.Edoc != null,
                        ["Extension"] = entry.Extension ?? "",
                        ["PageCount"] = entry.Pages.Count,
                    },
                };
            });
            server.Mobile("Document.ashx/GetAllPagesInfo", call =>
            {
                var entry = Document(call, "docID");
                return entry.Pages.Select((page, i) => new PageInfo
                {
                    EntryId = entry.Id,
                    PageNumber = i + 1,
                    PageId = page.Id,
                    HasImage = page.Image != null,
                    HasText = !string.IsNullOrEmpty(page.Text),
                    HasThumbnail = page.Image != null,
                    HasWordLocations = !string.IsNullOrEmpty(page.Text),
                    ImageWidth = page.Width,
                    ImageHeight = page.Height,
                    ImageXResolution = page.Resolution,
                    ImageYResolution = page.Resolution,
                    ImageRotationAngle = page.Rotation,
                    ImageDataSize = page.Image?.Length ?? 0,
                    TextDataSize = page.Text?.Length ?? 0,
                }).ToList();
            });
            server.Mobile("Document.ashx/GetPageText", call => PageOf(call, "docID", "pagenum").Text ?? "");
            server.Mobile("Document.ashx/GetPageTextwithOffset", call =>
            {
                var text = PageOf(call, "docID", "pagenum").Text ?? "";
                var terms = SearchWords(call.State, call.Arg<string>("searchID"));
                return new GetPageTextwithOffsetResponse
                {
                    Text = WebUtility.HtmlEncode(text),
                    Location = terms.Where(t => !string.IsNullOrWhiteSpace(t)).SelectMany(term => Occurrences(text, term))
                        .OrderBy(o => o.Offset).ToList(),
                };
            });
            server.Mobile("Document.ashx/RotatePage", call =>
            {
                var entry = Document(call, "docId");
                var page = PageAt(entry, call.Arg<int>("pageNum"));
                page.Rotation = ((page.Rotation + call.Arg<int>("amount", 90)) % 360 + 360) % 360;
                entry.Modified = DateTime.UtcNow;
                bool turned = page.Rotation % 180 != 0;
                return new RotatePageResponse { Width = turned ? page.Height : page.Width, Height = turned ? page.Width : page.Height, Rotation = page.Rotation };
            });
            server.Mobile("Document.ashx/DeletePages", call =>
            {
                var request = call.ArgsAs<DeletePagesRequest>();
                var entry = call.Session.Repository.Get(request.docId);
                var reasons = Reasons(call.State.Definitions["deleteReasons"]);
                if (reasons.Count > 0 && !reasons.Any(r => r.ReasonID == request.auditReasonID))
                    return new DeletePagesResponse { Success = false, Reasons = reasons };
                var pages = (request.pageNums ?? new List<int>()).Select(n => PageAt(entry, n)).ToList();
                foreach (var page in pages)
                {
                    entry.Pages.Remove(page);
                    entry.Annotations.RemoveAll(a => a.PageId == page.Id);
                }
                entry.Modified = DateTime.UtcNow;
                return new DeletePagesResponse { Success = true, Reasons = new List<AuditReason>() };
            });
            server.Mobile("Document.ashx/MovePagesWithinDocument", call =>
            {
                var request = call.ArgsAs<MovePagesWithinDocumentRequest>();
                var entry = call.Session.Repository.Get(request.docId);
                var pages = (request.pageNums ?? new List<int>()).Select(n => PageAt(entry, n)).ToList();
                // destPageNum names the page the moved pages go before, in the old numbering
                // (one past the last page puts them at the end).
                var before = request.destPageNum >= 1 && request.destPageNum <= entry.Pages.Count ? entry.Pages[request.destPageNum - 1] : null;
                while (before != null && pages.Contains(before))
                {
                    int next = entry.Pages.IndexOf(before) + 1;
                    before = next < entry.Pages.Count ? entry.Pages[next] : null;
                }
                foreach (var page in pages)
                    entry.Pages.Remove(page);
                entry.Pages.InsertRange(before == null ? entry.Pages.Count : entry.Pages.IndexOf(before), pages);
                entry.Modified = DateTime.UtcNow;
                return new MovePagesWithinDocumentResponse { Success = true };
            });
            server.Mobile("Document.ashx/SetTextByDocIdAndPageId", call =>
            {
                var entry = Document(call, "docID");
                var pageId = call.Arg<string>("strPageId");
                var page = entry.Pages.FirstOrDefault(p => p.Id.ToString() == pageId) ?? PageAt(entry, call.Arg<int>("pagenum"));
                page.Text = call.Arg<string>("newText") ?? "";
                entry.Modified = DateTime.UtcNow;
                return true;
            });
            server.Mobile("Document.ashx/GetCoveredWordsByStartEnd", call =>
            {
                var page = PageOf(call, "docID", "pagenum");
                var layout = new TextLayout(page);
                return layout.Boxes(call.Arg<int>("startPos"), call.Arg<int>("endPos"));
            });
            server.Mobile("Document.ashx/GetStartEndPosList", call =>
            {
                var requests = call.Arg<List<AnnotationRequest>>("annotationrequests", new List<AnnotationRequest>());
                return requests.Select(r =>
                {
                    var page = PageAt(call.Session.Repository.Get(r.docID), r.pagenum);
                    var rectangle = new RectangleInfo(r.left, r.top, r.right, r.bottom);
                    var covered = new TextLayout(page).Covered(rectangle);
                    return covered == null
                        ? new BlockAnnotationInfo { hasTextPos = false, hasRectangles = true, Rectangles = new[] { rectangle } }
                        : new BlockAnnotationInfo { hasTextPos = true, hasRectangles = true, textStartPos = covered.Item1, textEndPos = covered.Item2, Rectangles = new TextLayout(page).Boxes(covered.Item1, covered.Item2) };
                }).ToList();
            });

            server.Mobile("Document.ashx/GetEdocInfo", call =>
            {
                var entry = call.Session.Repository.Get(call.Arg<int>("entryId"));
                return new GetEdocInfoResponse
                {
                    size = entry.Edoc?.Length ?? 0,
                    Name = entry.Name + (string.IsNullOrEmpty(entry.Extension) ? "" : "." + entry.Extension),
                    reasons = Reasons(call.State.Definitions["exportReasons"]).ToDictionary(r => r.ReasonText, r => (object)r.ReasonID),
                };
            });
            server.MobilePage("GetExportFileEdoc.aspx", call =>
            {
                var entry = call.Session.Repository.Get(int.TryParse(call.Query("id"), out var id) ? id : 0);
                if (entry.Edoc == null)
                    throw new ServerException("The document has no electronic file. [9001]", 9001);
                call.ReplyBytes(entry.Edoc, entry.EdocMimeType ?? "application/octet-stream", entry.Name + (string.IsNullOrEmpty(entry.Extension) ? "" : "." + entry.Extension));
            });

            server.Mobile("Entry.ashx/LockEntry", call =>
            {
                var entry = call.Session.Repository.Get(call.Arg<int>("entryID"));
                if (entry.LockedBy != null && entry.LockedBy != call.Session.User.Name)
                    return false;
                entry.LockedBy = call.Session.User.Name;
                return true;
            });
            server.Mobile("Entry.ashx/UnlockEntry", call =>
            {
                var entry = call.Session.Repository.Get(call.Arg<int>("entryID"));
                if (entry.LockedBy != null && entry.LockedBy != call.Session.User.Name)
                    return false;
                entry.LockedBy = null;
                return true;
            });
            server.Mobile("Entry.ashx/CheckinEntry", call =>
            {
                var entry = call.Session.Repository.Get(call.Arg<int>("entryID"));
                var token = call.Arg<string>("uploadToken");
                if (!string.IsNullOrEmpty(token))
                {
                    var file = UploadArea.Find(call.State, token);
                    entry.Edoc = file.Data;
                    var extension = System.IO.Path.GetExtension(file.FileName ?? "").TrimStart('.');
                    if (extension.Length > 0)
                        entry.Extension = extension;
                    entry.EdocMimeType = ContentLoader.MimeType("x." + entry.Extension);
                    entry.EdocModified = entry.Modified = DateTime.UtcNow;
                    CheckedIn?.Invoke(entry, call.Session.User, call.Arg<string>("comment") ?? "");
                }
                entry.LockedBy = null;
                return true;
            });
        }

        /// <summary>
        /// The words of a search's text criteria (BasicString, quotes and wildcards dropped), for
        /// the hits of GetPageTextwithOffset; none for an unknown search.
        /// </summary>
        private static IEnumerable<string> SearchWords(ServerState state, string searchId)
        {
            if (searchId == null || !state.Searches.TryGetValue(searchId, out var search))
                return new string[0];
            return search.Attributes.Where(a => a.TryGetValue("ID", out var id) && id == "Basic" && a.ContainsKey("BasicString"))
                .SelectMany(a => a["BasicString"].Replace("\"", " ").Replace("*", " ").Replace("?", " ").Split(' ', StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// Told of each check-in that replaced an entry's electronic file (the entry area keeps
        /// versions).
        /// </summary>
        public static Action<Entry, User, string> CheckedIn;

        /// <summary>The document an argument names.</summary>
        public static Entry Document(Call call, string idName)
        {
            var entry = call.Session.Repository.Get(call.Arg<int>(idName));
            return entry.IsDocument ? entry : throw new ServerException("The entry is not a document. [9001]", 9001);
        }

        /// <summary>The page a document argument and a 1-based page-number argument name.</summary>
        public static Page PageOf(Call call, string idName, string pageName)
        {
            return PageAt(Document(call, idName), call.Arg<int>(pageName));
        }

        /// <summary>The page by its 1-based number, or an error.</summary>
        public static Page PageAt(Entry entry, int pageNum)
        {
            return pageNum >= 1 && pageNum <= entry.Pages.Count ? entry.Pages[pageNum - 1] : throw new ServerException("The page " + pageNum + " does not exist. [9034]", 9034);
        }

        /// <summary>
        /// A reasons section of the definitions: strings (ids 1, 2, …) or objects {id, text}.
        /// </summary>
        public static List<AuditReason> Reasons(JToken section)
        {
            return (section as JArray ?? new JArray()).Select((item, i) => item.Type == JTokenType.Object
                ? new AuditReason { ReasonID = (int?)item["id"] ?? i + 1, ReasonText = (string)item["text"] ?? (string)item["name"] ?? "" }
                : new AuditReason { ReasonID = i + 1, ReasonText = (string)item }).ToList();
        }

        private static IEnumerable<SearchResultOffset> Occurrences(string text, string term)
        {
            for (int at = text.IndexOf(term, StringComparison.OrdinalIgnoreCase); at >= 0; at = text.IndexOf(term, at + term.Length, StringComparison.OrdinalIgnoreCase))
                yield return new SearchResultOffset { Offset = at, Length = term.Length };
        }
    }

    /// <summary>
    /// Where the characters of a page's text lie on the page: lines of equal height, characters
    /// of equal width, as wide as the page's widest line (at least 60 characters).
    /// </summary>
    public class TextLayout
    {
        private readonly string _text;
        private readonly int _charWidth;
        private readonly int _lineHeight;
        private readonly List<(int Start, int Line, int Column)> _chars = new List<(int, int, int)>();

        public TextLayout(Page page)
        {
            _text = page.Text ?? "";
            var lines = _text.Split('\n');
            _charWidth = Math.Max(1, Math.Max(page.Width, 60) / Math.Max(60, lines.Max(l => l.Length)));
            _lineHeight = _charWidth * 2;
            int line = 0, column = 0;
            for (int i = 0; i < _text.Length; i++)
            {
                _chars.Add((i, line, column));
                if (_text[i] == '\n')
                {
                    line++;
                    column = 0;
                }
                else
                {
                    column++;
                }
            }
        }

        private RectangleInfo Box(int index)
        {
            var c = _chars[index];
            return new RectangleInfo(c.Column * _charWidth, c.Line * _lineHeight, (c.Column + 1) * _charWidth, (c.Line + 1) * _lineHeight);
        }

        /// <summary>
        /// The boxes of the words holding the characters start…end (inclusive), one box a word;
        /// null when the range holds no character.
        /// </summary>
        public RectangleInfo[] Boxes(int start, int end)
        {
            start = Math.Max(0, start);
            end = Math.Min(_text.Length - 1, end);
            if (start > end)
                return null;
            var boxes = new List<RectangleInfo>();
            for (int i = start; i <= end; i++)
            {
                if (char.IsWhiteSpace(_text[i]))
                    continue;
                var box = Box(i);
                var last = boxes.LastOrDefault();
                if (last != null && i > start && !char.IsWhiteSpace(_text[i - 1]) && last.Top == box.Top)
                    last.Right = box.Right;
                else
                    boxes.Add(box);
            }
            return boxes.Count > 0 ? boxes.ToArray() : null;
        }

        /// <summary>The first and last characters whose boxes meet the rectangle; null for none.</summary>
        public Tuple<int, int> Covered(RectangleInfo rectangle)
        {
            var hits = Enumerable.Range(0, _text.Length).Where(i => !char.IsWhiteSpace(_text[i]))
                .Where(i => { var b = Box(i); return b.Left < rectangle.Right && b.Right > rectangle.Left && b.Top < rectangle.Bottom && b.Bottom > rectangle.Top; })
                .ToList();
            return hits.Count == 0 ? null : Tuple.Create(hits.First(), hits.Last());
        }
    }
}
