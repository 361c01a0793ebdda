// Stand-in for the PathConnect web service and its SiteMinder sign-in page, which can't be had here.
// This file: the Results area's operations (cumulative reports, charges, charge codes, compliance
// check, courier), over the lists of StandInData.Results.cs and the LMRP lists of the look-ups.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using ChargeLookup.Model;
using MiteTec.Model;
using MiteTec.Model.Enumerations;

namespace PathConnectStandIn
{
    public partial class PathConnectWebService
    {
        /// <summary>
        /// The DNA tests of the cytology results (their SpecimenTest), in the order of the flags
        /// that pick them. Other cytology results whose SpecimenTest is "PAP" are Pap results.
        /// </summary>
        private static readonly string[] DnaTests = { "HPV", "HPV16", "HPV18", "HPVO", "HSV", "Gonorrhoeae", "Chlamydia", "DTEX", "CERF" };

        /// <summary>
        /// The clinical results of the patient (SSN) in the account for the test, in the date range.
        /// </summary>
        public CumulativeRptClinical GetCumulativeRptClinicalByPatient(string Test_Code, DateTime ResultDateFrom, DateTime ResultDateTo, string Account_No, string SSN)
        {
            return ClinicalReport(Test_Code, ResultDateFrom, ResultDateTo, Account_No, null, SSN);
        }

        public CumulativeRptClinical GetCumulativeRptClinicalByPhys(string Test_Code, DateTime ResultDateFrom, DateTime ResultDateTo, string Account_No, string Phys_Code)
        {
            return ClinicalReport(Test_Code, ResultDateFrom, ResultDateTo, Account_No, Phys_Code, null);
        }

        public CumulativeRptClinical GetCumulativeRptClinicalByAccount(string Test_Code, DateTime ResultDateFrom, DateTime ResultDateTo, string Account_No)
        {
            return ClinicalReport(Test_Code, ResultDateFrom, ResultDateTo, Account_No, null, null);
        }

        /// <summary>
        /// The surgical results of the patient in the account with this procedure (any when blank),
        /// by procedure date.
        /// </summary>
        public List<SurgicalResult> GetCumulativeRptSurgicalByPatient(string Procedure_Name, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string SSN, string Account_No)
        {
            return SurgicalReport(Procedure_Name, ProcedureDateFrom, ProcedureDateTo, Account_No, null, SSN);
        }

        public List<SurgicalResult> GetCumulativeRptSurgicalByPhys(string Procedure_Name, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string Account_No, string Phys_Code)
        {
            return SurgicalReport(Procedure_Name, ProcedureDateFrom, ProcedureDateTo, Account_No, Phys_Code, null);
        }

        public List<SurgicalResult> GetCumulativeRptSurgicalByAccount(string Procedure_Name, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string Account_No)
        {
            return SurgicalReport(Procedure_Name, ProcedureDateFrom, ProcedureDateTo, Account_No, null, null);
        }

        /// <summary>
        /// The Pap results of the patient in the account with this diagnosis (any when blank), by
        /// date taken.
        /// </summary>
        public List<CytologyResult> GetCumulativeRptCytoPapByPatient(string Diagnosis, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string SSN, string Account_No)
        {
            return PapResults(Diagnosis, ProcedureDateFrom, ProcedureDateTo, Account_No, null, SSN);
        }

        public List<CytologyResult> GetCumulativeRptCytoPapByPhys(string Diagnosis, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string Account_No, string Phys_Code)
        {
            return PapResults(Diagnosis, ProcedureDateFrom, ProcedureDateTo, Account_No, Phys_Code, null);
        }

        public List<CytologyResult> GetCumulativeRptCytoPapByAccount(string Diagnosis, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string Account_No)
        {
            return PapResults(Diagnosis, ProcedureDateFrom, ProcedureDateTo, Account_No, null, null);
        }

        /// <summary>
        /// The account's Pap results counted per diagnosis: TotDiag of the diagnosis, TotDiagAll of
        /// all diagnoses.
        /// </summary>
        public List<CytologyPapTotals> GetCumulativeRptCytoPapTotByAccount(string Diagnosis, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string Account_No)
        {
            return PapTotals(Diagnosis, ProcedureDateFrom, ProcedureDateTo, Account_No, true);
        }

