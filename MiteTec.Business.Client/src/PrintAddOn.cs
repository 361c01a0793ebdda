/*
 * Prints or previews a one-page additional-test confirmation form for a requisition through a
 * System.Drawing PrintDocument. The constructor wires the document's BeginPrint, PrintPage and
 * EndPrint events to private handlers and attaches the same document to a preview dialog. Each
 * print or preview job then creates a fresh Printer in BeginPrint, draws the page through
 * PrintAddOnPage and disposes that Printer in EndPrint. The header and footer are fixed text. The
 * body comes from the account, requisition and ordered test stored at construction, plus a doctor
 * lookup made while the page is drawn. Callers own the instance and should call Dispose to release
 * the dialog, the document and the fonts.
 */
using MiteTec.Model;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using Enumerations = MiteTec.Model.Enumerations;

namespace MiteTec.Business.Client
{
    public class PrintAddOn : IDisposable
    {
        /// <summary>
        /// Loaded from a file in the constructor; _barcodeFont is built from its first family, so
        /// both the finalizer and Dispose release that font before the collection.
        /// </summary>
        private System.Drawing.Text.PrivateFontCollection _fontCollection = new System.Drawing.Text.PrivateFontCollection();

        /// <summary>
        /// Rebuilt by GroupOrderedTests at the start of every job; the SortedList orders and
        /// matches keys only through SubReqType.CompareTo.
        /// </summary>
        private SortedList<SubReqType, List<OrderedTest>> _testGroups;
        private PrintDocument _printDoc;
        private PrintPreviewDialog _previewPrint;

        // Create a custom type that encapsulates both parts of a multi-part requisition filter.
        private class SubReqType : IComparable<SubReqType>
        {
            public Enumerations.AccessionType AccessionType { get; private set; }
            public Enumerations.TransportZone TransportZone { get; private set; }

            public SubReqType(Enumerations.AccessionType accessionType, Enumerations.TransportZone transportZone)
            {
                this.AccessionType = accessionType;
                this.TransportZone = transportZone;
            }

            /// <summary>
            /// Compares by accession type first and by transport zone only on a tie, using the
            /// enums' underlying values; for example, two keys with the same accession type differ
            /// only by zone. A null other returns 0.
            /// </summary>
            public int CompareTo(SubReqType other)
            {
                int ret = 0;
                if (other != null)
                {
                    ret = AccessionType.CompareTo(other.AccessionType);
                    if (ret == 0)
                        ret = TransportZone.CompareTo(other.TransportZone);
                }
                return ret;
            }
        }

        private ClientAccount _account;
        private Requisition _req;
        /// <summary>
        /// Supplies only the accession number printed on the form; the listed tests come from
        /// _req.Orders.
        /// </summary>
        private OrderedTest _order;
        /// <summary>
        /// Together with _altTray, this decides in PrintDocument whether the paper source is
        /// replaced.
        /// </summary>
        private bool DoLabels;
        private string _printerName;
        private System.Drawing.Font _barcodeFont;
        /// <summary>
        /// Exists only between a job's BeginPrint and EndPrint; every drawing method here assumes
        /// it is set.
        /// </summary>
        private Printer pr;
        private PaperSource _altTray;

