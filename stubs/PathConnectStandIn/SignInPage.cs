// Stand-in for the PathConnect web service and its SiteMinder sign-in page, which can't be had here.
// This file: the sign-in page. GET serves the SiteMinder login form (form "Login" with SiteMinder's
// hidden fields, whose action is relative to the page); POST checks USER and PASSWORD against the
// data's users and, when they match, answers with a new SMSESSION cookie. Wrong credentials get the
// form again and no cookie.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace PathConnectStandIn
{
    /// <summary>
    /// The SiteMinder sign-in page on an HttpListener at http://127.0.0.1:PORT/siteminder/.
    /// </summary>
    public class SignInPage
    {
        public const string FormAction = "login.fcc";

        private readonly StandInData _data;
        private readonly Sessions _sessions;
        private readonly HttpListener _listener = new HttpListener();
        private Thread _thread;

        public SignInPage(StandInData data, Sessions sessions, int port)
        {
            _data = data;
            _sessions = sessions;
            _listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/siteminder/", port));
            Url = string.Format("http://127.0.0.1:{0}/siteminder/{1}", port, FormAction);
        }

        /// <summary>
        /// The page's URL (the value for 004's SiteMinderLogonURL setting).
        /// </summary>
        public string Url { get; private set; }

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Listen) { IsBackground = true, Name = "SignInPage" };
            _thread.Start();
        }

        public void Stop()
        {
            _listener.Close();
            _thread?.Join(2000);
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    // The listener was closed by Stop.
                    return;
                }
                try
                {
                    Answer(context);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("Sign-in page: " + ex.Message);
                    context.Response.Abort();
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var response = context.Response;
            string page;
            if (context.Request.HttpMethod == "POST")
            {
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                var form = HttpUtility.ParseQueryString(body);
                var user = FindUser(form["USER"], form["PASSWORD"]);
                if (user != null)
                {
                    response.AddHeader("Set-Cookie", string.Format("SMSESSION={0}; path=/", _sessions.Open(user.UserInfo.UserName)));
                    page = "<html><body><p>Signed in as " + WebUtility.HtmlEncode(user.UserInfo.UserName) + ".</p></body></html>";
                }
                else
                {
                    page = LoginPage("The user name or password is not right.");
                }
            }
            else
            {
                page = LoginPage(null);
            }

            var bytes = Encoding.UTF8.GetBytes(page);
            response.StatusCode = 200;
            response.ContentType = "text/html; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        /// <summary>
        /// The user with this user name and password, or null.
        /// </summary>
        private StandInUser FindUser(string userName, string password)
        {
            lock (_data)
            {
                return _data.Users.FirstOrDefault(u => u.UserInfo.UserName == userName && u.Password == password && !string.IsNullOrEmpty(password));
            }
        }

        /// <summary>
        /// The login form with SiteMinder's hidden fields, each with a value.
        /// </summary>
        private static string LoginPage(string message)
        {
            var html = new StringBuilder();
            html.AppendLine("<html><head><title>PathConnect sign-in (stand-in)</title></head><body>");
            if (message != null)
            {
                html.AppendLine("<p>" + WebUtility.HtmlEncode(message) + "</p>");
            }
            html.AppendLine("<form name=\"Login\" method=\"post\" action=\"" + FormAction + "\">");
            html.AppendLine("<input type=\"hidden\" name=\"SMENC\" value=\"ISO-8859-1\">");
            html.AppendLine("<input type=\"hidden\" name=\"LOCALE\" value=\"en-US\">");
            html.AppendLine("<input type=\"hidden\" name=\"target\" value=\"/PathConnectWebService.svc\">");
            html.AppendLine("<input type=\"hidden\" name=\"smquerydata\" value=\"\">");
            html.AppendLine("<input type=\"hidden\" name=\"smauthreason\" value=\"0\">");
            html.AppendLine("<input type=\"hidden\" name=\"smagentname\" value=\"pathconnect-standin\">");
            html.AppendLine("<input type=\"hidden\" name=\"postpreservationdata\" value=\"\">");
            html.AppendLine("User name <input type=\"text\" name=\"USER\" value=\"\">");
            html.AppendLine("Password <input type=\"password\" name=\"PASSWORD\" value=\"\">");
            html.AppendLine("<input type=\"submit\" value=\"Sign in\">");
            html.AppendLine("</form></body></html>");
            return html.ToString();
        }
    }
}
