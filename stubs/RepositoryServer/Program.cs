// Stands in for the document repository's mobile server (under /mobile/) and its forms server
// (under /Forms/), which are not to be had here: a console program on HttpListener with in-memory
// state, answering the calls the app's jobs send and doing their work on that state.
//
//   dotnet run --project stubs/RepositoryServer -- --port 8080 --user NAME:PASSWORD [--user …]
//       --repository NAME [--repository …] [--content DIR] [--definitions FILE] [--forms] [--forms-version V] [--app-logging USER] [--file-sharing on|off] [--maps-key KEY]
using System;
using System.Threading;

namespace RepositoryServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            ServerOptions options;
            try
            {
                options = ServerOptions.Parse(args);
            }
            catch (ArgumentException e)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine("usage: --port N --user NAME:PASSWORD [--user …] --repository NAME [--repository …] [--content DIR] [--definitions FILE] [--forms] [--forms-version V] [--app-logging USER] [--file-sharing on|off] [--maps-key KEY]");
                return 2;
            }
            using (var server = new Server(options, Console.Out))
            {
                server.Start();
                Console.WriteLine("Listening on " + server.BaseAddress + " (mobile server " + server.BaseAddress + "mobile, forms server " + server.BaseAddress + "Forms/)");
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.Wait();
            }
            return 0;
        }
    }
}