        /// <summary>
        /// A null printername keeps the system default printer; the other arguments are stored as
        /// given and read when the page is drawn.
        /// </summary>
        public PrintAddOn(bool doLabelTray,
           ClientAccount account, Requisition req, OrderedTest order, string printername, PaperSource altTray)
        {
            DoLabels = doLabelTray;
            _account = account;
            _req = req;
            _order = order;
            _printerName = printername;
            _altTray = altTray;
            // Throws if the font file cannot be loaded, and the finalizer then finds _barcodeFont
            // still null.
            _fontCollection.AddFontFile(AppDomain.CurrentDomain.BaseDirectory + @"Fonts\C39ei1.ttf");
            // Families[0] is the first family the collection loaded; with no family, indexing
            // throws.
            _barcodeFont = new Font(_fontCollection.Families[0], 12);

            _printDoc = new System.Drawing.Printing.PrintDocument();
            // The printer is chosen before any job starts; a null name keeps the default printer.
            if (_printerName != null)
                _printDoc.PrinterSettings.PrinterName = _printerName;
            // PrintDocument raises BeginPrint once, PrintPage while HasMorePages stays true, then
            // EndPrint; the handlers depend on that order to create and dispose pr.
            _printDoc.BeginPrint += new PrintEventHandler(this.PrintDoc_BeginPrint);
            _printDoc.EndPrint += new PrintEventHandler(this.PrintDoc_EndPrint);
            _printDoc.PrintPage +=
                new PrintPageEventHandler(PrintDoc_PrintPage);

            _previewPrint = new PrintPreviewDialog();
            // Preview runs the same event sequence on the same document, so it also gets its own
            // Printer and regrouped orders.
            _previewPrint.Document = _printDoc;
        }

        /// <summary>
        /// Starts a new list on each call so groups from an earlier job don't accumulate. For
        /// example, orders keyed (X,Z1), (X,Z1), (Y,Z1) give two keys holding two orders and one
        /// order.
        /// </summary>
        private void GroupOrderedTests()
        {
            _testGroups = new SortedList<SubReqType, List<OrderedTest>>();
            foreach (OrderedTest order in _req.Orders)
            {
                SubReqType key = new SubReqType(order.AccessionType, order.TransportZone);
                // SortedList finds keys through CompareTo, so a newly built key with the same pair
                // matches the existing group even though SubReqType doesn't override Equals.
                if (!_testGroups.ContainsKey(key))
                    _testGroups.Add(key, new List<OrderedTest>());
                _testGroups[key].Add(order);
            }
        }

        /// <summary>
        /// Runs only when Dispose was not called, and releases only the fonts, not the dialog or
        /// the document.
        /// </summary>
        ~PrintAddOn()
        {
            // The font is null when the constructor threw before creating it.
            _barcodeFont?.Dispose();
            _fontCollection.Dispose();
        }

        /// <summary>
        /// Releases the preview dialog, the print document and the barcode font at once.
        /// </summary>
        public void Dispose()
        {
            // The dialog goes first, then the document it shows, then the font before the
            // collection it came from.
            _previewPrint.Dispose();
            _printDoc.Dispose();
            _barcodeFont.Dispose();
            _fontCollection.Dispose();
            // Keeps the finalizer from disposing the fonts a second time.
            GC.SuppressFinalize(this);
        }

        // PrintPage delegate is called for each page.
        // Set HasMorePages in the e to keep printing pages if needed.
        private void PrintAddOnPage(PrintPageEventArgs e)
        {
            // Must come first: it binds the page Graphics, switches to inches, resets the cursor
            // and sets pagewidth and pagelength, which CenterPrint and the footer use.
            pr.BeginPage(e);
            pr.SetFont("Arial", 14, FontStyle.Bold);
            // CenterPrint computes its own x, so only the y of 0.3 in matters for the header.
            pr.SetPos(0.25, 0.3);
            pr.CenterPrint("MiteTec / Northwind Diagnostics");
            pr.Newline();
            pr.SetFont("Arial", 12, FontStyle.Bold);
            pr.CenterPrint("100 Example Street");
            pr.Newline();
            pr.CenterPrint("Springfield, Example State 00000");
            pr.Newline();
            pr.SetFont("Arial", 14, FontStyle.Bold);
            pr.CenterPrint("Phone 555-555-0100");
            pr.Newline();
            pr.CenterPrint("Fax 555-555-0101 (Toll-free 1-800-555-0199)");
            pr.SetFont("Arial", 12, FontStyle.Bold | FontStyle.Underline);
            pr.Newline();
            pr.Newline();
            pr.CenterPrint("ADDITIONAL TEST CONFIRMATION SHEET");
            pr.SetFont("Arial", 14, FontStyle.Bold);
            pr.Newline();
            pr.Newline();
            PrintDoc_PrintForm_AddTest_Data_Confirmation();

            // Bottom Fax / Footer
            pr.SetFont("Arial", 16, FontStyle.Bold | FontStyle.Italic);
            // pagelength is in inches; for an 11 in portrait page, the footer starts at 9.5 in.
            pr.ypos = pr.pagelength - 1.5;
            pr.CenterPrint("Please fax form back to 555-555-0101");
            pr.Newline();
            pr.CenterPrint("(Toll-Free 800-555-0199).");
            pr.Newline();
            pr.SetFont("Arial", 8);
            pr.CenterPrint("This form must be completed and returned to MiteTec / Northwind Diagnostics within 30 days pursuant to");
            pr.Newline();
            pr.CenterPrint("CLIA regulation 492.1105");

            // The form is one page, so the job ends after this call.
            e.HasMorePages = false;
        }