        /// <summary>
        /// The Pap results of every account counted as GetCumulativeRptCytoPapTotByAccount does.
        /// </summary>
        public List<CytologyPapTotals> GetCumulativeRptCytoPapTotByAll(string Diagnosis, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string Account_No)
        {
            return PapTotals(Diagnosis, ProcedureDateFrom, ProcedureDateTo, Account_No, false);
        }

        /// <summary>
        /// The patient's results of the DNA tests whose flags are set, with this result (any when
        /// blank), by date taken.
        /// </summary>
        public List<CytologyResult> GetCumulativeRptCytoDNAByPatient(bool Test_HPV, bool Test_HPV16, bool Test_HPV18, bool Test_HPVO, bool Test_HSV, bool Test_Gonorrhoeae, bool Test_Chlamydia, bool Test_DTEX, bool Test_CERF, string Test_Result, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string SSN, string Account_No)
        {
            var tests = new[] { Test_HPV, Test_HPV16, Test_HPV18, Test_HPVO, Test_HSV, Test_Gonorrhoeae, Test_Chlamydia, Test_DTEX, Test_CERF };
            return DnaResults(tests, Test_Result, ProcedureDateFrom, ProcedureDateTo, Account_No, null, SSN);
        }

        public List<CytologyResult> GetCumulativeRptCytoDNAByPhys(bool Test_HPV, bool Test_HPV16, bool Test_HPV18, bool Test_HPVO, bool Test_HSV, bool Test_Gonorrhoeae, bool Test_Chlamydia, bool Test_DTEX, bool Test_CERF, string Test_Result, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string Account_No, string Phys_Code)
        {
            var tests = new[] { Test_HPV, Test_HPV16, Test_HPV18, Test_HPVO, Test_HSV, Test_Gonorrhoeae, Test_Chlamydia, Test_DTEX, Test_CERF };
            return DnaResults(tests, Test_Result, ProcedureDateFrom, ProcedureDateTo, Account_No, Phys_Code, null);
        }

        public List<CytologyResult> GetCumulativeRptCytoDNAByAccount(bool Test_HPV, bool Test_HPV16, bool Test_HPV18, bool Test_HPVO, bool Test_HSV, bool Test_Gonorrhoeae, bool Test_Chlamydia, bool Test_DTEX, bool Test_CERF, string Test_Result, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string Account_No)
        {
            var tests = new[] { Test_HPV, Test_HPV16, Test_HPV18, Test_HPVO, Test_HSV, Test_Gonorrhoeae, Test_Chlamydia, Test_DTEX, Test_CERF };
            return DnaResults(tests, Test_Result, ProcedureDateFrom, ProcedureDateTo, Account_No, null, null);
        }

        /// <summary>
        /// The account's DNA results counted per test and result: TotResult of the result,
        /// TotResultAll of all results of the test.
        /// </summary>
        public List<CytologyDNATotals> GetCumulativeRptCytoDNATotByAccount(bool Test_HPV, bool Test_HPV16, bool Test_HPV18, bool Test_HPVO, bool Test_HSV, bool Test_Gonorrhoeae, bool Test_Chlamydia, bool Test_DTEX, bool Test_CERF, string Test_Result, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string Account_No)
        {
            var tests = new[] { Test_HPV, Test_HPV16, Test_HPV18, Test_HPVO, Test_HSV, Test_Gonorrhoeae, Test_Chlamydia, Test_DTEX, Test_CERF };
            return DnaTotals(tests, Test_Result, ProcedureDateFrom, ProcedureDateTo, Account_No, true);
        }

        /// <summary>
        /// The DNA results of every account counted as GetCumulativeRptCytoDNATotByAccount does.
        /// </summary>
        public List<CytologyDNATotals> GetCumulativeRptCytoDNATotByAll(bool Test_HPV, bool Test_HPV16, bool Test_HPV18, bool Test_HPVO, bool Test_HSV, bool Test_Gonorrhoeae, bool Test_Chlamydia, bool Test_DTEX, bool Test_CERF, string Test_Result, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string Account_No)
        {
            var tests = new[] { Test_HPV, Test_HPV16, Test_HPV18, Test_HPVO, Test_HSV, Test_Gonorrhoeae, Test_Chlamydia, Test_DTEX, Test_CERF };
            return DnaTotals(tests, Test_Result, ProcedureDateFrom, ProcedureDateTo, Account_No, false);
        }

