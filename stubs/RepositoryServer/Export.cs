// Part of the repository server stand-in: exports. Print.ashx and GetExportFilePrint.aspx give a
// document's pages as one PDF or TIFF file (rendered from the page images, with the watermark of
// the print started, none without one: an offline copy's pages) or as text;
// Document.ashx/ExportBriefCase packs entries' files into a zip through a task token, fetched from
// ExportBriefcase.ashx; export reasons ("exportReasons" of the --definitions file) are reported
// and kept in an audit log.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Entry.Export;
using Obnevio.Mobile.Core.Network.Print;
using SkiaSharp;

namespace RepositoryServer
{
    /// <summary>An export the server noted: who, what, and the reason given.</summary>
    public class AuditRecord
    {
        public string User;
        public int EntryId;
        public string Event;
        public int ReasonId;
        public string Comment;
        public DateTime Time = DateTime.UtcNow;
    }

    public partial class ServerState
    {
        /// <summary>Briefcases made by ExportBriefCase, by file token.</summary>
        public Dictionary<string, (string Name, byte[] Data)> Briefcases { get; } = new Dictionary<string, (string, byte[])>();
        public List<AuditRecord> AuditLog { get; } = new List<AuditRecord>();

        /// <summary>"exportReasons": ["text", …] (ids 1, 2, …) or [{"id", "text"}].</summary>
        public List<AuditReason> ExportReasons => (Definitions["exportReasons"] as JArray ?? new JArray()).Select((item, i) => item.Type == JTokenType.Object
            ? new AuditReason { ReasonID = (int?)item["id"] ?? i + 1, ReasonText = (string)item["text"] ?? (string)item["name"] ?? "" }
            : new AuditReason { ReasonID = i + 1, ReasonText = (string)item }).ToList();
    }

    public partial class Session
    {
        /// <summary>The watermark of the print started for each document (StartPrint), until EndPrint.</summary>
        public Dictionary<int, string> Prints { get; } = new Dictionary<int, string>();
    }

