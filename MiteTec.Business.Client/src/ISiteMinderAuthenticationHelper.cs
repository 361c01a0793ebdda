using System;

namespace MiteTec.Business.Client
{
    /// <summary>
    /// Obtains a SiteMinder session token (the SMSESSION cookie value) for the web service calls.
    /// </summary>
    public interface ISiteMinderAuthenticationHelper
    {
        /// <summary>
        /// Signs in and returns the session token, or null when no token comes back.
        /// </summary>
        string GetSessionToken();

        /// <summary>
        /// Raised when the sign-in is dismissed without a session.
        /// </summary>
        event EventHandler LoginDismissed;
    }
}
