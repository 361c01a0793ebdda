// Stand-in for the PathConnect web service and its SiteMinder sign-in page, which can't be had here.
// This file: the operations the stand-in serves, over the loaded data. Every call must carry the
// SMSESSION cookie of a session opened by the sign-in page; the user is that session's user.
// The operations it does not serve are in PathConnectWebService.NotServed.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using MiteTec.Business.Service.Contracts;
using MiteTec.Model;

namespace PathConnectStandIn
{
    /// <summary>
    /// The web service over the in-memory data. One instance serves every call; the data is
    /// locked while a call reads or changes it.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple,
        IncludeExceptionDetailInFaults = true, Namespace = "http://schemas.mitetec.com/pathconnect/2008/08")]
    public partial class PathConnectWebService : IPathConnectWebService
    {
        private readonly StandInData _data;
        private readonly Sessions _sessions;

        public PathConnectWebService(StandInData data, Sessions sessions)
        {
            _data = data;
            _sessions = sessions;
        }

        public PathConnectUserInfo GetCurrentUser()
        {
            return CurrentUser().UserInfo;
        }

        /// <summary>
        /// The signed-in user's client accounts, in the order the user's record lists them.
        /// </summary>
        public List<ClientAccount> GetUserClients(PathConnectUserInfo user)
        {
            var signedIn = CurrentUser(user);
            lock (_data)
            {
                return signedIn.AccountNos
                    .Select(no => _data.ClientAccounts.FirstOrDefault(c => c.AccountNo == no))
                    .Where(c => c != null)
                    .ToList();
            }
        }

        /// <summary>
        /// The signed-in user's patient service centers, in the order the user's record lists them.
        /// </summary>
        public List<Psc> GetUserPscs(PathConnectUserInfo user)
        {
            var signedIn = CurrentUser(user);
            lock (_data)
            {
                return signedIn.PscCodes
                    .Select(code => _data.Pscs.FirstOrDefault(p => p.PscCode == code))
                    .Where(p => p != null)
                    .ToList();
            }
        }

        /// <summary>
        /// Makes one of the user's accounts the session's location; false for any other account.
        /// </summary>
        public bool SetCurrentClient(UserLoginAuditInfo userInfo)
        {
            return SetCurrentLocation(userInfo, CurrentUser().AccountNos);
        }

        /// <summary>
        /// Makes one of the user's PSCs (its code in AccountNo) the session's location; false for
        /// any other code.
        /// </summary>
        public bool SetCurrentPsc(UserLoginAuditInfo userInfo)
        {
            return SetCurrentLocation(userInfo, CurrentUser().PscCodes);
        }

        /// <summary>
        /// The account's finished reports of the accession of this type, with their PDFs; none when
        /// the report is another account's.
        /// </summary>
        public List<Report> GetReport(string accountNo, int accessionID, string reportType)
        {
            RequireAccount(accountNo);
            lock (_data)
            {
                if (AccountOf(accessionID, reportType) != accountNo)
                {
                    return new List<Report>();
                }
                return _data.Reports.Where(r => r.AccessionID == accessionID && r.ReportType == reportType).ToList();
            }
        }

        /// <summary>
        /// The account's delivery queue: one row per queued report, with its ReportQueueID.
        /// </summary>
        public List<ReportSearchResults> GetReportDeliveryQueue(string accountNo)
        {
            RequireAccount(accountNo);
            lock (_data)
            {
                return _data.ReportQueue.Where(r => r.AccountNo == accountNo).ToList();
            }
        }

        /// <summary>
        /// Takes the report (of one of the user's accounts) off its queue.
        /// Returns the released ReportQueueID, or null when there is no such entry.
        /// </summary>
        public int? ReportQueueRelease(int reportQueueID, int? reportJobID, string deliveryID, string user_inits)
        {
            var user = CurrentUser();
            lock (_data)
            {
                var row = _data.ReportQueue.FirstOrDefault(r => r.ReportQueueID == reportQueueID);
                if (row == null || !user.AccountNos.Contains(row.AccountNo))
                {
                    return null;
                }
                row.ReportQueueID = null;
                return reportQueueID;
            }
        }

        /// <summary>
        /// The session that the call's SMSESSION cookie names; a fault when there is none.
        /// </summary>
        private StandInSession CurrentSession()
        {
            string token = null;
            object property;
            if (OperationContext.Current.IncomingMessageProperties.TryGetValue(HttpRequestMessageProperty.Name, out property))
            {
                token = Sessions.TokenFromCookieHeader(((HttpRequestMessageProperty)property).Headers["Cookie"]);
            }
            var session = _sessions.Find(token);
            if (session == null)
            {
                throw new FaultException("No SiteMinder session: sign in first.");
            }
            return session;
        }

        /// <summary>
        /// The session's user. When the caller names a user, it must be that one.
        /// </summary>
        private StandInUser CurrentUser(PathConnectUserInfo named = null)
        {
            var session = CurrentSession();
            if (named != null && named.UserName != session.UserName)
            {
                throw new FaultException(string.Format("Signed in as {0}, not {1}.", session.UserName, named.UserName));
            }
            lock (_data)
            {
                var user = _data.Users.FirstOrDefault(u => u.UserInfo.UserName == session.UserName);
                if (user == null)
                {
                    throw new FaultException(string.Format("User {0} no longer exists.", session.UserName));
                }
                return user;
            }
        }

        /// <summary>
        /// A fault unless the account is one of the signed-in user's.
        /// </summary>
        private void RequireAccount(string accountNo)
        {
            if (!CurrentUser().AccountNos.Contains(accountNo))
            {
                throw new FaultException(string.Format("Account {0} is not one of this user's accounts.", accountNo));
            }
        }

        private bool SetCurrentLocation(UserLoginAuditInfo userInfo, List<string> allowed)
        {
            var session = CurrentSession();
            if (userInfo == null || !allowed.Contains(userInfo.AccountNo))
            {
                return false;
            }
            session.CurrentLocation = userInfo.AccountNo;
            return true;
        }

        /// <summary>
        /// The account of the report of this accession and type (its search row's); null when there is none.
        /// </summary>
        private string AccountOf(int accessionID, string reportType)
        {
            var row = _data.SearchResults.FirstOrDefault(r => r.AccessionID == accessionID && r.ReportType == reportType);
            return row == null ? null : row.AccountNo;
        }

    }
}