    public class ExportArea : IArea
    {
        public void Register(Server server)
        {
            server.Mobile("Print.ashx/GetPrintInfo", call =>
            {
                var entry = Document(call, call.Arg<int>("entryId"));
                var reasons = call.State.ExportReasons.ToDictionary(r => r.ReasonText, r => r.ReasonID);
                return new GetPrintInfoResponse
                {
                    Pages = entry.Pages.SelectMany((p, i) => new object[] { FirstLine(p.Text), (i + 1).ToString() }).ToList(),
                    Watermarks = (call.State.Definitions["watermarks"] as JArray)?.ToObject<List<string>>() ?? new List<string>(),
                    MaxPageSize = 0,
                    Reasons = reasons,
                    ExportAuditReasons = reasons,
                };
            });
            server.Mobile("Print.ashx/StartPrint", call =>
            {
                var request = call.ArgsAs<StartPrintRequest>();
                Document(call, request.entryId);
                call.Session.Prints[request.entryId] = request.watermarks?.FirstOrDefault() ?? "";
                return new StartPrintResponse { Success = true };
            });
            server.Mobile("Print.ashx/EndPrint", call =>
            {
                var request = call.ArgsAs<EndPrintRequest>();
                bool started = call.Session.Prints.Remove(request.entryId);
                if (started && request.auditReasonId > 0)
                    Audit(call, request.entryId, request.isExportReason ? "Export" : "Print", request.auditReasonId, request.auditComment);
                return new EndPrintResponse { Success = started };
            });
            server.MobilePage("GetExportFilePrint.aspx", call =>
            {
                var entry = Document(call, int.TryParse(call.Query("docId"), out var id) ? id : 0);
                call.Session.Prints.TryGetValue(entry.Id, out var watermark);
                var pages = entry.Pages.ToList();
                if (call.Query("pageId") != null)
                    pages = pages.Where(p => p.Id.ToString() == call.Query("pageId")).ToList();
                if (pages.Count == 0)
                    throw new ServerException("The document has no pages to export. [9071]", 9071);
                int quality = int.TryParse(call.Query("compressionQuality"), out var q) ? Math.Clamp(q, 1, 100) : 100;
                int type = int.TryParse(call.Query("type"), out var t) ? t : (int)Obnevio.Mobile.Core.Operation.PrintType.PDF;
                switch ((Obnevio.Mobile.Core.Operation.PrintType)type)
                {
                    case Obnevio.Mobile.Core.Operation.PrintType.PDF:
                        call.ReplyBytes(Pdf(pages, watermark, quality), "application/pdf", entry.Name + ".pdf");
                        break;
                    case Obnevio.Mobile.Core.Operation.PrintType.TIFF:
                        call.ReplyBytes(Tiff(pages, watermark), "image/tiff", entry.Name + ".tif");
                        break;
                    case Obnevio.Mobile.Core.Operation.PrintType.Text:
                        call.ReplyBytes(Encoding.UTF8.GetBytes(string.Join("\f", pages.Select(p => p.Text ?? ""))), "text/plain; charset=utf-8", entry.Name + ".txt");
                        break;
                    default:
                        throw new ServerException("Unknown export type " + type + ". [9072]", 9072);
                }
            });
            server.Mobile("Document.ashx/ReportExportReason", call =>
            {
                var entry = call.Session.Repository.Get(call.Arg<int>("docId"));
                Audit(call, entry.Id, "Export", call.Arg<int>("reasonId"), call.Arg<string>("comment"));
                return true;
            });
            server.Mobile("Entry.ashx/GetExportBriefcaseReasons", call => new GetExportBriefcaseReasonsResponse { Reasons = call.State.ExportReasons });
            server.Mobile("Document.ashx/ExportBriefCase", call =>
            {
                var request = call.ArgsAs<ExportBriefCaseParameters>();
                var repository = call.Session.Repository;
                var entries = (request.Ids ?? new List<int>()).Select(repository.Get).ToList();
                if (entries.Count == 0)
                    throw new ServerException("Nothing to export. [9073]", 9073);
                if (request.ApplyPassword)
                    throw new ServerException("Password-protected briefcases are not supported. [9074]", 9074);
                if (call.State.ExportReasons.Count > 0 && request.ExportReasonID > 0)
                    foreach (var entry in entries)
                        Audit(call, entry.Id, "Export", request.ExportReasonID, "");
                var name = string.IsNullOrWhiteSpace(request.Name) ? (entries.Count == 1 ? entries[0].Name : "Briefcase") : request.Name.Trim();
                var fileToken = ServerState.NewToken();
                call.State.Briefcases[fileToken] = (name + ".zip", Briefcase(repository, entries, request.RecurseFolders, request.PreserveStructure));
                var token = ServerState.NewToken();
                call.State.Tasks[token] = new ServerTask
                {
                    Token = token,
                    Progress = 100,
                    OperationType = "Export",
                    ExtraInfo = JsonConvert.SerializeObject(new ExportBriefCaseOperationStatusForStorageExtraInfo { filetoken = fileToken, Name = name + ".zip" }),
                };
                return token;
            });
            server.MobileRaw("ExportBriefcase.ashx", call =>
            {
                var token = call.Arg<string>("filetoken") ?? call.Query("filetoken");
                if (token == null || !call.State.Briefcases.TryGetValue(token, out var briefcase))
                    throw new ServerException("The briefcase was not found. [9075]", 9075);
                call.ReplyBytes(briefcase.Data, "application/zip", briefcase.Name);
            });
        }

        private static Entry Document(Call call, int id)
        {
            var entry = call.Session.Repository.Get(id);
            return entry.IsDocument ? entry : throw new ServerException("The entry is not a document. [9001]", 9001);
        }

        private static string FirstLine(string text)
        {
            var line = (text ?? "").Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0) ?? "";
            return line.Length > 40 ? line.Substring(0, 40) : line;
        }

