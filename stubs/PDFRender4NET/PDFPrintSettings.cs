// Stand-in for the commercial O2S PDFRender4NET library (see PDFFile.cs).
using System.Drawing.Printing;

namespace O2S.Components.PDFRender4NET.Printing
{
    public enum PageScaling
    {
        Fit,
        ShrinkToMargins
    }

    public class PDFPrintSettings
    {
        public PDFPrintSettings(PrinterSettings printerSettings)
        {
            PrinterSettings = printerSettings;
        }

        public PrinterSettings PrinterSettings { get; private set; }

        public PageScaling PageScaling { get; set; }

        public string DocumentName { get; set; }
    }
}
