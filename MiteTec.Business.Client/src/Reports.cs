/*
 * Searches, fetches, prints and saves reports and manages their delivery queue, handing every
 * remote operation to the current user's web service proxy. Printing opens each fetched report's
 * PDF bytes as a document and sends it to the given printer. Saving fetches each search result's
 * reports, audits the access, writes the PDF under a generated file name that avoids existing
 * files, and can then release the queue entry using the saved path. Print and save failures are
 * logged and rethrown rather than swallowed.
 */
namespace MiteTec.Business.Client {
    using System;
    using System.Collections.Generic;
    using System.Drawing.Printing;
    using System.IO;
    using System.Security;

    using HtmlAgilityPack;

    using NLog;

    using O2S.Components.PDFRender4NET;
    using O2S.Components.PDFRender4NET.Printing;

    using MiteTec.Model;
    using MiteTec.Model.Enumerations;

    public class Reports
    {
        #region Static Fields

        /// <summary>
        /// Shared by all instances; only the print and save paths write to it.
        /// </summary>
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region Constants

        private const string SerialNo = "YOUR-PDFVIEW4NET-SERIAL-NUMBER";

        #endregion
        #region Public Properties

        /// <summary>
        /// Every PDF opened for printing gets this value as its serial number before Print is
        /// called.
        /// </summary>
        public static string PdfView4NetSerialNo => SerialNo;

        #endregion

        public bool CanSaveReports
        {
            // Saving is blocked on any machine that has a C:\SymeFen directory; SaveReports throws
            // when this is false.
            get { return Directory.Exists(@"C:\SymeFen") == false; }
        }

        /// <summary>
        /// All filters, including the optional date bounds, go to the service unchanged; nothing is
        /// filtered here.
        /// </summary>
        public List<ReportSearchResults> SearchReports(
           string accountNo,
            string ssn,
            string doctorCode,
            DateTime? startDate,
            DateTime? endDate
            )
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.SearchReports(accountNo, ssn, doctorCode, startDate, endDate);
        }

        public List<ReportSearchResults> SearchPendingReports(
            string accountNo,
            string ssn,
            string doctorCode,
            DateTime? startDate,
            DateTime? endDate
        ) {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.SearchPendingReports(
                accountNo, ssn, doctorCode, startDate, endDate);
        }

