// Part of the repository server stand-in: fills a repository from a folder (--content).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SkiaSharp;

namespace RepositoryServer
{
    /// <summary>
    /// Each subfolder becomes a folder, each image file a one-page image document (its page text
    /// the text file of its name and ".txt", scan.png.txt for scan.png), each other file a
    /// document with that file as its electronic file.
    /// </summary>
    public static class ContentLoader
    {
        private static readonly Dictionary<string, string> MimeTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            [".pdf"] = "application/pdf",
            [".txt"] = "text/plain",
            [".rtf"] = "application/rtf",
            [".doc"] = "application/msword",
            [".docx"] = "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
            [".xlsx"] = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
            [".zip"] = "application/zip",
            [".m4a"] = "audio/mp4",
            [".mp3"] = "audio/mpeg",
            [".3gp"] = "audio/3gpp",
            [".jpg"] = "image/jpeg",
            [".jpeg"] = "image/jpeg",
            [".png"] = "image/png",
            [".gif"] = "image/gif",
            [".bmp"] = "image/bmp",
            [".tif"] = "image/tiff",
            [".tiff"] = "image/tiff",
        };

        public static void Load(ServerState state, Repository repository, string folder)
        {
            AddFolder(repository, repository.Root, folder);
        }

        private static void AddFolder(Repository repository, Entry parent, string folder)
        {
            foreach (var directory in Directory.GetDirectories(folder).OrderBy(d => d, StringComparer.Ordinal))
            {
                var entry = repository.Add(new Entry { Name = Path.GetFileName(directory), Kind = EntryKind.Folder, ParentId = parent.Id });
                AddFolder(repository, entry, directory);
            }
            foreach (var file in Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal))
            {
                if (IsPageText(file))
                    continue;
                var bytes = File.ReadAllBytes(file);
                var document = new Entry { Name = Path.GetFileNameWithoutExtension(file), Kind = EntryKind.Document, ParentId = parent.Id };
                var page = Images.PageOf(bytes);
                if (page != null)
                {
                    if (File.Exists(file + ".txt"))
                        page.Text = File.ReadAllText(file + ".txt");
                    document.Pages.Add(page);
                }
                else
                {
                    document.Edoc = bytes;
                    document.Extension = Path.GetExtension(file).TrimStart('.');
                    document.EdocMimeType = MimeType(file);
                }
                repository.Add(document);
            }
        }

        /// <summary>Whether the file is an image file's page text (scan.png.txt beside scan.png).</summary>
        private static bool IsPageText(string file)
        {
            var image = file.Substring(0, file.Length - Path.GetExtension(file).Length);
            return Path.GetExtension(file) == ".txt" && File.Exists(image) && Images.PageOf(File.ReadAllBytes(image)) != null;
        }

        /// <summary>The MIME type of a file name by its extension.</summary>
        public static string MimeType(string fileName)
        {
            return MimeTypes.TryGetValue(Path.GetExtension(fileName ?? ""), out var type) ? type : "application/octet-stream";
        }
    }

    /// <summary>Reads images with SkiaSharp.</summary>
    public static class Images
    {
        /// <summary>A page holding the image, sized from it; null when the bytes are no image.</summary>
        public static Page PageOf(byte[] bytes)
        {
            using (var codec = SKCodec.Create(new MemoryStream(bytes)))
            {
                if (codec == null)
                    return null;
                var type = codec.EncodedFormat switch
                {
                    SKEncodedImageFormat.Png => "image/png",
                    SKEncodedImageFormat.Gif => "image/gif",
                    SKEncodedImageFormat.Bmp => "image/bmp",
                    SKEncodedImageFormat.Webp => "image/webp",
                    _ => "image/jpeg",
                };
                return new Page { Image = bytes, ImageType = type, Width = codec.Info.Width, Height = codec.Info.Height };
            }
        }
    }
}
