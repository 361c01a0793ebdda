/*
 * Helpers for the service: one appends timestamped lines to a trace file named after the service
 * and rolls it over by size, and the others check or resolve a named printer through a
 * PrintDocument. Both trace overloads go through the string version. The printer helpers return
 * false or null instead of throwing.
 */
using System;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;

namespace MiteTec.ReportAutoPrint
{
    public static class Utilities
    {
        /// <summary>
        /// Converts the message with ToString and passes it to the string overload.
        /// </summary>
        public static void TraceFile(object traceMessage, string eventLogSource)
        {
            TraceFile(traceMessage.ToString(), eventLogSource);
        }

        public static void TraceFile(string traceMessage, string eventLogSource)
        {
            StreamWriter writer = null;

            //this is a fake try/catch/finally to guarantee that the thread will not crash at this stage.  
            //the methods that call this trace routine are still in their try/catch/throw blocks.
            try
            {
                string traceFileName = string.Concat(eventLogSource, ".trace");
                // The file sits beside the executable and is named after the service plus
                // ".trace".
                string traceFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, traceFileName);

                // Append creates the file if it is missing; FileShare.ReadWrite lets other
                // processes open it while it is being written.
                writer = new StreamWriter(new FileStream(traceFilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite));
                // "hh" is the 12-hour clock, with "tt" adding AM or PM.
                writer.WriteLine(DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss tt") + "\t" + traceMessage);
                writer.Flush();
                writer.Close();

                //Roll the trace file over to an _old copy once it exceeds 8 MB;
                var tf = new FileInfo(traceFilePath);
                // The size is checked after each write; past 8192000 bytes the file is copied over
                // any existing _old.trace file and then deleted, so the next call starts a new
                // file and only one old copy is kept.
                if (tf.Exists && tf.Length > 8192000)
                {
                    tf.CopyTo(traceFilePath.Replace(".trace", "_old.trace"), true);
                    tf.Delete();
                }
            }
            catch (Exception ex)
            {
                // Tracing failures go to the event log as warnings instead of reaching the caller.
                EventLog.WriteEntry(eventLogSource, "Unable to write to TraceFile: " + ex, EventLogEntryType.Warning);
            }
            finally
            {
                if (writer != null)
                {
                    try
                    {
                        // Covers the case where an exception left the writer open; closing an
                        // already closed writer has no effect.
                        writer.Close();
                    }
                    catch
                    {
                       //swallow it...
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns the PrintDocument's IsValid result for the given name, and false if setting the
        /// name throws.
        /// </summary>
        public static bool IsPrinterValid(string printerName)
        {
            using (var pd = new PrintDocument())
            {
                try
                {
                    pd.PrinterSettings.PrinterName = printerName;
                    return pd.PrinterSettings.IsValid;
                }
                catch 
                {
                    return false;
                }

            }
        }

        /// <summary>
        /// Returns the settings for the named printer, or null when the name is not valid or
        /// setting it throws.
        /// </summary>
        public static PrinterSettings GetPrinterSettings(string printerName)
        {
            PrinterSettings returnSettings = null;

            using (var pd = new PrintDocument())
            {
                try
                {
                    pd.PrinterSettings.PrinterName = printerName;

                    if (pd.PrinterSettings.IsValid)
			        {
                        returnSettings = pd.PrinterSettings;
			        }                    
                }
                catch
                {
                   //swallow it...
                }

            }

            return returnSettings;
        }
    }
}
