/*
 * Windows service shell that reads the print settings, turns the hourly print frequency into a
 * wait interval and starts an AutoPrintProcessor, stopping the processor when the service stops.
 */
using MiteTec.Business.Client;
using System;
using System.Diagnostics;
using System.ServiceProcess;

using MiteTec.ReportAutoPrint.Properties;

namespace MiteTec.ReportAutoPrint
{
    public partial class AutoPrintService : ServiceBase
    {
        private AutoPrintProcessor _autoPrint;

        public AutoPrintService()
        {
            InitializeComponent();
            // Replaces the designer value with the name the installer registers; the processor
            // also uses it as the event log source and the trace file name.
            ServiceName = "PathConnect Report Auto Print";
        }

        /// <summary>
        /// Disposes the shared current user when the service object is finalized.
        /// </summary>
        ~AutoPrintService()
        {
            try
            {
                if (UserAccess.CurrentUser != null)
                {
                    UserAccess.CurrentUser.Dispose();
                }
            }
            catch
            {
                //I really don't care about the memory release failing; it's too late at this point anyway.
            }
        }

        protected override void OnStart(string[] args)
        {
            StartProcessing();
        }

        public void StartProcessing()
        {
            try 
	        {
                // Milliseconds to sleep after a cycle that printed; the settings default is 2000.
                int serviceInterval = Convert.ToInt32(Settings.Default.ServiceInterval);

                int printFrequency;
                // A value that does not parse as an integer, including the unreplaced settings
                // default, falls back to one cycle per hour.
                if (!int.TryParse(Settings.Default.PrintFrequencyPerHour, out printFrequency))
                {
                    printFrequency = 1;
                }

                string userInits = Settings.Default.UserInits;
                string password = Settings.Default.Password;
                string printerName = Settings.Default.PrinterName;                

                if (printFrequency == 0)
                {
                    printFrequency = 1; //Protection against divide by zero error.
                }

                // A frequency of 4 gives 900000 ms (15 minutes); a negative frequency or one above
                // 3600000 gives a value below 1, which the processor constructor rejects.
                int waitInterval = 3600000 / printFrequency;
                _autoPrint = new AutoPrintProcessor(ServiceName, serviceInterval, waitInterval);
                _autoPrint.Start(userInits, password, printerName);
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry(ServiceName, ex.ToString(), EventLogEntryType.Error);
                // Any setup failure, including that rejection, is logged and stops the service
                // rather than leaving it running idle.
                Stop();
            }            
        }

        protected override void OnStop()
        {
            // Null when StartProcessing failed before the processor was created.
            if (_autoPrint != null)
            {
                _autoPrint.Stop();
            }
        }
    }
}
