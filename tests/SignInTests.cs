/*
 * Checks signing in through UserAccess against a StandInServer run in-process and seeded by Data()
 * with two users, three client accounts and one PSC. xUnit builds a new instance for each test, so
 * each test gets its own server from the field initializer, and Dispose stops it. The signed-in
 * user is the static UserAccess.CurrentUser. The tests cover the user's info and locations,
 * location changes reaching the server's session, tokens requested from several threads at once,
 * and the session id renewed by each reply. They also cover the single retry of
 * SiteMinderPathConnectWebServiceWrapper, which ExpiringProxy drives by failing the first calls on
 * a real channel.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.ServiceModel;
using System.Threading;
using MiteTec.Business.Client;
using MiteTec.Business.Service.Contracts;
using MiteTec.Model;
using MiteTec.Model.Enumerations;
using PathConnectStandIn;
using Xunit;
using Settings = MiteTec.Business.Client.Properties.Settings;

namespace MiteTec.Tests
{
    /// <summary>
    /// J7: signing in through UserAccess against the PathConnect stand-in, started in-process on
    /// free ports. 004's settings are set in code (a test DLL's config file is not read under mono).
    /// </summary>
    public class SignInTests : IDisposable
    {
        private readonly StandIn _standIn = new StandIn(Data());

        public void Dispose()
        {
            // Disposes the current UserAccess user and stops the server, so the next test signs in
            // from scratch.
            _standIn.Dispose();
        }

        /// <summary>
        /// Only labuser is signed in by these tests. The other user exists so that account 300 is
        /// in the data but must not appear among labuser's locations, and only account 100 carries
        /// ReportingAllowed.
        /// </summary>
        private static StandInData Data()
        {
            var data = new StandInData();
            data.Users.Add(new StandInUser
            {
                Password = "secret",
                UserInfo = new PathConnectUserInfo("labuser", "Lab User", 7, false, DateTime.MinValue, null, UserRole.Client, false, false),
                AccountNos = new List<string> { "100", "200" }, PscCodes = new List<string> { "P01" }
            });
            data.Users.Add(new StandInUser
            {
                Password = "other",
                UserInfo = new PathConnectUserInfo("other", null, 0, false, DateTime.MinValue, null, UserRole.Client, false, false),
                AccountNos = new List<string> { "300" }
            });
            var main = new ClientAccount("100", "Main Street Clinic");
            main.AddPermission(UserPermission.ReportingAllowed);
            data.ClientAccounts.Add(main);
            data.ClientAccounts.Add(new ClientAccount("200", "Oak Avenue Pediatrics"));
            data.ClientAccounts.Add(new ClientAccount("300", "Other Clinic"));
            data.Pscs.Add(new Psc("P01", "Springfield PSC"));
            return data;
        }

        private bool SignIn(string user, string password)
        {
            return _standIn.SignIn(user, password);
        }

        [Fact]
        public void RightPasswordSignsInAndListsTheUsersLocations()
        {
            Assert.True(SignIn("labuser", "secret"));
            var user = UserAccess.CurrentUser;
            Assert.Equal("labuser", user.UserInfo.UserName);
            Assert.Equal("Lab User", user.UserInfo.Name);
            Assert.Equal(7, user.UserInfo.LogonId);

            // The expected order is labuser's accounts 100 and 200, then PSC P01: the asserts
            // below use index 0 for Main Street Clinic, index 1 for Oak Avenue Pediatrics and
            // index 2 for the PSC.
            var locations = user.GetUserLocations();
            Assert.Equal(new[] { "100", "200" }, locations.OfType<ClientAccount>().Select(c => c.AccountNo));
            Assert.Equal(new[] { "P01" }, locations.OfType<Psc>().Select(p => p.PscCode));
            Assert.Equal("Main Street Clinic", locations[0].Name);
            Assert.True(locations[0].HasPermission(UserPermission.ReportingAllowed));

            user.SetCurrentLocation(locations[2]);
            Assert.True(user.InPscMode);
            Assert.Equal("P01", user.CurrentPsc.PscCode);
            // Choosing a location is sent to the server: the session found by the client's
            // SessionId records P01.
            Assert.Equal("P01", _standIn.Server.Sessions.Find(user.SessionId).CurrentLocation);

            user.SetCurrentLocation(locations[1]);
            Assert.False(user.InPscMode);
            Assert.Equal("200", user.CurrentClient.AccountNo);
            Assert.Equal("200", _standIn.Server.Sessions.Find(user.SessionId).CurrentLocation);
        }

        [Fact]
        public void WrongPasswordDoesNotSignIn()
        {
            Assert.False(SignIn("labuser", "wrong"));
            // A failed sign-in leaves CurrentUser with neither a session id nor user info.
            Assert.Null(UserAccess.CurrentUser.SessionId);
            Assert.Null(UserAccess.CurrentUser.UserInfo);
        }

        [Fact]
        public void SignInsAtOnceEachGetTheirOwnToken()
        {
            // One helper is shared by four threads, each asking for ten tokens, so 4 × 10 = 40
            // calls. Forty distinct non-null tokens means no two concurrent calls got the same
            // one.
            var helper = new SilentSiteMinderAuthenticationHelper("labuser", "secret");
            var tokens = new ConcurrentBag<string>();
            var threads = Enumerable.Range(0, 4).Select(n => new Thread(() =>
            {
                for (var i = 0; i < 10; i++) tokens.Add(helper.GetSessionToken());
            })).ToList();
            threads.ForEach(t => t.Start());
            threads.ForEach(t => t.Join());
            Assert.DoesNotContain(null, tokens);
            Assert.Equal(40, tokens.Distinct().Count());
        }

        [Fact]
        public void TheRenewedSessionIsTheOneTheNextCallSends()
        {
            Assert.True(SignIn("labuser", "secret"));
            var user = UserAccess.CurrentUser;
            // GetCurrentUser's reply has already renewed the sign-in token.
            var before = user.SessionId;
            Assert.NotNull(_standIn.Server.Sessions.Find(before));

            // Two calls: the second works only with the token that the first reply renewed.
            Assert.Equal(3, user.GetUserLocations().Count);
            var after = user.SessionId;
            Assert.NotEqual(before, after);
            // After one call the old id is no longer found on the server, and the new one belongs
            // to labuser.
            Assert.Null(_standIn.Server.Sessions.Find(before));
            Assert.Equal("labuser", _standIn.Server.Sessions.Find(after).UserName);

            // Sending the superseded id again must fail on the service, which the channel surfaces
            // as a FaultException.
            user.SessionId = before;
            Assert.ThrowsAny<FaultException>(() => user.PathConnectWebServiceProxy.GetCurrentUser());
        }

        [Fact]
        public void TryCallRetriesOnceWithAFreshToken()
        {
            Assert.True(SignIn("labuser", "secret"));
            // One failure: the wrapper's first call gets ProtocolException, it retries, and the
            // second call reaches the server, so two session ids are recorded.
            using (var proxy = new ExpiringProxy(1))
            {
                var wrapper = new SiteMinderPathConnectWebServiceWrapper(proxy.Proxy);

                Assert.Equal("labuser", wrapper.GetCurrentUser().UserName);

                Assert.Equal(2, proxy.SessionIds.Count);
                // The two recorded ids differ, so a new token was obtained before the retry.
                Assert.NotEqual(proxy.SessionIds[0], proxy.SessionIds[1]);
                // The first token was never sent, so the server still has it: the second is a new sign-in.
                Assert.NotNull(_standIn.Server.Sessions.Find(proxy.SessionIds[0]));
            }
        }

        [Fact]
        public void TryCallLetsASecondProtocolExceptionThrough()
        {
            Assert.True(SignIn("labuser", "secret"));
            // Two failures: the retry fails too and its ProtocolException reaches the caller;
            // exactly two recorded calls show there is no second retry.
            using (var proxy = new ExpiringProxy(2))
            {
                var wrapper = new SiteMinderPathConnectWebServiceWrapper(proxy.Proxy);

                Assert.Throws<ProtocolException>(() => wrapper.GetUserPscs(UserAccess.CurrentUser.UserInfo));
                Assert.Equal(2, proxy.SessionIds.Count);
            }
        }

        /// <summary>
        /// A channel to the stand-in, as UserAccess makes it, behind a proxy whose first calls throw
        /// ProtocolException (what an expired SiteMinder session gives on .NET; under mono no HTTP
        /// answer gives one). It notes the session id current at each service call.
        /// </summary>
        private class ExpiringProxy : RealProxy, IRemotingTypeInfo, IDisposable
        {
            /// <summary>
            /// A plain BasicHttpBinding to the service URL that StandIn set, so the proxy has to be
            /// built after the StandIn is started.
            /// </summary>
            private readonly ChannelFactory<IPathConnectWebService> _factory;
            private readonly IPathConnectWebService _channel;
            /// <summary>
            /// How many of the first IPathConnectWebService calls are answered with
            /// ProtocolException instead of being forwarded.
            /// </summary>
            private readonly int _failures;

            /// <summary>
            /// The RealProxy base is given the service interface, so GetTransparentProxy returns an
            /// object callable as IPathConnectWebService.
            /// </summary>
            public ExpiringProxy(int failures)
                : base(typeof(IPathConnectWebService))
            {
                _failures = failures;
                _factory = new ChannelFactory<IPathConnectWebService>(new BasicHttpBinding(), new EndpointAddress(Settings.Default.PathConnectWebServiceURL));
                _factory.Endpoint.EndpointBehaviors.Add(new SiteMinderSessionInspectorBehavior());
                _channel = _factory.CreateChannel();
            }

            /// <summary>
            /// One entry per service-interface call, failed ones included, holding
            /// UserAccess.CurrentUser.SessionId at that moment.
            /// </summary>
            public List<string> SessionIds { get; } = new List<string>();

            public IPathConnectWebService Proxy { get { return (IPathConnectWebService)GetTransparentProxy(); } }

            public string TypeName { get; set; }

            /// <summary>
            /// Lets the transparent proxy be cast to any type the real channel is an instance of,
            /// not only the service interface.
            /// </summary>
            public bool CanCastTo(Type fromType, object o)
            {
                return fromType.IsInstanceOfType(_channel);
            }

            /// <summary>
            /// Every call on the transparent proxy arrives here as a message and is answered with a
            /// ReturnMessage carrying either the result or the exception to throw.
            /// </summary>
            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                try
                {
                    // Only methods declared on the service interface are counted and can fail;
                    // calls through other interfaces the channel implements go straight through.
                    if (call.MethodBase.DeclaringType == typeof(IPathConnectWebService))
                    {
                        SessionIds.Add(UserAccess.CurrentUser.SessionId);
                        // With _failures 1, the first call makes Count 1 and fails, and the second
                        // makes Count 2 and is forwarded.
                        if (SessionIds.Count <= _failures)
                        {
                            return new ReturnMessage(new ProtocolException("The SiteMinder session has expired."), call);
                        }
                    }
                    return new ReturnMessage(call.MethodBase.Invoke(_channel, call.Args), null, 0, call.LogicalCallContext, call);
                }
                catch (TargetInvocationException ex)
                {
                    // Reflection wraps whatever the channel throws; unwrapping it lets callers see
                    // the exception the channel threw, such as FaultException.
                    return new ReturnMessage(ex.InnerException, call);
                }
            }

            public void Dispose()
            {
                // Abort tears down the factory and its channel at once, without a graceful close.
                _factory.Abort();
            }
        }
    }
}
