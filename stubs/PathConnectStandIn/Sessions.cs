// Stand-in for the PathConnect web service and its SiteMinder sign-in page, which can't be had here.
// This file: the SiteMinder sessions that the sign-in page opens and the service checks.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace PathConnectStandIn
{
    /// <summary>
    /// A signed-in user's session and the location the user chose.
    /// </summary>
    public class StandInSession
    {
        public string UserName { get; set; }

        /// <summary>
        /// The account number or PSC code set by SetCurrentClient / SetCurrentPsc.
        /// </summary>
        public string CurrentLocation { get; set; }
    }

    /// <summary>
    /// Session tokens (SMSESSION cookie values) and their sessions. A renewed token replaces the
    /// old one, which is no longer known.
    /// </summary>
    public class Sessions
    {
        private readonly object _lock = new object();
        private readonly Dictionary<string, StandInSession> _sessions = new Dictionary<string, StandInSession>();

        /// <summary>
        /// Opens a session for the user and returns its token.
        /// </summary>
        public string Open(string userName)
        {
            var token = NewToken();
            lock (_lock)
            {
                _sessions[token] = new StandInSession { UserName = userName };
            }
            return token;
        }

        /// <summary>
        /// The session of a token, or null when the token is empty or unknown.
        /// </summary>
        public StandInSession Find(string token)
        {
            lock (_lock)
            {
                StandInSession session;
                return token != null && _sessions.TryGetValue(token, out session) ? session : null;
            }
        }

        /// <summary>
        /// Moves the session to a new token and returns it; null when the token is unknown.
        /// </summary>
        public string Renew(string token)
        {
            lock (_lock)
            {
                StandInSession session;
                if (token == null || !_sessions.TryGetValue(token, out session))
                {
                    return null;
                }
                var newToken = NewToken();
                _sessions.Remove(token);
                _sessions[newToken] = session;
                return newToken;
            }
        }

        /// <summary>
        /// The SMSESSION value in a Cookie header ("a=1; SMSESSION=token"), or null.
        /// </summary>
        public static string TokenFromCookieHeader(string cookieHeader)
        {
            foreach (var cookie in (cookieHeader ?? "").Split(';'))
            {
                var pair = cookie.Trim().Split(new[] { '=' }, 2);
                if (pair.Length == 2 && pair[0] == "SMSESSION" && pair[1].Length > 0)
                {
                    return pair[1];
                }
            }
            return null;
        }

        /// <summary>
        /// 32 random bytes as hex: no characters that cookie parsing would split on.
        /// </summary>
        private static string NewToken()
        {
            var bytes = new byte[32];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }
            return BitConverter.ToString(bytes).Replace("-", "");
        }
    }
}
