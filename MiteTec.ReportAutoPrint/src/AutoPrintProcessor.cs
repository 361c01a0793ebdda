/*
 * Runs the print loop on a background thread: each cycle checks the settings, resolves the
 * printer, signs in through the static UserAccess, walks the user's locations and prints every
 * queued report to the configured printer, releasing each one from the delivery queue. Start
 * stores the credentials and launches the thread, and Stop clears the shared _isRunning flag and
 * waits briefly for it. The count of reports printed in a cycle picks the next sleep: the short
 * service interval when anything printed, otherwise the long wait interval. UserAccess.CurrentUser
 * is global state that is re-authenticated, switched between locations and disposed within every
 * cycle.
 */
using MiteTec.Business.Client;
using MiteTec.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace MiteTec.ReportAutoPrint
{
    internal class AutoPrintProcessor
    {
        /// <summary>
        /// Set by Start before the thread begins and cleared by Stop; the loop reads it at the top
        /// of each cycle and again before sleeping, so a Stop during a cycle lets that cycle
        /// finish.
        /// </summary>
        private bool _isRunning;
        private Thread _serviceThread;
        private readonly string _serviceName;
        /// <summary>
        /// Milliseconds to sleep after a cycle that printed at least one report.
        /// </summary>
        private readonly int _serviceInterval;
        /// <summary>
        /// Milliseconds to sleep after a cycle that printed nothing; the service computes it as
        /// 3600000 divided by the hourly print frequency.
        /// </summary>
        private readonly int _waitInterval;

        private string _userInits;
        private string _password;
        private string _printerName;

        public AutoPrintProcessor(string serviceName, int serviceInterval, int waitInterval)
        {
            // Both intervals are passed to Thread.Sleep, so values below 1 ms are rejected here; a
            // negative hourly frequency in the settings produces a negative wait interval and ends
            // up at this throw.
            if (string.IsNullOrEmpty(serviceName) || serviceInterval < 1 || waitInterval < 1) { throw new ArgumentException("Constructor parameters cannot be null or less than 1"); }

            _serviceName = serviceName;
            _serviceInterval = serviceInterval;
            _waitInterval = waitInterval;
        }

        internal void Start(string userInits, string password, string printerName)
        {
            Utilities.TraceFile("Start()", _serviceName);
            _userInits = userInits;
            _password = password;
            _printerName = printerName;

            Utilities.TraceFile(string.Format("-- Username: {0}", _userInits), _serviceName);
            Utilities.TraceFile(string.Format("-- Printer defined: \"{0}\"", _printerName), _serviceName);
            // With a 900000 ms wait interval this logs 4.
            Utilities.TraceFile(string.Format("-- Frequency per hour: {0}", (3600000 / _waitInterval)), _serviceName); //The frequency per hour can be derived back from the wait interval by dividing the number of milliseconds into hours                        

            try
            {
                // The flag must be true before the thread starts, or the loop's first check would
                // exit at once.
                _isRunning = true;
                _serviceThread = new Thread(OnServiceThread);
                _serviceThread.Start();
            }
            catch (Exception ex)
            {
                // A failure to create or start the thread is logged under the service name and
                // rethrown to StartProcessing, which logs it again and stops the service.
                EventLog.WriteEntry(_serviceName, ex.ToString(), EventLogEntryType.Error);
                throw;
            }
        }

        internal void Stop()
        {
            Utilities.TraceFile("Stop()", _serviceName);
            // The thread is not interrupted; it only sees the cleared flag after its current cycle
            // or sleep ends.
            _isRunning = false;

            if (_serviceThread != null)
            {
                _serviceThread.Join(1000); //Wait up to one second for the thread to join up
            }

            Utilities.TraceFile("Service stopped.", _serviceName);
        }

        private void OnServiceThread()
        {
            Utilities.TraceFile("OnServiceThread()", _serviceName);
            int accessionsPrinted;

            while (_isRunning)
            {
                // Reset every cycle so that a cycle that throws counts as nothing printed when the
                // finally block picks the sleep.
                accessionsPrinted = 0;
                try
                {
                    accessionsPrinted = ProcessMessageQueue();
                }
                catch (Exception ex)
                {
                    Utilities.TraceFile(ex.ToString(), _serviceName);
                    throw;
                }
                finally
                {
                    if (_isRunning)
                    {
                        // With a 2000 ms service interval and a 900000 ms wait interval, a cycle
                        // that printed sleeps 2 seconds and an idle cycle sleeps 15 minutes, so a
                        // busy queue is drained in quick cycles.
                        Thread.Sleep(accessionsPrinted > 0 ? _serviceInterval : _waitInterval);
                    }                        
                }
            }
        }

        private int ProcessMessageQueue()
        {
            Utilities.TraceFile("ProcessMessageQueue()", _serviceName);

            int accessionsPrinted = 0;

            // This runs outside every try block, so a blank setting's ApplicationException leaves
            // this method and reaches the catch in OnServiceThread.
            ValidateSettings();

            List<Location> locations;
            System.Drawing.Printing.PrinterSettings printerSettings;

            try
            {
                // GetPrinterSettings returns null for an invalid name instead of throwing, so this
                // catch only sees other failures.
                printerSettings = Utilities.GetPrinterSettings(_printerName);
            }
            catch (Exception)
            {
                Utilities.TraceFile(string.Format("Unable to get printer settings for: {0}", _printerName), _serviceName);
                throw;
            }
            

            try
            {
                // A new helper holding the stored credentials is installed on the static
                // UserAccess every cycle before the shared current user authenticates.
                UserAccess.SiteMinderAuthenticationHelper = new SilentSiteMinderAuthenticationHelper(_userInits, _password);
                if (UserAccess.CurrentUser.AuthenticateUser() && UserAccess.CurrentUser != null)
                {
                    Utilities.TraceFile(string.Format("Authentication successful for username {0}.", _userInits), _serviceName);
                    locations = GetUserLocations();
                    if (locations.Count > 0)
                    {
                        // Locations are handled in list order; an exception from one ends the loop
                        // and lands in the catch below, keeping the reports already counted.
                        foreach (var location in locations)
                        {
                            accessionsPrinted += PrintLocationReports(location, printerSettings);
                        }
                    }
                    else
                    {
                        Utilities.TraceFile("No locations found for username.", _serviceName);
                    }
                }
                else
                {
                    Utilities.TraceFile(string.Format("Could not authenticate username {0}.", _userInits), _serviceName);
                }

            }
            catch (Exception ex)
            {
                // Failures in authentication, location lookup or printing are logged and swallowed
                // here, so the cycle still reaches the dispose and returns its count.
                EventLog.WriteEntry(_serviceName, ex.ToString(), EventLogEntryType.Error);
            }
            // Runs after every cycle whatever the outcome; the next cycle authenticates again.
            UserAccess.CurrentUser.Dispose();

            try
            {
                Utilities.TraceFile("Starting GC.Collect()", _serviceName);
                // All three generations are collected and pending finalizers are awaited before
                // the thread goes to sleep.
                GC.Collect(0);
                GC.Collect(1);
                GC.Collect(2);
                GC.WaitForPendingFinalizers();

                Utilities.TraceFile("Processing cycle completed; entering wait state.", _serviceName);
                Utilities.TraceFile("------------------------------------------------", _serviceName);
            }
            catch (Exception ex)
            {
                Utilities.TraceFile(ex.ToString(), _serviceName);
            }

            return accessionsPrinted;
        }

        /// <summary>
        /// Logs the number of locations found; on failure it logs and rethrows into the catch in
        /// ProcessMessageQueue, so nothing is printed that cycle.
        /// </summary>
        private List<Location> GetUserLocations()
        {
            Utilities.TraceFile("GetUserLocations()", _serviceName);
            List<Location> locations;
            try
            {
                locations = UserAccess.CurrentUser.GetUserLocations();
                Utilities.TraceFile(string.Format("Locations found for username: {0}", locations.Count), _serviceName);
            }
            catch
            {
                Utilities.TraceFile("Unable to get locations for username.", _serviceName);
                throw;
            }

            return locations;
        }

        /// <summary>
        /// Returns how many queued reports for one location were sent to the printer.
        /// </summary>
        private int PrintLocationReports(Location location, System.Drawing.Printing.PrinterSettings printerSettings)
        {
            Utilities.TraceFile("PrintLocationReports()", _serviceName);
            Reports reports = new Reports();
            List<ReportSearchResults> reportSearchResults = null;
            int accessionsPrinted = 0;

            // This has to come before the queue lookup, because the account number below is read
            // from CurrentClient, which this call sets.
            UserAccess.CurrentUser.SetCurrentLocation(location);
            Utilities.TraceFile(string.Format("Set location successful for: {0}", UserAccess.CurrentUser.CurrentClient.AccountNo), _serviceName);

            try
            {
                reportSearchResults = reports.GetReportDeliveryQueue(UserAccess.CurrentUser.CurrentClient.AccountNo);
                Utilities.TraceFile(string.Format("Number accessions found: {0}", reportSearchResults.Count), _serviceName);
            }
            catch (Exception ex)
            {
                // A failed lookup leaves reportSearchResults null, so this location contributes 0
                // to the count.
                Utilities.TraceFile(string.Format("Unable to get reports for location: {0}.  Error: {1}", UserAccess.CurrentUser.CurrentClient.AccountNo, ex), _serviceName);
            }

            if (reportSearchResults != null && reportSearchResults.Count > 0)
            {
                foreach (var reportSearchResult in reportSearchResults)
                {
                    // Checked before each report, so a printer that becomes invalid partway
                    // through the queue causes the remaining reports to be logged and skipped
                    // without being released.
                    if (Utilities.IsPrinterValid(_printerName))
                    {
                        try
                        {
                            reports.PrintReport(reportSearchResult.AccountNo, printerSettings, reportSearchResult.AccessionID, reportSearchResult.ReportType);
                            Utilities.TraceFile(string.Format("{0} accession report(s) printed to {1}.", reportSearchResult.AccessionNo, _printerName), _serviceName);

                            //try to release the accession from the delivery queue; if this fails, the report will get printed again on the next execution cycle!
                            try
                            {
                                // A ReportQueueID that Convert.ToInt32 cannot convert also ends up
                                // in the catch below.
                                reports.ReportQueueRelease(Convert.ToInt32(reportSearchResult.ReportQueueID), null, _printerName, UserAccess.CurrentUser.UserInfo.UserName);
                                Utilities.TraceFile(string.Format("{0} accession report(s) released from delivery queue..", reportSearchResult.AccessionNo), _serviceName);
                            }
                            catch (Exception)
                            {
                                Utilities.TraceFile(string.Format("Unable to release accession {0} from delivery queue.", reportSearchResult.AccessionNo), _serviceName);
                            }

                            // The count is taken after a successful print even if the release
                            // failed; three prints with one failed release still count 3.
                            accessionsPrinted++;
                        }
                        catch
                        {
                            // A failed print skips the release, so that entry stays queued while
                            // the rest of the list is still tried.
                            Utilities.TraceFile(string.Format("Unable to print report(s) for {0}.", reportSearchResult.AccessionNo), _serviceName);
                        }
                    }
                    else
                    {
                        Utilities.TraceFile(string.Format("Unable to print to {0}.", _printerName), _serviceName);
                    }
                }
            }

            return accessionsPrinted;
        }        

        /// <summary>
        /// The username, password and printer are checked in that order; only the first blank one
        /// is traced and thrown.
        /// </summary>
        private void ValidateSettings()
        {
            if (string.IsNullOrEmpty(_userInits))
            {
                var message = "Credential username cannot be blank";
                Utilities.TraceFile(string.Format("{0}; terminating service.", message), _serviceName);
                throw new ApplicationException(message);
            }

            if (string.IsNullOrEmpty(_password))
            {
                const string message = "Credential password cannot be blank";
                Utilities.TraceFile(string.Format("{0}; terminating service.", message), _serviceName);
                throw new ApplicationException(message);
            }

            if (string.IsNullOrEmpty(_printerName))
            {
                const string message = "Printer designation cannot be blank";
                Utilities.TraceFile(string.Format("{0}; terminating service.", message), _serviceName);
                throw new ApplicationException(message);
            }
        }
    }
}
