/*
 * Carries an SMSESSION cookie between the current user and every call on an endpoint this behavior
 * is attached to. ApplyClientBehavior registers the same instance as a message inspector.
 * BeforeSendRequest then adds a Cookie header built from UserAccess.CurrentUser.SessionId to each
 * outgoing request. AfterReceiveReply reads each reply's Set-Cookie header and stores a renewed
 * session value back into SessionId. That shared SessionId is both the input to every request and
 * the output of every reply.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Description;
using MiteTec.Business.Client;
using NLog;
using System.Linq;
using System.Net;

namespace MiteTec.Business.Client
{
    public class SiteMinderSessionInspectorBehavior : IClientMessageInspector, IEndpointBehavior
    {
        protected static Logger _logger = LogManager.GetCurrentClassLogger();

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            // Get your token (from a singleton or service)
            var sessionId = UserAccess.CurrentUser.SessionId;

            // The helper creates the HTTP request property when it is absent, so the cookie is
            // added even to a message that carried none.
            var httpRequestMessage = GetHttpRequestMessageProperty(request);

            if (httpRequestMessage != null)
                httpRequestMessage.Headers.Add(HttpRequestHeader.Cookie, string.Format("SMSESSION={0}", sessionId));
            
            // Returning null gives AfterReceiveReply no correlation state; it relies only on the
            // shared SessionId.
            return null;
        }
        HttpRequestMessageProperty GetHttpRequestMessageProperty(Message request)
        {
            if (!request.Properties.ContainsKey(HttpRequestMessageProperty.Name))
            {
                request.Properties.Add(HttpRequestMessageProperty.Name, new HttpRequestMessageProperty());
            }

            return request.Properties[HttpRequestMessageProperty.Name] as HttpRequestMessageProperty;
        }

        HttpResponseMessageProperty GetHttpResponseMessageProperty(Message response)
        {
            if (!response.Properties.ContainsKey(HttpResponseMessageProperty.Name))
            {
                response.Properties.Add(HttpResponseMessageProperty.Name, new HttpResponseMessageProperty());
            }

            return response.Properties[HttpResponseMessageProperty.Name] as HttpResponseMessageProperty;
        }
        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
            var httpResponseMessage = GetHttpResponseMessageProperty(reply);
            if (httpResponseMessage != null)
            {
                var cookies = httpResponseMessage.Headers[HttpResponseHeader.SetCookie];
                // Several Set-Cookie values may arrive joined by commas, and the first piece
                // starting with SMSESSION is taken. A missing header is treated as empty and
                // yields no match.
                var sessionCookie = (cookies ?? string.Empty).Split(',').FirstOrDefault(c => c.Trim().StartsWith("SMSESSION"));
                if (!string.IsNullOrEmpty(sessionCookie))
                {
                    // Keeps only name=value and drops attributes, so "SMSESSION=abc; path=/"
                    // becomes "SMSESSION=abc".
                    sessionCookie = sessionCookie.Split(';')[0];
                    if (!string.IsNullOrEmpty(sessionCookie) && !sessionCookie.Contains("LOGGEDOFF"))
                    {
                        // Substring(10) drops the ten-character "SMSESSION=" prefix, so
                        // "SMSESSION=abc" stores "abc". A value containing LOGGEDOFF leaves the
                        // previous session id in place.
                        UserAccess.CurrentUser.SessionId = sessionCookie.Trim().Substring(10);
                    }
                }
            }
        }

        /// <summary>
        /// These endpoint hooks do nothing; only ApplyClientBehavior has an effect.
        /// </summary>
        public void Validate(ServiceEndpoint endpoint)
        {
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            clientRuntime.MessageInspectors.Add(this);
        }
    }
}
