// Stand-in for the PathConnect web service and its SiteMinder sign-in page, which can't be had here.
// This file: the Reports area's operations (report searches, delivery queue counts, send to
// interface, access audit, ABN documents), over the loaded data.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using MiteTec.Model;
using MiteTec.Model.Enumerations;
using PathSys.AbnBuilder.Model;

namespace PathConnectStandIn
{
    public partial class PathConnectWebService
    {
        /// <summary>
        /// The account's finished reports (search rows whose HasReport is "Y") that match the given
        /// criteria; a null or empty criterion matches all.
        /// </summary>
        public List<ReportSearchResults> SearchReports(string accountNo, string ssn, string doctorCode, DateTime? startDate, DateTime? endDate)
        {
            return Search(accountNo, ssn, doctorCode, startDate, endDate, true);
        }

        /// <summary>
        /// The account's pending reports (search rows whose HasReport is not "Y": no final report
        /// yet) that match the given criteria, as SearchReports.
        /// </summary>
        public List<ReportSearchResults> SearchPendingReports(string accountNo, string ssn, string doctorCode, DateTime? startDate, DateTime? endDate)
        {
            return Search(accountNo, ssn, doctorCode, startDate, endDate, false);
        }

        /// <summary>
        /// The counts of the account's delivery queue: all queued reports, the abnormal and the stat
        /// ones (one entry).
        /// </summary>
        public List<ReportDeliveryCounts> GetReportDeliveryQueueCounts(string accountNo)
        {
            RequireAccount(accountNo);
            lock (_data)
            {
                var queued = _data.ReportQueue.Where(r => r.AccountNo == accountNo).ToList();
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
        /// Sends the report (of one of the user's accounts) to the account's interface. The stand-in
        /// has no interface engine: it records the send in InterfaceSends.
        /// </summary>
        public void SendToInterface(int accessionID, string user_inits, string reportType)
        {
            var user = CurrentUser();
            lock (_data)
            {
                if (!user.AccountNos.Contains(AccountOf(accessionID, reportType)))
                {
                    throw new FaultException(string.Format("No {0} report of accession {1} for this user.", reportType, accessionID));
                }
                _data.InterfaceSends.Add(new StandInInterfaceSend { AccessionID = accessionID, ReportType = reportType, UserInits = user_inits });
            }
        }

        /// <summary>
        /// Records a user's action on a report (by its GUID) in Audits.
        /// </summary>
        public void AuditUserAction(AuditAction action, Guid reportGuid, string username)
        {
            CurrentSession();
            lock (_data)
            {
                _data.Audits.Add(new StandInAudit { Action = action, ReportGuid = reportGuid, UserName = username });
            }
        }

        /// <summary>
        /// The ABN document of the session's current location. The stand-in builds no document: it
        /// serves the location's PDF from AbnDocuments; a fault when the location has none.
        /// </summary>
        public byte[] GetAbnDocument(Abn abn)
        {
            var location = CurrentSession().CurrentLocation;
            lock (_data)
            {
                var document = _data.AbnDocuments.FirstOrDefault(d => d.Location == location);
                if (document == null)
                {
                    throw new FaultException(string.Format("No ABN document for location {0}.", location ?? "(none set)"));
                }
                return document.Pdf;
            }
        }

        private List<ReportSearchResults> Search(string accountNo, string ssn, string doctorCode, DateTime? startDate, DateTime? endDate, bool final)
        {
            RequireAccount(accountNo);
            lock (_data)
            {
                return _data.SearchResults
                    .Where(r => r.AccountNo == accountNo && (r.HasReport == "Y") == final)
                    .Where(r => string.IsNullOrEmpty(ssn) || r.SSN == ssn)
                    .Where(r => string.IsNullOrEmpty(doctorCode) || r.DoctorCode == doctorCode)
                    .Where(r => startDate == null || r.ProcedureDate >= startDate.Value.Date)
                    .Where(r => endDate == null || r.ProcedureDate < endDate.Value.Date.AddDays(1))
                    .ToList();
            }
        }
    }
}
