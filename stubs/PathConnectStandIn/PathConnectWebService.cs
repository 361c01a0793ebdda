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
using MiteTec.Model.Enumerations;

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
            var user = CurrentUser();
            return new PathConnectUserInfo(user.UserName, user.Name, user.LogonId, user.Agreement, user.AgreementDateTime,
                user.PathSysInits, user.Role, user.AllowChargesReport, user.DisallowReporting);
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
                    .Select(ToClientAccount)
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
                    .Select(ToPsc)
                    .ToList();
            }
        }

        /// <summary>
        /// Makes one of the user's accounts the session's location; false for any other account.
        /// </summary>
        public bool SetCurrentClient(UserLoginAuditInfo userInfo)
        {
            return SetCurrentLocation(userInfo, CurrentUser().AccountNos, "SetCurrentClient");
        }

        /// <summary>
        /// Makes one of the user's PSCs (its code in AccountNo) the session's location; false for
        /// any other code.
        /// </summary>
        public bool SetCurrentPsc(UserLoginAuditInfo userInfo)
        {
            return SetCurrentLocation(userInfo, CurrentUser().PscCodes, "SetCurrentPsc");
        }

        public List<ReportSearchResults> SearchReports(string accountNo, string ssn, string doctorCode, DateTime? startDate, DateTime? endDate)
        {
            return SearchReports(accountNo, ssn, doctorCode, startDate, endDate, false);
        }

        public List<ReportSearchResults> SearchPendingReports(string accountNo, string ssn, string doctorCode, DateTime? startDate, DateTime? endDate)
        {
            return SearchReports(accountNo, ssn, doctorCode, startDate, endDate, true);
        }

        /// <summary>
        /// The account's finished reports of the accession of this type, with their PDFs.
        /// </summary>
        public List<Report> GetReport(string accountNo, int accessionID, string reportType)
        {
            RequireAccount(accountNo);
            lock (_data)
            {
                return _data.Reports
                    .Where(r => r.AccountNo == accountNo && r.AccessionID == accessionID && r.ReportType == reportType && !r.IsPending)
                    .Select(r => new Report
                    {
                        AccessionID = r.AccessionID,
                        AccessionNo = r.AccessionNo,
                        LastName = r.LastName,
                        FirstName = r.FirstName,
                        SSN = r.SSN,
                        ReportType = r.ReportType,
                        ReportDate = r.ReportDate ?? r.ProcedureDate ?? DateTime.MinValue,
                        VersionNo = r.VersionNo,
                        GUID = r.GUID,
                        PDF = r.Pdf
                    })
                    .ToList();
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
                return QueuedReports(accountNo).Select(q => ToSearchResult(q.Value, q.Key.ReportQueueID)).ToList();
            }
        }

        /// <summary>
        /// One entry counting the account's queued reports, the abnormal and the stat ones.
        /// </summary>
        public List<ReportDeliveryCounts> GetReportDeliveryQueueCounts(string accountNo)
        {
            RequireAccount(accountNo);
            lock (_data)
            {
                var queued = QueuedReports(accountNo).Select(q => q.Value).ToList();
                return new List<ReportDeliveryCounts>
                {
                    new ReportDeliveryCounts
                    {
                        ReportCount = queued.Count,
                        AbnormalCount = queued.Count(r => r.IsAbnormal),
                        StatCount = queued.Count(r => r.IsStat)
                    }
                };
            }
        }

        /// <summary>
        /// Removes the queue entry (of one of the user's accounts) and notes where the report went.
        /// Returns the released ReportQueueID, or null when there is no such entry.
        /// </summary>
        public int? ReportQueueRelease(int reportQueueID, int? reportJobID, string deliveryID, string user_inits)
        {
            var user = CurrentUser();
            lock (_data)
            {
                var entry = _data.ReportQueue.FirstOrDefault(q => q.ReportQueueID == reportQueueID);
                var report = entry == null ? null : FindReport(entry.AccessionID, entry.ReportType);
                if (report == null || !user.AccountNos.Contains(report.AccountNo))
                {
                    return null;
                }
                _data.ReportQueue.Remove(entry);
                Audit(user_inits, "ReportQueueRelease", string.Format("queue entry {0}, accession {1} {2}, job {3}, delivered to {4}",
                    reportQueueID, report.AccessionNo, report.ReportType, reportJobID, deliveryID));
                return reportQueueID;
            }
        }

        /// <summary>
        /// Stores the report (of one of the user's accounts) as sent to the interface.
        /// </summary>
        public void SendToInterface(int accessionID, string user_inits, string reportType)
        {
            var user = CurrentUser();
            lock (_data)
            {
                var report = FindReport(accessionID, reportType);
                if (report == null || !user.AccountNos.Contains(report.AccountNo))
                {
                    throw new FaultException(string.Format("No {0} report of accession {1} for this user.", reportType, accessionID));
                }
                _data.InterfaceSends.Add(new StandInInterfaceSend { AccessionID = accessionID, ReportType = reportType, UserInits = user_inits, Time = DateTime.Now });
            }
        }

        /// <summary>
        /// Stores the action on the report as an audit entry.
        /// </summary>
        public void AuditUserAction(AuditAction action, Guid reportGuid, string username)
        {
            CurrentUser();
            lock (_data)
            {
                var report = _data.Reports.FirstOrDefault(r => r.GUID == reportGuid);
                Audit(username, action.ToString(), report == null
                    ? string.Format("report {0}", reportGuid)
                    : string.Format("report {0}, accession {1} {2}", reportGuid, report.AccessionNo, report.ReportType));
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
                var user = _data.Users.FirstOrDefault(u => u.UserName == session.UserName);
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

        private bool SetCurrentLocation(UserLoginAuditInfo userInfo, List<string> allowed, string action)
        {
            var session = CurrentSession();
            if (userInfo == null || !allowed.Contains(userInfo.AccountNo))
            {
                return false;
            }
            session.CurrentLocation = userInfo.AccountNo;
            lock (_data)
            {
                Audit(session.UserName, action, string.Format("{0} from computer {1}", userInfo.AccountNo, userInfo.ComputerName));
            }
            return true;
        }

        private List<ReportSearchResults> SearchReports(string accountNo, string ssn, string doctorCode, DateTime? startDate, DateTime? endDate, bool pending)
        {
            RequireAccount(accountNo);
            lock (_data)
            {
                return _data.Reports
                    .Where(r => r.AccountNo == accountNo && r.IsPending == pending)
                    .Where(r => string.IsNullOrEmpty(ssn) || r.SSN == ssn)
                    .Where(r => string.IsNullOrEmpty(doctorCode) || r.DoctorCode == doctorCode)
                    .Where(r => InRange(r.ReportDate ?? r.ProcedureDate, startDate, endDate))
                    .Select(r => ToSearchResult(r, QueueId(r)))
                    .ToList();
            }
        }

        /// <summary>
        /// True when the dates leave the day open, or the day lies within them (both days included).
        /// </summary>
        private static bool InRange(DateTime? date, DateTime? startDate, DateTime? endDate)
        {
            if (startDate == null && endDate == null)
            {
                return true;
            }
            return date != null
                && (startDate == null || date.Value.Date >= startDate.Value.Date)
                && (endDate == null || date.Value.Date <= endDate.Value.Date);
        }

        /// <summary>
        /// The account's queue entries with their reports, in queue order.
        /// </summary>
        private IEnumerable<KeyValuePair<StandInQueueEntry, StandInReport>> QueuedReports(string accountNo)
        {
            return _data.ReportQueue
                .Select(q => new KeyValuePair<StandInQueueEntry, StandInReport>(q, FindReport(q.AccessionID, q.ReportType)))
                .Where(q => q.Value != null && q.Value.AccountNo == accountNo)
                .ToList();
        }

        private StandInReport FindReport(int accessionID, string reportType)
        {
            return _data.Reports.FirstOrDefault(r => r.AccessionID == accessionID && r.ReportType == reportType && !r.IsPending);
        }

        private int? QueueId(StandInReport report)
        {
            var entry = _data.ReportQueue.FirstOrDefault(q => q.AccessionID == report.AccessionID && q.ReportType == report.ReportType);
            return entry == null ? (int?)null : entry.ReportQueueID;
        }

        private void Audit(string userName, string action, string detail)
        {
            _data.AuditEntries.Add(new StandInAuditEntry { UserName = userName, Action = action, Detail = detail, Time = DateTime.Now });
        }

        private ReportSearchResults ToSearchResult(StandInReport report, int? reportQueueID)
        {
            var client = _data.ClientAccounts.FirstOrDefault(c => c.AccountNo == report.AccountNo);
            return new ReportSearchResults
            {
                LastName = report.LastName,
                FirstName = report.FirstName,
                SSN = report.SSN,
                MRN = report.MRN,
                DOB = report.DOB,
                RequisitionID = report.RequisitionID,
                ReportType = report.ReportType,
                AccessionNo = report.AccessionNo,
                AccessionID = report.AccessionID,
                ProcedureDate = report.ProcedureDate,
                ReportDate = report.ReportDate,
                DoctorCode = report.DoctorCode,
                DoctorName = report.DoctorName,
                AccountNo = report.AccountNo,
                ClientName = client == null ? null : client.Name,
                ReportQueueID = reportQueueID,
                IsAbnormal = report.IsAbnormal,
                IsStat = report.IsStat,
                HasReport = report.Pdf != null && !report.IsPending ? "Y" : "N"
            };
        }

        private static ClientAccount ToClientAccount(StandInClient client)
        {
            var account = new ClientAccount(client.AccountNo, client.Name)
            {
                Address1 = client.Address1 ?? "",
                City = client.City ?? "",
                State = client.State ?? "",
                ZipCode = client.ZipCode ?? "",
                Phone1 = client.Phone1 ?? "",
                IsActive = client.IsActive,
                UsePathConnectReportDelivery = client.UsePathConnectReportDelivery
            };
            account.AddPermission(client.Permission);
            return account;
        }

        private static Psc ToPsc(StandInPsc psc)
        {
            var result = new Psc(psc.PscCode, psc.Name)
            {
                Address1 = psc.Address1 ?? "",
                City = psc.City ?? "",
                State = psc.State ?? "",
                ZipCode = psc.ZipCode ?? "",
                Phone1 = psc.Phone1 ?? "",
                IsActive = psc.IsActive
            };
            result.AddPermission(psc.Permission);
            return result;
        }
    }
}