        /// <summary>Notes an export with its reason; the reason must be one of the definitions when there are any.</summary>
        private static void Audit(Call call, int entryId, string what, int reasonId, string comment)
        {
            if (call.State.ExportReasons.Count > 0 && !call.State.ExportReasons.Any(r => r.ReasonID == reasonId))
                throw new ServerException("Unknown export reason " + reasonId + ". [9076]", 9076);
            call.State.AuditLog.Add(new AuditRecord { User = call.Session.User.Name, EntryId = entryId, Event = what, ReasonId = reasonId, Comment = comment ?? "" });
        }

        /// <summary>A page's image as a bitmap (a blank letter-size page with its text when it has none), with the watermark drawn across it.</summary>
        private static SKBitmap Render(Page page, string watermark)
        {
            SKBitmap bitmap = page.Image == null ? null : SKBitmap.Decode(page.Image);
            if (bitmap == null)
            {
                bitmap = new SKBitmap(816, 1056);
                using (var canvas = new SKCanvas(bitmap))
                using (var font = new SKFont(SKTypeface.Default, 14))
                using (var paint = new SKPaint { Color = SKColors.Black, IsAntialias = true })
                {
                    canvas.Clear(SKColors.White);
                    float y = 40;
                    foreach (var line in (page.Text ?? "").Split('\n'))
                    {
                        canvas.DrawText(line.TrimEnd('\r'), 40, y, font, paint);
                        y += 18;
                    }
                }
            }
            if (!string.IsNullOrEmpty(watermark))
            {
                using (var canvas = new SKCanvas(bitmap))
                using (var font = new SKFont(SKTypeface.Default, Math.Max(12, bitmap.Width / 12f)))
                using (var paint = new SKPaint { Color = new SKColor(128, 128, 128, 96), IsAntialias = true })
                {
                    canvas.Translate(bitmap.Width / 2f, bitmap.Height / 2f);
                    canvas.RotateDegrees(-45);
                    canvas.DrawText(watermark, 0, 0, SKTextAlign.Center, font, paint);
                }
            }
            return bitmap;
        }

        /// <summary>One PDF page a document page, sized by the image and its resolution.</summary>
        private static byte[] Pdf(List<Page> pages, string watermark, int quality)
        {
            using (var stream = new MemoryStream())
            {
                using (var document = SKDocument.CreatePdf(stream, new SKDocumentPdfMetadata { EncodingQuality = quality, RasterDpi = 150 }))
                {
                    foreach (var page in pages)
                    {
                        using (var bitmap = Render(page, watermark))
                        {
                            float scale = 72f / (page.Image == null ? 96 : Math.Max(1, page.Resolution));
                            var canvas = document.BeginPage(bitmap.Width * scale, bitmap.Height * scale);
                            canvas.Scale(scale);
                            canvas.DrawBitmap(bitmap, 0, 0);
                            document.EndPage();
                        }
                    }
                    document.Close();
                }
                return stream.ToArray();
            }
        }

