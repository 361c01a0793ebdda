using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using HtmlAgilityPack;
using NLog;
using Web = System.Web;

namespace MiteTec.Business.Client
{
    /// <summary>
    /// Signs in to the SiteMinder form without a user prompt and returns the SMSESSION cookie value
    /// as the session token.
    /// </summary>
    public class SilentSiteMinderAuthenticationHelper : ISiteMinderAuthenticationHelper
    {
        private readonly string _username;
        private readonly string _password;
        private string _sessionToken;
        private readonly object _lock = new object();
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Both credentials must be non-empty; an empty string also throws ArgumentNullException.
        /// </summary>
        public SilentSiteMinderAuthenticationHelper(string username, string password)
        {
            if (String.IsNullOrEmpty(username)) throw new ArgumentNullException("username");
            if (String.IsNullOrEmpty(password)) throw new ArgumentNullException("password");
            _username = username;
            _password = password;
        }

        public event EventHandler LoginDismissed;

        /// <summary>
        /// Each call performs a full login. The token is cleared before and after, inside the lock,
        /// so it is never cached between calls and concurrent calls each get their own login's
        /// token. The return value is null when no SMSESSION cookie comes back.
        /// </summary>
        public string GetSessionToken()
        {
            lock (_lock)
            {
                _sessionToken = null;
                if (_sessionToken == null)
                {
                    // Step 1 - request the login page
                    var webRequest = (HttpWebRequest)WebRequest.Create(Properties.Settings.Default.SiteMinderLogonURL);
                    // Any status other than 200 on the login page throws ApplicationException from
                    // GetResponseContent; the response is closed either way.
                    var webResponse = (HttpWebResponse)webRequest.GetResponse();
                    string content;
                    Uri loginPage;
                    try
                    {
                        content = GetResponseContent(webResponse);
                        // The form action is resolved against the final URL of the login page after
                        // redirects, so an absolute or a relative action works.
                        loginPage = webResponse.ResponseUri;
                    }
                    finally
                    {
                        webResponse.Close();
                    }

                    // Step 2 - parse the response to get the form's action url
                    var actionUrl = GetFormAction(content);

                    // Step 3 - parse the response to get all of the hidden form values
                    var formVariables = GetSiteMinderFormVariables(content);

                    // Add these to the login credentials
                    formVariables["USER"] = _username;
                    formVariables["PASSWORD"] = _password;

                    var form = EncodeForm(formVariables);

                    // Step 4 - execute the form POST		
                    var request = (HttpWebRequest)WebRequest.Create(new Uri(loginPage, actionUrl));
                    // A cookie container is needed, or HttpWebResponse.Cookies would not be filled
                    // and SMSESSION could not be read.
                    request.CookieContainer = new CookieContainer();
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";

                    HttpWebResponse formResponse;

                    using (var stream = new StreamWriter(request.GetRequestStream()))
                    {
                        stream.Write(form);
                    }

                    formResponse = (HttpWebResponse)request.GetResponse();

                    try
                    {
                        // A 302 is treated as success here, but GetResponseContent then throws for
                        // any status other than 200, so only a 200 gets as far as the cookie check.
                        if (formResponse.StatusCode == HttpStatusCode.Found || formResponse.StatusCode == HttpStatusCode.OK)
                        {
                            var responseData = GetResponseContent(formResponse);
                            // Writes the full login response body to the trace log.
                            _logger.Trace(responseData);

                            if (formResponse.Cookies != null)
                            {
                                for (var i = 0; String.IsNullOrEmpty(_sessionToken) && i < formResponse.Cookies.Count; i++)
                                {
                                    var cookie = formResponse.Cookies[i];
                                    if (cookie.Name == "SMSESSION") _sessionToken = cookie.Value;
                                }
                            }
                        }
                        else
                        {
                            // Raised when the form POST returns neither 302 nor 200.
                            LoginDismissed?.Invoke(this, new EventArgs());
                        }
                    }
                    finally
                    {
                        formResponse.Close();
                    }
                }
                var sessionToken = _sessionToken;
                _sessionToken = null;
                return sessionToken;
            }
        }

        /// <summary>
        /// Keys are written as they are; only values are URL-encoded. A null value encodes to an
        /// empty string.
        /// </summary>
        private string EncodeForm(Dictionary<string, string> formVariables)
        {
            var form = new System.Text.StringBuilder();
            var first = true;
            foreach (var key in formVariables.Keys)
            {
                if (first) first = false;
                else form.Append("&");

                form.AppendFormat("{0}={1}", key, Web.HttpUtility.UrlEncode(formVariables[key]));
            }
            return form.ToString();
        }

        /// <summary>
        /// Copies SiteMinder's hidden fields from the login page so the POST carries the same
        /// state. A field that is missing becomes null.
        /// </summary>
        private Dictionary<string, string> GetSiteMinderFormVariables(string content)
        {
            return new Dictionary<string, string>	{
                            { "SMENC", GetFormValue(content, "SMENC") },
                            { "LOCALE", GetFormValue(content, "LOCALE") },
                            { "target", GetFormValue(content, "target") },
                            { "smquerydata", GetFormValue(content, "smquerydata") },
                            { "smauthreason", GetFormValue(content, "smauthreason") },
                            { "smagentname", GetFormValue(content, "smagentname") },
                            { "postpreservationdata", GetFormValue(content, "postpreservationdata") },
            };
        }

        private string GetFormAction(string content)
        {
            string action = null;
            var html = new HtmlDocument();
            html.LoadHtml(content);
            // Only a form named "Login" is used. Without one the action is null, and building the
            // POST URL then fails. A form without an action posts to the login page itself.
            var formNode = html.DocumentNode.Descendants("form").FirstOrDefault(n => n.Attributes["name"] != null && n.Attributes["name"].Value == "Login");
            if (formNode != null)
            {
                action = formNode.GetAttributeValue("action", String.Empty);
            }
            return action;
        }

        private string GetFormValue(string content, string fieldName)
        {
            string value = null;
            var html = new HtmlDocument();
            html.LoadHtml(content);
            var inputNode = html.DocumentNode.Descendants("input").FirstOrDefault(n => n.Attributes["name"] != null && n.Attributes["name"].Value == fieldName);
            if (inputNode != null)
            {
                // An input that has no value attribute sends an empty value.
                value = inputNode.GetAttributeValue("value", String.Empty);
            }
            return value;
        }

        private string GetResponseContent(HttpWebResponse response)
        {
            string content = null;
            if (response.StatusCode != HttpStatusCode.OK)
                throw new ApplicationException("Could not authenticate user");
            using (var stream = response.GetResponseStream())
            {
                if (stream != null)
                {
                    using (var reader = new StreamReader(stream))
                    {
                        content = reader.ReadToEnd();
                    }
                }
            }
            return content;
        }
    }
}