        /// <summary>
        /// Draws the body as label and value pairs: labels in 12 pt regular at x 0.5 or 5, values
        /// in 10 pt bold italic at x 1.6 or 6, set 0.02 in lower. Each row is followed by two
        /// Newline calls.
        /// </summary>
        private void PrintDoc_PrintForm_AddTest_Data_Confirmation()
        {
            // The doctor is looked up by the requisition's ordering-physician code each time the
            // page is drawn, so preview and print each make the call.
            MiteTec.Model.Doctor doctor = new Doctors().GetDoctorByDoctorCode(_req.OrderingPhysician);

            pr.SetFont("Arial", 12);
            pr.PrintStringAt("Client Name:", 0.5, pr.ypos);
            pr.SetFont("Arial", 10, FontStyle.Bold | FontStyle.Italic);
            // PrintStringAt sets both coordinates, so a value never depends on the xpos left
            // behind by its label.
            pr.PrintStringAt(_account.Name, 1.6, pr.ypos + 0.02);

            pr.SetFont("Arial", 12);
            pr.PrintStringAt("Acct #:", 5, pr.ypos);
            pr.SetFont("Arial", 10, FontStyle.Bold | FontStyle.Italic);
            pr.PrintStringAt(_account.AccountNo, 6, pr.ypos + 0.02);
            // Newline advances by the height of the font current at that moment (here the 10 pt
            // value font) and puts xpos back to 0.
            pr.Newline();
            pr.Newline();

            pr.SetFont("Arial", 12);
            pr.PrintStringAt("Doctor Name:", 0.5, pr.ypos);
            pr.SetFont("Arial", 10, FontStyle.Bold | FontStyle.Italic);
            pr.PrintStringAt(doctor.Name, 1.6, pr.ypos + 0.02);

            pr.SetFont("Arial", 12);
            pr.PrintStringAt("Client phone #:", 5, pr.ypos);
            pr.SetFont("Arial", 10, FontStyle.Bold | FontStyle.Italic);
            pr.PrintStringAt(_account.Phone1, 6, pr.ypos + 0.02);
            pr.Newline();
            pr.Newline();
            // A full-width rule from 0.5 to 7.5 in separates the account block from the patient
            // block.
            pr.PrintLine(.5, pr.ypos, 7.5, pr.ypos);
            pr.Newline();

            pr.SetFont("Arial", 12);
            pr.PrintStringAt("Patient Name:", 0.5, pr.ypos);
            pr.SetFont("Arial", 10, FontStyle.Bold | FontStyle.Italic);
            pr.PrintStringAt(_req.Patient.FullName, 1.6, pr.ypos + 0.02);
            pr.Newline();
            pr.Newline();

            pr.SetFont("Arial", 12);
            pr.PrintStringAt("SSN:", 0.5, pr.ypos);
            pr.SetFont("Arial", 10, FontStyle.Bold | FontStyle.Italic);
            pr.PrintStringAt(_req.Patient.Ssn, 1.6, pr.ypos + 0.02);

            pr.SetFont("Arial", 12);
            pr.PrintStringAt("DOB:", 5, pr.ypos);
            pr.SetFont("Arial", 10, FontStyle.Bold | FontStyle.Italic);
            // Convert.ToDateTime throws when Dob cannot be converted; ToShortDateString formats it
            // in the current culture.
            pr.PrintStringAt(Convert.ToDateTime(_req.Patient.Dob).ToShortDateString(), 6, pr.ypos + 0.02);
            pr.Newline();
            pr.Newline();
            pr.Newline();

            pr.SetFont("Arial", 14, FontStyle.Bold | FontStyle.Underline);
            pr.PrintStringAt("PathSys Accession Number:", .5, pr.ypos);
            pr.SetFont("Arial", 12, FontStyle.Bold | FontStyle.Italic);
            // The number comes from the single _order passed in, not from the orders listed in the
            // table below.
            pr.PrintStringAt(_order.AccessionNumber, 3.5, pr.ypos + 0.04);
            pr.Newline();
            pr.Newline();
            pr.Newline();

            // ListOrders leaves ypos one row below the table's last line, and the comments section
            // continues from there.
            ListOrders();
            pr.Newline();
            pr.SetFont("Arial", 12, FontStyle.Underline);
            pr.PrintStringAt("Comments:", .5, pr.ypos);
            // The 16 pt and then 9 pt fonts only size the two Newline steps that make the blank
            // space under Comments.
            pr.SetFont("Arial", 16, FontStyle.Underline);
            pr.Newline();
            pr.SetFont("Arial", 9, FontStyle.Bold | FontStyle.Italic);
            pr.Newline();
            pr.SetFont("Arial", 12);
            pr.PrintStringAt("Person making request:", .5, pr.ypos);
            pr.SetFont("Arial", 10, FontStyle.Bold | FontStyle.Italic);
            // Read from the static current user, so a user must be signed in when the page is
            // drawn.
            pr.PrintStringAt(UserAccess.CurrentUser.UserInfo.UserName, 2.8, pr.ypos + 0.02);
            pr.Newline();

            pr.SetFont("Arial", 12);
            pr.PrintStringAt("Date and Time request made:", .5, pr.ypos);
            pr.SetFont("Arial", 10, FontStyle.Bold | FontStyle.Italic);
            // ToLongDateString gives the date only, taken from the local clock when the page is
            // drawn.
            pr.PrintStringAt(System.DateTime.Now.ToLongDateString(), 2.8, pr.ypos + 0.02);
            pr.Newline();
            pr.Newline();
            pr.Newline();
            pr.Newline();
            // The signature rule is drawn at ypos and its caption 0.02 in below it.
            pr.PrintLine(.5, pr.ypos, 7.5, pr.ypos);
            pr.PrintStringAt("Authorized Signature", .5, pr.ypos + 0.02);
        }

