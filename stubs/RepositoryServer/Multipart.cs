// Part of the repository server stand-in: reads a multipart/form-data body.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RepositoryServer
{
    public static class Multipart
    {
        public static void Read(byte[] body, string boundary, Dictionary<string, string> fields, List<PostedFile> files)
        {
            var delimiter = Encoding.ASCII.GetBytes("--" + boundary);
            int position = IndexOf(body, delimiter, 0);
            while (position >= 0)
            {
                int start = position + delimiter.Length;
                if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-')
                    return;
                start += 2; // CRLF
                int next = IndexOf(body, delimiter, start);
                if (next < 0)
                    return;
                int headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                if (headerEnd < 0 || headerEnd > next)
                    return;
                var headers = Encoding.UTF8.GetString(body, start, headerEnd - start).Split("\r\n");
                int dataStart = headerEnd + 4;
                int dataEnd = next - 2; // CRLF before the delimiter
                var data = new byte[Math.Max(0, dataEnd - dataStart)];
                Array.Copy(body, dataStart, data, 0, data.Length);
                var disposition = headers.FirstOrDefault(h => h.StartsWith("Content-Disposition", StringComparison.OrdinalIgnoreCase)) ?? "";
                var name = Parameter(disposition, "name");
                var fileName = Parameter(disposition, "filename");
                var contentType = headers.FirstOrDefault(h => h.StartsWith("Content-Type", StringComparison.OrdinalIgnoreCase))?.Split(':', 2)[1].Trim();
                if (fileName != null)
                    files.Add(new PostedFile { FieldName = name, FileName = fileName, ContentType = contentType, Data = data });
                else if (name != null)
                    fields[name] = Encoding.UTF8.GetString(data);
                position = next;
            }
        }

        private static string Parameter(string header, string name)
        {
            foreach (var part in header.Split(';').Select(p => p.Trim()))
            {
                if (part.StartsWith(name + "=", StringComparison.OrdinalIgnoreCase))
                    return part.Substring(name.Length + 1).Trim('"');
            }
            return null;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                    j++;
                if (j == pattern.Length)
                    return i;
            }
            return -1;
        }
    }
}
