// Stand-in for the PathConnect web service and its SiteMinder sign-in page, which can't be had here.
// Usage: mono PathConnectStandIn.exe [data.xml] [loginPort] [servicePort]
// Defaults: SampleData.xml beside the exe, 8780, 8781 (the defaults of 004's settings).
// Runs until it is stopped (Ctrl-C, or kill when started in the background).
using System;
using System.IO;
using System.Linq;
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

            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
