// Stand-in for the PathConnect web service and its SiteMinder sign-in page, which can't be had here.
// This file: SiteMinder's session renewal. Every reply to a call of a known session carries a new
// SMSESSION cookie (Set-Cookie), and the old token is no longer known, so the next call succeeds
// only with the renewed token. A fault renews nothing.
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace PathConnectStandIn
{
    /// <summary>
    /// Endpoint behavior and dispatch message inspector that renews the call's session on the reply.
    /// </summary>
    public class SessionRenewalBehavior : IEndpointBehavior, IDispatchMessageInspector
    {
        private readonly Sessions _sessions;

        public SessionRenewalBehavior(Sessions sessions)
        {
            _sessions = sessions;
        }

        /// <summary>
        /// Passes the call's session token on to BeforeSendReply.
        /// </summary>
        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            object property;
            if (request.Properties.TryGetValue(HttpRequestMessageProperty.Name, out property))
            {
                return Sessions.TokenFromCookieHeader(((HttpRequestMessageProperty)property).Headers[HttpRequestHeader.Cookie]);
            }
            return null;
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
            var token = correlationState as string;
            if (reply == null || reply.IsFault || token == null)
            {
                return;
            }
            var newToken = _sessions.Renew(token);
            if (newToken == null)
            {
                return;
            }
            object property;
            if (!reply.Properties.TryGetValue(HttpResponseMessageProperty.Name, out property))
            {
                property = new HttpResponseMessageProperty();
                reply.Properties.Add(HttpResponseMessageProperty.Name, property);
            }
            ((HttpResponseMessageProperty)property).Headers.Add(HttpResponseHeader.SetCookie, string.Format("SMSESSION={0}; path=/", newToken));
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add(this);
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }
}
