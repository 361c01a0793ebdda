// Stand-in for the PathConnect web service and its SiteMinder sign-in page, which can't be had here.
// This file: the operations the stand-in does not serve (yet). Each throws NotSupportedException,
// which reaches the client as a fault naming the operation. To serve one, move it to
// PathConnectWebService.cs and make it work on the data.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ChargeLookup.Model;
using MiteTec.Model;
using MiteTec.Model.Enumerations;
using PathSys.AbnBuilder.Model;

namespace PathConnectStandIn
{
    public partial class PathConnectWebService
    {
        private static Exception NotServed([CallerMemberName] string operation = null)
        {
            return new NotSupportedException(operation + " is not served by the PathConnect stand-in.");
        }

        public string GetData(int value)
        {
            throw NotServed();
        }

        public string[] CheckClaims()
        {
            throw NotServed();
        }

        public bool ChangePassword(string username, string oldPassword, string newPassword)
        {
            throw NotServed();
        }

        public bool AcceptLicenseAgreement(DateTime agreementDateTime)
        {
            throw NotServed();
        }

        public bool IsClientValid(string accountNo)
        {
            throw NotServed();
        }

        public bool IsClientValidForReporting(string accountNo)
        {
            throw NotServed();
        }

        public bool IsPscValid(string pscCode)
        {
            throw NotServed();
        }

        public EligibilityResult CheckInsuranceEligibility(Patient patient, PatientInsurance ins)
        {
            throw NotServed();
        }

        public List<TestMenu> LoadTestMenus(string accountNo, bool loadTemplates)
        {
            throw NotServed();
        }

        public void SaveFavoriteTests(string accountNo, TestMenu favoritesMenu)
        {
            throw NotServed();
        }

        public List<Test> SearchTestsByExternalTestCode(string accountNo, string testCode)
        {
            throw NotServed();
        }

        public List<Test> SearchTestsByCptCode(string accountNo, string cptCode)
        {
            throw NotServed();
        }

        public List<Test> SearchTestsByDescription(string accountNo, string description)
        {
            throw NotServed();
        }

        public List<Test> SearchTestsByAccessionType(string accountNo, string accessionType)
        {
            throw NotServed();
        }

        public List<Test> SearchTestsByChartable(string accountNo, bool chartable)
        {
            throw NotServed();
        }

        public Requisition GetRequisitionByReqId(string accountNo, string reqId)
        {
            throw NotServed();
        }

        public DateTime? GetRequisitionLastUpdated(string accountNo, string reqId)
        {
            throw NotServed();
        }

        public Requisition GetRequisitionByAccountNoAndPlacerOrderId(string accountNo, string placerOrderId)
        {
            throw NotServed();
        }

        public Requisition SaveRequisition(Requisition requisition, bool saveInvalidReq)
        {
            throw NotServed();
        }

        public void CancelRequisition(string accountNo, string reqId, string UserName)
        {
            throw NotServed();
        }

        public List<RequisitionSearchResult> SearchRequisitionsByQuery(string accountNo, string pscCode, string status, DateTime? fromReqDate, DateTime? toReqDate, AccessionType? accessionType, TransportZone? transportZone, string ssn, string mrn, bool showSubReqs)
        {
            throw NotServed();
        }

        public List<RequisitionSearchResult> SearchRequisitionsByManifestId(string accountNo, string pscCode, string manifestId, bool showSubReqs)
        {
            throw NotServed();
        }

        public int GetRequisitionCountByManifestId(string accountNo, string pscCode, string manifestId)
        {
            throw NotServed();
        }

        public List<RequisitionSearchResult> SearchRequisitionsForDate(string accountNo, string pscCode, DateTime orderDate, bool showSubReqs)
        {
            throw NotServed();
        }

        public List<Manifest> GetManifestsBySearch(string accountNo, string pscCode, AccessionType? accessionType, DateTime? fromDate, DateTime? toDate, bool openOnly)
        {
            throw NotServed();
        }

        public Manifest GetManifestByManifestId(string accountNo, string pscCode, string manifestId)
        {
            throw NotServed();
        }

        public Manifest GetOpenManifest(string accountNo, string pscCode, AccessionType accessionType)
        {
            throw NotServed();
        }

        public void UpdateManifestStatus(string accountNo, string pscCode, string manifestId, string status)
        {
            throw NotServed();
        }

        public void RemoveRequisitionFromManifest(RequisitionSearchResult requisition)
        {
            throw NotServed();
        }

        public void AddRequisitionToManifest(RequisitionSearchResult requisition)
        {
            throw NotServed();
        }

        public bool PostRequisitionAutoAccession(Requisition requisition)
        {
            throw NotServed();
        }

        public List<ManifestTestComponentsTz> GetManifestTestComponentsTz(string manifestId, string testCode, string transportZone)
        {
            throw NotServed();
        }
    }
}