        /// <summary>
        /// One accession and report type can yield several Report entries, and PrintReport and
        /// SaveReport handle all of them.
        /// </summary>
        public List<Report> GetReport(string accountNo, int accessionID, string reportType)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetReport(accountNo, accessionID, reportType);
        }

        public void PrintReport(string accountNo, PrinterSettings printerSettings, int accessionID, string reportType)
        {
            
            // The check runs before any remote call, so a missing printer fails without fetching
            // anything.
            if (printerSettings == null)
                throw new ArgumentNullException("printerSettings", @"Printer Settings cannot be empty.");

            var reports = GetReport(accountNo, accessionID, reportType);
            MemoryStream pdfStream = null;

            // One settings object serves the whole loop; only DocumentName changes per report, so
            // accession A1 of type X prints as "A1-X".
            var printSettings = new PDFPrintSettings(printerSettings)
            {
                PageScaling = PageScaling.ShrinkToMargins
            };

            // Reports print in the order the service returns them; an error on one stops the loop,
            // so later reports are not printed.
            foreach (var report in reports) {
                PDFFile pdfFile = null;
                try {

                    // Read-only stream over the whole byte array; a report with a null PDF fails
                    // here and is logged like any print error.
                    pdfStream = new MemoryStream(report.PDF, 0, report.PDF.Length, false);

                    pdfFile = PDFFile.Open(pdfStream);
                    pdfFile.SerialNumber = PdfView4NetSerialNo;
                    printSettings.DocumentName = $"{report.AccessionNo}-{report.ReportType}";

                    pdfFile.Print(printSettings);
                } catch (Exception ex) {
                    _logger.Error( ex, @"Exception printing report.");
                    throw;
                } finally {
                    // The document and its stream are released whether or not Print throws.
                    pdfFile?.Dispose();
                    pdfStream?.Close();
                }
            }
        }

        public List<ReportSearchResults> GetReportDeliveryQueue(string accountNo) {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetReportDeliveryQueue(accountNo);
        }

        /// <summary>
        /// Returns the service's result unchanged; SaveReports passes a null job ID and ignores the
        /// return value.
        /// </summary>
        public int? ReportQueueRelease(int reportQueueID, int? reportJobID, string deliveryID, string userInits) {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.ReportQueueRelease(
                reportQueueID, reportJobID, deliveryID, userInits);
        }

        public List<ReportDeliveryCounts> GetReportDeliveryQueueCounts(string accountNo) {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetReportDeliveryQueueCounts(accountNo);
        }

        public void SendToInterface(int accessionID, string userInits, string reportType) {
            UserAccess.CurrentUser.PathConnectWebServiceProxy.SendToInterface(accessionID, userInits, reportType);
        } 

        /// <summary>
        /// Both checks run before anything is fetched. Results are saved one at a time, so a
        /// failure aborts the rest while files already written stay on disk.
        /// </summary>
        public void SaveReports(IList<ReportSearchResults> reports, string saveDirectory, bool releaseFromQueue)
        {
            if (CanSaveReports == false)
                throw new SecurityException(@"Cannot save reports on this computer.");

            if (Directory.Exists(saveDirectory) == false)
                throw new DirectoryNotFoundException();

            foreach (var reportSearchResult in reports)
            {
                string fileName = SaveReport(saveDirectory, reportSearchResult);
                // A report is released only after its file is written, and only if it is in the
                // queue. The saved path becomes the delivery ID; a row with no report has none.
                if (releaseFromQueue && reportSearchResult.ReportQueueID != null && fileName.Length > 0)
                    ReportQueueRelease(
                        reportSearchResult.ReportQueueID.Value,
                        null,
                        fileName,
                        UserAccess.CurrentUser.UserInfo.UserName);
            }
        }

        /// <summary>
        /// Writes each fetched report to its own file; the returned path is the last one written,
        /// or empty when the service returns no reports.
        /// </summary>
        private string SaveReport(string saveDirectory, ReportSearchResults reportsearchResult)
        {
            var reports = GetReport(reportsearchResult.AccountNo, reportsearchResult.AccessionID, reportsearchResult.ReportType);
            var fileName = string.Empty;

            foreach (var report in reports)
            {
                try {
                    // Missing content or content under 500 bytes counts as a failed retrieval; the
                    // catch below logs it and rethrows.
                    if (report.PDF == null || report.PDF.Length < 500)
                        throw new ApplicationException("PDF could not be retrieved.");

                    // The access is audited before the write, so the audit entry exists even if
                    // writing then fails.
                    AuditReportAccess(report, AuditAction.SaveReport);

                    // The search result's procedure date wins, and the report's own date is the
                    // fallback.
                    DateTime procDate = reportsearchResult.ProcedureDate ?? report.ReportDate;
                    string fileNameBase = CreateFileNameForReport(report, procDate);

                    // Made unique so that a file already in the folder with the same name is not
                    // overwritten.
                    string path = GetUniqueFilePath(Path.Combine(saveDirectory, fileNameBase));
                    File.WriteAllBytes(path, report.PDF);
                    fileName = path;
                }
                catch (Exception ex) {
                    _logger.Error(ex, "Exception saving report.");
                    throw;
                }
            }

            return fileName;
        }

        /// <summary>
        /// Create an audit trail of the report access. 
        /// </summary>
        public void AuditReportAccess(Report report, AuditAction auditAction) {
            // Records the action against the report's GUID and the current user's name.
            UserAccess.CurrentUser.PathConnectWebServiceProxy.AuditUserAction(auditAction, report.GUID, UserAccess.CurrentUser.UserInfo.UserName);
        }

        /// <summary>
        /// Adds the lowest free counter before the extension: if a.pdf and a(1).pdf exist, the
        /// result is a(2).pdf, and a path that is unused comes back unchanged.
        /// </summary>
        public string GetUniqueFilePath(string originalPath)
        {

            string directory = Path.GetDirectoryName(originalPath);
            // GetDirectoryName gives null for a root path; with an empty directory, Combine
            // returns just the new file name.
            if (directory == null) directory = String.Empty;

            string fileNameNoExtension = Path.GetFileNameWithoutExtension(originalPath);
            string extension = Path.GetExtension(originalPath);
            string path = originalPath;

            int dupNumber = 0;
            while (File.Exists(path))
            {
                ++dupNumber;
                string newFileName = string.Format("{0}({1}){2}", fileNameNoExtension, dupNumber, extension);
                path = Path.Combine(directory, newFileName);
            }

            return path;
        }

        /// <summary>
        /// Example: Doe, Jane, 5 Jan 2024, type X, version 1 gives Doe_Jane_20240105_X_1.pdf. A
        /// character that cannot be in a file name (such as a path separator) becomes "_".
        /// </summary>
        public string CreateFileNameForReport(Report report, DateTime procedureDate)
        {
            // A null name field formats as empty text, so a missing last name yields a name
            // starting with "_Jane_".
            string fileName = string.Format(
                @"{0}_{1}_{2}_{3}_{4}.pdf",
                report.LastName,
                report.FirstName,
                procedureDate.ToString("yyyyMMdd"),
                report.ReportType,
                report.VersionNo);
            // A backslash separates folders on Windows and, with MONO_IOMAP, under mono too.
            return string.Join("_", fileName.Replace('\\', '_').Split(Path.GetInvalidFileNameChars()));
        }
    }
}
