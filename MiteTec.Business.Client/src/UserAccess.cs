using System;
using System.Collections.Generic;
using System.ServiceModel;
using MiteTec.Business.Service.Contracts;
using MiteTec.Model;

namespace MiteTec.Business.Client
{
    /// <summary>
    /// The signed-in user: holds the session token, the web service proxy and the location the
    /// user works in. One instance is current at a time; Dispose ends it, and the next CurrentUser
    /// is a new, signed-out user.
    /// </summary>
    public class UserAccess : IDisposable
    {
        private static readonly object _lock = new object();
        private static UserAccess _currentUser;

        private ChannelFactory<IPathConnectWebService> _channelFactory;

        public static UserAccess CurrentUser
        {
            get
            {
                lock (_lock)
                {
                    if (_currentUser == null)
                    {
                        _currentUser = new UserAccess();
                    }
                    return _currentUser;
                }
            }
        }

        /// <summary>
        /// Supplies the session token at sign-in and again when a call must be retried.
        /// </summary>
        public static ISiteMinderAuthenticationHelper SiteMinderAuthenticationHelper { get; set; }

        public IPathConnectWebService PathConnectWebServiceProxy { get; private set; }

        /// <summary>
        /// The SMSESSION value sent with every call; a renewed value from a reply replaces it.
        /// </summary>
        public string SessionId { get; set; }

        public PathConnectUserInfo UserInfo { get; private set; }

        public bool InPscMode { get; private set; }

        public Psc CurrentPsc { get; private set; }

        public ClientAccount CurrentClient { get; private set; }

        /// <summary>
        /// Signs in through the authentication helper and opens the web service proxy. False when
        /// no session token comes back or the service knows no user for it.
        /// </summary>
        public bool AuthenticateUser()
        {
            SessionId = SiteMinderAuthenticationHelper.GetSessionToken();
            if (string.IsNullOrEmpty(SessionId))
            {
                return false;
            }

            CloseChannel();
            var binding = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue };
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            _channelFactory = new ChannelFactory<IPathConnectWebService>(binding, new EndpointAddress(Properties.Settings.Default.PathConnectWebServiceURL));
            _channelFactory.Endpoint.EndpointBehaviors.Add(new SiteMinderSessionInspectorBehavior());
            PathConnectWebServiceProxy = new SiteMinderPathConnectWebServiceWrapper(_channelFactory.CreateChannel());

            UserInfo = PathConnectWebServiceProxy.GetCurrentUser();
            return UserInfo != null;
        }

        /// <summary>
        /// The user's client accounts, then the user's patient service centers.
        /// </summary>
        public List<Location> GetUserLocations()
        {
            var locations = new List<Location>();
            locations.AddRange(PathConnectWebServiceProxy.GetUserClients(UserInfo));
            locations.AddRange(PathConnectWebServiceProxy.GetUserPscs(UserInfo));
            return locations;
        }

        /// <summary>
        /// Makes the location current here and on the service; a Psc switches to PSC mode.
        /// </summary>
        public void SetCurrentLocation(Location location)
        {
            var auditInfo = UserInfo.LoginAuditInfo ?? new UserLoginAuditInfo();
            auditInfo.UserName = UserInfo.UserName;
            auditInfo.ComputerName = Environment.MachineName;

            var psc = location as Psc;
            if (psc != null)
            {
                auditInfo.AccountNo = psc.PscCode;
                PathConnectWebServiceProxy.SetCurrentPsc(auditInfo);
                CurrentPsc = psc;
                InPscMode = true;
            }
            else
            {
                var client = (ClientAccount)location;
                auditInfo.AccountNo = client.AccountNo;
                PathConnectWebServiceProxy.SetCurrentClient(auditInfo);
                CurrentClient = client;
                InPscMode = false;
            }
        }

        public void Dispose()
        {
            CloseChannel();
            lock (_lock)
            {
                if (_currentUser == this)
                {
                    _currentUser = null;
                }
            }
        }

        private void CloseChannel()
        {
            var channel = PathConnectWebServiceProxy as ICommunicationObject;
            PathConnectWebServiceProxy = null;
            if (channel != null)
            {
                try
                {
                    channel.Close();
                }
                catch (CommunicationException)
                {
                    channel.Abort();
                }
                catch (TimeoutException)
                {
                    channel.Abort();
                }
            }
            if (_channelFactory != null)
            {
                _channelFactory.Abort();
                _channelFactory = null;
            }
        }
    }
}
