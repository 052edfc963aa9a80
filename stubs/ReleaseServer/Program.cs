// Stand-in for the release server: starts it on the address given on the command line.
using System;
using System.IO;
using System.Threading;

namespace ReleaseServer
{
    public static class Program
    {
        /// <summary>
        /// Default address; the shipped settings.xml points its BaseUrl here.
        /// </summary>
        public const string DefaultPrefix = "http://127.0.0.1:5080/release/";

        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : DefaultPrefix;
            using (StandInServer server = new StandInServer(prefix, Path.Combine(AppContext.BaseDirectory, "data")))
            {
                server.Start();
                Console.WriteLine("Release server stand-in listening on {0} (Ctrl+C stops it)", server.Prefix);
                ManualResetEventSlim stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.Wait();
            }
        }
    }
}
