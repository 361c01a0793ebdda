// Stand-in for the PathConnect web service and its SiteMinder sign-in page, which can't be had here.
// Usage: mono PathConnectStandIn.exe [data.xml] [loginPort] [servicePort]
// Defaults: SampleData.xml beside the exe, 8780, 8781 (the defaults of 004's settings).
// Runs until Enter or Ctrl-C; without a terminal to read (stdin redirected or at its end, or a
// background job: started with & or < /dev/null) it runs until killed.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace PathConnectStandIn
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var dataPath = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleData.xml");
            var loginPort = args.Length > 1 ? int.Parse(args[1]) : 8780;
            var servicePort = args.Length > 2 ? int.Parse(args[2]) : 8781;

            StandInData data;
            StandInServer server;
            try
            {
                data = StandInData.Load(dataPath);
                server = new StandInServer(data, loginPort, servicePort);
                server.Start();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Could not start the PathConnect stand-in: {0}: {1}", ex.GetType().Name, ex.Message);
                return 1;
            }
            Console.WriteLine("PathConnect stand-in, data from {0}: {1} users, {2} client accounts, {3} PSCs, {4} reports, {5} queued.",
                dataPath, data.Users.Count, data.ClientAccounts.Count, data.Pscs.Count, data.SearchResults.Count,
                data.ReportQueue.Count());
            Console.WriteLine("Sign-in page (SiteMinderLogonURL):     {0}", server.SignInUrl);
            Console.WriteLine("Web service (PathConnectWebServiceURL): {0}", server.ServiceUrl);

            if (CanReadTerminal())
            {
                Console.WriteLine("Press Enter to stop.");
                if (Console.ReadLine() != null)
                {
                    server.Stop();
                    return 0;
                }
            }
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        /// <summary>
        /// True when stdin is a terminal this process may read: not redirected, and the process is
        /// the terminal's foreground job (a background job that reads the terminal is stopped).
        /// </summary>
        private static bool CanReadTerminal()
        {
            if (Console.IsInputRedirected)
            {
                return false;
            }
            try
            {
                return tcgetpgrp(0) == getpgrp();
            }
            catch (Exception)
            {
                // No libc (Windows): the console can be read.
                return true;
            }
        }

        [DllImport("libc")]
        private static extern int tcgetpgrp(int fd);

        [DllImport("libc")]
        private static extern int getpgrp();
    }
}
