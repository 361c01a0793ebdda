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

        public CumulativeRptClinical GetCumulativeRptClinicalByPatient(string Test_Code, DateTime ResultDateFrom, DateTime ResultDateTo, string Account_No, string SSN)
        {
            throw NotServed();
        }

        public CumulativeRptClinical GetCumulativeRptClinicalByPhys(string Test_Code, DateTime ResultDateFrom, DateTime ResultDateTo, string Account_No, string Phys_Code)
        {
            throw NotServed();
        }

        public CumulativeRptClinical GetCumulativeRptClinicalByAccount(string Test_Code, DateTime ResultDateFrom, DateTime ResultDateTo, string Account_No)
        {
            throw NotServed();
        }

        public List<SurgicalResult> GetCumulativeRptSurgicalByPatient(string Procedure_Name, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string SSN, string Account_No)
        {
            throw NotServed();
        }

        public List<SurgicalResult> GetCumulativeRptSurgicalByPhys(string Procedure_Name, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string Account_No, string Phys_Code)
        {
            throw NotServed();
        }

        public List<SurgicalResult> GetCumulativeRptSurgicalByAccount(string Procedure_Name, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string Account_No)
        {
            throw NotServed();
        }

        public List<CytologyResult> GetCumulativeRptCytoPapByPatient(string Diagnosis, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string SSN, string Account_No)
        {
            throw NotServed();
        }

        public List<CytologyResult> GetCumulativeRptCytoPapByPhys(string Diagnosis, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string Account_No, string Phys_Code)
        {
            throw NotServed();
        }

        public List<CytologyResult> GetCumulativeRptCytoPapByAccount(string Diagnosis, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string Account_No)
        {
            throw NotServed();
        }

        public List<CytologyPapTotals> GetCumulativeRptCytoPapTotByAccount(string Diagnosis, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string Account_No)
        {
            throw NotServed();
        }

        public List<CytologyPapTotals> GetCumulativeRptCytoPapTotByAll(string Diagnosis, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string Account_No)
        {
            throw NotServed();
        }

        public List<CytologyResult> GetCumulativeRptCytoDNAByPatient(bool Test_HPV, bool Test_HPV16, bool Test_HPV18, bool Test_HPVO, bool Test_HSV, bool Test_Gonorrhoeae, bool Test_Chlamydia, bool Test_DTEX, bool Test_CERF, string Test_Result, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string SSN, string Account_No)
        {
            throw NotServed();
        }

        public List<CytologyResult> GetCumulativeRptCytoDNAByPhys(bool Test_HPV, bool Test_HPV16, bool Test_HPV18, bool Test_HPVO, bool Test_HSV, bool Test_Gonorrhoeae, bool Test_Chlamydia, bool Test_DTEX, bool Test_CERF, string Test_Result, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string Account_No, string Phys_Code)
        {
            throw NotServed();
        }

        public List<CytologyResult> GetCumulativeRptCytoDNAByAccount(bool Test_HPV, bool Test_HPV16, bool Test_HPV18, bool Test_HPVO, bool Test_HSV, bool Test_Gonorrhoeae, bool Test_Chlamydia, bool Test_DTEX, bool Test_CERF, string Test_Result, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string Account_No)
        {
            throw NotServed();
        }

        public List<CytologyDNATotals> GetCumulativeRptCytoDNATotByAccount(bool Test_HPV, bool Test_HPV16, bool Test_HPV18, bool Test_HPVO, bool Test_HSV, bool Test_Gonorrhoeae, bool Test_Chlamydia, bool Test_DTEX, bool Test_CERF, string Test_Result, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string Account_No)
        {
            throw NotServed();
        }

        public List<CytologyDNATotals> GetCumulativeRptCytoDNATotByAll(bool Test_HPV, bool Test_HPV16, bool Test_HPV18, bool Test_HPVO, bool Test_HSV, bool Test_Gonorrhoeae, bool Test_Chlamydia, bool Test_DTEX, bool Test_CERF, string Test_Result, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string Account_No)
        {
            throw NotServed();
        }

        public List<Test> SearchTestsByTestCode(string accountNo, string testCode)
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

        public List<TestAOEQuestion> GetTestAOEQuestions(string testCode)
        {
            throw NotServed();
        }

        public List<TestIcdDefault> GetTestIcdDefaults(string testCode)
        {
            throw NotServed();
        }

        public List<SpecimenContainer> GetSpecimenContainers()
        {
            throw NotServed();
        }

        public List<SpecimenRequirement> GetSpecimenRequirementsByTestCode(string testCode)
        {
            throw NotServed();
        }

        public List<ChargesReportItem> GetNewChargesByAccount(string accountNo, BillingType billMethod)
        {
            throw NotServed();
        }

        public List<ChargesReportItem> GetChargesByAccountByDate(string accountNo, BillingType billMethod, DateTime fromDate, DateTime toDate, bool byProcedureDate)
        {
            throw NotServed();
        }

        public void AcceptCharges(string accountNo, BillingType billMethod)
        {
            throw NotServed();
        }

        public bool IsCourierCallInLocation(string LocationCode, string LocationType)
        {
            throw NotServed();
        }

        public DateTime? GetCourierCutoffTime(string LocationCode, string LocationType)
        {
            throw NotServed();
        }

        public DateTime? GetCourierNextPickupTime(string LocationCode, string LocationType)
        {
            throw NotServed();
        }

        public List<CourierSchedule> GetCourierSchedule(bool IsCallInLocation, string LocationCode, string LocationType)
        {
            throw NotServed();
        }

        public List<ComplianceProblemInfo> ValidateClinicalTestsForRequisition(Requisition Requisition, bool overrideModifiers)
        {
            throw NotServed();
        }

        public List<ComplianceProblemInfo> ValidateClinicalTests(IList<Test> tests, IList<IcdCode> icdCodes, string codingSystem)
        {
            throw NotServed();
        }

        public DateTime? GetLastOrderDate(string accountNo, string ssn, string orderedTestCode)
        {
            throw NotServed();
        }

        public DateTime? GetLastOrderDateForResult(string accountNo, string ssn, string resultCode, string resultValue)
        {
            throw NotServed();
        }

        public DateTime? GetLastOrderDateForOrderAndResult(string accountNo, string ssn, string orderedTestCode, string resultCode, string resultValue)
        {
            throw NotServed();
        }

        public TestChargeInfo GetTestCharges(ChargeCodeSearchInfo searchInfo)
        {
            throw NotServed();
        }

        public IList<TestChargeInfo> GetTestChargesForRequisition(Requisition requisition)
        {
            throw NotServed();
        }

        public List<MiteTec.Model.TestRule.TestRule> GetTestRules(string testName)
        {
            throw NotServed();
        }
    }
}
