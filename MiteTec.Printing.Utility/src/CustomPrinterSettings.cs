/*
 * Copies a printer's DEVMODE block, including the driver-private bytes that follow it, between a
 * PrinterSettings object and a raw binary file. Both directions start from the settings' global
 * DEVMODE handle, lock it, and measure the block from the handle's allocation size. Saving writes
 * those bytes out. Loading overwrites them with a file of exactly that length, falling back to a
 * configured list of other files, then hands the handle back through SetHdevmode. Each handle is
 * unlocked and freed by the method that obtained it, whether it succeeds or fails.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.InteropServices;
using System.Configuration;
using NLog;

namespace MiteTec.Printing.Utility
{
    public class CustomPrinterSettings
    {
        /// <summary>
        /// One NLog logger shared by all instances; the loading path writes a trace entry before
        /// and after each step.
        /// </summary>
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Fills printerSettings from inputFileName, resolved against the application base
        /// directory. The file must be exactly as long as the current DEVMODE allocation. When it
        /// is not, names from the DymoBinFiles app setting are tried in order, and the first of
        /// matching length is used. On success the settings take the new block through SetHdevmode;
        /// on failure the exception propagates after the handle is released.
        /// </summary>
        public void LoadPrinterSettings(PrinterSettings printerSettings, string inputFileName) 
        {
            _logger.Log(LogLevel.Trace, "In CustomPrinterSettings - LoadPrinterSettings");
            _logger.Log(LogLevel.Trace, "inputFileName is " + inputFileName);
            _logger.Log(LogLevel.Trace, "Getting Hdevmode..");
            // GetHdevmode returns a new global handle that this method owns and must free on every
            // path.
            var hDevMode = printerSettings.GetHdevmode(printerSettings.DefaultPageSettings);  // Start with the current printer settings, and ...
            _logger.Log(LogLevel.Trace, "Got Hdevmode.");
            _logger.Log(LogLevel.Trace, "Doing GlobalLock...");
            var hDevModePtr = Win32Api.GlobalLock(hDevMode);
            _logger.Log(LogLevel.Trace, "Got GlobalLock.");
            _logger.Log(LogLevel.Trace, "Getting devmode...");
            // This managed copy is used only for sizing; every write below goes straight to the
            // locked memory at hDevModePtr.
            var devMode = (DEVMODE)Marshal.PtrToStructure(hDevModePtr, typeof(DEVMODE));
            _logger.Log(LogLevel.Trace, "Got devmode.");
            _logger.Log(LogLevel.Trace, "Calculating File Size...");
            int expectedDevModeSize = CalculateFileSize(hDevMode, devMode);
            _logger.Log(LogLevel.Trace, "expectedDevModeSize is " + expectedDevModeSize);

            try
            {
                byte[] savedDevMode;
                // Let's try the expected bin file
                string setting = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, inputFileName);
                _logger.Log(LogLevel.Trace, "Preparing to load savedDevStream. Using " + setting);


                // Set once a file of the right length has been copied, so the fallback loop stops
                // reading further files.
                bool matchFound = false;
                // A missing or unreadable file throws here, and the catch below releases the
                // handle before rethrowing.
                using (Stream savedDevStream = new FileStream(setting, FileMode.Open, FileAccess.Read))
                {
                    savedDevMode = new byte[savedDevStream.Length];
                    savedDevStream.Read(savedDevMode, 0, savedDevMode.Length);
                    savedDevStream.Close();
                }
                _logger.Log(LogLevel.Trace, "Finished loading savedDevStream.");
                _logger.Log(LogLevel.Trace, "SavedDevMode: " + savedDevMode.Length);
                _logger.Log(LogLevel.Trace, "ExpectedDevMode: " + expectedDevModeSize);


                // Length is the only check made on a file's contents. With a 1020-byte allocation,
                // a 1020-byte file is copied as is, while a 1000-byte file sends control to the
                // fallback list.
                if (savedDevMode.Length != expectedDevModeSize) 
                {
                    _logger.Log(LogLevel.Trace, "Sizes don't match");
                    _logger.Log(LogLevel.Error,
                        $"{inputFileName} has an unexpected file size. Expected {expectedDevModeSize}, Actual {savedDevMode.Length}");
                
                    // Let's try some other bin files
                    var myBinFiles = ConfigurationManager.AppSettings["DymoBinFiles"];
                    // The setting holds comma-separated file names, each resolved against the base
                    // directory like inputFileName.
                    var binArray = myBinFiles.Split(',');
                    var binList = new List<string>(binArray);
                
                    foreach (var nextBinFile in binList)
                    {
                        // After a match is copied, the remaining names are skipped without being
                        // opened. A listed file that cannot be opened before then ends the search
                        // by throwing.
                        if (!matchFound)
                        {
                            _logger.Log(LogLevel.Trace, "Preparing to load savedDevStream. Using " + nextBinFile);
                            string settingTemp = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, nextBinFile);
                            using (Stream savedDevStream = new FileStream(settingTemp, FileMode.Open, FileAccess.Read))
                            {
                                savedDevMode = new byte[savedDevStream.Length];
                                savedDevStream.Read(savedDevMode, 0, savedDevMode.Length);
                                savedDevStream.Close();
                            }
                            _logger.Log(LogLevel.Trace, "Found SavedDevMode: " + savedDevMode.Length);
                            // Set matchFound to true if we got the right match
                            if (savedDevMode.Length == expectedDevModeSize) 
                            {
                                _logger.Log(LogLevel.Trace, "Matches ExpectedDevMode");
                                _logger.Log(LogLevel.Trace, "Using this file instead - " + nextBinFile);
                                matchFound = true;
                                // The lengths are equal here, so this byte-by-byte copy covers
                                // exactly the locked allocation.
                                for (int i = 0; i < savedDevMode.Length; i++)
                                    Marshal.WriteByte(hDevModePtr, i, savedDevMode[i]);
                                _logger.Log(LogLevel.Trace, "Done looping through settings");
                            }
                        }
                    }
                    if (!matchFound)
                    {
                        // Actual in this message is the length of the last fallback file read, not
                        // of inputFileName.
                        throw new Exception(
                            $"{setting} has an unexpected file size and I could not find a different match. Expected {expectedDevModeSize}, Actual {savedDevMode.Length}");
                    }
                }
                else
                {
                    _logger.Log(LogLevel.Trace, "Sizes match");
                    matchFound = true;

                    for (int i = 0; i < savedDevMode.Length; i++)
                        Marshal.WriteByte(hDevModePtr, i, savedDevMode[i]);
                    _logger.Log(LogLevel.Trace, "Done looping through settings");
                }
            }
            catch
            {
                // Releases the handle for any failure inside the try, then rethrows the original
                // exception.
                Win32Api.GlobalUnlock(hDevMode);
                Win32Api.GlobalFree(hDevMode);
                throw;
            }


            _logger.Log(LogLevel.Trace, "Done with getting settings. Unlocking and cleaning up...");

            // Unlock before SetHdevmode so the handle is not locked while it is read. Free only
            // after that, because SetHdevmode copies from the handle. An exception above unlocks and
            // frees the handle before it leaves.
            Win32Api.GlobalUnlock(hDevMode);
            printerSettings.SetHdevmode(hDevMode);
            Win32Api.GlobalFree(hDevMode);
            _logger.Log(LogLevel.Trace, "Cleanup done. Load print settings complete");
        }

        /// <summary>
        /// Writes the current settings' full block, DEVMODE plus driver-private bytes, to
        /// outputFilePath, creating or overwriting the file. The file's length equals the handle's
        /// allocation size, which is the length LoadPrinterSettings later demands of a file for the
        /// same driver.
        /// </summary>
        public void SavePrinterSettings(PrinterSettings printerSettings, string outputFilePath) 
        {
            var hDevMode = printerSettings.GetHdevmode(printerSettings.DefaultPageSettings);  // Start with the current printer settings, and ...
            var hDevModePtr = Win32Api.GlobalLock(hDevMode);
            var devMode = (DEVMODE)Marshal.PtrToStructure(hDevModePtr, typeof(DEVMODE));
            int size = CalculateFileSize(hDevMode, devMode);
            try
            {
                using (FileStream fileStream = new FileStream(outputFilePath, FileMode.Create)) {
                    for (int i = 0; i < size; i++) {
                        fileStream.WriteByte(Marshal.ReadByte(hDevModePtr, i));
                    }
                }
            }
            finally
            {
                // Runs even when the write throws, so the handle from GetHdevmode is released
                // either way.
                Win32Api.GlobalUnlock(hDevMode);
                Win32Api.GlobalFree(hDevMode);
            }
        }

        /// <summary>
        /// devMode arrives as a by-value copy, so setting its fields changes neither the caller's
        /// struct nor the locked memory. The result always equals GlobalSize: with Marshal.SizeOf
        /// at 220 and GlobalSize at 1020, dmDriverExtra becomes 800 and 220 + 800 returns 1020. The
        /// dmSize stored in the printer's own block is not consulted. Convert.ToInt16 throws
        /// OverflowException when the remainder is outside the short range.
        /// </summary>
        private int CalculateFileSize(IntPtr hDevMode, DEVMODE devMode)
        {
            devMode.dmSize = (short)Marshal.SizeOf(devMode);
            IntPtr globalSize = Win32Api.GlobalSize(hDevMode);
            Int32 sizeNeeded = globalSize.ToInt32() - devMode.dmSize;
            devMode.dmDriverExtra = Convert.ToInt16(sizeNeeded);

            return devMode.dmSize + devMode.dmDriverExtra;
        }
    }
}