        /// <summary>
        /// The account's charges for this billing method that it has not accepted yet.
        /// </summary>
        public List<ChargesReportItem> GetNewChargesByAccount(string accountNo, BillingType billMethod)
        {
            RequireAccount(accountNo);
            lock (_data)
            {
                return Charges(accountNo, billMethod).Where(c => !c.Accepted).Select(c => c.Item).OrderBy(i => i.ProcedureDate).ToList();
            }
        }

        /// <summary>
        /// The account's charges for this billing method whose procedure date (byProcedureDate) or
        /// bill (posting) date is in the range, accepted or not.
        /// </summary>
        public List<ChargesReportItem> GetChargesByAccountByDate(string accountNo, BillingType billMethod, DateTime fromDate, DateTime toDate, bool byProcedureDate)
        {
            RequireAccount(accountNo);
            lock (_data)
            {
                return Charges(accountNo, billMethod).Select(c => c.Item)
                    .Where(i => InRange(byProcedureDate ? i.ProcedureDate : i.BillDate, fromDate, toDate))
                    .OrderBy(i => byProcedureDate ? i.ProcedureDate : i.BillDate).ToList();
            }
        }

        /// <summary>
        /// Accepts the account's new charges for this billing method: they are no longer new.
        /// </summary>
        public void AcceptCharges(string accountNo, BillingType billMethod)
        {
            RequireAccount(accountNo);
            lock (_data)
            {
                foreach (var charge in Charges(accountNo, billMethod))
                {
                    charge.Accepted = true;
                }
            }
        }

        /// <summary>
        /// The charge-code tree of the test (null for an unknown test). A charge code requires
        /// pre-authorization when the test is billed to the patient's insurance (bill method 4)
        /// and the payor pre-authorizes that code. Group number and date of service are not used.
        /// </summary>
        public TestChargeInfo GetTestCharges(ChargeCodeSearchInfo searchInfo)
        {
            CurrentUser();
            lock (_data)
            {
                var charges = _data.TestCharges.FirstOrDefault(t => t.TestCode == searchInfo.TestCode);
                return charges == null ? null : ChargesFor(charges, searchInfo);
            }
        }

        /// <summary>
        /// GetTestCharges for each ordered test of the requisition (its bill method and its
        /// patient's first insurance); unknown tests are left out.
        /// </summary>
        public IList<TestChargeInfo> GetTestChargesForRequisition(Requisition requisition)
        {
            var insurance = requisition.Patient != null && requisition.Patient.HasInsurance ? requisition.Patient.PtInsuranceRecords[0] : null;
            return requisition.Orders.Select(o => GetTestCharges(new ChargeCodeSearchInfo
            {
                BillMethod = (int)requisition.PayMethod,
                DateOfService = requisition.ProcedureDateTime,
                PayorCode = insurance == null ? "" : insurance.Payor.PathSysCode,
                PayorGroupNo = insurance == null ? "" : insurance.Group,
                TestCode = o.TestCode
            })).Where(c => c != null).ToList();
        }

        /// <summary>
        /// Checks the requisition's clinical tests against the LMRP lists, each with its own ICD
        /// codes (else the requisition's), in the requisition's coding system. The stand-in does
        /// not use overrideModifiers.
        /// </summary>
        public List<ComplianceProblemInfo> ValidateClinicalTestsForRequisition(Requisition Requisition, bool overrideModifiers)
        {
            CurrentUser();
            var codingSystem = Requisition.CodingSystem;
            lock (_data)
            {
                return Requisition.Orders.Where(o => o.Test != null && o.Test.AccessionType == AccessionType.ClinicalLab)
                    .Select(o => MedicalNecessityProblem(o.TestCode,
                        o.Test.GetValidChargeCode(o.CollectedDateTime, o.PayMethod, o.UseHCPCS, Requisition.IsNoInsuranceSelfPay),
                        o.IcdCodes != null && o.IcdCodes.Count > 0 ? o.IcdCodes : Requisition.IcdCodes, codingSystem))
                    .Where(p => p != null).ToList();
            }
        }

