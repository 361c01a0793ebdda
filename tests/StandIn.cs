using System;
using System.IO;
using MiteTec.Business.Client;
using PathConnectStandIn;
using Settings = MiteTec.Business.Client.Properties.Settings;

namespace MiteTec.Tests
{
    /// <summary>
    /// The PathConnect stand-in started in-process on free ports with a test's own data, and 004's
    /// settings pointed at it (a test DLL's config file is not read under mono). Every test that
    /// goes through the web service starts it this way.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        public StandIn(StandInData data)
        {
            var loginPort = StandInServer.FreePort();
            var servicePort = StandInServer.FreePort();
            while (servicePort == loginPort)
            {
                servicePort = StandInServer.FreePort();
            }
            Server = new StandInServer(data, loginPort, servicePort);
            Server.Start();
            Settings.Default["SiteMinderLogonURL"] = Server.SignInUrl;
            Settings.Default["PathConnectWebServiceURL"] = Server.ServiceUrl;
        }

        public StandInServer Server { get; private set; }

        public StandInData Data { get { return Server.Data; } }

        /// <summary>
        /// The stand-in's sample data (stubs/PathConnectStandIn/SampleData.xml, copied beside the tests).
        /// </summary>
        public static StandInData SampleData()
        {
            return StandInData.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleData.xml"));
        }

        /// <summary>
        /// Signs in through UserAccess as the Report Auto Print service does.
        /// </summary>
        public bool SignIn(string user, string password)
        {
            UserAccess.SiteMinderAuthenticationHelper = new SilentSiteMinderAuthenticationHelper(user, password);
            return UserAccess.CurrentUser.AuthenticateUser();
        }

        /// <summary>
        /// Signs in and makes the account (or PSC code) the current location.
        /// </summary>
        public UserAccess SignInAt(string user, string password, string location)
        {
            if (!SignIn(user, password))
            {
                throw new InvalidOperationException("Sign-in failed for " + user);
            }
            var access = UserAccess.CurrentUser;
            access.SetCurrentLocation(access.GetUserLocations().Find(l => l is MiteTec.Model.ClientAccount
                ? ((MiteTec.Model.ClientAccount)l).AccountNo == location : ((MiteTec.Model.Psc)l).PscCode == location));
            return access;
        }

        public void Dispose()
        {
            UserAccess.CurrentUser.Dispose();
            Server.Stop();
        }
    }
}
