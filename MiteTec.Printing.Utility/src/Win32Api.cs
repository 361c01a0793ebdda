/*
 * Declares the platform-invoke entry points and native structures used to reach printer data. The
 * kernel32 imports lock, size and free DEVMODE handles, and the winspool imports open, query and
 * close a printer. The structures are laid out in declaration order so Marshal.PtrToStructure can
 * read them from native buffers: DEVMODE in fixed Unicode form, and PRINTER_INFO_2 with
 * pointer-to-string members.
 */
using System;
using System.Runtime.InteropServices;

namespace MiteTec.Printing.Utility
{
    /// <summary>
    /// Thin extern wrappers with no error handling of their own. ExactSpelling makes the kernel32
    /// imports bind to those exact export names, which have no A or W suffix.
    /// </summary>
    public static class Win32Api
    {
        [DllImport("kernel32.dll", ExactSpelling = true)]
        public static extern IntPtr GlobalFree(IntPtr handle);
        /// <summary>
        /// Pairs with GlobalUnlock; CustomPrinterSettings unlocks each locked handle before calling
        /// GlobalFree on it.
        /// </summary>
        [DllImport("kernel32.dll", ExactSpelling = true)]
        public static extern IntPtr GlobalLock(IntPtr handle);
        [DllImport("kernel32.dll", ExactSpelling = true)]
        public static extern IntPtr GlobalUnlock(IntPtr handle);
        /// <summary>
        /// Returns the allocation size in bytes, which CustomPrinterSettings treats as the DEVMODE
        /// length plus driver-private data.
        /// </summary>
        [DllImport("kernel32.dll", ExactSpelling = true)]
        public static extern IntPtr GlobalSize(IntPtr handle);
        /// <summary>
        /// CharSet.Auto selects the wide-character export on current Windows, matching
        /// PRINTER_INFO_2's LPTStr strings. The handle placed in phPrinter is released with
        /// ClosePrinter.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int OpenPrinter(string pPrinterName, out IntPtr phPrinter, ref PRINTER_DEFAULTS pDefault);
        /// <summary>
        /// Called first with a null buffer and zero size to learn the byte count in dwNeeded, then
        /// with a buffer of that size. The filled buffer holds the structure followed by the
        /// strings it points to.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool GetPrinter(IntPtr hPrinter, int dwLevel, IntPtr pPrinter, int dwBuf, out int dwNeeded);
        [DllImport("winspool.drv", SetLastError=true)]
        public static extern int ClosePrinter(IntPtr hPrinter);
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct POINTL
    {
        public int x;
        public int y;
    }

    /// <summary>
    /// The Unicode DEVMODE block (220 bytes) with the printer members of its union.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DEVMODE
    {
        /// <summary>
        /// ByValTStr with SizeConst 32 under the Unicode charset reserves 32 UTF-16 characters, 64
        /// bytes, inline in the structure.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string dmDeviceName;
        public short dmSpecVersion;
        public short dmDriverVersion;
        /// <summary>
        /// dmSize and dmDriverExtra together give the block's full length; CalculateFileSize
        /// recomputes both instead of reading them from the block.
        /// </summary>
        public short dmSize;
        public short dmDriverExtra;
        public int dmFields;
        public short dmOrientation;
        public short dmPaperSize;
        public short dmPaperLength;
        public short dmPaperWidth;
        public short dmScale;
        public short dmCopies;
        public short dmDefaultSource;
        public short dmPrintQuality;
        public short dmColor;
        public short dmDuplex;
        public short dmYResolution;
        public short dmTTOption;
        public short dmCollate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string dmFormName;
        public short dmLogPixels;
        /// <summary>
        /// dmLogPixels ends at offset 168, which is already four-byte aligned, so the int members
        /// follow without padding and bring the total to 220.
        /// </summary>
        public int dmBitsPerPel;
        public int dmPelsWidth;
        public int dmPelsHeight;
        public int dmDisplayFlags;
        public int dmDisplayFrequency;
        public int dmICMMethod;
        public int dmICMIntent;
        public int dmMediaType;
        public int dmDitherType;
        public int dmReserved1;
        public int dmReserved2;
        public int dmPanningWidth;
        public int dmPanningHeight;
    }

    /// <summary>
    /// Without a StructLayout attribute, a C# struct still defaults to sequential layout.
    /// GetPrinterInfo passes a default instance, with null data-type and DEVMODE pointers and zero
    /// access.
    /// </summary>
    public struct PRINTER_DEFAULTS
    {
        public IntPtr pDatatype;
        public IntPtr pDevMode;
        public int DesiredAccess;
    }

    /// <summary>
    /// PtrToStructure copies each LPTStr member into a new managed string, so those strings outlive
    /// the native buffer. pDevMode and pSecurityDescriptor remain raw pointers into that buffer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct PRINTER_INFO_2
    {
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pServerName;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pPrinterName;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pShareName;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pPortName;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pDriverName;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pComment;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pLocation;
        public IntPtr pDevMode;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pSepFile;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pPrintProcessor;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pDatatype;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pParameters;
        public IntPtr pSecurityDescriptor;
        public UInt32 Attributes;
        public UInt32 Priority;
        public UInt32 DefaultPriority;
        public UInt32 StartTime;
        public UInt32 UntilTime;
        public UInt32 Status;
        public UInt32 cJobs;
        public UInt32 AveragePPM;
    }
}