        /// <summary>
        /// Checks each test (its CPT code valid today) with the ICD codes of the coding system
        /// against the LMRP lists.
        /// </summary>
        public List<ComplianceProblemInfo> ValidateClinicalTests(IList<Test> tests, IList<IcdCode> icdCodes, string codingSystem)
        {
            CurrentUser();
            lock (_data)
            {
                return tests.Select(t => MedicalNecessityProblem(t.TestCode, t.GetValidChargeCode(DateTime.Now, BillingType.PatientBill, false, false), icdCodes, codingSystem))
                    .Where(p => p != null).ToList();
            }
        }

        /// <summary>
        /// A location with a will-call stop is a call-in location: the courier comes when called.
        /// </summary>
        public bool IsCourierCallInLocation(string LocationCode, string LocationType)
        {
            lock (_data)
            {
                return CourierStops(LocationCode, LocationType).Any(s => s.Will_Call);
            }
        }

        /// <summary>
        /// The time of the next will-call stop (the cut-off for calling the courier), service time
        /// (US Central); null when there is none.
        /// </summary>
        public DateTime? GetCourierCutoffTime(string LocationCode, string LocationType)
        {
            lock (_data)
            {
                return NextStop(CourierStops(LocationCode, LocationType).Where(s => s.Will_Call));
            }
        }

        /// <summary>
        /// The time of the next regular pick-up, service time (US Central); null when there is none.
        /// </summary>
        public DateTime? GetCourierNextPickupTime(string LocationCode, string LocationType)
        {
            lock (_data)
            {
                return NextStop(CourierStops(LocationCode, LocationType).Where(s => !s.Will_Call));
            }
        }

        /// <summary>
        /// The location's stops by time of day; its will-call stops only for a call-in location.
        /// </summary>
        public List<CourierSchedule> GetCourierSchedule(bool IsCallInLocation, string LocationCode, string LocationType)
        {
            lock (_data)
            {
                return CourierStops(LocationCode, LocationType).Where(s => IsCallInLocation || !s.Will_Call)
                    .OrderBy(s => s.Stop_DateTime.TimeOfDay).ToList();
            }
        }

        private CumulativeRptClinical ClinicalReport(string testCode, DateTime from, DateTime to, string accountNo, string physCode, string ssn)
        {
            RequireAccount(accountNo);
            lock (_data)
            {
                var rows = Results(_data.ClinicalResults, r => r.Accession_Id, accountNo, physCode)
                    .Where(r => r.Test_Code == testCode && InRange(r.ResultDateTime, from, to) && (ssn == null || r.SSN == ssn))
                    .OrderBy(r => r.ResultDateTime).ToList();
                // Chartable when every result is a number; the range spans the values and the normal bounds in use.
                float value;
                var report = new CumulativeRptClinical
                {
                    ClinicalResult = rows,
                    IsChartable = rows.Count > 0 && rows.All(r => float.TryParse(r.TestResultText, out value)),
                    UseTestNormalLo = rows.Any(r => r.TestNormalLoValue != 0),
                    UseTestNormalHi = rows.Any(r => r.TestNormalHiValue != 0)
                };
                var bounds = rows.Select(r => r.TestResultValue)
                    .Concat(rows.Where(r => report.UseTestNormalLo).Select(r => r.TestNormalLoValue))
                    .Concat(rows.Where(r => report.UseTestNormalHi).Select(r => r.TestNormalHiValue)).ToList();
                report.ChartRangeMin = bounds.Count > 0 ? bounds.Min() : 0;
                report.ChartRangeMax = bounds.Count > 0 ? bounds.Max() : 0;
                return report;
            }
        }

        private List<SurgicalResult> SurgicalReport(string procedure, DateTime from, DateTime to, string accountNo, string physCode, string ssn)
        {
            RequireAccount(accountNo);
            lock (_data)
            {
                return Results(_data.SurgicalResults, r => r.Accession_Id, accountNo, physCode)
                    .Where(r => Matches(procedure, r.Procedure_Name) && InRange(r.Procedure_Date, from, to) && (ssn == null || r.SSN == ssn))
                    .OrderBy(r => r.Procedure_Date).ToList();
            }
        }

        private List<CytologyResult> PapResults(string diagnosis, DateTime from, DateTime to, string accountNo, string physCode, string ssn)
        {
            RequireAccount(accountNo);
            lock (_data)
            {
                return Cytology(accountNo, physCode, ssn, from, to)
                    .Where(r => string.Equals(r.SpecimenTest, "PAP", StringComparison.OrdinalIgnoreCase) && Matches(diagnosis, r.DiagnosisResult))
                    .ToList();
            }
        }

