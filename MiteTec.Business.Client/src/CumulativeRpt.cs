/*
 * Fetches cumulative result reports from the current user's web service proxy in four families:
 * clinical tests, surgical procedures, cytology Pap results and cytology DNA results. Each family
 * has variants scoped by patient (ssn), by physician (physCode) or by account alone. The Pap and
 * DNA families add totals by account and by all. Every method forwards its arguments to the proxy
 * method of the same name and returns the result unchanged. No method filters, checks dates or
 * caches, and UserAccess.CurrentUser with its proxy must be set before any call.
 */
using MiteTec.Business.Service.Contracts;
using MiteTec.Model;
using System;
using System.Collections.Generic;
namespace MiteTec.Business.Client
{
    // NOTE: This class is tightly coupled to UserAccess singleton & to IPathConnectWebService auto-generated proxy code.
    //       It is bad practice to use a singleton but I do not see a way to avoid it otherwise.
    //       Cut and paste coding is also not a good practice but I can't find a way to create .NET 4.0.3 proxy code that
    //       will work with the existing .NET 4.5.2 client.
    public class CumulativeRpt
    {

        #region Public Methods
        /// <summary>
        /// Clinical results for one test code within a result-date range, narrowed to one patient
        /// by ssn. Here accountNo is passed before ssn, the reverse of the surgical and cytology
        /// patient variants.
        /// </summary>
        public CumulativeRptClinical GetCumulativeRptClinicalByPatient(string testCode, DateTime resultDateFrom, DateTime resultDateTo,
                                                                       string accountNo, string ssn)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetCumulativeRptClinicalByPatient(testCode, resultDateFrom, resultDateTo, accountNo, ssn);
        }

