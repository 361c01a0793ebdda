/*
 * Reads a printer's level-2 information through the spooler and exposes its driver name.
 * GetPrinterInfo opens the printer, asks for the needed buffer size, fills and copies the data,
 * then frees the buffer and closes the handle. GetDriverNameForPrinterName wraps it and turns a
 * missing result into null.
 */
using System;
using System.Runtime.InteropServices;

namespace MiteTec.Printing.Utility
{
    public class WinSpoolPrinterInfo
    {
        public string GetDriverNameForPrinterName(string printerName)
        {
            string driverName = null;

            var printerInfo = GetPrinterInfo(printerName);
            if (printerInfo.HasValue)
            {
                driverName = printerInfo.Value.pDriverName;
            }

            return driverName;
        }

        public PRINTER_INFO_2? GetPrinterInfo(string printerName)
        {
            IntPtr pPrinter;
            var defaults = new PRINTER_DEFAULTS();
            PRINTER_INFO_2? result = null;
            Win32Api.OpenPrinter(printerName, out pPrinter, ref defaults);
            Int32 needed;
            // Without a buffer, this call only reports the required size, for example 1200 bytes,
            // which is then allocated for the second call.
            Win32Api.GetPrinter(pPrinter, 2, IntPtr.Zero, 0, out needed);
            if (needed > 0)
            {
                var pStruct = Marshal.AllocHGlobal(needed);
                if (Win32Api.GetPrinter(pPrinter, 2, pStruct, needed, out needed))
                {
                    result = (PRINTER_INFO_2)Marshal.PtrToStructure(pStruct, typeof(PRINTER_INFO_2));
                }

                // The result's strings are already managed copies, but its pDevMode pointed into
                // this buffer and must not be used after this point.
                Marshal.FreeHGlobal(pStruct);
            }

            Win32Api.ClosePrinter(pPrinter);
            return result;
        }
    }
}