        /// <summary>A multi-page baseline TIFF (uncompressed 8-bit RGB strips, little-endian).</summary>
        private static byte[] Tiff(List<Page> pages, string watermark)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(new byte[] { (byte)'I', (byte)'I', 42, 0 });
                long nextIfdPointer = stream.Position;
                writer.Write(0u);
                foreach (var page in pages)
                {
                    using (var bitmap = Render(page, watermark))
                    {
                        int width = bitmap.Width, height = bitmap.Height;
                        var pixels = new byte[width * height * 3];
                        for (int y = 0; y < height; y++)
                            for (int x = 0; x < width; x++)
                            {
                                var color = bitmap.GetPixel(x, y);
                                int at = (y * width + x) * 3;
                                pixels[at] = color.Red;
                                pixels[at + 1] = color.Green;
                                pixels[at + 2] = color.Blue;
                            }
                        long dataOffset = stream.Position;
                        writer.Write(pixels);
                        if (stream.Position % 2 == 1)
                            writer.Write((byte)0);
                        long bitsOffset = stream.Position;
                        writer.Write((ushort)8); writer.Write((ushort)8); writer.Write((ushort)8);
                        long resolutionOffset = stream.Position;
                        writer.Write((uint)Math.Max(1, page.Resolution)); writer.Write(1u);
                        long ifd = stream.Position;
                        stream.Position = nextIfdPointer;
                        writer.Write((uint)ifd);
                        stream.Position = ifd;
                        var tags = new List<(ushort Tag, ushort Type, uint Count, uint Value)>
                        {
                            (256, 4, 1, (uint)width),
                            (257, 4, 1, (uint)height),
                            (258, 3, 3, (uint)bitsOffset),
                            (259, 3, 1, 1),
                            (262, 3, 1, 2),
                            (273, 4, 1, (uint)dataOffset),
                            (277, 3, 1, 3),
                            (278, 4, 1, (uint)height),
                            (279, 4, 1, (uint)pixels.Length),
                            (282, 5, 1, (uint)resolutionOffset),
                            (283, 5, 1, (uint)resolutionOffset),
                            (296, 3, 1, 2),
                        };
                        writer.Write((ushort)tags.Count);
                        foreach (var tag in tags)
                        {
                            writer.Write(tag.Tag);
                            writer.Write(tag.Type);
                            writer.Write(tag.Count);
                            if (tag.Type == 3 && tag.Count == 1)
                            {
                                writer.Write((ushort)tag.Value);
                                writer.Write((ushort)0);
                            }
                            else
                            {
                                writer.Write(tag.Value);
                            }
                        }
                        nextIfdPointer = stream.Position;
                        writer.Write(0u);
                    }
                }
                writer.Flush();
                return stream.ToArray();
            }
        }

        /// <summary>
        /// A zip of the entries: a document's electronic file (or its page images), a folder's
        /// documents (its subfolders' too when recursing), under their folders' names when the
        /// structure is kept.
        /// </summary>
        private static byte[] Briefcase(Repository repository, List<Entry> entries, bool recurse, bool preserveStructure)
        {
            using (var stream = new MemoryStream())
            {
                using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                {
                    var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    void AddFile(string path, byte[] data)
                    {
                        var name = path;
                        for (int n = 2; !names.Add(name); n++)
                            name = Path.Combine(Path.GetDirectoryName(path) ?? "", Path.GetFileNameWithoutExtension(path) + " (" + n + ")" + Path.GetExtension(path)).Replace('\\', '/');
                        using (var part = zip.CreateEntry(name).Open())
                            part.Write(data, 0, data.Length);
                    }
                    void Add(Entry entry, string folder, bool top)
                    {
                        var prefix = folder.Length == 0 ? "" : folder + "/";
                        if (entry.IsFolder)
                        {
                            if (!top && !recurse)
                                return;
                            var inner = preserveStructure ? prefix + entry.Name : folder;
                            foreach (var child in repository.Children(entry.Id))
                                Add(child, inner, false);
                        }
                        else if (entry.IsDocument)
                        {
                            if (entry.Edoc != null)
                                AddFile(prefix + entry.Name + (string.IsNullOrEmpty(entry.Extension) ? "" : "." + entry.Extension), entry.Edoc);
                            for (int i = 0; i < entry.Pages.Count; i++)
                            {
                                var page = entry.Pages[i];
                                if (page.Image != null)
                                    AddFile(prefix + entry.Name + " page " + (i + 1) + "." + page.ImageType.Substring(page.ImageType.IndexOf('/') + 1).Replace("jpeg", "jpg"), page.Image);
                                if (!string.IsNullOrEmpty(page.Text))
                                    AddFile(prefix + entry.Name + " page " + (i + 1) + ".txt", Encoding.UTF8.GetBytes(page.Text));
                            }
                        }
                    }
                    foreach (var entry in entries)
                        Add(entry, "", true);
                }
                return stream.ToArray();
            }
        }
    }
}
