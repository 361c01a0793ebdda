/*
 * Tests report search, the report delivery queue, saving reports as PDF files with audits and
 * release, and ABN printing, against StandIn data signed in at account 100. Each test gets a fresh
 * instance: Data puts accession 1002 in the queue, the constructor creates a unique temporary
 * folder and signs in, and Dispose releases the StandIn and deletes the folder. Saving tests read
 * the folder back through SavedFiles and the StandIn's reports, audits and queue. PrintsPageWith
 * waits for the PDF printer's new output holding a given text, and the ABN tests use it.
 */
using System;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading;
using MiteTec.Business.Client;
using MiteTec.Model;
using MiteTec.Model.Enumerations;
using PathConnectStandIn;
using PathSys.AbnBuilder.Model;
using Xunit;

namespace MiteTec.Tests
{
    /// <summary>
    /// J8 (reports), J10 (save reports as PDF files) and J11 (ABN documents) through 004's Reports,
    /// AbnBuilder and ABN, signed in at account 100 of the stand-in's sample data, with reports
    /// S24-0001 (Doe) and S24-0002 (Roe, abnormal) queued for delivery.
    /// </summary>
    public class ReportsTests : IDisposable
    {
        /// <summary>
        /// Same output folder the PDF printer writes to in PrintingTests.
        /// </summary>
        private const string PdfOutFolder = "/tmp/cups-pdf-out";
        private readonly StandIn _standIn = new StandIn(Data());
        /// <summary>
        /// A new folder per test, so saved file names never collide between tests; Dispose removes
        /// it with everything in it.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ReportsTests-" + Guid.NewGuid().ToString("N"));
        private readonly Reports _reports = new Reports();

        public ReportsTests()
        {
            Directory.CreateDirectory(_folder);
            // Signed in before any Reports call, since every test relies on it.
            _standIn.SignInAt("labuser", "secret", "100");
        }

        public void Dispose()
        {
            _standIn.Dispose();
            Directory.Delete(_folder, true);
        }

        private static StandInData Data()
        {
            var data = StandIn.SampleData();
            // Single fails unless exactly one search result has accession 1002; giving it queue id
            // 2 puts it in the delivery queue, and J8 releases it by that id.
            data.SearchResults.Single(r => r.AccessionID == 1002).ReportQueueID = 2;
            return data;
        }

        private string[] SavedFiles()
        {
            // File names only, sorted, so they compare as plain string arrays.
            return Directory.GetFiles(_folder).Select(Path.GetFileName).OrderBy(f => f).ToArray();
        }

        private ReportSearchResults Queued(int accessionID)
        {
            // Single throws if the accession is not queued, which makes this a check as well.
            return _reports.GetReportDeliveryQueue("100").Single(r => r.AccessionID == accessionID);
        }

        /// <summary>
        /// Prints through the action and waits for the PDF printer's new output that holds the text.
        /// </summary>
        private static bool PrintsPageWith(string text, Action print)
        {
            // Snapshot taken before printing, so only the new job's files are read.
            var before = Directory.GetFiles(PdfOutFolder);
            print();
            // 100 passes with a 100 ms pause give the job about 10 seconds; unlike PrintedPdf this
            // returns false instead of throwing.
            for (var i = 0; i < 100; i++)
            {
                foreach (var file in Directory.GetFiles(PdfOutFolder).Except(before))
                {
                    var info = new ProcessStartInfo("pdftotext", "\"" + file + "\" -") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
                    using (var process = Process.Start(info))
                    {
                        // Without "-layout" plain text is enough; a PDF still being written yields
                        // no match and is read again on the next pass.
                        if (process.StandardOutput.ReadToEnd().Contains(text))
                        {
                            return true;
                        }
                    }
                }
                Thread.Sleep(100);
            }
            return false;
        }

