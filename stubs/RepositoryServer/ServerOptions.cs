// Part of the repository server stand-in: its command line.
using System;
using System.Collections.Generic;

namespace RepositoryServer
{
    /// <summary>What the server is started with.</summary>
    public class ServerOptions
    {
        /// <summary>The port to listen on; 0 takes a free one.</summary>
        public int Port { get; set; }
        /// <summary>The accounts, user name → password.</summary>
        public Dictionary<string, string> Users { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>The repositories, the first one the default.</summary>
        public List<string> Repositories { get; } = new List<string>();
        /// <summary>A folder whose files fill the first repository at start; null for none.</summary>
        public string Content { get; set; }
        /// <summary>A JSON file of templates, tags, link types, reasons, teams and processes; null for none.</summary>
        public string Definitions { get; set; }
        /// <summary>Whether the repository list offers the forms server on this listener (--forms).</summary>
        public bool Forms { get; set; }
        /// <summary>The version the forms server reports (--forms-version); 11.0 without it.</summary>
        public string FormsVersion { get; set; } = "11.0";
        /// <summary>The users whose sign-in turns app logging on (--app-logging, repeatable).</summary>
        public HashSet<string> AppLogging { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>Whether the cloud's file-sharing feature flag is on (--file-sharing on|off); on without it.</summary>
        public bool FileSharing { get; set; } = true;
        /// <summary>The Google API key the sign-in gives the app (--maps-key), which the geocoding stand-in takes; null for none.</summary>
        public string MapsKey { get; set; }

        public static ServerOptions Parse(string[] args)
        {
            var options = new ServerOptions();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--forms")
                {
                    options.Forms = true;
                    continue;
                }
                string value = i + 1 < args.Length ? args[i + 1] : throw new ArgumentException(args[i] + " needs a value");
                switch (args[i])
                {
                    case "--port":
                        options.Port = int.Parse(value);
                        break;
                    case "--user":
                        int colon = value.IndexOf(':');
                        if (colon <= 0)
                            throw new ArgumentException("--user takes NAME:PASSWORD");
                        options.Users[value.Substring(0, colon)] = value.Substring(colon + 1);
                        break;
                    case "--repository":
                        options.Repositories.Add(value);
                        break;
                    case "--content":
                        options.Content = value;
                        break;
                    case "--definitions":
                        options.Definitions = value;
                        break;
                    case "--app-logging":
                        options.AppLogging.Add(value);
                        break;
                    case "--forms-version":
                        options.FormsVersion = Version.TryParse(value, out _) ? value : throw new ArgumentException("--forms-version takes a version such as 10.2");
                        break;
                    case "--file-sharing":
                        options.FileSharing = value == "on" || (value == "off" ? false : throw new ArgumentException("--file-sharing takes on or off"));
                        break;
                    case "--maps-key":
                        options.MapsKey = value;
                        break;
                    default:
                        throw new ArgumentException("unknown option " + args[i]);
                }
                i++;
            }
            if (options.Users.Count == 0 || options.Repositories.Count == 0)
                throw new ArgumentException("at least one --user and one --repository are needed");
            return options;
        }
    }
}