        /// <summary>
        /// Top of the order table; the frame and the column divider are both measured from it.
        /// </summary>
        private double _y1Rectangle;
        /// <summary>
        /// Heading row height plus one 14 pt line height for each order.
        /// </summary>
        private double _rectHeight;
        /// <summary>
        /// Draws a two-column table with test code and name on the left and ICD codes on the right.
        /// Every row advances by the 14 pt line height, whatever font the text used. For example,
        /// with line height h and three orders, _rectHeight is 4h and the frame spans from
        /// _y1Rectangle - 0.02 to _y1Rectangle + 4h.
        /// </summary>
        private void ListOrders()
        {
            double curY = pr.ypos;
            _y1Rectangle = pr.ypos;
            pr.SetFont("Arial", 11, FontStyle.Underline);
            pr.PrintStringAt("Additional Tests", 0.53, (curY + 0.02));
            pr.PrintStringAt("ICD-9 Code", 5, (curY + 0.02));

            pr.SetFont("Arial", 14);
            // PrintStringAt moved ypos to curY + 0.02, so it is put back to the row top before
            // stepping down.
            pr.ypos = curY;
            // The heading row height, in inches, taken from the 14 pt font.
            _rectHeight = pr.fontheight;
            pr.Newline();
            // The rule sits under the heading row, where Newline left ypos.
            pr.PrintLine(.5, pr.ypos, 7.5, pr.ypos); //Print Root Top Line

            for (int i = 0; i < _req.Orders.Count; i++)
            {
                curY = pr.ypos;

                pr.SetFont("Arial", 10, FontStyle.Bold | FontStyle.Italic);
                pr.PrintStringAt(_req.Orders[i].TestCode + "-" + _req.Orders[i].TestName, 0.53, (curY + 0.03));

                var icdCodes = "";
                var delimiter = "";
                // Every row gets the same list of all the requisition's ICD codes; codes A and B
                // give "A, B", and no codes give an empty string.
                foreach (var code in _req.IcdCodes)
                {

                    icdCodes += delimiter + code.Code;
                    delimiter = ", ";
                }

                pr.PrintStringAt(icdCodes, 5, (curY + 0.03));
                pr.SetFont("Arial", 14);

                // Undoes the 0.03 in shift from PrintStringAt so rows don't drift down by that
                // amount each time.
                pr.ypos = curY;
                _rectHeight = _rectHeight + pr.fontheight;
                pr.Newline();

                // Only the last row gets a rule under it. With no orders the loop never runs, and
                // the frame covers just the heading row.
                if (i == (_req.Orders.Count - 1)) //Checking for the last order
                {
                    pr.PrintLine(.5, pr.ypos, 7.5, pr.ypos); //Print Last Line
                }
            }

            //Print Root Left,Right and Inner Line
            pr.PrintLine(4.97, (_y1Rectangle - 0.02), 4.97, (_y1Rectangle + _rectHeight));
            // Width 7 from x 0.5 puts the right edge at 7.5, matching the rules. The extra 0.02 in
            // height puts the bottom at _y1Rectangle + _rectHeight, where the divider ends.
            pr.PrintRectangle(.5, (_y1Rectangle - 0.02), 7, _rectHeight + 0.02);
        }

