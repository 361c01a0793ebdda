/*
 * Holds requisition print options: the printer name, whether an alternate paper tray is used and
 * which one, and flags including SSN masking.
 */
using System.Drawing.Printing;

namespace MiteTec.Business.Client
{
    public class PrintReqSettings
    {
        public string PrinterName { get; set; } = "";
        public bool UseAltTray { get; set; }
        public PaperSource AltTray { get; set; }
        public bool IsService { get; set; }
        public bool MaskSSN { get; set; }
        public bool PrinterNameIsValid { get; set; }
    }


}
