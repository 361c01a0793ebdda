/*
 * Lays out and prints one requisition. The pages can go to a printer or to a preview dialog. In
 * service mode they are captured as TIFF byte arrays instead. PrintDocBeginPrint creates a Printer
 * and sorts the orders and specimens into groups keyed by accession type and transport zone. Each
 * PrintPage event then renders the next page for the group at _currentReq through PrintReqPage. A
 * group's first page carries the full header, diagnosis codes, ordered tests, specimens and the
 * list of other groups. Later pages of the same group use a shorter header and pick up the test
 * and specimen lists where they stopped. The paging state lives in fields that the helpers read
 * and change, so the helpers must run in the order PrintReqPage calls them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Drawing.Text;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using MiteTec.Model;
using MiteTec.Model.Enumerations;
using MiteTec.Model.Enumerations.Extensions;

namespace MiteTec.Business.Client
{
    /// <summary>
    /// One instance serves one requisition. Preview and print can both run on it because BeginPrint
    /// regroups the tests, and a completed run leaves the per-group cursors back at their starting
    /// values.
    /// </summary>
    public class PrintReq
    {
        /// <summary>
        /// Key for one group, or sub-requisition. Through CompareTo, the SortedList treats two keys
        /// with equal accession type and transport zone as the same key, so orders that share both
        /// fields land in one group. Keys are ordered by accession type first.
        /// </summary>
        private class SubReqType : IComparable<SubReqType>
        {
            public AccessionType AccessionType { get; private set; }
            /// <summary>
            /// This is settable so GroupOrderedTests can turn BillOnly into Ambient before the key
            /// is inserted. Changing it on a key already stored in the SortedList would leave the
            /// list out of order.
            /// </summary>
            public TransportZone TransportZone { get; set; }

            public SubReqType(AccessionType accessionType, TransportZone transportZone)
            {
                AccessionType = accessionType;
                TransportZone = transportZone;
            }

            /// <summary>
            /// Compares the two enum fields by their underlying values, with TransportZone as the
            /// tie-breaker. A null other compares as equal (0) rather than throwing.
            /// </summary>
            public int CompareTo(SubReqType other)
            {
                var compareNumber = 0;
                if (other != null)
                {
                    compareNumber = AccessionType.CompareTo(other.AccessionType);
                    if (compareNumber == 0)
                    {
                        compareNumber = TransportZone.CompareTo(other.TransportZone);
                    }
                }
                return compareNumber;
            }
        }
        /// <summary>
        /// Holds the barcode font loaded from disk in the constructor. The finalizer disposes it
        /// together with the Font built from its first family.
        /// </summary>
        private readonly PrivateFontCollection _fontCollection = new PrivateFontCollection();
        /// <summary>
        /// Rebuilt by GroupOrderedTests at each BeginPrint. Each key is one group, and each value
        /// holds that group's orders, which may be empty. The page loop walks the keys in sorted
        /// order by _currentReq.
        /// </summary>
        private SortedList<SubReqType, List<OrderedTest>> _testGroups;
        private readonly PrintDocument _printDoc;
        private readonly PrintPreviewDialog _previewPrint;
        private readonly ClientAccount _account;
        private readonly Doctor _orderingPhys;
        private readonly Requisition _req;
        /// <summary>
        /// Written by PrintOrderedTestsInfo from the group's first order and read by PrintHeader.
        /// This is why the first-page header is drawn after the order list.
        /// </summary>
        private BillingType _billMethod;
        private readonly bool _useAltTray;
        private readonly string _printerName;
        private readonly Font _barcodeFont;
        /// <summary>
        /// Created in PrintDocBeginPrint and disposed in PrintDocEndPrint, so it exists only while
        /// a print or preview run is in progress.
        /// </summary>
        private Printer pr;
        /// <summary>
        /// Index into _testGroups.Keys of the group being printed. When it reaches Keys.Count, the
        /// job has no more pages.
        /// </summary>
        private int _currentReq;
        /// <summary>
        /// Index into the group's filtered order list. It is kept across pages so a continuation
        /// page resumes at the first unfinished order, and it is reset to 0 when the group ends.
        /// </summary>
        private int _currentOrder;
        /// <summary>
        /// Index into the group's filtered specimen list. It follows the same resume-and-reset rule
        /// as _currentOrder.
        /// </summary>
        private int _currentSpecimen;
        /// <summary>
        /// Equals 1 on a group's first page. Any value of 2 or more selects the shorter
        /// continuation layout, and it returns to 1 when the group finishes.
        /// </summary>
        private int _subReqPage = 1;
        /// <summary>
        /// Stays true while orders of the current group remain unprinted. Only page 1 of a group
        /// sets it to true.
        /// </summary>
        private bool _moreOrders;
        private bool _moreSpecimens;
        /// <summary>
        /// Once set for a group, it adds the signature block from PrintAbnDisclaimer to that
        /// group's pages, and it is cleared when the group ends.
        /// </summary>
        private bool _hasModifier;
        /// <summary>
        /// Starting Y for the ordered-test and specimen columns. It is 5.6 on a group's first page,
        /// below the header boxes, and 2.1 on continuation pages, below the shorter header.
        /// </summary>
        private double _orderStartYPos;
        private double _specimenStartYPos;
        private bool _maskSSN;
        /// <summary>
        /// Set when the AOE prompts of one order cannot all fit on the page. The value carries over
        /// to the next page, where it keeps the assigned-specimen lines from being repeated.
        /// </summary>
        private bool _abortAoe;
        /// <summary>
        /// Set when prompts remain for the next page. While it is true, _currentUnprintedAoePrompts
        /// is kept instead of being reloaded, and a "continued" note is printed.
        /// </summary>
        private bool _continueAoe;
        /// <summary>
        /// The AOE prompts of the current order that are still to be printed. Items are removed as
        /// they are printed, so the list survives a page break.
        /// </summary>
        private List<OrderedTestAOEPrompt> _currentUnprintedAoePrompts;
        /// <summary>
        /// In service mode this controller renders the pages into preview images instead of sending
        /// them to a device, and SaveImage reads those images.
        /// </summary>
        internal PreviewPrintController ppc = new PreviewPrintController();
        private readonly PaperSource _altTray;

        /// <summary>
        /// Filled by SaveImage at the end of a service-mode run, with one TIFF byte array per
        /// rendered page in page order.
        /// </summary>
        public List<byte[]> PageImages { get; set; }
        /// <summary>
        /// Fixed en-US culture used to parse AOE date answers. A value such as "03/04/2021" is
        /// therefore read month-first, whatever the machine's culture.
        /// </summary>
        private IFormatProvider _provider = CultureInfo.CreateSpecificCulture("en-US");

        public PrintReq(ClientAccount account, Requisition req, PrintReqSettings prs)
        {
            _useAltTray = prs.UseAltTray;
            _account = account;
            _req = req;
            // The ordering doctor is looked up only when a code is present. Otherwise
            // _orderingPhys stays null and the header leaves out the ordering physician line.
            if (!string.IsNullOrEmpty(_req.OrderingPhysician))
            {
                _orderingPhys = new Doctors().GetDoctorByDoctorCode(_req.OrderingPhysician);
            }
            _printerName = prs.PrinterName;
            _maskSSN = prs.MaskSSN;
            _altTray = prs.AltTray;
            // The font file must exist under the application's base directory in a Fonts folder.
            // The Font on the next line takes the first family that this file added to the
            // collection.
            _fontCollection.AddFontFile(AppDomain.CurrentDomain.BaseDirectory + "Fonts\\C39ei1.ttf");
            _barcodeFont = new Font(_fontCollection.Families[0], 12f);
            _printDoc = new PrintDocument();
            _printDoc.BeginPrint += PrintDocBeginPrint;
            _printDoc.EndPrint += PrintDocEndPrint;
            // In service mode, EndPrint also runs SaveImage to collect the captured page images.
            // Both modes handle PrintPage the same way.
            if (prs.IsService)
            {
                _printDoc.PrintController = ppc;
                _printDoc.EndPrint += SaveImage;
                _printDoc.PrintPage += PrintDocPrintPage;
            }
            else
            {
                _printDoc.PrintPage += PrintDocPrintPage;
            }
            // The preview dialog shares _printDoc, so previewing runs the same BeginPrint,
            // PrintPage and EndPrint handlers as printing.
            _previewPrint = new PrintPreviewDialog { Document = _printDoc };
            // These are the first-page starting positions. PrintReqPage switches them to 2.1 for
            // continuation pages and back to 5.6 when the next group starts.
            _orderStartYPos = 5.6;
            _specimenStartYPos = 5.6;
        }

        /// <summary>
        /// Builds the sorted group map from the requisition. Orders are added to the list of their
        /// group, while specimens only make sure their group exists.
        /// </summary>
        private void GroupOrderedTests()
        {
            _testGroups = new SortedList<SubReqType, List<OrderedTest>>();
            foreach (var test in _req.Orders)
            {
                var transportZone = test.TransportZone;
                var reqType = new SubReqType(test.AccessionType,transportZone);
                // BillOnly orders are grouped with Ambient ones, so both print on the same Ambient
                // cover sheet.
                if (reqType.TransportZone == TransportZone.BillOnly)
                {
                    reqType.TransportZone = TransportZone.Ambient;
                }
                if (!_testGroups.ContainsKey(reqType))
                {
                    _testGroups.Add(reqType, new List<OrderedTest>());
                }
                _testGroups[reqType].Add(test);
            }
            // A specimen whose accession type and zone match no order still gets a group with an
            // empty order list. That group prints its own page, with no accession number and the
            // "see other transport zone" note.
            foreach (var specimen in _req.Specimens)
            {
                var reqType = new SubReqType(specimen.AccessionType, specimen.TransportZone);
                if (reqType.TransportZone == TransportZone.BillOnly)
                {
                    reqType.TransportZone = TransportZone.Ambient;
                }
                if (!_testGroups.ContainsKey(reqType))
                {
                    _testGroups.Add(reqType, new List<OrderedTest>());
                }
            }
        }

        ~PrintReq()
        {
            // The font is null when the constructor threw before creating it.
            _barcodeFont?.Dispose();
            _fontCollection.Dispose();
        }

        /// <summary>
        /// Renders one page for the group at _currentReq and decides whether another page follows,
        /// either a continuation of this group or the first page of the next group.
        /// </summary>
        private void PrintReqPage(PrintPageEventArgs e)
        {
            pr.BeginPage(e);
            PrintReqPage(e, _testGroups.Keys[_currentReq]);      

            // Set page variable
            e.HasMorePages = false;
            // The helpers leave _moreOrders or _moreSpecimens set when their list overflowed this
            // page. The same group then continues on a new page that starts at Y 2.1.
            if (_moreOrders || _moreSpecimens)
            {
                e.HasMorePages = true;
                _orderStartYPos = 2.1;
                _specimenStartYPos = 2.1;
            }
            else
            {
                // The group is finished. Every per-group cursor returns to its first-page value
                // before the next key is used.
                _currentReq++;
                _currentOrder = 0;
                _currentSpecimen = 0;
                _hasModifier = false;
                _subReqPage = 1;
                _orderStartYPos = 5.6;
                _specimenStartYPos = 5.6;

                // Example: with three groups, finishing group index 1 sets _currentReq to 2, and 3
                // > 2 asks for a page. Finishing index 2 makes it 3, so printing stops.
                if (_testGroups.Count > _currentReq)
                {
                    e.HasMorePages = true;
                }
            }
        }

        /// <summary>
        /// Header for a group's continuation pages: account block, requisition number and patient
        /// block. It has no barcode, interface flag, guarantor, billing or insurance sections.
        /// </summary>
        private void PrintHeaderPage2(string subReqId, string accessionNo)
        {
            // Print the account info.
            PrintAccountInfo();

            // Print the req number
            if (!string.IsNullOrEmpty(_req.ReqId))
            {
                pr.SetPos(5.3, 0.1);
                pr.PrintString("Req # ");
                pr.PrintString(subReqId);
                if (!string.IsNullOrEmpty(accessionNo))
                {
                    pr.PrintString(string.Format(" - {0}", accessionNo));
                }
            }

            PrintPatientInfo();
        }

        /// <summary>
        /// Draws the account block at the top left of the page, with the name line in 12 pt bold
        /// and the address lines in 9 pt.
        /// </summary>
        private void PrintAccountInfo()
        {
            // Print the account info.
            pr.SetFont("Arial", 12);
            pr.SetPos(0.1, 0.1);
            pr.BoldOn();
            pr.PrintString(_account.AccountNo + "  " + _account.Name);
            pr.BoldOff();
            pr.Newline();
            pr.SetFont("Arial", 9);
            pr.xpos = 0.2;
            pr.PrintString(_account.Address1);
            pr.Newline();
            // Address2 must not be null here, because its Length is read directly. An empty value
            // skips the second address line.
            if (_account.Address2.Length > 0)
            {
                pr.xpos = 0.2;
                pr.PrintString(_account.Address2);
                pr.Newline();
            }
            pr.xpos = 0.2;
            pr.PrintString(_account.City + " " + _account.State + " " + _account.ZipCode);
            pr.Newline();
            pr.xpos = 0.2;
            // Phone2 is printed under the "Fax" label.
            pr.PrintString("Phone: " + _account.Phone1 + "   Fax: " + _account.Phone2);
        }

        /// <summary>
        /// Prints the patient's age in whole years as of the requisition date. It writes through
        /// the Printer created in PrintDocBeginPrint, so it needs a print run in progress.
        /// </summary>
        public void GetAgeForReq()
        {
            // Each date is formatted to a short date string and parsed back in the current
            // culture, which drops the time of day before the comparison.
            var d1 = DateTime.Parse(Convert.ToDateTime(_req.Patient.Dob).ToShortDateString());
            var d2 = DateTime.Parse(Convert.ToDateTime(_req.ReqDateTime).ToShortDateString());
            // Age in whole years: the birthdays passed by the requisition date.
            var years = d2.Year - d1.Year - (d2 < d1.AddYears(d2.Year - d1.Year) ? 1 : 0);
            var strAge = years.ToString();

            // Example: DOB 2000-06-15 with requisition date 2024-06-14 gives 24 minus 1, so 23 is
            // printed. A missing DOB turns into DateTime.MinValue, but the HasValue test still
            // sends it to "<1", and so does any age under one year.
            if (d2 > d1 && _req.Patient.Dob.HasValue && years >= 1)
            {
                pr.PrintString(strAge);                
            }
            else
            {
                pr.PrintString("<1");
            }
        }

        /// <summary>
        /// Draws the left header box with patient identity, demographics and address. It starts at
        /// Y 1 and leaves the right box for PrintHeader's guarantor block.
        /// </summary>
        private void PrintPatientInfo()
        {
            pr.PrintRectangle(0, 1, 4.1, 1);
            pr.PrintRectangle(4, 1, 4, 1);

            pr.ypos = 1.1;

            pr.SetFont("Arial", 8);
            pr.BoldOn();
            pr.PrintStringRight("PATIENT:", 0.7);
            pr.SetFont("Arial", 12);
            pr.BoldOn();
            pr.xpos = 0.8;
            pr.ypos = 1.05;
            pr.PrintString(_req.Patient.LastName + ", " + _req.Patient.FirstName);

            pr.SetFont("Arial", 8);
            pr.BoldOn();
            pr.ypos = 1.29;
            pr.PrintStringRight("SSN:",2.9);

            pr.SetFont("Arial", 12);
            pr.BoldOn();
            pr.xpos = 2.95;
            pr.ypos = 1.23;
            // The value is masked only when it is non-empty, masking is enabled and it does not
            // start with an uppercase letter. The mask keeps characters 7 to 10, which assumes the
            // dashed nnn-nn-nnnn form of at least 11 characters.
            if (!string.IsNullOrEmpty(_req.Patient.Ssn) && _maskSSN && !Regex.IsMatch(_req.Patient.Ssn.Substring(0, 1), "[A-Z]"))
            {
                pr.PrintString("xxx-xx-" + _req.Patient.Ssn.Substring(7, 4));
            }
            else
            {
                pr.PrintString(_req.Patient.Ssn);
            }
            pr.BoldOff();

            pr.ypos = 1.1;
            pr.Newline();
            pr.SetFont("Arial", 8);
            pr.BoldOn();
            pr.PrintStringRight("DOB:", 0.7);
            pr.BoldOff();
            pr.xpos = 0.8;

            if (_req.Patient.Dob.HasValue)
                pr.PrintString(Convert.ToDateTime(_req.Patient.Dob).ToShortDateString());
            // The AGE label is bold only when a DOB is present. The age itself, or "<1", prints in
            // regular weight.
            if (_req.Patient.Dob.HasValue)
                pr.BoldOn();
            pr.PrintStringRight("AGE:", 1.72);            
            pr.BoldOff();
            pr.xpos = 1.75;

            GetAgeForReq();            

            pr.BoldOn();
            pr.PrintStringRight("SEX:", 2.24);
            pr.BoldOff();
            pr.xpos = 2.27;
            pr.PrintString(_req.Patient.Sex);
            pr.BoldOn();
            pr.Newline();
            pr.PrintStringRight("ID:",0.7);
            pr.BoldOff();
            pr.xpos = 0.8;
            pr.PrintString(_req.Patient.Mrn);
            pr.BoldOn();
            pr.Newline();
            pr.BoldOn();
            pr.PrintStringRight("ADDRESS:", 0.7);   
            pr.BoldOff();
            pr.xpos = 0.8;
            // Addresses longer than the limit are cut and marked with "..". For example, a
            // 35-character Address1 prints as its first 28 characters plus "..", which is 30
            // characters in all.
            pr.PrintString(_req.Patient.Address1.Length <= 30 ? _req.Patient.Address1 : _req.Patient.Address1.Substring(0, 28) + "..");
            pr.Newline();

            if (!string.IsNullOrEmpty(_req.Patient.Address2))
            {
                pr.xpos = 0.8;
                pr.PrintString(_req.Patient.Address2.Length <= 45 ? _req.Patient.Address2 : _req.Patient.Address2.Substring(0, 43) + "..");
                pr.Newline();
            }            
            pr.xpos = 0.8;
            pr.PrintString(_req.Patient.City + " " + _req.Patient.State + " " + _req.Patient.ZipCode);
            pr.Newline();
            pr.xpos = 0.8;
            pr.PrintString(_req.Patient.Phone1);            
            // LOCATION is printed right-aligned at 2.5 on the phone line, and only when the
            // requisition has a patient location.
            if (!string.IsNullOrEmpty(_req.PatientLocation))
            {
                pr.BoldOn();
                pr.PrintStringRight("LOCATION:", 2.5);                
                pr.BoldOff();
                pr.xpos = 2.6;
                pr.PrintString(_req.PatientLocation);
                pr.Newline();
            }
            pr.Newline();
        }

        /// <summary>
        /// Full header for a group's first page. It covers account, interface flag, requisition
        /// number and barcode, draw location, entered-by, patient and guarantor, then the payment,
        /// physician, pre-authorization, report routing and insurance boxes from Y 2 to 4.
        /// </summary>
        private void PrintHeader(string subReqId, string accessionNo)
        {
            // Print the account info.
            PrintAccountInfo();

            //CR-287: Print Client * Interface * flag
            if (_account.InterfaceSettings != null)
            {
                if (_account.InterfaceSettings.HasOrderingInterface || _account.InterfaceSettings.HasResultsInterface)
                {
                    pr.xpos = 5.5;
                    pr.BoldOn();
                    pr.PrintString("* Interface Client *");
                    pr.BoldOff();
                }
            }

            // Print the req number
            if (!string.IsNullOrEmpty(_req.ReqId))
            {
                pr.SetPos(5.3, 0.1);
                pr.PrintString("Req # ");
                pr.PrintString(subReqId);
                if (!string.IsNullOrEmpty(accessionNo))
                {
                    pr.PrintString(string.Format(" - {0}", accessionNo));
                }
                // The sub-requisition id is drawn again below the text line, wrapped in asterisks,
                // in the barcode font loaded by the constructor.
                pr.SetFont(_barcodeFont, FontStyle.Regular, true);
                pr.SetPos(5.3, 0.25);
                pr.PrintString("*" + subReqId + "*");
            }

            // The draw location appears only when the requisition has a PSC code.
            if (!string.IsNullOrEmpty(_req.PscCode))
            {
                pr.SetFont("Arial", 10);
                pr.SetPos(5.5, 0.45);
                pr.PrintString("Draw Location: ");
                pr.SetFont("Arial", 10);
                pr.PrintString(_req.PscCode);
            }

            pr.SetFont("Arial", 8);
            pr.SetPos(6.7, 0.74);
            pr.PrintString(_req.EnteredBy);

            if (!string.IsNullOrEmpty(_req.EnteredRole))
                pr.PrintString(" - " + _req.EnteredRole);

            PrintPatientInfo();

            // The guarantor block fills the right patient box from Y 1.1. Without a guarantor,
            // that box stays empty.
            if (_req.Patient.PtGuarantor != null)
            {
                pr.ypos = 1.1;
                pr.BoldOn();
                pr.PrintStringRight("GUARANTOR:", 5);                
                pr.BoldOff();
                
                // Added Lastname Length check, CR 1051
                string guarantorName = string.Empty;   
                guarantorName = _req.Patient.PtGuarantor.LastName + ", " + _req.Patient.PtGuarantor.FirstName;                
                // A name of 26 or more characters is cut to 24 plus "..". For example, a
                // 30-character "Last, First" prints as 26 characters.
                if (guarantorName.Length >= 26)
                {
                    guarantorName = guarantorName.Substring(0, 24) + "..";
                }
                // LastName must not be null. When it is empty, the guarantor name is not printed,
                // but the SSN, relation and address lines still are.
                if (_req.Patient.PtGuarantor.LastName.Length > 0)
                {
                    pr.xpos = 5.1;                    
                    pr.PrintString(guarantorName);
                }

                pr.BoldOn();
                pr.PrintStringRight("SSN:", 7.1);                
                pr.BoldOff();
                pr.xpos = 7.2;
                // Uses the same masking rule as the patient SSN, so it needs the same 11-character
                // dashed form.
                if (!string.IsNullOrEmpty(_req.Patient.PtGuarantor.Ssn) && _maskSSN && !Regex.IsMatch(_req.Patient.PtGuarantor.Ssn.Substring(0, 1), "[A-Z]"))
                {
                    pr.PrintString("xxx-xx-" + _req.Patient.PtGuarantor.Ssn.Substring(7, 4));
                }
                else
                {
                    pr.PrintString(_req.Patient.PtGuarantor.Ssn);
                }
                pr.Newline();

                pr.BoldOn();
                pr.PrintStringRight("RELATION:", 5);                
                pr.BoldOff();
                pr.xpos = 5.1;
                pr.PrintString(_req.Patient.PtGuarantor.PatientRelationToGuarantor.ToString());
                pr.Newline();

                pr.BoldOn();
                pr.PrintStringRight("ADDRESS:", 5);                
                pr.BoldOff();
                pr.xpos = 5.1;
                pr.PrintString(_req.Patient.PtGuarantor.Address1.Length <= 45 ? _req.Patient.PtGuarantor.Address1 : _req.Patient.PtGuarantor.Address1.Substring(0, 43) + "..");
                pr.Newline();

                if (_req.Patient.PtGuarantor.Address2.Length > 0)
                {
                    pr.xpos = 5.1;
                    pr.PrintString(_req.Patient.PtGuarantor.Address2.Length <= 45 ? _req.Patient.PtGuarantor.Address2 : _req.Patient.PtGuarantor.Address2.Substring(0, 43) + "..");
                    pr.Newline();
                }
                pr.xpos = 5.1;
                pr.PrintString(_req.Patient.PtGuarantor.City + " " + _req.Patient.PtGuarantor.State + " " + _req.Patient.PtGuarantor.ZipCode);
                pr.Newline();

                pr.xpos = 5.1;
                pr.PrintString(_req.Patient.PtGuarantor.Phone1);
                pr.Newline();
            }

            // Left box of the second row: payment method, research flag, ordering physician,
            // office order id and pre-authorization. _billMethod was already set by
            // PrintOrderedTestsInfo for this group.
            pr.PrintRectangle(0, 2, 4.1, 1);

            pr.ypos = 2.1;
            pr.BoldOn();
            pr.PrintStringRight("PAYMENT METHOD:", 1.4);            
            pr.BoldOff();
            pr.xpos = 1.5;
            // Each billing type maps to a label. Any other type, including None for a group with
            // no orders, leaves the payment line blank.
            if (_billMethod == BillingType.CustomerAccount)
            {
                pr.PrintString("Bill Account");
            }
            else if (_billMethod == BillingType.InsuranceSelfPay)
            {
                // Self-pay is printed when no insurance records exist or when the first payor is
                // marked as no-insurance self-pay. Otherwise the label is "Bill Pt. Insurance".
                if (_req.Patient.PtInsuranceRecords == null || _req.Patient.PtInsuranceRecords.Count == 0 || _req.Patient.PtInsuranceRecords[0].Payor.IsNoInsuranceSelfPay)
                    pr.PrintString("Bill Pt. Self Pay");
                else
                    pr.PrintString("Bill Pt. Insurance");
            }
            else if (_billMethod == BillingType.CabBill)
            {               
                    pr.PrintString("CAB");
            }

            pr.Newline();

            if (_req.IsResearchCase)
            {
                pr.xpos = 1.5;
                pr.BoldOn();
                pr.PrintString("RESEARCH CASE");                
                pr.BoldOff();
                pr.Newline();
            }

            if (_orderingPhys != null)
            {
                pr.BoldOn();
                pr.PrintStringRight("ORDERING PHYSICIAN: ", 1.4);                
                pr.BoldOff();
                pr.xpos = 1.5;
                pr.PrintString(_orderingPhys.ReportName);                
            }            
            pr.Newline();


            pr.BoldOn();
            pr.PrintStringRight("OFFICE ORDER ID:", 1.4);           
            pr.BoldOff();
            pr.xpos = 1.5;

            pr.PrintString(_req.PlacerOrderId);
            pr.Newline();

            // This section appears only when pre-authorization is required. The number and the
            // start and end dates are added only for Approved or Pending status, and a missing
            // date prints as an empty string after its label.
            if (_req.PreAuthorizationInfo.ProcessRequired)
            {
                pr.SetFont("Arial", 8);
                pr.Newline();
                pr.BoldOn();
                pr.PrintStringRight("PRE-AUTHORIZATION:", 1.4);
                pr.BoldOff();

                pr.xpos = 1.6;
                pr.PrintString("Status: " + _req.PreAuthorizationInfo.Status.Description);
                pr.Newline(); 
                
                if (_req.PreAuthorizationInfo.Status == PreAuthorizationStatus.Approved || _req.PreAuthorizationInfo.Status == PreAuthorizationStatus.Pending)
                {
                    pr.xpos = 0.3;
                     pr.PrintString("Authorization Number: " + _req.PreAuthorizationInfo.AuthorizationNo);
                    pr.Newline();

                    pr.xpos = 0.3;
                    pr.PrintString("Start Date: " + _req.PreAuthorizationInfo.StartDate?.Date.ToString("d"));

                    pr.xpos = 2.2;
                     pr.PrintString("End Date: " + _req.PreAuthorizationInfo.EndDate?.Date.ToString("d"));
                    pr.Newline();
                }
            }

            pr.PrintRectangle(4, 2, 4, 1);
            pr.ypos = 2.1;
            // Each copy-to doctor code is looked up separately, and its Name is printed on its own
            // line in the right box.
            if (_req.CcDoctors != null && _req.CcDoctors.Count > 0)
            {
                pr.BoldOn();
                pr.PrintStringRight("ALSO REPORT TO:", 5.3);                
                pr.BoldOff();
                pr.Newline();

                foreach (var ccDocCode in _req.CcDoctors)
                {
                    var ccDoc = new Doctors().GetDoctorByDoctorCode(ccDocCode);
                    pr.xpos = 4.2;
                    pr.PrintString(ccDoc.Name);
                    pr.Newline();
                }
                pr.Newline();
            }
            if (!string.IsNullOrEmpty(_req.AlsoReportToDescription))
            {
                pr.xpos = 4.2;
                pr.BoldOn();
                pr.PrintString("AD-HOC DELIVERY: ");
                pr.BoldOff();
                pr.PrintString(_req.AlsoReportToDescription + " at Fax: " + _req.AlsoReportToFaxNo);
                pr.Newline();
                pr.Newline();
            }
            if (_req.SpecialReportHandling)
            {
                pr.BoldOn();
                pr.xpos = 4.2;
                pr.PrintString("SPECIAL REPORT HANDLING ");
                pr.BoldOff();
                pr.PrintString("(SEE INTERNAL COMMENTS)");
                pr.Newline();
            }

            // Third row of boxes: primary insurance on the left and secondary on the right. Both
            // labels always print, even when no policy details follow.
            pr.PrintRectangle(0, 3, 4.1, 1);
            pr.PrintRectangle(4, 3, 4, 1);

            pr.ypos = 3.1;
            pr.BoldOn();
            pr.PrintStringRight("PRIMARY INSURANCE:", 1.4);            
            pr.PrintStringRight("SECONDARY INSURANCE:", 5.7);
            pr.BoldOff();

            if (_req.Patient.PtInsuranceRecords != null)
            {
                var insuranceRecordCount = _req.Patient.PtInsuranceRecords.Count;
                // Policy details are shown only when at least one record exists, the group is not
                // billed to the account, and the first payor is not self-pay. The secondary policy
                // is printed only inside this block, from the second record.
                if (insuranceRecordCount > 0 && _billMethod != BillingType.CustomerAccount && !_req.Patient.PtInsuranceRecords[0].Payor.IsNoInsuranceSelfPay)
                {
                    pr.xpos = 1.5;
                    pr.ypos = 3.1;
                    var payorName = _req.Patient.PtInsuranceRecords[0].Payor.Name;

                    // With a path system code, the name is cut at 28 characters to 26 plus "..",
                    // leaving room for the code in parentheses. Without a code, names over 34
                    // characters become 33 plus "..".
                    if (!string.IsNullOrEmpty(_req.Patient.PtInsuranceRecords[0].Payor.PathSysCode))
                    {
                        if (payorName.Length > 28)
                            payorName = payorName.Substring(0, 26) + "..";

                        pr.PrintString(string.Format("{0} ({1})", payorName, _req.Patient.PtInsuranceRecords[0].Payor.PathSysCode.ToUpper()));
                    }
                    else
                    {
                        if (payorName.Length > 34)
                            payorName = payorName.Substring(0, 33) + "..";

                        pr.PrintString(payorName);
                    }
                    pr.Newline();
                    pr.Newline();

                    pr.PrintStringRight("Subscriber:", 1.1);
                    pr.xpos = 1.2;
                    // When no subscriber is recorded, or its last name is blank, the patient's own
                    // name is printed as subscriber.
                    if (_req.Patient.PtInsuranceRecords[0].Subscriber != null && _req.Patient.PtInsuranceRecords[0].Subscriber.LastName.Trim().Length > 0)
                        pr.PrintString(_req.Patient.PtInsuranceRecords[0].Subscriber.LastName + ", " + _req.Patient.PtInsuranceRecords[0].Subscriber.FirstName);
                    else
                        pr.PrintString(_req.Patient.LastName + ", " + _req.Patient.FirstName);
                    pr.Newline();
                    pr.PrintStringRight("Policy ID:", 1.1);
                    pr.xpos = 1.2;

                    pr.PrintString(_req.Patient.PtInsuranceRecords[0].PatientInsuranceId);
                    pr.Newline();
                    pr.PrintStringRight("Group#:", 1.1);
                    pr.xpos = 1.2;
                    pr.PrintString(_req.Patient.PtInsuranceRecords[0].Group);
                    pr.Newline();

                    // Region Secondary
                    if (insuranceRecordCount > 1)
                    {
                        // The secondary payor name always uses the 28-to-26 cut, whether or not a
                        // path system code follows it.
                        pr.xpos = 5.7;
                        pr.ypos = 3.1;
                        var secondaryPayorName = _req.Patient.PtInsuranceRecords[1].Payor.Name;
                        if (secondaryPayorName.Length > 28)
                            secondaryPayorName = secondaryPayorName.Substring(0, 26) + "..";
                        if (!string.IsNullOrEmpty(_req.Patient.PtInsuranceRecords[1].Payor.PathSysCode))
                            pr.PrintString(string.Format("{0} ({1})", secondaryPayorName, _req.Patient.PtInsuranceRecords[1].Payor.PathSysCode.ToUpper()));
                        else
                            pr.PrintString(secondaryPayorName);
                        pr.Newline();
                        pr.Newline();

                        pr.PrintStringRight("Subscriber:", 5.1);
                        pr.xpos = 5.2;
                        if (_req.Patient.PtInsuranceRecords[1].Subscriber != null && _req.Patient.PtInsuranceRecords[1].Subscriber.LastName.Length > 0)
                            pr.PrintString(_req.Patient.PtInsuranceRecords[1].Subscriber.LastName + ", " + _req.Patient.PtInsuranceRecords[1].Subscriber.FirstName);
                        else
                            pr.PrintString(_req.Patient.LastName + ", " + _req.Patient.FirstName);
                        pr.Newline();
                        pr.PrintStringRight("Policy ID:", 5.1);
                        pr.xpos = 5.2;
                        pr.PrintString(_req.Patient.PtInsuranceRecords[1].PatientInsuranceId);
                        pr.Newline();

                        pr.PrintStringRight("Group#:", 5.1);
                        pr.xpos = 5.2;
                        pr.PrintString(_req.Patient.PtInsuranceRecords[1].Group);
                        pr.Newline();
                    }
                    // endregion Secondary

                }
            }
        }

        /// <summary>
        /// Draws the body of one page for a group. The first page has the title, specimen box,
        /// comments, diagnosis codes, tests, specimens and other groups, with the full header drawn
        /// last. Continuation pages draw the shorter header first, then resume tests and specimens.
        /// </summary>
        private void PrintReqPage(PrintPageEventArgs e, SubReqType reqType)
        {
            pr.ypos=  4.1;

            // The title of the cover sheet.
            var transport = reqType.TransportZone.GetEnumAsString();
            var accession = reqType.AccessionType.GetEnumAsString();
            var accessionCode = reqType.AccessionType.ToAccessionTypeCode();
            // The id is the requisition id, the accession type code and the first letter of the
            // transport name in uppercase. For example, ReqId 1234 with code C and Refrigerated
            // gives "1234.C.R". The transport letter is taken before the label is rewritten
            // further down.
            var subReqId = string.Format("{0}.{1}.{2}", _req.ReqId, accessionCode, transport.Substring(0, 1).ToUpper());

            // Print accession number if there is at least one ordered test.
            string accessionNo = null;
            // A group built only from specimens has no orders, so its accession number stays null
            // and the header prints the id alone.
            if (_testGroups[reqType].Count > 0)
                accessionNo = _testGroups[reqType][0].AccessionNumber;

            if (_subReqPage < 2)
            {
                pr.PrintRectangle(0, 9.1, 4.1, 1);
                // Collection-style accession types get the fasting flag and a "COLLECTION
                // DATE/TIME" label. All other types print "PROCEDURE DATE/TIME" instead.
                if (reqType.AccessionType == AccessionType.Collection ||
                    reqType.AccessionType == AccessionType.BulkCollection ||
                    reqType.AccessionType == AccessionType.PreAccessioned ||
                    reqType.AccessionType == AccessionType.PreAccessionedBulk ||
                    reqType.AccessionType == AccessionType.PreBarcodedLabColl)
                {
                    pr.PrintImage(AppDomain.CurrentDomain.BaseDirectory + "Resources\\MiteTec-Logo-280-Tag.png", 3.2, 0, 1.8, 0.6);

                    if (_req.Fasting)
                    {
                        pr.BoldOn();
                        pr.ypos = 4.8;
                        pr.xpos = 1;
                        pr.PrintStringRight("FASTING", 1);
                        pr.Newline();
                        pr.BoldOff();
                    }

                    pr.xpos = 4.2;
                    pr.ypos = 5.1;
                    pr.SetFont("Arial", 8);
                    pr.BoldOn();
                    pr.PrintString("COLLECTION DATE/TIME: ");
                    pr.BoldOff();
                    pr.PrintString(DateTimeHelper.FormatDateTimeValueWithTimeZone(_req.ProcedureDateTime, 0));
                    pr.xpos = 4.2;
                    pr.ypos = 5.3;
                    pr.BoldOn();
                    pr.PrintString("SPECIMEN INFORMATION");
                    pr.BoldOff();

                    // Only plain Collection requisitions get the collection sign-off lines in the
                    // bottom-left box.
                    if (reqType.AccessionType == AccessionType.Collection)
                    {
                        // Print last box
                        pr.SetFont("Arial", 8);
                        pr.BoldOff();
                        pr.xpos = 0.2;
                        pr.ypos = 9.25;
                        pr.PrintString("Phlebotomist ___________________  Data Entry ___________________");
                        pr.Newline();
                        pr.xpos = 0.2;
                        pr.ypos = pr.ypos + 0.2;
                        pr.PrintString("Arm Used R or L _________  Other collection site ___________________");
                        pr.Newline();
                        pr.xpos = 0.2;
                        pr.ypos = pr.ypos + 0.2;
                        pr.PrintString("Processor ____________________________ ");
                        pr.SetFont("Arial", 16);
                        pr.ypos = pr.ypos - 0.085;
                        pr.PrintString("□");
                        pr.SetFont("Arial", 8);
                        pr.ypos = pr.ypos + 0.085;
                        pr.PrintString("Re-Stick  ");
                        pr.SetFont("Arial", 16);
                        pr.ypos = pr.ypos - 0.085;
                        pr.PrintString("□");
                        pr.SetFont("Arial", 8);
                        pr.ypos = pr.ypos + 0.085;
                        pr.PrintString("Butterfly");
                        pr.Newline();
                    }
                }
                else
                {
                    pr.PrintImage(AppDomain.CurrentDomain.BaseDirectory + "Resources\\MiteTec-Logo-280-Tag.png", 3.2, 0, 1.8, 0.6);
                    pr.xpos = 4.2;
                    pr.ypos = 5.1;
                    pr.SetFont("Arial", 8);
                    pr.BoldOn();
                    pr.PrintString("PROCEDURE DATE/TIME: ");
                    pr.BoldOff();
                    pr.PrintString(DateTimeHelper.FormatDateTimeValueWithTimeZone(_req.ProcedureDateTime, 0));
                    pr.xpos = 4.2;
                    pr.ypos = 5.3;
                    pr.BoldOn();
                    pr.PrintString("SPECIMEN INFORMATION");
                    pr.BoldOff();
                }

                pr.PrintRectangle(0, 5, 4.1, 4);
                pr.PrintRectangle(4, 5, 4, 4);

                pr.ypos = 4.2;

                pr.xpos = 0.3;
                pr.SetFont("Arial", 22);
                pr.PrintString(accession);
                pr.Newline();

                pr.SetFont("Arial", 10);
                pr.xpos = 0.35;
                // Ambient and Refrigerated groups are still separate pages, but both show the same
                // combined transport label.
                if (transport == "Refrigerated" || transport == "Ambient")
                    transport = "Ambient / Refrigerated";
                pr.PrintString(transport);


                // A status of "P" adds a large PENDING label beside the title.
                if (_req.Status == "P")
                {
                    pr.SetFont("Arial", 22);
                    pr.ypos = 4.6;
                    pr.xpos = 2.7;
                    pr.BoldOn();
                    pr.PrintString("PENDING");
                    pr.BoldOff();
                }

                pr.SetFont("Arial", 8);
                pr.BoldOff();

                pr.PrintRectangle(4, 9.1, 4, 1);

                pr.xpos = 4.2;
                pr.ypos = 9.2;
                pr.BoldOn();
                pr.PrintString("INTERNAL COMMENT:");
                pr.BoldOff();
                pr.Newline();
                pr.xpos = 4.2;
                // CR 426 - Internal comments warn at 100 chars, (3.75in * 9.5px/in / 9px char width) = 39.5 chars per line so combined 79/100 it is
                RectangleF rect = new RectangleF(4.2f, 9.3f, 3.75f, .4f);
                pr.PrintStringWrapped(_req.InternalComment, rect);
                pr.Newline();
                pr.Newline();
                pr.xpos = 4.2;
                pr.ypos = 9.7;
                pr.BoldOn();
                pr.PrintString("REPORT COMMENT:");
                pr.BoldOff();
                pr.Newline();
                pr.xpos = 4.2;
                pr.PrintString(_req.ReportComment);
                pr.SetFont("Arial", 8);
                pr.BoldOff();
                pr.xpos = 4.2;
                pr.ypos = 4.1;
                pr.BoldOn();
                pr.PrintString("OTHER REQUISITION ORDER COLLECTIONS");
                pr.BoldOff();

                // The order of these calls matters. PrintOrderedTestsInfo sets _billMethod, which
                // PrintHeader reads, so the header comes last. _subReqPage is raised before the
                // header so the next page of this group takes the continuation branch.
                PrintDxCodes(reqType);
   
                PrintOrderedTestsInfo(reqType, e);

                // On the first page, the signature block is added only when every order fitted,
                // meaning no order has requested a new page. Electronic accessions never get it.
                if (_hasModifier && !e.HasMorePages && reqType.AccessionType != AccessionType.Electronic)
                    PrintAbnDisclaimer();

                PrintSpecimenInfo(reqType,e);

                PrintOtherOrderTypes(reqType);

                _subReqPage++;

                PrintHeader(subReqId, accessionNo);
            }
            else
            {
                // Print the account info.
                PrintHeaderPage2(subReqId, accessionNo);

                // Print the logo.
                if (reqType.AccessionType == AccessionType.Collection)
                    pr.PrintImage(AppDomain.CurrentDomain.BaseDirectory + "Resources\\MiteTec-Logo-280-Tag.png", 3.2, 0, 1.8, 0.6);
                else
                    pr.PrintImage(AppDomain.CurrentDomain.BaseDirectory + "Resources\\MiteTec-Logo-280-Tag.png", 3.2, 0, 1.8, 0.6);


                // On continuation pages, tall boxes from Y 2 to 9 hold the two resumed columns,
                // which start at the 2.1 position set by PrintReqPage.
                pr.PrintRectangle(0, 2, 4.1, 7);
                pr.PrintRectangle(4, 2, 4, 7);

                PrintOrderedTestsInfo(reqType,e);

                // Unlike the first page, this does not check e.HasMorePages, so the block prints
                // whenever a modifier was seen in this group.
                if (_hasModifier && reqType.AccessionType != AccessionType.Electronic)
                    PrintAbnDisclaimer();

                PrintSpecimenInfo(reqType, e);

            }
        }

        /// <summary>
        /// Prints the group's diagnosis codes in the left box, taken from the first order that
        /// matches the group. Ambient groups also match BillOnly orders. A group without a matching
        /// order prints only the heading.
        /// </summary>
        private void PrintDxCodes(SubReqType reqType)
        {
            BindingList<IcdCode> IcdCodes = new BindingList<IcdCode>();
            if (reqType.TransportZone == TransportZone.Ambient || reqType.TransportZone == TransportZone.BillOnly)
            {
                OrderedTest testOrder = _req.Orders.Where(order => order.AccessionType == reqType.AccessionType).Where(order => order.TransportZone == TransportZone.Ambient || order.TransportZone == TransportZone.BillOnly).FirstOrDefault();
                if (testOrder != null)
                    IcdCodes = testOrder.IcdCodes;
            }
            else
            {
                OrderedTest testOrder = _req.Orders.Where(order => order.AccessionType == reqType.AccessionType).Where(order => order.TransportZone == reqType.TransportZone).FirstOrDefault();
                if (testOrder != null)
                    IcdCodes = testOrder.IcdCodes;
            }
            

            // Dx Codes here
            pr.SetFont("Arial", 8);
            pr.Newline();
            pr.Newline();
            pr.xpos = .2;
            pr.ypos = 5.1;
            pr.BoldOn();
            pr.PrintString("DIAGNOSIS CODES");
            pr.BoldOff();
            if (IcdCodes != null && IcdCodes.Count > 0)
            {
                pr.ypos = 5.3;
                pr.xpos = .2;

                bool first = true;
                string line1 = "";
                string line2 = "";
                string line3 = "";
                int count = 0;
                // Codes are put on three lines: the first 7 codes, the next 6, then all the rest.
                // For example, 15 codes give 7, 6 and 2, separated by a comma and two spaces.
                foreach (IcdCode code in IcdCodes)
                {
                    if (count < 7)
                    {
                        if (!first)
                            line1 += ",  ";
                        line1 += code.Code.Trim();
                    }
                    else if (count < 13)
                    {
                        if (count > 7)
                            line2 += ",  ";
                        line2 += code.Code.Trim();
                    }
                    else
                    {
                        if (count > 13)
                            line3 += ",  ";
                        line3 += code.Code.Trim();
                    }
                    count++;

                    first = false;
                }
                pr.PrintString(line1);
                if (line2.Length > 0)
                {
                    pr.ypos = 5.4;
                    pr.xpos = .2;
                    pr.PrintString(line2);
                }
                if (line3.Length > 0)
                {
                    pr.ypos = 5.5;
                    pr.xpos = .2;
                    pr.PrintString(line3);
                }
            }
            // end Dx codes 
        }

        /// <summary>
        /// Prints the group's ordered tests in the left column from _orderStartYPos onward. It
        /// resumes at _currentOrder and stops when the page fills, leaving _moreOrders and the AOE
        /// state ready for the next page.
        /// </summary>
        private void PrintOrderedTestsInfo(SubReqType reqType, PrintPageEventArgs e)
        {
            List<OrderedTest> orderList = new List<OrderedTest>();

            if (reqType.TransportZone == TransportZone.Ambient || reqType.TransportZone == TransportZone.BillOnly)
            {
                var newOrderList = _req.Orders.Where(order => order.AccessionType == reqType.AccessionType).Where(order => order.TransportZone == TransportZone.Ambient || order.TransportZone == TransportZone.BillOnly).ToList();
                if (newOrderList.Count > 0)
                    orderList = newOrderList;
            }
            else
            {
                var newOrderList = _req.Orders.Where(order => order.AccessionType == reqType.AccessionType).Where(order => order.TransportZone == reqType.TransportZone).ToList();
                if (newOrderList.Count > 0)
                    orderList = newOrderList;
            }

            // The payment label for the whole group comes from its first order's PayMethod, or
            // None when the group has no orders.
            _billMethod = orderList.Count > 0 ? orderList[0].PayMethod : BillingType.None;

            pr.ypos = _orderStartYPos;

            // Only a group's first page turns the flag on. On a continuation page, the value left
            // by the previous page decides whether the loop runs.
            if (_subReqPage == 1)
                _moreOrders = true;

            pr.xpos = 0.2;
            pr.SetFont("Arial", 8, FontStyle.Regular);
            pr.BoldOn();
            pr.PrintString("ORDERED TESTS");
            pr.BoldOff();
            pr.Newline();
            pr.Newline();
            // Specimen-only groups get a pointer to the other transport zone pages instead of a
            // test list.
            if (orderList.Count == 0)
            {
                _moreOrders = false;
                pr.xpos = 0.2;
                pr.SetFont("Arial", 8, FontStyle.Regular);
                pr.PrintString("Please see other transport zone requisitions for ordered tests.");
            }

            // e.HasMorePages arrives false for each page and is set true below once this page is
            // full, which ends the loop for this page.
            while (_moreOrders && !e.HasMorePages)
            {
                pr.SetFont("Arial", 8, FontStyle.Regular);
                pr.xpos = 0.2;
                // Stat priority is drawn in 12 pt uppercase. Other priorities keep their enum name
                // in 8 pt.
                if (orderList[_currentOrder].Priority == TestPriority.Stat)
                {
                    pr.SetFont("Arial", 12);
                    pr.PrintString(orderList[_currentOrder].Priority.ToString().ToUpper());
                    pr.SetFont("Arial", 8);
                }
                else
                {
                    pr.PrintString(orderList[_currentOrder].Priority.ToString());
                }

                var testStr = new StringBuilder();
                testStr.AppendFormat("{0}) {1} ({2})", (_currentOrder + 1), orderList[_currentOrder].Test.TestName, orderList[_currentOrder].Test.TestCode);
                if (!string.IsNullOrEmpty(orderList[_currentOrder].CptCode))
                    testStr.AppendFormat(" ({0})", orderList[_currentOrder].CptCode);
                if (!string.IsNullOrEmpty(orderList[_currentOrder].Modifier))
                    testStr.AppendFormat(" ({0})", orderList[_currentOrder].Modifier);
                if (orderList[_currentOrder].IsAddOn)
                    testStr.Append(" (ADD-ON)");

                // The test line has the form "n) name (code)", optionally followed by CPT code,
                // modifier and add-on marker. It is wrapped at 58 characters, with continuation
                // lines at the same indent.
                List<string> lines = SplitLines(testStr.ToString(),58);
                bool firstLine = true;
                foreach (var line in lines)
                {
                    if (!firstLine)
                        pr.Newline();
                    pr.xpos = 0.7;
                    pr.BoldOn();
                    pr.PrintString(line);
                    pr.BoldOff();
                    firstLine = false;
                }
                
                // On the page that resumes an order's prompts, _abortAoe is still true from the
                // previous page until it is cleared below, so the assigned-specimen lines are not
                // printed again.
                if (_req.Version > 2 && orderList[_currentOrder].AssignedSpecimens.Count > 0 && !_abortAoe)
                {
                    List<string> assignedSpecimens = new List<string>();
                    List<OrderedTestSpecimenAssignment> specAssignedOrderList = orderList[_currentOrder].AssignedSpecimens.OrderBy(a => a.Specimen.SampleId).ToList();
                    Specimen lastSpecimen = null;
                    List<string> testComponents = new List<string>();
                    if (specAssignedOrderList.Count > 0)
                        lastSpecimen = specAssignedOrderList[0].Specimen;
                    // Assignments are sorted by sample id, and runs that share the same Specimen
                    // object are merged into one line that lists their component codes. For
                    // example, A with X, A with Y, then B gives "A (X, Y)" and "B", each wrapped
                    // at 65 with a two-space indent.
                    foreach (OrderedTestSpecimenAssignment specAssignedOrder in specAssignedOrderList)
                    {
                        if (lastSpecimen == specAssignedOrder.Specimen)
                        {
                            if (specAssignedOrder.TestComponent != null)
                                testComponents.Add(specAssignedOrder.TestComponent.TestCode);
                        }
                        else
                        {
                            StringBuilder specimenStr = new StringBuilder();
                            specimenStr.Append(lastSpecimen);
                            if (testComponents.Count > 0)
                            specimenStr.AppendFormat(" ({0})", string.Join(", ", testComponents.ToArray()));

                            assignedSpecimens.AddRange(SplitLines(specimenStr.ToString(), 65, "  "));

                            lastSpecimen = specAssignedOrder.Specimen;
                            testComponents.Clear();
                            if (specAssignedOrder.TestComponent != null)
                                testComponents.Add(specAssignedOrder.TestComponent.TestCode);
                        }

                    }
                    StringBuilder specimenStringEnd = new StringBuilder();
                    specimenStringEnd.Append(lastSpecimen);
                    if (testComponents.Count > 0)
                        specimenStringEnd.AppendFormat(" ({0})", string.Join(", ", testComponents.ToArray()));

                    assignedSpecimens.AddRange(SplitLines(specimenStringEnd.ToString(), 65, "  "));
                    foreach (var line in assignedSpecimens)
                    {
                        pr.Newline();
                        pr.SetFont("Arial", 6);
                        pr.xpos = 0.75;
                        pr.PrintString(line);
                    }

                }

                pr.SetFont("Arial", 8);
                pr.Newline();

                // A diagnosis type line appears only for tests that have default diagnosis codes.
                // It prints an empty description when the order has no type.
                if (orderList[_currentOrder].Test.IcdDefaults != null && orderList[_currentOrder].Test.IcdDefaults.Count > 0)
                {
                    var diagTypeDesc = string.Empty;
                    if (orderList[_currentOrder].DiagnosisType != null)
                    {
                        diagTypeDesc = orderList[_currentOrder].DiagnosisType.Description;
                    }
                    pr.xpos = 0.75;
                    pr.PrintString(string.Format("Diagnosis type: {0}", diagTypeDesc));
                    pr.Newline();
                }

                _abortAoe = false;

                // A new order loads a fresh copy of its prompts. When the previous page broke
                // inside this order's prompts, the leftover list is kept instead.
                if (!_continueAoe)
                    _currentUnprintedAoePrompts = orderList[_currentOrder].AOEPrompts.ToList();

                while (_currentUnprintedAoePrompts.Count > 0 && !_abortAoe)
                {
                    // Prompts equal to their default value are suppressed only when the test's
                    // accession type is None.
                    PrintAoeItems(orderList[_currentOrder].Test.AccessionType != AccessionType.None);
                }

                // The loop runs only while _moreOrders is true, so any position past 8.4 requests
                // a new page. The next-page notice at 8.8 appears only when later orders remain.
                if (pr.ypos > 8.4 && (_moreOrders || _abortAoe))
                {
                    e.HasMorePages = true;
                    if (_currentOrder < orderList.Count - 1)
                    {
                        pr.xpos = 0.2;
                        pr.ypos = 8.8;
                        pr.SetFont("Arial", 8, FontStyle.Italic);
                        pr.BoldOn();
                        pr.PrintString("ADDITIONAL TESTS PRINTED ON THE NEXT PAGE.");
                        pr.BoldOff();
                    }
                }
                else if (!string.IsNullOrEmpty(orderList[_currentOrder].Modifier) && _req.IsMedicare)
                    _hasModifier = true;

                //CR-429: stop pagination for interim split between printed AOE prompts
                if (!_abortAoe && !_continueAoe)
                {
                    _currentOrder++;
                    _continueAoe = false;
                    _abortAoe = false;
                }

                // For example, with three orders, after the third one the index is 3, which is
                // greater than 2, so the group's order list is finished.
                _moreOrders = _currentOrder <= orderList.Count - 1;
            }
        }

        /// <summary>
        /// Prints prompts from _currentUnprintedAoePrompts until the list is empty or the page is
        /// full. On a break it sets _continueAoe and _abortAoe, so the caller keeps the same order
        /// and the next page resumes with the remaining prompts.
        /// </summary>
        private void PrintAoeItems(bool printDefaultValues)
        {
            if (_currentUnprintedAoePrompts != null)
            {
                while (!_abortAoe && _currentUnprintedAoePrompts.Count > 0)
                {
                    var indent = 0.0;
                    // The first prompt printed after a page break is preceded by an italic
                    // "continued from previous page" note, and the flag is cleared so the note
                    // appears once.
                    if (_continueAoe)
                    {
                        pr.SetFont(pr.font, FontStyle.Italic);
                        pr.xpos = 0.75 + (indent * 4);
                        pr.PrintString("(continued from previous page)");
                        pr.Newline();
                        pr.Newline();
                        pr.SetFont(pr.font, FontStyle.Regular);
                        _continueAoe = false;
                    }

                    var printItem = _currentUnprintedAoePrompts[0];
                    var value = string.Empty;
                    // The value stays empty, and the prompt is skipped but still removed, when
                    // defaults are suppressed and the answer equals its default, or when the
                    // prompt is TripDetails.
                    if (printDefaultValues || printItem.AOEResultValue != printItem.DefaultValue)
                    {
                        DateTime dateValue;
                        // Date answers that parse under en-US are printed as MM/dd/yyyy.
                        // Unparsable dates fall through to the display value.
                        if (printItem.DataType == AOEDataType.Date && DateTime.TryParse(printItem.AOEResultValue, _provider, DateTimeStyles.AssumeLocal, out dateValue))
                        {
                            value = dateValue.ToString("MM/dd/yyyy");
                        }
                        else if(printItem.DataType != AOEDataType.TripDetails) 
                        {
                            value = printItem.GetAOEResultValueForDisplay();
                        }
                    }
                    if (value.Trim().Length > 0)
                    {
                        // A short prompt, up to 30 characters, with a short value, up to 25, fits
                        // on one row. The prompt starts at 0.75, a gray rule runs to 2.5, and the
                        // value starts at 2.5. Because indent is zero, these x positions never
                        // shift.
                        if (printItem.ResultText.Length <= 30 & value.Length <= 25)
                        {
                            pr.xpos = 0.75 + (indent * 4);
                            pr.PrintString(printItem.ResultText);
                            PadRightSide(pr.xpos, 2.5);
                            
                            pr.xpos = 2.5 + (indent * 4);                            
                            pr.PrintString(value);
                            pr.Newline();
                        }
                        else
                        {
                            // Long entries are wrapped, with prompts at 50 and values at 55
                            // characters. The row count is the larger of the two wrapped line
                            // counts.
                            List<string> aoePrompts = SplitLines(printItem.ResultText, 50);
                            List<string> aoeValues = SplitLines(value, 55);
                            int lineCount = aoePrompts.Count;
                            if (aoeValues.Count > lineCount)
                                lineCount = aoeValues.Count;
                            // If the wrapped rows would pass 8.4, nothing is printed. The prompt
                            // stays in the list and the page breaks before it. For example, if
                            // font height were 0.15, three rows from 8.0 would end at 8.45.
                            if ((lineCount * pr.fontheight) + pr.ypos > 8.4)
                            {
                                _abortAoe = true;
                            }
                            else
                            {
                                bool firstLine = true;
                                for (int i = 0; i < lineCount; i++)
                                {
                                    string promptLine = string.Empty;
                                    string resultValue = string.Empty;
                                    if (aoePrompts.Count > i)
                                        promptLine = aoePrompts[i];
                                    if (aoeValues.Count > i)
                                        resultValue = aoeValues[i];

                                    if (firstLine)
                                    {
                                        pr.xpos = 0.75 + (indent * 4);
                                        pr.PrintString(promptLine);
                                        PadRightSide(pr.xpos, 2.5);
                                        pr.Newline();
                                        pr.xpos = 0.9 + (indent * 4);
                                        pr.PrintString(resultValue);
                                    }
                                    else
                                    {
                                        pr.Newline();
                                        pr.xpos = 0.85 + (indent * 4);
                                        pr.PrintString(promptLine);
                                        pr.xpos = 0.9 + (indent * 4);
                                        pr.PrintString(resultValue);
                                    }
                                    firstLine = false;
                                }
                                pr.Newline();
                            }
                        }

                    }

                    // A prompt that did not fit is kept, so the next page prints it first.
                    if (!_abortAoe)
                        _currentUnprintedAoePrompts.Remove(printItem);
                    // Short entries are not measured before printing, so this after-the-fact check
                    // also catches a cursor that has already passed 8.4. The note and flags are
                    // set only when prompts remain.
                    if (pr.ypos > 8.4 || _abortAoe)
                    {
                        if (_currentUnprintedAoePrompts.Count > 0)
                        {
                            pr.SetFont(pr.font, FontStyle.Italic);
                            pr.Newline();
                            pr.xpos = 0.75 + (indent * 4);
                            pr.PrintString("(continued on next page)");
                            pr.Newline();
                            pr.SetFont(pr.font, FontStyle.Regular);
                            _continueAoe = true;
                            _abortAoe = true;
                        }
                    }
                    if (_currentUnprintedAoePrompts.Count == 0)
                    {
                        _continueAoe = false;
                    }
                }
            }

        }

        /// <summary>
        /// Draws a gray rule under the current text line from just before the current x, with
        /// length endXPos minus startXPos. It is used with the x left by a prompt, so the rule
        /// fills the gap to the value column.
        /// </summary>
        private void PadRightSide(double startXPos, double endXPos)
        {
            if (startXPos < endXPos)
            {
                // Y and pen color are restored afterwards. X is not restored, so callers set it
                // again before printing the value.
                double tempYpos = pr.ypos;
                Color originalColor = pr.pen.Color;
                pr.pen.Color = Color.Gray;

                pr.ypos = pr.ypos + pr.fontheight - .01;
                pr.xpos = pr.xpos - .02;
                pr.HLineW(endXPos - startXPos);

                pr.pen.Color = originalColor;
                pr.ypos = tempYpos;

            }
        }

        /// <summary>
        /// Wraps text without a prefix on continuation lines.
        /// </summary>
        protected List<string> SplitLines(string input, int maxLength)
        {
            return SplitLines(input, maxLength, string.Empty);
        }

        /// <summary>
        /// Splits text into lines of at most maxLength characters, preferring to break at spaces,
        /// and trims each line. A null or empty input returns an empty list.
        /// </summary>
        protected List<string> SplitLines(string input, int maxLength, string multiLinePrefix)
        {
            var testCommentList = new List<string>();

            if (input != null)
            {
                for (var i = 0; i < input.Length; )
                {
                    // Leading spaces at a break point are skipped so the next line does not start
                    // with them, unless one is the last character.
                    while (input[i] == ' ' && input.Length > i + 1)
                        i++;

                    // When more than maxLength chars remain, break at the last space up to index
                    // i + maxLength; with no space, cut hard at i + maxLength. Example: "AB
                    // CD EF" with max 5 breaks at index 5, giving "AB CD" and then "EF".
                    var splitPoint = input.Length - i > maxLength ? input.LastIndexOf(' ', i + maxLength, maxLength + 1) : input.Length;
                    // With no space in range the word is cut. For example, "ABCDEFGH" with a
                    // maximum of 3 gives "ABC", "DEF" and "GH".
                    if (splitPoint == -1)
                        splitPoint = i + maxLength;

                    string commentLine;
                    // The prefix marks continuation lines. An input that starts with spaces gets
                    // it on its first line too, because i has already moved past them.
                    if (i > 0)
                        commentLine = multiLinePrefix + input.Substring(i, splitPoint - i).Trim();
                    else
                        commentLine = input.Substring(i, splitPoint - i).Trim();
                    
                    testCommentList.Add(commentLine);
                    i = splitPoint;
                }
            }
            return testCommentList;
        }

        /// <summary>
        /// Adds the signature and date lines below the ordered tests, starting from the current
        /// cursor position.
        /// </summary>
        private void PrintAbnDisclaimer()
        {
            pr.Newline();
            pr.xpos = 0.2;
            pr.SetFont("Arial", 8);
            pr.BoldOn();
            pr.PrintString("I confirm an ABN signed by the patient is included with this order.");
            pr.BoldOff();
            pr.SetFont("Arial", 8);
            pr.Newline();
            pr.Newline();
            pr.xpos = 0.2;
            pr.PrintString("ABN collected by: ________________________________________");
            pr.Newline(); 
            pr.Newline(); 
            pr.xpos = 0.2;
            pr.PrintString("Date: ____________________");
        }

        /// <summary>
        /// Prints the group's collected specimens in the right column from _specimenStartYPos
        /// onward, skipping placeholder containers. Ambient groups include BillOnly specimens.
        /// Printing resumes at _currentSpecimen and stops at the page limit.
        /// </summary>
        private void PrintSpecimenInfo(SubReqType reqType,PrintPageEventArgs e)
        {
            var specimenList = new List<Specimen>();
            if (reqType.TransportZone == TransportZone.Ambient || reqType.TransportZone == TransportZone.BillOnly)
                specimenList = _req.Specimens.Where(specimen => specimen.AccessionType == reqType.AccessionType &&
                                                (specimen.TransportZone == TransportZone.Ambient ||
                                                    specimen.TransportZone == TransportZone.BillOnly) &&
                                                specimen.IsCollected && !specimen.Container.IsPlaceholder).ToList();
            else
                specimenList = _req.Specimens.Where(specimen => specimen.AccessionType == reqType.AccessionType &&
                                                specimen.TransportZone == reqType.TransportZone && specimen.IsCollected && !specimen.Container.IsPlaceholder).ToList();


            pr.xpos = 4.2;
            pr.ypos = _specimenStartYPos - 0.05;

            if (_subReqPage == 1)
                _moreSpecimens = true;
            while (_moreSpecimens)
            {
                // The limit is tested before each specimen. Returning with _moreSpecimens still
                // true makes PrintReqPage continue the group on another page. A specimen with many
                // assigned-order lines can still run past 8.5.
                if (pr.ypos > 8.5)
                {
                    e.HasMorePages = true;
                    pr.xpos = 4.2;
                    pr.ypos = 8.8;
                    pr.SetFont("Arial", 8);
                    pr.BoldOn();
                    pr.PrintString("ADDITIONAL SPECIMENS PRINTED ON THE NEXT PAGE.");
                    pr.BoldOff();
                    return;
                }

                pr.xpos = 4.3;
                pr.SetFont("Arial", 8, FontStyle.Regular);
                if (specimenList.Count > 0)
                {
                    var containerDesc = specimenList[_currentSpecimen].ContainerDescription;
                    if (!string.IsNullOrEmpty(specimenList[_currentSpecimen].SourceDescription))
                        containerDesc = containerDesc + "-" + specimenList[_currentSpecimen].SourceDescription;

                    // The container and source description is cut to 40 characters, with no ".."
                    // marker.
                    if (containerDesc.Length > 40)
                        containerDesc = containerDesc.Substring(0, 40);                   

                    // From version 3 onward, the line also carries the sample id and any specimen
                    // group, followed by the assigned orders.
                    if (_req.Version > 2)
                    {
                        string strSpecimen;
                        if (!string.IsNullOrEmpty(specimenList[_currentSpecimen].SpecimenGroup))
                        {
                            strSpecimen = string.Format("{0}) {1} ({2} {3})", _currentSpecimen + 1, containerDesc, specimenList[_currentSpecimen].SampleId, specimenList[_currentSpecimen].SpecimenGroup);

                        }
                        else
                        {
                            strSpecimen = string.Format("{0}) {1} ({2})", _currentSpecimen + 1, containerDesc, specimenList[_currentSpecimen].SampleId);
                        }
                        pr.PrintString(strSpecimen);


                        if (_req.Version > 2 && specimenList[_currentSpecimen].AssignedOrders.Count > 0)
                        {
                            List<string> assignedOrders = new List<string>();
                            // Assigned orders are sorted by test code, and runs that share the
                            // same OrderedTest object are merged with their component codes, in
                            // the same way as the specimen list in PrintOrderedTestsInfo. Lines
                            // wrap at 70 characters.
                            List<SpecimenOrderedTestAssignment> orderedTestAssignedOrderList = specimenList[_currentSpecimen].AssignedOrders.OrderBy(a => a.OrderedTest.TestCode).ToList();
                            OrderedTest lastOrder = null;
                            List<string> testComponents = new List<string>();
                            if (orderedTestAssignedOrderList.Count > 0)
                                lastOrder = orderedTestAssignedOrderList[0].OrderedTest;
                            foreach (SpecimenOrderedTestAssignment orderedTestAssignedOrder in orderedTestAssignedOrderList)
                            {
                                if (lastOrder == orderedTestAssignedOrder.OrderedTest)
                                {
                                    if (orderedTestAssignedOrder.TestComponent != null)
                                        testComponents.Add(orderedTestAssignedOrder.TestComponent.TestCode);
                                }
                                else
                                {
                                    StringBuilder orderStr = new StringBuilder();
                                    orderStr.Append(lastOrder);
                                    if (testComponents.Count > 0)
                                    orderStr.AppendFormat(" ({0})", string.Join(", ", testComponents.ToArray()));

                                    assignedOrders.AddRange(SplitLines(orderStr.ToString(), 70, "  "));

                                    lastOrder = orderedTestAssignedOrder.OrderedTest;
                                    testComponents.Clear();
                                    if (orderedTestAssignedOrder.TestComponent != null)
                                        testComponents.Add(orderedTestAssignedOrder.TestComponent.TestCode);
                                }
                                
                            }
                            StringBuilder orderStringEnd = new StringBuilder();
                            orderStringEnd.Append(lastOrder);
                            if (testComponents.Count > 0)
                                orderStringEnd.AppendFormat(" ({0})", string.Join(", ", testComponents.ToArray()));

                            assignedOrders.AddRange(SplitLines(orderStringEnd.ToString(), 70, "  "));

                            foreach (var line in assignedOrders)
                            {
                                pr.Newline();
                                pr.SetFont("Arial", 6);
                                pr.xpos = 4.5;
                                pr.PrintString(line);
                            }

                        }
                    }
                    else
                    {
                        // Older versions print only the container description, without the
                        // 40-character cut.
                        pr.PrintString(string.Format("{0}) {1}", (_currentSpecimen + 1), specimenList[_currentSpecimen].ContainerDescription));
                    }

                    pr.Newline();
                    pr.Newline();
                    _currentSpecimen++;
                    // Example: with two specimens, after the second one the index is 2, which is
                    // greater than 1, so the list is finished.
                    _moreSpecimens = _currentSpecimen <= specimenList.Count - 1;
                }
                else
                {
                    _moreSpecimens = false;
                }
            }
        }

        /// <summary>
        /// Lists every other group as "Accession(Transport)" in the right column from Y 4.3, or
        /// "None" when the requisition has a single group.
        /// </summary>
        private void PrintOtherOrderTypes(SubReqType reqType)
        {
            pr.xpos = 4.2;
            pr.ypos = 4.3;
            if (_testGroups.Keys.Count > 1)
            {
                foreach (var key in _testGroups.Keys)
                {
                    // This is a reference comparison. reqType is the key object taken from
                    // _testGroups.Keys, so only the current group is skipped.
                    if (key != reqType)
                    {
                        pr.xpos = 4.2;
                        var orderString =
                            string.Format(
                                "{0}({1})", key.AccessionType.GetEnumAsString(), key.TransportZone.GetEnumAsString());
                        pr.PrintString(orderString);
                        pr.Newline();
                    }
                }
            }
            else
            {
                pr.PrintString("None");
            }
        }

        /// <summary>
        /// Runs once per print or preview run before any page. It creates the Printer, rebuilds the
        /// groups from the current requisition data and starts again at the first group.
        /// </summary>
        private void PrintDocBeginPrint(object sender, PrintEventArgs e)
        {
            pr = new Printer();
            GroupOrderedTests();
            _currentReq = 0;
        }

        /// <summary>
        /// Releases the Printer at the end of each run. The next run creates a new one in
        /// BeginPrint.
        /// </summary>
        private void PrintDocEndPrint(object sender, PrintEventArgs e)
        {
            pr.Dispose();
        }

        /// <summary>
        /// Service-mode EndPrint handler. It turns each page captured by the preview controller
        /// into TIFF bytes and replaces PageImages with the new list.
        /// </summary>
        public void SaveImage(object sender, PrintEventArgs e)
        {
            PreviewPageInfo[] pageInfo = ppc.GetPreviewPageInfo();
            List<byte[]> img = new List<byte[]>();
            for (int i = 0; i <= pageInfo.Length - 1; i++)
            {

                // The bitmap keeps the preview page's pixel size, and its resolution too when one
                // is reported.
                using (Bitmap bmp = new Bitmap(pageInfo[i].Image.Width, pageInfo[i].Image.Height))
                {
                    // mono's preview pages report a resolution of 0, which SetResolution refuses.
                    if (pageInfo[i].Image.HorizontalResolution > 0)
                        bmp.SetResolution(pageInfo[i].Image.HorizontalResolution, pageInfo[i].Image.VerticalResolution);

                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        // The page is filled with white before the preview image is drawn, so any
                        // transparent area comes out white.
                        g.Clear(Color.White);
                        g.DrawImageUnscaled(pageInfo[i].Image, 0, 0);
                    }
                    using (MemoryStream strm = new MemoryStream())
                    {
                        bmp.Save(strm, ImageFormat.Tiff);
                        CompressImage(bmp, strm, "TIFF");
                        img.Add(strm.ToArray());
                    }
                }
            }

            PageImages = img;

        }

        /// <summary>
        /// Saves the image to the stream with the encoder whose description is the given type,
        /// using CCITT Group 4 compression. It returns false for a null image, and any failure is
        /// rethrown with an added message.
        /// </summary>
        public bool CompressImage(Image bmp, MemoryStream thiStream, string type)
        {
            if (bmp != null)
            {
                try
                {
                    ImageCodecInfo myImageCodecInfo;
                    myImageCodecInfo = getCodecForstring(type);
                    EncoderParameters myEncoderParameters = new EncoderParameters(1);
                    EncoderParameter myEncoderParameter = new EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)EncoderValue.CompressionCCITT4);
                    myEncoderParameters.Param[0] = myEncoderParameter;
                    bmp.Save(thiStream, myImageCodecInfo, myEncoderParameters);
                    return true;
                }
                catch (Exception exp)
                {
                    throw new Exception(exp.Message + "  Error in saving as compressed image. ");
                }
            }
            return false;
        }
        /// <summary>
        /// Searches the installed encoders for an exact, case-sensitive FormatDescription match,
        /// such as "TIFF", and returns null when none matches.
        /// </summary>
        private ImageCodecInfo getCodecForstring(string type)
        {
            ImageCodecInfo[] info;
            info = ImageCodecInfo.GetImageEncoders();
            for (int i = 0; i < info.Length; i++)
            {
                string ss = type.ToString();
                if (info[i].FormatDescription.Equals(ss))
                {
                    return info[i];
                }
            }
            return null;
        }

        private void PrintDocPrintPage(object sender, PrintPageEventArgs e)
        {
            PrintReqPage(e);
        }

        
        /// <summary>
        /// Sends the document to the configured printer. The alternate tray applies only when it is
        /// enabled and a tray was supplied.
        /// </summary>
        public void PrintDocument()
        {            
            // Ensure we have time to kick out all AOE prompts.
            System.Threading.Thread.Sleep(2000);

            if (_useAltTray)
            {
                if (_altTray != null)
                    _printDoc.DefaultPageSettings.PaperSource = _altTray;
            }
            _printDoc.PrinterSettings.PrinterName = _printerName;
            _printDoc.Print();
        }

        /// <summary>
        /// Positions and sizes the preview dialog, then shows it modally. The preview renders
        /// through the same handlers as printing.
        /// </summary>
        public void PreviewDocument(int left, int top, int width, int height)
        {
            _previewPrint.Left = left;
            _previewPrint.Top = top;
            _previewPrint.Width = width;
            _previewPrint.Height = height;
            _printDoc.PrinterSettings.PrinterName = _printerName;
            _previewPrint.ShowDialog();
        }

    }
}