        private List<CytologyPapTotals> PapTotals(string diagnosis, DateTime from, DateTime to, string accountNo, bool accountOnly)
        {
            RequireAccount(accountNo);
            lock (_data)
            {
                var rows = Cytology(accountOnly ? accountNo : null, null, null, from, to)
                    .Where(r => string.Equals(r.SpecimenTest, "PAP", StringComparison.OrdinalIgnoreCase)).ToList();
                return rows.GroupBy(r => r.DiagnosisResult).Where(g => Matches(diagnosis, g.Key)).OrderBy(g => g.Key)
                    .Select(g => new CytologyPapTotals { Diagnosis = g.Key, TotDiag = g.Count(), TotDiagAll = rows.Count }).ToList();
            }
        }

        private List<CytologyResult> DnaResults(bool[] tests, string result, DateTime from, DateTime to, string accountNo, string physCode, string ssn)
        {
            RequireAccount(accountNo);
            lock (_data)
            {
                var picked = DnaTests.Where((name, i) => tests[i]).ToList();
                return Cytology(accountNo, physCode, ssn, from, to)
                    .Where(r => picked.Contains(r.SpecimenTest, StringComparer.OrdinalIgnoreCase) && Matches(result, r.DiagnosisResult)).ToList();
            }
        }

        private List<CytologyDNATotals> DnaTotals(bool[] tests, string result, DateTime from, DateTime to, string accountNo, bool accountOnly)
        {
            RequireAccount(accountNo);
            lock (_data)
            {
                var picked = DnaTests.Where((name, i) => tests[i]).ToList();
                var rows = Cytology(accountOnly ? accountNo : null, null, null, from, to)
                    .Where(r => picked.Contains(r.SpecimenTest, StringComparer.OrdinalIgnoreCase)).ToList();
                return rows.GroupBy(r => new { r.SpecimenTest, r.DiagnosisResult }).Where(g => Matches(result, g.Key.DiagnosisResult))
                    .OrderBy(g => g.Key.SpecimenTest).ThenBy(g => g.Key.DiagnosisResult)
                    .Select(g => new CytologyDNATotals
                    {
                        TestName = g.Key.SpecimenTest, TestResult = g.Key.DiagnosisResult, TotResult = g.Count(),
                        TotResultAll = rows.Count(r => r.SpecimenTest == g.Key.SpecimenTest)
                    }).ToList();
            }
        }

        /// <summary>
        /// The cytology results taken in the date range, of the account (every account when null),
        /// physician and patient (any when null), by date taken.
        /// </summary>
        private IEnumerable<CytologyResult> Cytology(string accountNo, string physCode, string ssn, DateTime from, DateTime to)
        {
            return Results(_data.CytologyResults, r => r.Accession_Id, accountNo, physCode)
                .Where(r => InRange(r.DateTaken, from, to) && (ssn == null || r.SSN == ssn)).OrderBy(r => r.DateTaken);
        }

        /// <summary>
        /// The results whose accession is the account's (any account when null) and, when given,
        /// the physician's.
        /// </summary>
        private IEnumerable<T> Results<T>(IEnumerable<T> results, Func<T, int> accessionId, string accountNo, string physCode)
        {
            var accessions = _data.ResultAccessions
                .Where(a => (accountNo == null || a.AccountNo == accountNo) && (physCode == null || a.PhysCode == physCode))
                .Select(a => a.AccessionId).ToList();
            return results.Where(r => accessions.Contains(accessionId(r)));
        }

        private IEnumerable<StandInCharge> Charges(string accountNo, BillingType billMethod)
        {
            return _data.Charges.Where(c => c.AccountNo == accountNo && c.BillMethod == billMethod);
        }

