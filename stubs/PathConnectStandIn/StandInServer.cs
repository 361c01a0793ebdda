// Stand-in for the PathConnect web service and its SiteMinder sign-in page, which can't be had here.
// This file: starts and stops both, on 127.0.0.1, over one set of data and sessions. Program.Main
// and the tests start it the same way.
using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using MiteTec.Business.Service.Contracts;

namespace PathConnectStandIn
{
    /// <summary>
    /// The sign-in page at http://127.0.0.1:loginPort/siteminder/login.fcc and the web service at
    /// http://127.0.0.1:servicePort/PathConnectWebService.svc.
    /// </summary>
    public class StandInServer : IDisposable
    {
        private readonly SignInPage _signInPage;
        private readonly ServiceHost _host;

        public StandInServer(StandInData data, int loginPort, int servicePort)
        {
            Data = data;
            Sessions = new Sessions();
            _signInPage = new SignInPage(data, Sessions, loginPort);
            ServiceUrl = string.Format("http://127.0.0.1:{0}/PathConnectWebService.svc", servicePort);

            // Large messages and arrays: reports carry their PDFs.
            var binding = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue };
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            binding.ReaderQuotas.MaxBytesPerRead = int.MaxValue;
            _host = new ServiceHost(new PathConnectWebService(data, Sessions));
            var endpoint = _host.AddServiceEndpoint(typeof(IPathConnectWebService), binding, ServiceUrl);
            endpoint.EndpointBehaviors.Add(new SessionRenewalBehavior(Sessions));
        }

        /// <summary>
        /// The data served; calls change it in memory.
        /// </summary>
        public StandInData Data { get; private set; }

        public Sessions Sessions { get; private set; }

        /// <summary>
        /// The value for 004's SiteMinderLogonURL setting.
        /// </summary>
        public string SignInUrl { get { return _signInPage.Url; } }

        /// <summary>
        /// The value for 004's PathConnectWebServiceURL setting.
        /// </summary>
        public string ServiceUrl { get; private set; }

        public void Start()
        {
            _signInPage.Start();
            _host.Open();
        }

        public void Stop()
        {
            _signInPage.Stop();
            try
            {
                _host.Close();
            }
            catch (Exception)
            {
                _host.Abort();
            }
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// A TCP port on 127.0.0.1 that is free now.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