        /// <summary>
        /// Same clinical query, narrowed to one physician code within the account instead of a
        /// patient.
        /// </summary>
        public CumulativeRptClinical GetCumulativeRptClinicalByPhys(string testCode, DateTime resultDateFrom, DateTime resultDateTo,
                                                                    string accountNo, string physCode)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetCumulativeRptClinicalByPhys(testCode, resultDateFrom, resultDateTo, accountNo, physCode);
        }

        /// <summary>
        /// Account-wide clinical results for the test code, with no patient or physician narrowing.
        /// </summary>
        public CumulativeRptClinical GetCumulativeRptClinicalByAccount(string testCode, DateTime resultDateFrom, DateTime resultDateTo, string accountNo)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetCumulativeRptClinicalByAccount(testCode, resultDateFrom, resultDateTo, accountNo);
        }

        /// <summary>
        /// Surgical results by procedure report type and procedure-date range for one patient. ssn
        /// precedes accountNo here, and both are strings, so swapping them compiles but sends the
        /// wrong values.
        /// </summary>
        public List<SurgicalResult> GetCumulativeRptSurgicalByPatient(string procedureReportType, DateTime procedureDateFrom, DateTime procedureDateTo,
                                                                      string ssn, string accountNo)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetCumulativeRptSurgicalByPatient(procedureReportType, procedureDateFrom, procedureDateTo, ssn, accountNo);
        }

        /// <summary>
        /// Surgical results for one physician within the account, with accountNo before physCode.
        /// </summary>
        public List<SurgicalResult> GetCumulativeRptSurgicalByPhys(string procedureReportType, DateTime procedureDateFrom, DateTime procedureDateTo,
                                                                   string accountNo, string physCode)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetCumulativeRptSurgicalByPhys(procedureReportType, procedureDateFrom, procedureDateTo, accountNo, physCode);
        }

        /// <summary>
        /// Surgical results for the whole account, with no patient or physician argument.
        /// </summary>
        public List<SurgicalResult> GetCumulativeRptSurgicalByAccount(string procedureReportType, DateTime procedureDateFrom, DateTime procedureDateTo, string accountNo)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetCumulativeRptSurgicalByAccount(procedureReportType, procedureDateFrom, procedureDateTo, accountNo);
        }

        /// <summary>
        /// Pap results filtered by the diagnosis string and procedure dates for one patient. As in
        /// the surgical patient variant, ssn comes before accountNo.
        /// </summary>
        public List<CytologyResult> GetCumulativeRptCytoPapByPatient(string diagnosis, DateTime procedureDateFrom, DateTime procedureDateTo,
                                                                     string ssn, string accountNo)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetCumulativeRptCytoPapByPatient(diagnosis, procedureDateFrom, procedureDateTo, ssn, accountNo);
        }
       
        /// <summary>
        /// Pap results for one physician within the account.
        /// </summary>
        public List<CytologyResult> GetCumulativeRptCytoPapByPhys(string diagnosis, DateTime procedureDateFrom, DateTime procedureDateTo,
                                                                  string accountNo, string physCode)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetCumulativeRptCytoPapByPhys(diagnosis, procedureDateFrom, procedureDateTo, accountNo, physCode);
        }

        /// <summary>
        /// Pap results across the account.
        /// </summary>
        public List<CytologyResult> GetCumulativeRptCytoPapByAccount(string diagnosis, DateTime procedureDateFrom, DateTime procedureDateTo, string accountNo)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetCumulativeRptCytoPapByAccount(diagnosis, procedureDateFrom, procedureDateTo, accountNo);
        }

        /// <summary>
        /// Returns aggregated CytologyPapTotals rows rather than individual results, for one
        /// account.
        /// </summary>
        public List<CytologyPapTotals> GetCumulativeRptCytoPapTotByAccount(string diagnosis, DateTime procedureDateFrom, DateTime procedureDateTo, string accountNo)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetCumulativeRptCytoPapTotByAccount(diagnosis, procedureDateFrom, procedureDateTo, accountNo);
        }
        
        /// <summary>
        /// Despite the ByAll name, this still takes accountNo and forwards it just like the
        /// by-account totals method.
        /// </summary>
        public List<CytologyPapTotals> GetCumulativeRptCytoPapTotByAll(string diagnosis, DateTime procedureDateFrom, DateTime procedureDateTo, string accountNo)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetCumulativeRptCytoPapTotByAll(diagnosis, procedureDateFrom, procedureDateTo, accountNo);
        }

        /// <summary>
        /// DNA results for one patient, with nine bool flags named for individual tests followed by
        /// a testResult string. The flags are positional and share one type, so their order must
        /// match the proxy exactly.
        /// </summary>
        public List<CytologyResult> GetCumulativeRptCytoDNAByPatient(bool testHpv, bool testHpv16, bool testHpv18, bool testHpvO, bool testHsv, bool testGonorrhoeae, bool testChlamydia, 
                                                        bool testDtex, bool TestCERF, string testResult, DateTime procedureDateFrom, DateTime procedureDateTo, string ssn, string accountNo)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetCumulativeRptCytoDNAByPatient(testHpv, testHpv16, testHpv18, testHpvO, testHsv, testGonorrhoeae, testChlamydia, testDtex, TestCERF,
                                                                                testResult, procedureDateFrom, procedureDateTo, ssn, accountNo);
        }

        /// <summary>
        /// Same DNA query for one physician; accountNo precedes physCode at the end of the list.
        /// </summary>
        public List<CytologyResult> GetCumulativeRptCytoDNAByPhys(bool testHpv, bool testHpv16, bool testHpv18, bool testHpvO, bool testHsv, bool testGonorrhoeae, bool testChlamydia, 
                                                        bool testDtex, bool TestCERF, string testResult, DateTime procedureDateFrom, DateTime procedureDateTo, string accountNo, string physCode)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetCumulativeRptCytoDNAByPhys(testHpv, testHpv16, testHpv18, testHpvO, testHsv, testGonorrhoeae, testChlamydia, testDtex, TestCERF,
                                                                                testResult, procedureDateFrom, procedureDateTo, accountNo, physCode);
        }

        /// <summary>
        /// Account-wide DNA results with the same nine flags and testResult.
        /// </summary>
        public List<CytologyResult> GetCumulativeRptCytoDNAByAccount(bool testHpv, bool testHpv16, bool testHpv18, bool testHpvO, bool testHsv, bool testGonorrhoeae, bool testChlamydia, 
                                                        bool testDTEX, bool TestCERF, string testResult, DateTime procedureDateFrom, DateTime procedureDateTo, string accountNo)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetCumulativeRptCytoDNAByAccount(testHpv, testHpv16, testHpv18, testHpvO,
                testHsv, testGonorrhoeae, testChlamydia, testDTEX, TestCERF, testResult, procedureDateFrom, procedureDateTo, accountNo);
        }

        /// <summary>
        /// Returns CytologyDNATotals aggregates for one account instead of individual results.
        /// </summary>
        public List<CytologyDNATotals> GetCumulativeRptCytoDNATotByAccount(bool testHpv, bool testHpv16, bool testHpv18, bool testHpvO, bool testHsv, bool testGonorrhoeae, bool testChlamydia,
                                                        bool testDTEX, bool TestCERF, string testResult, DateTime procedureDateFrom, DateTime procedureDateTo, string accountNo)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetCumulativeRptCytoDNATotByAccount(testHpv, testHpv16, testHpv18, testHpvO, testHsv, testGonorrhoeae, 
                testChlamydia, testDTEX, TestCERF, testResult, procedureDateFrom, procedureDateTo, accountNo);
        }

        /// <summary>
        /// Totals variant named ByAll that still receives and forwards accountNo.
        /// </summary>
        public List<CytologyDNATotals> GetCumulativeRptCytoDNATotByAll(bool testHpv, bool testHpv16, bool testHpv18, bool testHpvO, bool testHsv, bool testGonorrhoeae, bool testChlamydia, 
                                                        bool testDTEX, bool TestCERF, string testResult, DateTime procedureDateFrom, DateTime procedureDateTo, string accountNo)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetCumulativeRptCytoDNATotByAll(testHpv, testHpv16, testHpv18, testHpvO, testHsv, testGonorrhoeae,testChlamydia, 
                                                        testDTEX, TestCERF, testResult, procedureDateFrom, procedureDateTo, accountNo);
        }
        #endregion
    }
}