        private void PrintDoc_BeginPrint(object sender, PrintEventArgs e)
        {
            // A new Printer each job, because EndPrint disposes the previous one's font and pens.
            pr = new Printer();

            // Regroups from the current _req.Orders, so changes made between jobs are picked up.
            GroupOrderedTests();
        }

        private void PrintDoc_EndPrint(object sender, System.Drawing.Printing.PrintEventArgs e)
        {
            // Cleanup any resources used by Printer
            pr.Dispose();
        }

        private void PrintDoc_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            PrintAddOnPage(e);
        }

        /// <summary>
        /// Blocks the calling thread for two seconds before printing. The paper source is replaced
        /// only when labels are requested and a tray was given; otherwise the printer's default
        /// page settings stay.
        /// </summary>
        public void PrintDocument()
        {
            System.Threading.Thread.Sleep(2000);
            if (DoLabels && _altTray != null)
                _printDoc.DefaultPageSettings.PaperSource = _altTray;
            _printDoc.Print();
        }

        /// <summary>
        /// Sets the dialog's position and size from the arguments before showing it. ShowDialog is
        /// modal and returns when the user closes it. The dialog is kept, so it can be shown again
        /// until Dispose.
        /// </summary>
        public void PreviewDocument(int left, int top, int width, int height)
        {
            _previewPrint.Left = left;
            _previewPrint.Top = top;
            _previewPrint.Width = width;
            _previewPrint.Height = height;

            // Preview the document
            _previewPrint.ShowDialog();
        }
    }
}