        [Fact]
        public void J8_SearchesGetsCountsReleasesSendsAndAudits()
        {
            // With no filters both reports of account 100 come back, in accession order.
            Assert.Equal(new[] { "S24-0001", "S24-0002" }, _reports.SearchReports("100", null, null, null, null).Select(r => r.AccessionNo));
            // Filtering by doctor D10 and a date range leaves only S24-0001.
            Assert.Equal(new[] { "S24-0001" }, _reports.SearchReports("100", "", "D10", new DateTime(2024, 1, 1), new DateTime(2024, 1, 5)).Select(r => r.AccessionNo));
            // The pending search finds, by SSN, a report the plain search does not return.
            Assert.Equal(new[] { "S24-0003" }, _reports.SearchPendingReports("100", "111-22-3333", null, null, null).Select(r => r.AccessionNo));

            var report = _reports.GetReport("100", 1002, "Clinical").Single();
            Assert.Equal("Roe", report.LastName);
            // The report's PDF is the sample file copied to the base directory, byte for byte.
            Assert.Equal(File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleReport.pdf")), report.PDF);

            var counts = _reports.GetReportDeliveryQueueCounts("100").Single();
            // Two reports are queued, one abnormal, none STAT.
            Assert.Equal(new[] { 2, 1, 0 }, new[] { counts.ReportCount, counts.AbnormalCount, counts.StatCount });
            // Releasing queue id 2 removes S24-0002 from the queue, so count and listing both drop
            // to S24-0001.
            Assert.Equal(2, _reports.ReportQueueRelease(2, null, "printed", "LU"));
            Assert.Equal(new[] { "S24-0001" }, _reports.GetReportDeliveryQueue("100").Select(r => r.AccessionNo));
            Assert.Equal(1, _reports.GetReportDeliveryQueueCounts("100").Single().ReportCount);

            _reports.SendToInterface(1002, "LU", "Clinical");
            var sent = _standIn.Data.InterfaceSends.Single();
            // The send is recorded with its accession, report type and user initials.
            Assert.Equal(Tuple.Create(1002, "Clinical", "LU"), Tuple.Create(sent.AccessionID, sent.ReportType, sent.UserInits));

            _reports.AuditReportAccess(report, AuditAction.ViewReport);
            var audit = _standIn.Data.Audits.Single();
            // The audit records the signed-in user, not the initials passed to other calls.
            Assert.Equal(Tuple.Create(AuditAction.ViewReport, report.GUID, "labuser"), Tuple.Create(audit.Action, audit.ReportGuid, audit.UserName));
        }

        [Fact]
        public void J10_SaveReports_WritesOneFilePerReport_AuditsEach_AndReleasesThem()
        {
            // Releasing set true: every saved report must also leave the queue.
            _reports.SaveReports(_reports.GetReportDeliveryQueue("100"), _folder, true);

            // Names are last name, first name, a yyyyMMdd date, the report type and a number.
            Assert.Equal(new[] { "Doe_Jane_20240105_Clinical_1.pdf", "Roe_Richard_20240210_Clinical_2.pdf" }, SavedFiles());
            Assert.Equal(_standIn.Data.Reports[0].PDF, File.ReadAllBytes(Path.Combine(_folder, SavedFiles()[0])));
            // One audit per report, in report order, each of the save kind.
            Assert.Equal(_standIn.Data.Reports.Select(r => r.GUID), _standIn.Data.Audits.Select(a => a.ReportGuid));
            Assert.All(_standIn.Data.Audits, a => Assert.Equal(AuditAction.SaveReport, a.Action));
            Assert.Empty(_reports.GetReportDeliveryQueue("100"));
        }

        [Fact]
        public void SavingAgain_NumbersTheName_AndReleasesOnlyWhenAsked()
        {
            var row = Queued(1001);
            // Saving twice without release leaves the row queued.
            _reports.SaveReports(new[] { row }, _folder, false);
            _reports.SaveReports(new[] { row }, _folder, false);
            Assert.NotNull(Queued(1001).ReportQueueID);

            _reports.SaveReports(new[] { row }, _folder, true);
            // A name already used gets a counter in brackets, (1) then (2); in sorted order the
            // numbered names come before the plain one.
            Assert.Equal(new[] { "Doe_Jane_20240105_Clinical_1(1).pdf", "Doe_Jane_20240105_Clinical_1(2).pdf", "Doe_Jane_20240105_Clinical_1.pdf" }, SavedFiles());
            Assert.Equal(new[] { "S24-0002" }, _reports.GetReportDeliveryQueue("100").Select(r => r.AccessionNo));
        }

        [Fact]
        public void ARowWhoseReportIsNotFound_IsNotReleased()
        {
            // With its report gone, saving writes nothing and throws nothing, and the row stays
            // queued.
            _standIn.Data.Reports.RemoveAll(r => r.AccessionID == 1001);
            _reports.SaveReports(new[] { Queued(1001) }, _folder, true);
            Assert.Empty(SavedFiles());
            Assert.NotNull(Queued(1001).ReportQueueID);
        }

        [Fact]
        public void FileName_TakesTheReportDate_WhenTheRowHasNoProcedureDate()
        {
            var row = Queued(1002);
            row.ProcedureDate = null;
            _reports.SaveReports(new[] { row }, _folder, false);
            // With no procedure date the report's own date goes into the name, a day later than
            // the procedure date used before.
            Assert.Equal(new[] { "Roe_Richard_20240211_Clinical_2.pdf" }, SavedFiles());
        }

        [Fact]
        public void Saving_IsRefused_WhereBlocked_ForAMissingFolder_AndForAPdfTooShort()
        {
            var rows = _reports.GetReportDeliveryQueue("100");
            // While this folder exists saving is refused: CanSaveReports is false and SaveReports
            // throws SecurityException.
            Directory.CreateDirectory(@"C:\SymeFen");
            try
            {
                Assert.False(_reports.CanSaveReports);
                Assert.Throws<SecurityException>(() => _reports.SaveReports(rows, _folder, true));
            }
            finally
            {
                // Here the folder is named C:\SymeFen in the working directory, and MONO_IOMAP
                // turns the backslash of a managed delete into a slash.
                Process.Start("rmdir", @"'C:\SymeFen'").WaitForExit();
            }
            // A missing target folder throws rather than being created.
            Assert.Throws<DirectoryNotFoundException>(() => _reports.SaveReports(rows, Path.Combine(_folder, "missing"), true));

            // A 499-byte PDF counts as too short; the whole call fails before anything is audited,
            // written or released, so both rows stay queued.
            _standIn.Data.Reports[0].PDF = new byte[499];
            Assert.Equal("PDF could not be retrieved.", Assert.Throws<ApplicationException>(() => _reports.SaveReports(rows, _folder, true)).Message);
            Assert.Empty(_standIn.Data.Audits);
            Assert.Empty(SavedFiles());
            Assert.Equal(2, _reports.GetReportDeliveryQueue("100").Count);
        }

        [Fact]
        public void J11_FetchesTheLocationsAbn_AndPrintsItAndTheShippedForm()
        {
            // The ABN document returned is the one stored for location 100.
            var pdf = new AbnBuilder().GetAbnDocument(new Abn());
            Assert.Equal(_standIn.Data.AbnDocuments.Single(d => d.Location == "100").Pdf, pdf);

            var printer = new PrinterSettings { PrinterName = "PDF" };
            // PrintABN with bytes prints that document, which holds the location's text.
            Assert.True(PrintsPageWith("Main Street Clinic, account 100", () => new ABN().PrintABN(pdf, printer)));
            // PrintABN with an accession type prints a form of its own; Anatomic gets the clinical
            // form.
            Assert.True(PrintsPageWith("ClinicalABN", () => new ABN().PrintABN(AccessionType.Anatomic, printer)));
        }

        [Theory]
        [InlineData(AccessionType.Cytology, "CytologyABN")]
        [InlineData(AccessionType.GynCytology, "BlankABN")]
        public void PrintABN_PrintsTheFormOfTheAccessionType(AccessionType type, string form)
        {
            Assert.True(PrintsPageWith(form, () => new ABN().PrintABN(type, new PrinterSettings { PrinterName = "PDF" })));
        }

        [Fact]
        public void PrintABN_NeedsPrinterSettings_ButOnlyLogsAFailedPrint()
        {
            // Null printer settings throw at once, naming the parameter.
            Assert.Equal("printerSettings", Assert.Throws<ArgumentNullException>(() => new ABN().PrintABN(new byte[0], null)).ParamName);
            // Null document bytes with valid settings must return without throwing, since the
            // print failure is only logged.
            new ABN().PrintABN((byte[])null, new PrinterSettings { PrinterName = "PDF" });
        }
    }
}
