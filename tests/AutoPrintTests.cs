using System;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using MiteTec.Business.Client;
using MiteTec.ReportAutoPrint;
using PathConnectStandIn;
using Xunit;

namespace MiteTec.Tests
{
    /// <summary>
    /// J2 and J9: one poll cycle of the Report Auto Print service against the PathConnect stand-in
    /// (sample data: labuser's account 100 has report S24-0001 queued) and the CUPS PDF printer
    /// that stubs/cups-pdf-printer.sh sets up.
    /// </summary>
    public class AutoPrintTests : IDisposable
    {
        /// <summary>
        /// The output folder of the CUPS PDF printer; files in it outlive the test, so tests count
        /// files rather than expect an empty folder.
        /// </summary>
        private const string PdfOutFolder = "/tmp/cups-pdf-out";
        private readonly StandIn _standIn = new StandIn(StandIn.SampleData());
        private readonly string _serviceName = "AutoPrintTest-" + Guid.NewGuid().ToString("N");

        private string TracePath
        {
            // The processor writes its trace next to the test assembly, in a file named after the
            // service name.
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _serviceName + ".trace"); }
        }

        public void Dispose()
        {
            _standIn.Dispose();
            File.Delete(TracePath);
        }

        /// <summary>
        /// Runs one cycle of the poll loop, with the settings Start would hand it, and returns the
        /// number of reports it printed.
        /// </summary>
        private int RunOneCycle(string userInits, string password, string printerName)
        {
            var processor = new AutoPrintProcessor(_serviceName, 1, 1);
            foreach (var setting in new[] { Tuple.Create("_userInits", userInits), Tuple.Create("_password", password), Tuple.Create("_printerName", printerName) })
            {
                // Sets the settings as Start would hand them, without running Start itself.
                typeof(AutoPrintProcessor).GetField(setting.Item1, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(processor, setting.Item2);
            }
            try
            {
                return (int)typeof(AutoPrintProcessor).GetMethod("ProcessMessageQueue", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(processor, null);
            }
            catch (TargetInvocationException ex)
            {
                // Rethrows the real exception with its stack, so Assert.Throws sees its own type
                // instead of TargetInvocationException.
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                // Never reached. C# cannot tell that Throw never returns, and without this line
                // the method would not build.
                throw;
            }
        }

        [Fact]
        public void OneCycle_PrintsTheQueuedReport_ReleasesIt_AndCountsIt()
        {
            // The count before the cycle, because earlier runs may have left S24-0001 files in the
            // folder.
            var printedBefore = Directory.GetFiles(PdfOutFolder, "S24-0001*").Length;

            Assert.Equal(1, RunOneCycle("labuser", "secret", "PDF"));

            var trace = File.ReadAllText(TracePath);
            Assert.Contains("Authentication successful for username labuser.", trace);
            Assert.Contains("S24-0001 accession report(s) printed to PDF.", trace);
            Assert.Contains("S24-0001 accession report(s) released from delivery queue..", trace);

            // Signs in again, then checks that account 100's queue is now empty, which shows the
            // cycle released the report.
            Assert.True(_standIn.SignIn("labuser", "secret"));
            Assert.Empty(new Reports().GetReportDeliveryQueue("100"));

            // CUPS writes the job's PDF, named after the document, shortly after lp returns.
            for (var i = 0; i < 100 && Directory.GetFiles(PdfOutFolder, "S24-0001*").Length == printedBefore; i++)
            {
                // Waits at most 100 × 100 ms, which is 10 seconds, for the new file.
                Thread.Sleep(100);
            }
            Assert.Equal(printedBefore + 1, Directory.GetFiles(PdfOutFolder, "S24-0001*").Length);
        }

        [Fact]
        public void BlankUserName_IsTracedAndEndsTheCycleBeforeSignIn()
        {
            var ex = Assert.Throws<ApplicationException>(() => RunOneCycle("", "secret", "PDF"));

            Assert.Equal("Credential username cannot be blank", ex.Message);
            var trace = File.ReadAllText(TracePath);
            // The cycle must stop before any sign-in is attempted, and the one queued row must
            // stay in the queue.
            Assert.Contains("Credential username cannot be blank; terminating service.", trace);
            Assert.DoesNotContain("Authentication", trace);
            Assert.Single(_standIn.Data.ReportQueue);
        }

        [Fact]
        public void PrintReport_WithoutPrinterSettings_Throws()
        {
            // A null printerSettings is rejected by name, before any report is fetched or printed.
            var ex = Assert.Throws<ArgumentNullException>(() => new Reports().PrintReport("100", null, 1001, "Clinical"));
            Assert.Equal("printerSettings", ex.ParamName);
        }
    }
}