        /// <summary>
        /// A copy of the charge-code tree whose charge entries say whether they need pre-authorization.
        /// </summary>
        private TestChargeInfo ChargesFor(TestChargeInfo node, ChargeCodeSearchInfo searchInfo)
        {
            Func<IList<TestChargeInfo>, IList<TestChargeInfo>> children = list => list == null ? null : list.Select(n => ChargesFor(n, searchInfo)).ToList();
            var entry = node.ChargeEntry;
            return new TestChargeInfo
            {
                TestCode = node.TestCode, MultiOrder = node.MultiOrder, Description = node.Description,
                ComponentTestCharges = children(node.ComponentTestCharges), AnatomicCharges = children(node.AnatomicCharges),
                ChargeEntry = entry == null ? null : new ChargeEntry
                {
                    ChargeCode = entry.ChargeCode, ChargeCodeType = entry.ChargeCodeType, Units = entry.Units,
                    RequiresPreAuthorization = searchInfo.BillMethod == (int)BillingType.PatientBill
                        && _data.PreAuthorizations.Any(p => p.PayorCode == searchInfo.PayorCode && p.ChargeCode == entry.ChargeCode)
                }
            };
        }

        /// <summary>
        /// A problem when one of the ICD codes is excluded for the CPT code (MedNecExc), or when the
        /// CPT code has inclusions in the coding system and none of the ICD codes is one (MedNecInc);
        /// else null.
        /// </summary>
        private ComplianceProblemInfo MedicalNecessityProblem(string testCode, string cptCode, IEnumerable<IcdCode> icdCodes, string codingSystem)
        {
            var codes = icdCodes.Select(c => c.Code).ToList();
            Func<List<StandInLmrpCode>, List<string>> listed = lmrp => lmrp
                .Where(l => l.CptCode == cptCode && l.CodingSystem == codingSystem).Select(l => l.IcdCode).ToList();
            var excluded = listed(_data.LmrpExclusions).Intersect(codes).ToList();
            if (excluded.Count > 0)
            {
                return new ComplianceProblemInfo(ComplianceProblemType.MedNecExc, string.Format(
                    "Test {0} (CPT {1}): diagnosis {2} does not support medical necessity.", testCode, cptCode, string.Join(", ", excluded)), testCode);
            }
            var included = listed(_data.LmrpInclusions);
            if (included.Count > 0 && !included.Intersect(codes).Any())
            {
                return new ComplianceProblemInfo(ComplianceProblemType.MedNecInc, string.Format(
                    "Test {0} (CPT {1}): no diagnosis given supports medical necessity.", testCode, cptCode), testCode);
            }
            return null;
        }

        /// <summary>
        /// The courier stops of the user's account or (LocationType "PSC") PSC.
        /// </summary>
        private IEnumerable<CourierSchedule> CourierStops(string locationCode, string locationType)
        {
            var isPsc = string.Equals(locationType, "PSC", StringComparison.OrdinalIgnoreCase);
            if (!(isPsc ? CurrentUser().PscCodes : CurrentUser().AccountNos).Contains(locationCode))
            {
                throw new FaultException(string.Format("Location {0} is not one of this user's locations.", locationCode));
            }
            return _data.CourierSchedules.Where(s => (isPsc ? s.PSC_Code : s.Account_Code) == locationCode);
        }

        /// <summary>
        /// The soonest time, from now on (US Central), at which one of the stops is made on one of
        /// its pick-up days; stops without a time are left out.
        /// </summary>
        private static DateTime? NextStop(IEnumerable<CourierSchedule> stops)
        {
            var now = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.UtcNow, "Central Standard Time");
            var days = new Func<CourierSchedule, bool>[] { s => s.Pickup_Sunday, s => s.Pickup_Monday, s => s.Pickup_Tuesday,
                s => s.Pickup_Wednesday, s => s.Pickup_Thursday, s => s.Pickup_Friday, s => s.Pickup_Saturday };
            var times = from s in stops where s.Stop_DateTime != DateTime.MinValue
                        from d in Enumerable.Range(0, 8)
                        let time = DateTime.SpecifyKind(now.Date.AddDays(d) + s.Stop_DateTime.TimeOfDay, DateTimeKind.Unspecified)
                        where days[(int)time.DayOfWeek](s) && time >= now
                        select (DateTime?)time;
            return times.Min();
        }

        private static bool InRange(DateTime date, DateTime from, DateTime to)
        {
            return date.Date >= from.Date && date.Date <= to.Date;
        }

        /// <summary>
        /// A blank filter matches everything, else the value must be the same, ignoring case.
        /// </summary>
        private static bool Matches(string filter, string value)
        {
            return string.IsNullOrEmpty(filter) || string.Equals(filter, value, StringComparison.OrdinalIgnoreCase);
        }
    }
}
