/*
 * Process entry point that hands a single AutoPrintService to the service control manager;
 * ServiceBase.Run blocks until the service stops.
 */
using System;
using System.ServiceProcess;
using System.IO;

namespace MiteTec.ReportAutoPrint
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            // Makes relative paths resolve beside the executable rather than in the directory the
            // service was launched from.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
            { 
                new AutoPrintService() 
            };
            ServiceBase.Run(ServicesToRun);            
        }
    }
}
