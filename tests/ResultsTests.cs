/*
 * Each test runs with the process's local zone set to New York through the TZ variable, which the
 * constructor sets before it creates and signs in to StandIn and Dispose puts back. Reports,
 * charges, charge lookup, compliance and courier classes are called directly, and their results
 * are matched against the sample data. Some helpers build requisitions with insurance in a given
 * payor order, and others build orders and single-CPT tests, so charge and compliance rules can be
 * checked without the service. Because every zone change goes through environment variables plus a
 * cache reset, tests in this class depend on that setup running in order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.ServiceModel;
using MiteTec.Business.Client;
using MiteTec.Model;
using MiteTec.Model.Enumerations;
using Xunit;

namespace MiteTec.Tests
{
    /// <summary>
    /// J17 to J21 against the PathConnect stand-in with its sample data (labuser at account 100):
    /// cumulative reports, charges report, charge codes, compliance check, courier; and
    /// DateTimeHelper. The machine's zone is US Eastern while a test runs, service times are US Central.
    /// </summary>
    public class ResultsTests : IDisposable
    {
        /// <summary>
        /// These bounds cover calendar 2024 and are shared by every cumulative report query, so
        /// each call sees the whole sample year.
        /// </summary>
        private static readonly DateTime From = new DateTime(2024, 1, 1), To = new DateTime(2024, 12, 31);
        private readonly StandIn _standIn;
        /// <summary>
        /// Field initializers run before the constructor body, so these hold the values from before
        /// any test changed them; either may be null, and Dispose passing null removes the variable
        /// again.
        /// </summary>
        private readonly string _tz = Environment.GetEnvironmentVariable("TZ"), _tzDir = Environment.GetEnvironmentVariable("TZDIR");

        public ResultsTests()
        {
            // This must come first, because it may set TZDIR, and the ClearCachedData in
            // SetLocalZone then makes both TZDIR and TZ take effect together.
            ProvideCentralTimeZone();
            SetLocalZone("/usr/share/zoneinfo/America/New_York");
            // StandIn is created only after both zones are in place; the sign-in result is not
            // kept, because the tests only need labuser current at account 100.
            _standIn = new StandIn(StandIn.SampleData());
            _standIn.SignInAt("labuser", "secret", "100");
        }

        public void Dispose()
        {
            // TZDIR is restored before SetLocalZone, so its cache reset picks up the restored
            // TZDIR as well as TZ.
            _standIn.Dispose();
            Environment.SetEnvironmentVariable("TZDIR", _tzDir);
            SetLocalZone(_tz);
        }

        /// <summary>
        /// mono finds "Central Standard Time" only in a TZDIR folder that holds it (.ci/run makes
        /// one); without it, a copy of America/Chicago under that name in a temporary folder, while
        /// the test runs.
        /// </summary>
        private static void ProvideCentralTimeZone()
        {
            try
            {
                // The lookup only probes for the zone and its result is discarded; if it succeeds,
                // nothing else happens.
                TimeZoneInfo.FindSystemTimeZoneById("Central Standard Time");
            }
            catch (TimeZoneNotFoundException)
            {
                // The "N" format gives 32 hex digits with no hyphens, so each run gets its own
                // folder and File.Copy, which throws on an existing target, cannot collide.
                var folder = Path.Combine(Path.GetTempPath(), "tzdir-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);
                File.Copy("/usr/share/zoneinfo/America/Chicago", Path.Combine(folder, "Central Standard Time"));
                Environment.SetEnvironmentVariable("TZDIR", folder);
            }
        }

        private static void SetLocalZone(string tz)
        {
            // ClearCachedData drops the cached TimeZoneInfo.Local, so the next conversion reads
            // the new TZ; without it, the old zone would stay in use.
            Environment.SetEnvironmentVariable("TZ", tz);
            TimeZoneInfo.ClearCachedData();
        }

        /// <summary>
        /// Payor codes keep their argument order, which decides the first payor, and each insurance
        /// record gets Group "G-" plus its code; with no arguments the insurance list is empty.
        /// </summary>
        private static Requisition Requisition(params string[] payors)
        {
            var requisition = new Requisition { PayMethod = BillingType.PatientBill, Patient = new Patient() };
            requisition.Patient.PtInsuranceRecords = payors.Select(p => new PatientInsurance { Payor = new InsurancePayor { PathSysCode = p }, Group = "G-" + p }).ToList();
            return requisition;
        }

        private static OrderedTest Order(Requisition requisition, Test test)
        {
            // The order is also added to Orders, so requisition-wide checks see it; its collection
            // date falls inside the charge option window built by Test.
            var order = new OrderedTest(requisition) { Test = test, CollectedDateTime = new DateTime(2024, 3, 1), PayMethod = BillingType.PatientBill };
            requisition.Orders.Add(order);
            return order;
        }

        private static Test Test(string testCode, string cptCode)
        {
            // The single CPT option runs from 2000 to 2100, so the 2024 collection dates used here
            // always fall inside it.
            return new Test
            {
                TestCode = testCode, AccessionType = AccessionType.ClinicalLab,
                ChargeOptions = new List<TestChargeOption> { new TestChargeOption { ChargeCode = cptCode, ChargeCodeType = ChargeCodeType.Cpt, StartDate = new DateTime(2000, 1, 1), EndDate = new DateTime(2100, 1, 1) } }
            };
        }

        [Fact]
        public void ClinicalAndSurgicalReports_ByAccountPatientAndPhysician_InTheDateRange()
        {
            var rpt = new CumulativeRpt();
            var account = rpt.GetCumulativeRptClinicalByAccount("GLU", From, To, "100");
            Assert.Equal(new[] { "C24-0100", "C24-0200" }, account.ClinicalResult.Select(r => r.Accession_No));
            Assert.True(account.IsChartable);
            Assert.Equal(70f, account.ChartRangeMin);
            Assert.Equal(130f, account.ChartRangeMax);
            Assert.Equal("C24-0100", rpt.GetCumulativeRptClinicalByPatient("GLU", From, To, "100", "111-22-3333").ClinicalResult.Single().Accession_No);
            Assert.Equal("C24-0200", rpt.GetCumulativeRptClinicalByPhys("GLU", From, To, "100", "D20").ClinicalResult.Single().Accession_No);

            // An empty test name returns every surgical result for the account; note that
            // ByPatient here takes the SSN before the account, the reverse of the clinical call
            // above.
            Assert.Equal(new[] { "S24-0100", "S24-0200" }, rpt.GetCumulativeRptSurgicalByAccount("", From, To, "100").Select(r => r.Accession_No));
            Assert.Equal("S24-0100", rpt.GetCumulativeRptSurgicalByPatient("Biopsy", From, To, "111-22-3333", "100").Single().Accession_No);
            Assert.Empty(rpt.GetCumulativeRptSurgicalByPhys("Biopsy", From, To, "100", "D20"));
            // Account 300 has no sample data, and the call fails with a fault rather than an empty
            // report.
            Assert.ThrowsAny<FaultException>(() => rpt.GetCumulativeRptClinicalByAccount("GLU", From, To, "300"));
        }

        [Fact]
        public void PapAndDnaReports_AndTheirTotals_ForTheAccountAndOverAll()
        {
            var rpt = new CumulativeRpt();
            Assert.Equal(new[] { "NILM", "LSIL" }, rpt.GetCumulativeRptCytoPapByAccount("", From, To, "100").Select(r => r.DiagnosisResult));
            Assert.Equal("G24-0200", rpt.GetCumulativeRptCytoPapByPhys("LSIL", From, To, "100", "D20").Single().Accession_No);
            Assert.Empty(rpt.GetCumulativeRptCytoPapByPatient("LSIL", From, To, "111-22-3333", "100"));
            // Each total reads as count/all: LSIL 1/2 means one of the two Pap results at account
            // 100, while ByAll gives NILM 2/3 over all accounts.
            Assert.Equal(new[] { "LSIL 1/2", "NILM 1/2" }, rpt.GetCumulativeRptCytoPapTotByAccount("", From, To, "100").Select(t => t.Diagnosis + " " + t.TotDiag + "/" + t.TotDiagAll));
            Assert.Equal(new[] { "NILM 2/3" }, rpt.GetCumulativeRptCytoPapTotByAll("NILM", From, To, "100").Select(t => t.Diagnosis + " " + t.TotDiag + "/" + t.TotDiagAll));

            // The nine flags pick test types: the first alone gives HPV results, while the seventh
            // gives none for account 100, although the all-accounts totals below include one
            // Chlamydia result.
            Assert.Equal(new[] { "Negative", "Positive" }, rpt.GetCumulativeRptCytoDNAByAccount(true, false, false, false, false, false, false, false, false, "", From, To, "100").Select(r => r.DiagnosisResult));
            Assert.Empty(rpt.GetCumulativeRptCytoDNAByAccount(false, false, false, false, false, false, true, false, false, "", From, To, "100"));
            Assert.Equal("G24-0200", rpt.GetCumulativeRptCytoDNAByPatient(true, false, false, false, false, false, false, false, false, "Positive", From, To, "222-33-4444", "100").Single().Accession_No);
            Assert.Equal("G24-0100", rpt.GetCumulativeRptCytoDNAByPhys(true, false, false, false, false, false, false, false, false, "", From, To, "100", "D10").Single().Accession_No);
            Assert.Equal(new[] { "HPV Positive 1/2" }, rpt.GetCumulativeRptCytoDNATotByAccount(true, false, false, false, false, false, true, false, false, "Positive", From, To, "100")
                .Select(t => t.TestName + " " + t.TestResult + " " + t.TotResult + "/" + t.TotResultAll));
            Assert.Equal(new[] { "Chlamydia Negative 1/1", "HPV Negative 1/2", "HPV Positive 1/2" }, rpt.GetCumulativeRptCytoDNATotByAll(true, false, false, false, false, false, true, false, false, "", From, To, "100")
                .Select(t => t.TestName + " " + t.TestResult + " " + t.TotResult + "/" + t.TotResultAll));
        }

        [Fact]
        public void ChargesReport_NewChargesUntilAccepted_AndChargesByProcedureOrPostingDate()
        {
            var charges = new ChargesReport();
            // New charges are those not yet accepted; both patient-bill charges are returned, each
            // shown with its CPT code and modifier.
            Assert.Equal(new[] { "Jane Doe 82947", "John Roe 82947" }, charges.GetNewChargesByAccount("100", BillingType.PatientBill, false).Select(c => c.FullName + " " + c.CptCodeWithModifier));
            var january = new DateTime(2024, 1, 31);
            // The fifth argument switches the date basis: with true, January holds only 82947;
            // with false, it holds 80053 and 82947.
            Assert.Equal(new[] { "82947" }, charges.GetChargesByAccountByDate("100", BillingType.PatientBill, From, january, true, false).Select(c => c.CptCode));
            Assert.Equal(new[] { "80053", "82947" }, charges.GetChargesByAccountByDate("100", BillingType.PatientBill, From, january, false, false).Select(c => c.CptCode));

            // Only patient-bill charges are accepted, so the client-bill charge stays new, and
            // accepted charges still appear when searched by date.
            charges.AcceptCharges("100", BillingType.PatientBill);
            Assert.Empty(charges.GetNewChargesByAccount("100", BillingType.PatientBill, false));
            Assert.Single(charges.GetNewChargesByAccount("100", BillingType.ClientBill, false));
            Assert.Equal(2, charges.GetChargesByAccountByDate("100", BillingType.PatientBill, From, january, false, false).Count);
        }

        [Fact]
        public void ChargeLookup_PreAuthorizationFollowsTheFirstInsurancePayorOfTheRequisition()
        {
            var lookup = new MiteTec.Business.Client.ChargeLookup();
            var requisition = Requisition("BCBS", "AETNA");
            var lipid = Order(requisition, new Test { TestCode = "LIPID" });
            Order(requisition, new Test { TestCode = "BRCA" });

            var tree = lookup.GetTestCharges(requisition, lipid);
            // The tree lists all three codes for LIPID, but with BCBS as first payor only HDL
            // needs pre-authorization; with AETNA first, the same order gives CHOL instead.
            Assert.Equal(new[] { "82465", "83718", "84478" }, tree.GetFlatListOfCharges().Select(c => c.ChargeEntry.ChargeCode));
            Assert.Equal(new[] { "HDL" }, lookup.GetTestChargesFlat(requisition, lipid).Select(c => c.TestCode));
            // Requisition-wide results follow the order sequence, giving LIPID's HDL first and
            // then BRCA.
            Assert.Equal(new[] { "HDL", "BRCA" }, lookup.GetAllPreAuthChargesForRequisition(requisition).Select(c => c.TestCode));

            Assert.Equal(new[] { "CHOL" }, lookup.GetAllPreAuthCharges(Requisition("AETNA", "BCBS"), lipid).Select(c => c.TestCode));
            // Without insurance there is no first payor, so nothing needs pre-authorization.
            Assert.Empty(lookup.GetTestChargesFlat(Requisition(), lipid));
            // global:: is needed because the class MiteTec.Business.Client.ChargeLookup would
            // otherwise hide the ChargeLookup namespace.
            Assert.Equal(new[] { "CPT", "HCPCS", "ClientBill", "SelfPay" }, global::ChargeLookup.Model.ChargeCodeType.ChargeCodeTypes.Select(t => t.Type));
        }

        [Fact]
        public void ComplianceCheck_ReportsEachClinicalTestWhoseDiagnosesDoNotSupportIt()
        {
            var check = new ComplianceCheck();
            var tests = new[] { Test("A1C", "83036"), Test("GLU", "82947") };
            // Z00.00 gives an exclusion problem for A1C only, while GLU passes; R51.9 gives an
            // inclusion problem, and E11.9 supports both tests under I10 but not under I9, so the
            // third argument picks the coding system.
            var problem = check.ValidateClinicalTests(tests, new IcdCode[] { new Icd10Code { Code = "Z00.00" } }, "I10").Single();
            Assert.Equal(ComplianceProblemType.MedNecExc, problem.ProblemType);
            Assert.Equal("A1C", problem.TestCode1);
            Assert.True(problem.AllowMedicareABN);
            Assert.Equal(ComplianceProblemType.MedNecInc, check.ValidateClinicalTests(tests, new IcdCode[] { new Icd10Code { Code = "R51.9" } }, "I10").Single().ProblemType);
            Assert.Empty(check.ValidateClinicalTests(tests, new IcdCode[] { new Icd10Code { Code = "E11.9" } }, "I10"));
            Assert.Single(check.ValidateClinicalTests(tests, new IcdCode[] { new Icd10Code { Code = "E11.9" } }, "I9"));

            // The requisition's R51.9 applies to orders without their own codes; the surgical
            // pathology order is skipped and A1C3's own E11.9 supports it, which leaves only A1C.
            var requisition = Requisition("BCBS");
            requisition.IcdCodes = new BindingList<IcdCode> { new Icd10Code { Code = "R51.9" } };
            Order(requisition, Test("A1C", "83036"));
            var pathology = Order(requisition, Test("A1C2", "83036"));
            pathology.Test.AccessionType = AccessionType.SurgicalPathology;
            var supported = Order(requisition, Test("A1C3", "83036"));
            supported.IcdCodes = new BindingList<IcdCode> { new Icd10Code { Code = "E11.9" } };
            Assert.Equal(new[] { "A1C" }, check.ValidateClinicalTestsForRequisition(requisition).Select(p => p.TestCode1));
        }

        [Fact]
        public void Courier_CallInCutoffNextPickupAndScheduleInLocalTime()
        {
            var courier = new Courier();
            Assert.True(courier.IsCourierCallInLocation("100", "Account"));
            Assert.False(courier.IsCourierCallInLocation("200", "Account"));

            // Account 200: a stop every day at 09:00 Central; P01: weekdays at 14:00, no will-call stop.
            var now = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.UtcNow, "Central Standard Time");
            // A pickup at exactly 09:00 still counts as today; at 10:15 Central, for example, the
            // expected time is tomorrow at 09:00.
            var nine = now.Date.AddHours(9);
            Assert.Equal(nine >= now ? nine : nine.AddDays(1), courier.GetCourierNextPickupTime("200", "Account"));
            Assert.Null(courier.GetCourierCutoffTime("P01", "PSC"));
            // The cutoff comes back in service time, 16:00 Central, unlike the schedule below,
            // which converts the same stop to 17:00 EST.
            Assert.Equal(TimeSpan.FromHours(16), courier.GetCourierCutoffTime("100", "Account").Value.TimeOfDay);
            Assert.ThrowsAny<FaultException>(() => courier.IsCourierCallInLocation("P02", "PSC"));

            // Winter stops: 10:30 and 16:00 Central are 11:30 and 17:00 EST; route 95 keeps the service's times.
            var stops = courier.GetCourierSchedule(true, "100", "Account", null, null);
            // With the first argument true, the cutoff-only stop of route 12 is included; with
            // false, only routes 12 and 95 remain.
            Assert.Equal(new[] { "12", "95", "12" }, stops.Select(s => s.Route_No));
            // The date only supplies time formatting; note the two spaces before the zone label,
            // and that a missing time on a converted stop is an empty string while route 95 gives
            // null.
            Assert.Equal(new DateTime(2024, 1, 8, 11, 30, 0).ToLongTimeString() + "  EST", stops[0].Pickup_Time);
            Assert.Equal("", stops[0].Cutoff_Time);
            Assert.Equal("On request", stops[1].Pickup_Time);
            Assert.Null(stops[1].Cutoff_Time);
            Assert.Equal(new DateTime(2024, 1, 8, 17, 0, 0).ToLongTimeString() + "  EST", stops[2].Cutoff_Time);
            Assert.Equal("", stops[2].Pickup_Time);
            Assert.Equal(new[] { "12", "95" }, courier.GetCourierSchedule(false, "100", "Account", null, null).Select(s => s.Route_No));
        }

        [Fact]
        public void DateTimeHelper_FormatsServiceTimesInTheLocalZone_LabelledForTheTimeShown()
        {
            var winter = new DateTime(2024, 1, 8, 10, 30, 0);
            var shown = winter.AddHours(1);
            // 10:30 Central is shown as 11:30 EST; the second argument picks the format: 0 gives
            // date and long time, 1 gives date and short time, 2 gives long time only, 3 gives an
            // empty string.
            Assert.Equal(shown.ToShortDateString() + " " + shown.ToLongTimeString() + "  EST", DateTimeHelper.FormatDateTimeValueWithTimeZone(winter, 0));
            Assert.Equal(shown.ToShortDateString() + " " + shown.ToShortTimeString() + "  EST", DateTimeHelper.FormatDateTimeValueWithTimeZone(winter, 1));
            Assert.Equal(shown.ToLongTimeString() + "  EST", DateTimeHelper.FormatDateTimeValueWithTimeZone(winter, 2));
            Assert.Equal("", DateTimeHelper.FormatDateTimeValueWithTimeZone(winter, 3));
            Assert.Equal(new DateTime(2024, 7, 8, 11, 30, 0).ToLongTimeString() + "  EDT", DateTimeHelper.FormatDateTimeValueWithTimeZone(new DateTime(2024, 7, 8, 10, 30, 0), 2));
            // In July the shift is still one hour, because both zones are on daylight time, and
            // Adjust returns the shifted value without a label.
            Assert.Equal(new DateTime(2024, 7, 8, 11, 30, 0), DateTimeHelper.AdjustDateTimeValueForTimeZone(new DateTime(2024, 7, 8, 10, 30, 0)));

            // Daylight saving began in New York at 2024-03-10 07:00 UTC (02:00 EST became 03:00 EDT).
            Assert.Equal(new DateTime(1, 1, 1, 1, 59, 0).ToLongTimeString() + "  EST", DateTimeHelper.FormatDateTimeValueWithTimeZone(new DateTime(2024, 3, 10, 6, 59, 0, DateTimeKind.Utc), 2));
            // UTC-kind values convert straight to New York time rather than from Central: 06:59
            // UTC gives 01:59 EST, and one minute later gives 03:00 EDT.
            Assert.Equal(new DateTime(1, 1, 1, 3, 0, 0).ToLongTimeString() + "  EDT", DateTimeHelper.FormatDateTimeValueWithTimeZone(new DateTime(2024, 3, 10, 7, 0, 0, DateTimeKind.Utc), 2));
        }
    }
}
