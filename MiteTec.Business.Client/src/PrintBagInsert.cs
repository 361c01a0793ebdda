/*
 * Builds and prints, or previews, one bag-insert sheet per specimen bag for a manifest. Each sheet
 * is headed by a barcode of the manifest ID and page number. The constructor fetches the
 * manifest's test-component rows once and tallies distinct requests and distinct specimens per
 * specimen type and transport zone into two ManifestCount objects. It also loads the barcode font
 * and wires a PrintDocument that the print and preview paths share. Each print run creates a
 * Printer in BeginPrint, draws every page through PrintInsertPage at fixed page coordinates, and
 * disposes the Printer in EndPrint. The tallies appear as short count lines in the Manifest Totals
 * area of every page.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Text;
using NLog;
using System.Linq;
using MiteTec.Model;
using Printer = MiteTec.Business.Client.Printer;

namespace MiteTec.Business.Client
{
    public class PrintBagInsert : IDisposable
    {
        /// <summary>
        /// Zero-based index of the page being drawn. BeginPrint resets it, so each print or preview
        /// run starts at page 1; it feeds both the barcode suffix and the check that stops after
        /// the last bag.
        /// </summary>
        private int _currentPage;
        private readonly PrintDocument _printDoc;
        /// <summary>
        /// Drawing helper for the current print run only: it is created in PrintDocBeginPrint and
        /// disposed in PrintDocEndPrint, so it is unset outside a run.
        /// </summary>
        private Printer pr;
        /// <summary>
        /// Set when the location is a ClientAccount and null otherwise; together with _psc it picks
        /// the name and number printed in the header.
        /// </summary>
        private readonly ClientAccount _account;
        private readonly string _printerName;
        private System.Windows.Forms.PrintPreviewDialog _previewPrint;
        private readonly Font _barcodeFont;
        private readonly PrivateFontCollection _fontCollection = new PrivateFontCollection();
        internal System.Drawing.Printing.PreviewPrintController ppc = new System.Drawing.Printing.PreviewPrintController();
        private System.IFormatProvider _provider = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
        /// <summary>
        /// Total pages to produce, one per bag; it is also printed as the "of" number beside the
        /// bag number.
        /// </summary>
        private int _TtlNumPage;
        private MiteTec.Model.Manifest _manifest;
        private Location _location;
        private Psc _psc;
        /// <summary>
        /// Distinct request tallies, filled once by ReqCountByType in the constructor.
        /// </summary>
        private ManifestCount _reqCounts;
        /// <summary>
        /// Distinct specimen tallies, filled once by SpecCountByType in the constructor.
        /// </summary>
        private ManifestCount _specCounts;
        /// <summary>
        /// Rows fetched once in the constructor; both counting methods walk this same sequence.
        /// </summary>
        private IEnumerable<ManifestTestComponentsTz> manifestTestComponentsTzList;

        public List<byte[]> PageImages { get; set; }

        /// <summary>
        /// Tally per specimen type, split into a frozen count (zone F) and a count for every other
        /// zone.
        /// </summary>
        private class ManifestCount
        {
            public int ClinAmbFefCount { get; set; }
            public int ClinFrozCount { get; set; }
            public int CytoAmbFefCount { get; set; }
            public int CytoFrozCount { get; set; }
            public int NonGynAmbFefCount { get; set; }
            public int NonGynFrozCount { get; set; }
            public int PathAmbFefCount { get; set; }
            public int PathFrozCount { get; set; }
            public int OthAmbFefCount { get; set; }
            public int OthFrozCount { get; set; }
            public int MicroAmbFefCount { get; set; }
            public int MicroFrozCount { get; set; }
            public int DNAAmbFefCount { get; set; }
            public int DNAFrozCount { get; set; }
        }

        /// <summary>
        /// Order matters here: the rows must be fetched before the two counting methods run, and
        /// ReqCountByType runs first. The barcode font is loaded from Fonts under the application
        /// base directory and Families[0] is taken, so a missing or unreadable file makes
        /// construction fail. TtlNumofBags sets how many pages each run prints.
        /// </summary>
        public PrintBagInsert(Location location, MiteTec.Model.Manifest manifest, string printerName, string manifestSetting, int TtlNumofBags)
        {
            _TtlNumPage = TtlNumofBags;
            _account = location as ClientAccount;
            _psc = location as Psc;
            _printerName = printerName;
            _location = location;
            _manifest = manifest;
            _reqCounts = new ManifestCount();
            _specCounts = new ManifestCount();
            manifestTestComponentsTzList = GetManifestTestComponentsTzList(_manifest.ManifestId, null);
            ReqCountByType();
            SpecCountByType();
            _printerName = printerName;
            _fontCollection.AddFontFile(AppDomain.CurrentDomain.BaseDirectory + @"Fonts\C39ei1.ttf");
            _barcodeFont = new Font(_fontCollection.Families[0], 16f, FontStyle.Regular);
            _printDoc = new PrintDocument();
            _printDoc.BeginPrint += PrintDocBeginPrint;
            _printDoc.EndPrint += PrintDocEndPrint;
            _printDoc.PrintPage += PrintDocPrintPage;
            // The preview dialog renders through the same PrintDocument, so previewing also runs
            // the BeginPrint, PrintPage and EndPrint handlers.
            _previewPrint = new System.Windows.Forms.PrintPreviewDialog
            {
                Document = _printDoc
            };
        }

        /// <summary>
        /// The font is disposed before the collection that supplies its family; it is null when
        /// the constructor threw before creating it.
        /// </summary>
        ~PrintBagInsert()
        {
            _barcodeFont?.Dispose();
            _fontCollection.Dispose();
        }

        /// <summary>
        /// Releases the preview dialog, the print document and the barcode font at once.
        /// </summary>
        public void Dispose()
        {
            _previewPrint.Dispose();
            _printDoc.Dispose();
            _barcodeFont.Dispose();
            _fontCollection.Dispose();
            // Suppressing finalization keeps the finalizer from disposing the font and the
            // collection a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Draws one page and decides whether another follows. With a total of 3, _currentPage
        /// becomes 1, 2 and 3 after the three pages, and HasMorePages is true after the first two
        /// and false after the third. A total of zero or less still yields one page, since the
        /// check comes after drawing.
        /// </summary>
        private void PrintBagInsertPage(PrintPageEventArgs e)
        {
            // Hands this page's event arguments to the Printer ahead of the drawing calls below.
            pr.BeginPage(e);
            PrintInsertPage(e);
            e.HasMorePages = false;
            // Incremented only after drawing, so PrintPageData saw the zero-based index and
            // printed index + 1.
            _currentPage++;
            if (_TtlNumPage > _currentPage)
            {
                e.HasMorePages = true;
            }
        }

        /// <summary>
        /// Draws the header, then the static form layout, then the per-page data; PrintHeader
        /// resets the Printer's position and font first.
        /// </summary>
        private void PrintInsertPage(PrintPageEventArgs e)
        {
            PrintHeader();
            PrintBodyLayout();
            PrintPageData();
        }

        /// <summary>
        /// Prints the date and client lines below the header. DataLine is 2.62, so the date line
        /// sits at 2.12. The labels are printed plain, then the values in bold over their blanks. A
        /// ClientAccount shows Name and AccountNo; otherwise a Psc shows Name and PscCode; any
        /// other location leaves the blanks empty.
        /// </summary>
        private void PrintAccountInfo()
        {
            var DataLine = 1.9 + 0.72;
            pr.PrintStringAt("Date: __________",0.5, DataLine - 0.5);
            pr.PrintStringAt("Client Name: _______________________________________", 0.5, DataLine);
            pr.PrintStringAt("Client #: _________", 6.1, DataLine);
            pr.BoldOn();
            // The date is today's date at print time, in the current culture's short date format.
            pr.PrintStringAt(System.DateTime.Now.ToShortDateString(),1.11, DataLine - 0.5);
            if (_account != null)
            {
                pr.PrintStringAt(_account.Name, 1.72, DataLine);
                pr.PrintStringAt(_account.AccountNo, 6.9, DataLine);
            }
            else if (_psc != null)
            {
                pr.PrintStringAt(_psc.Name, 1.72, DataLine);
                pr.PrintStringAt(_psc.PscCode, 6.9, DataLine);
            }
            pr.BoldOff();
        }

        /// <summary>
        /// topMarg is 1.5. The contact lines are stacked 0.3 apart below it on the right, the logo
        /// image is drawn from the Resources folder under the base directory, and the account lines
        /// follow.
        /// </summary>
        private void PrintHeader()
        {
            var topMarg = 1.1 + 0.4;
            // Resets the Printer's position at the start of each page, so earlier pages leave no
            // offset.
            pr.xpos = 0; pr.ypos = 1;
            // This first font and position are replaced before any text is drawn; the header text
            // uses Arial 14.
            pr.SetFont("Arial", 8);
            pr.SetPos(0.1, .10);
            pr.SetFont("Arial", 14);
            pr.BoldOn();
            pr.PrintStringAt("FOR ANY CONCERNS PLEASE CALL:", 4.2, topMarg);
            pr.BoldOff();
            pr.PrintStringAt("Client Services", 5.3, topMarg + 0.3);
            pr.PrintStringAt("800-555-0100 (toll-free)", 5, topMarg + 0.6);
            pr.PrintImage(AppDomain.CurrentDomain.BaseDirectory + @"Resources\MiteTec-Logo-280-Tag.png", 5, .3, 2.25, 1);
            PrintAccountInfo();
        }

        /// <summary>
        /// Draws the fixed form: the temperature tick boxes, the grid of requisition types, and the
        /// Manifest Totals, bag and phlebotomist lines. None of it depends on the manifest;
        /// PrintPageData fills in the values at matching coordinates.
        /// </summary>
        private void PrintBodyLayout()
        {
            pr.SetFont("Arial", 16);
            pr.BoldOn();
            pr.PrintStringAt("Temperature:", 0.5, 3.2);
            pr.SetFont("Arial", 14);
            pr.BoldOn();
            pr.PrintStringAt("Write the number of specimen bags in the box next to the specimen type below:", 0.45, 4.5);
            pr.BoldOff();
            pr.SetFont("Arial", 12);
            pr.PrintStringAt("Mark the appropriate temperature", 0.75, 3.5);
            pr.SetFont("Arial", 10);
            // Three stacked boxes from 3.2 to 4.2, with a divider at x 5, give a small tick box to
            // the left of each temperature label.
            pr.PrintRectangle(4.5, 3.2, 2.3, .4);
            pr.PrintRectangle(4.5, 3.6, 2.3, .3);
            pr.PrintRectangle(4.5, 3.9, 2.3, .3);
            pr.PrintLine(5, 3.2, 5, 4.2);
            pr.SetFont("Arial", 10);
            pr.PrintStringAt("Room Temperature", 5.15, 3.25);
            pr.PrintStringAt("(Ambient)", 5.45, 3.42);
            pr.PrintStringAt("Refrigerated", 5.15, 3.7);
            pr.PrintStringAt("Frozen", 5.15, 4.0);
            pr.SetFont("Arial", 12);
            // The grid box spans 5 to 8.75 vertically; the line at x 1.32 separates a narrow
            // column for the written bag count from the type labels.
            pr.PrintRectangle(0.75, 5, 7, 3.75);
            pr.PrintLine(1.32, 5, 1.32, 8.75);
            pr.SetFont("Arial", 16);
            pr.BoldOn();
            var HorzLoc = 5.1;
            pr.PrintStringAt("Cytology Reqs - ", 1.45, HorzLoc);
            pr.PrintStringAt("Non-Gyn Reqs - ", 1.45, HorzLoc + 0.5);
            pr.PrintStringAt("Pathology Reqs - ", 1.45, HorzLoc + 1);
            pr.PrintStringAt("Clinical Reqs  ", 1.45, HorzLoc + 1.7);
            pr.PrintStringAt("Microbiology Reqs  ", 1.45, HorzLoc + 2.2);
            pr.PrintStringAt("DNA Only Reqs  ", 1.45, HorzLoc + 2.7);
            pr.PrintStringAt("Other Reqs - ", 1.45, HorzLoc + 3.2);
            // Row separators start at 5.53 and fall between the label rows placed from HorzLoc
            // 5.1.
            var HorLinLoc = 5.53;
            pr.PrintLine(0.75, HorLinLoc, 7.75, HorLinLoc);
            pr.PrintLine(0.75, HorLinLoc + 0.50, 7.75, HorLinLoc + 0.50);
            pr.PrintLine(0.75, HorLinLoc + 1.2, 7.75, HorLinLoc + 1.2);
            pr.PrintLine(0.75, HorLinLoc + 1.65, 7.75, HorLinLoc + 1.65);
            pr.PrintLine(0.75, HorLinLoc + 2.2, 7.75, HorLinLoc + 2.2);
            pr.PrintLine(0.75, HorLinLoc + 2.7, 7.75, HorLinLoc + 2.7);
            // The totals labels sit at 9.10 and 9.45; PrintPageData prints the count lines at 9.12
            // and 9.46, just right of "Req" and "Spec".
            pr.PrintStringAt("Manifest Totals ", 0.25, 8.84);
            pr.PrintStringAt("Req __________________________________________________________", 0.25, 9.10);
            pr.PrintStringAt("Spec _________________________________________________________",0.25, 9.45);
            pr.PrintStringAt("Sealed Bag # _____________ of ______________",0.5, 9.8 );
            pr.PrintStringAt("Phlebotomist _________________________________________", 0.5, 10.15);
            pr.BoldOff();
            pr.SetFont("Arial", 12);
            // The descriptions use a slightly lower baseline and a smaller font, beside the first
            // three type labels.
            HorzLoc = 5.16;
            pr.PrintStringAt("(To include: Thin Preps, Gyn)", 3.3, HorzLoc);
            pr.PrintStringAt("(To include: Urological & Non-Gyn Cytology)", 3.3, HorzLoc + 0.5);
            pr.PrintStringAt("(To include: Tissues, Surgical, Dermatopathology,", 3.42, HorzLoc + 1);
            pr.PrintStringAt("Urological, Gastrointestinal & Hematopathology)",3.42, HorzLoc + 1.24);
            
        }

        /// <summary>
        /// Prints the values that vary per page: the barcode of the manifest ID and page number,
        /// its readable text, the two count lines, and the bag number with the total.
        /// </summary>
        private void PrintPageData()
        {
            //Manifest barcode values
            String barManifest = String.Format("{0}.{1}", _manifest.ManifestId, (_currentPage+1));

            //Add print for manifest ID barcode
            pr.SetPos((0.5) + .2, .75);
            // For manifest ID 1234 on the second page the value is "1234.2", drawn as "*1234.2*"
            // in the barcode font; the asterisks are added only to the barcode form, not to the
            // text printed below it.
            pr.SetFont(_barcodeFont, FontStyle.Regular, true);
            pr.PrintString("*" + barManifest + "*");

            //Manifest barcode string
            pr.SetFont("Arial", 10);
            pr.PrintStringAt(barManifest, 1 , 1);
            pr.SetFont("Arial", 14);
            // The Req and Spec lines are rebuilt on every page but are the same on each, since the
            // tallies are fixed at construction.
            String banner = ManifestReqCounts();
            pr.PrintStringAt(banner, 0.86, 9.12);
            banner = ManifestSpecCounts();
            pr.PrintStringAt(banner, 0.88, 9.46);
            pr.BoldOn();
            pr.SetFont("Arial", 14);
            // Bag number and total land in the two blanks of the Sealed Bag line.
            pr.PrintStringAt(String.Format("{0}", _currentPage + 1), 2.4, 9.79);
            pr.PrintStringAt(String.Format("{0}", _TtlNumPage), 4.4, 9.79);
            pr.BoldOff();
            
        }

        /// <summary>
        /// Builds the Req totals line from _reqCounts. Each type appears only when its count is
        /// above zero, in the order Cyto, Non, Path, Clin, Mic, DNA, Oth, and only Clin shows a
        /// frozen count. For Cyto 2, Clin 3 with 1 frozen, and Oth 1, the result is "Cyto 2;  Clin
        /// 3/F 1;  Oth 1". Oth carries no separator, and with no counts the line is empty.
        /// </summary>
        public String ManifestReqCounts()
        {
            var banner = "";
            if (_reqCounts.CytoAmbFefCount > 0)
            {
                banner += String.Format("Cyto {0};  ", _reqCounts.CytoAmbFefCount);
            }

            if (_reqCounts.NonGynAmbFefCount > 0)
            {
                banner += String.Format("Non {0};  ", _reqCounts.NonGynAmbFefCount);
            }

            if (_reqCounts.PathAmbFefCount > 0)
            {
                banner += String.Format("Path {0};  ", _reqCounts.PathAmbFefCount);
            }

            // Clin is shown when either its non-frozen or frozen count is above zero, so a zero
            // can appear on one side, as in "Clin 0/F 2".
            if (_reqCounts.ClinAmbFefCount > 0 || _reqCounts.ClinFrozCount > 0)
            {
                banner += String.Format("Clin {0}/F {1};  ", _reqCounts.ClinAmbFefCount, _reqCounts.ClinFrozCount);
            }

            if (_reqCounts.MicroAmbFefCount > 0)
            {
                banner += String.Format("Mic {0};  ", _reqCounts.MicroAmbFefCount);
            }

            if (_reqCounts.DNAAmbFefCount > 0)
            {
                banner += String.Format("DNA {0};  ", _reqCounts.DNAAmbFefCount);
            }

            if (_reqCounts.OthAmbFefCount > 0)
            {
                banner += String.Format("Oth {0}", _reqCounts.OthAmbFefCount);
            }

            return banner;
        }

        /// <summary>
        /// Same layout as ManifestReqCounts, built from _specCounts; here both Non and Clin show
        /// the frozen count after "/F".
        /// </summary>
        public String ManifestSpecCounts()
        {
            var banner = "";
            if (_specCounts.CytoAmbFefCount > 0)
            {
                banner += String.Format("Cyto {0};  ", _specCounts.CytoAmbFefCount);
            }

            // The entry appears when either the non-frozen or the frozen non-gyn count is above
            // zero, and shows both, as "Non a/F b".
            if (_specCounts.NonGynAmbFefCount > 0 || _specCounts.NonGynFrozCount > 0)
            {
                banner += String.Format("Non {0}/F {1};  ", _specCounts.NonGynAmbFefCount, _specCounts.NonGynFrozCount);
            }

            if (_specCounts.PathAmbFefCount > 0)
            {
                banner += String.Format("Path {0};  ", _specCounts.PathAmbFefCount);
            }

            if (_specCounts.ClinAmbFefCount > 0 || _specCounts.ClinFrozCount > 0)
            {
                banner += String.Format("Clin {0}/F {1};  ", _specCounts.ClinAmbFefCount, _specCounts.ClinFrozCount);
            }

            if (_specCounts.MicroAmbFefCount > 0)
            {
                banner += String.Format("Mic {0};  ", _specCounts.MicroAmbFefCount);
            }

            if (_specCounts.DNAAmbFefCount > 0)
            {
                banner += String.Format("DNA {0};  ", _specCounts.DNAAmbFefCount);
            }

            if (_specCounts.OthAmbFefCount > 0)
            {
                banner += String.Format("Oth {0}", _specCounts.OthAmbFefCount);
            }

            return banner;
        }

        /// <summary>
        /// Draws a gray horizontal rule just under the current line of text, passing endXPos -
        /// startXPos as the width to HLineW, and does nothing when start is not left of end. The
        /// pen color and ypos are restored afterwards; xpos stays shifted left by 0.02.
        /// </summary>
        private void PadRightSide(double startXPos, double endXPos)
        {
            if (startXPos < endXPos)
            {
                var yHold = pr.ypos;
                var penColor = pr.pen.Color;
                pr.pen.Color = Color.Gray;
                // Moves down by one font height less 0.01, so the rule sits at the text's bottom
                // edge.
                pr.ypos = pr.ypos + pr.fontheight - 0.01;
                pr.xpos = pr.xpos - (0.020);
                pr.HLineW(endXPos - startXPos);
                pr.pen.Color = penColor;
                pr.ypos = yHold;
            }
        }

        /// <summary>
        /// Runs at the start of every print or preview run, giving each run a fresh Printer and
        /// page counter, so a preview followed by a print numbers pages from 1 again.
        /// </summary>
        private void PrintDocBeginPrint(object sender, PrintEventArgs e)
        {
            pr = new Printer();
            _currentPage = 0;
        }

        /// <summary>
        /// Disposes this run's Printer; the next run creates a new one in BeginPrint.
        /// </summary>
        private void PrintDocEndPrint(object sender, PrintEventArgs e)
        {
            pr.Dispose();
        }

        private void PrintDocPrintPage(object sender, PrintPageEventArgs e)
        {
            PrintBagInsertPage(e);
        }

        public void PrintDocument()
        {
            // Blocks the calling thread for two seconds before the printer name is set and
            // printing starts.
            System.Threading.Thread.Sleep(2000);
            _printDoc.PrinterSettings.PrinterName = _printerName;
            _printDoc.Print();
        }

        /// <summary>
        /// Positions and sizes the preview window, then shows it modally; the printer name is set
        /// before the dialog renders the pages.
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

        /// <summary>
        /// Counts distinct specimens per type and zone. Rows are ordered by SpecimenID, with ties
        /// keeping their fetched order, and only the first row of each specimen is considered,
        /// since currentSpecID is updated on every row whether or not it was counted. If that first
        /// row is STAT or NOSPN, the specimen's later rows are skipped too. For rows (S1, L, A),
        /// (S1, M, F), (S2, M, F), Clin gets 1 non-frozen and Micro gets 1 frozen.
        /// </summary>
        public void SpecCountByType ()
        {
            int currentSpecID = -1;
            foreach (var item in manifestTestComponentsTzList.OrderBy(s => s.SpecimenID).ToList())
            {
                // Priority and SpecimenCode are compared upper-cased, so "stat" and "nospn" are
                // excluded too; a null in either throws.
                if (item.Priority.ToUpper() != "STAT" && currentSpecID != item.SpecimenID && item.SpecimenCode.ToUpper() != "NOSPN")
                {
                    // Type E or test QFTB counts as Other before any other type is checked, so a
                    // QFTB row of type L is not counted as Clin.
                    if (item.AccessionType == "E" || item.TestCode == "QFTB")
                    {
                        // Only zone F is frozen; every other zone, including empty, goes to the
                        // non-frozen count.
                        if (item.TransportZone == "F")
                        {
                            _specCounts.OthFrozCount++;
                        }
                        else
                        {
                            _specCounts.OthAmbFefCount++;
                        }
                    }
                    else if (item.AccessionType == "L" || item.AccessionType == "O")
                    {
                        if (item.TransportZone == "F")
                        {
                            _specCounts.ClinFrozCount++;
                        }
                        else
                        {
                            _specCounts.ClinAmbFefCount++;
                        }
                    }
                    else if (item.AccessionType == "M")
                    {
                        if (item.TransportZone == "F")
                        {
                            _specCounts.MicroFrozCount++;
                        }
                        else
                        {
                            _specCounts.MicroAmbFefCount++;
                        }
                    }
                    else if (item.AccessionType == "P")
                    {
                        if (item.TransportZone == "F")
                        {
                            _specCounts.CytoFrozCount++;
                        }
                        else
                        {
                            _specCounts.CytoAmbFefCount++;
                        }
                    }
                    else if (item.AccessionType == "V" || item.AccessionType == "N")
                    {
                        if (item.TransportZone == "F")
                        {
                            _specCounts.NonGynFrozCount++;
                        }
                        else
                        {
                            _specCounts.NonGynAmbFefCount++;
                        }
                    }
                    else if (item.AccessionType == "D")
                    {
                        if (item.TransportZone == "F")
                        {
                            _specCounts.DNAFrozCount++;
                        }
                        else
                        {
                            _specCounts.DNAAmbFefCount++;
                        }
                    }
                    else if (item.AccessionType == "K" || item.AccessionType == "U" || item.AccessionType == "G" ||
                             item.AccessionType == "S" || item.AccessionType == "H" || item.AccessionType == "F")
                    {
                        if (item.TransportZone == "F")
                        {
                            _specCounts.PathFrozCount++;
                        }
                        else
                        {
                            _specCounts.PathAmbFefCount++;
                        }
                    }
                }
                currentSpecID = item.SpecimenID;
            }
        }

        /// <summary>
        /// Counts distinct requests per type and zone. After ordering by manifest, request, type
        /// and zone, a row is counted when its request, type or zone differs from the last
        /// qualifying row; filtered rows do not update the tracking values. A request with rows (L,
        /// A), (L, A), (L, F), (M, A) adds Clin 1 non-frozen, Clin 1 frozen and Micro 1. QFTB rows
        /// are counted separately at the end.
        /// </summary>
        public void ReqCountByType()
        {
            var currentReqID = "";
            var currentType = "";
            var currentTransportZone = "";
            foreach (var mtc in manifestTestComponentsTzList)
            {
                // Zone R is rewritten to A on these items ahead of the grouping pass, whose
                // zone-change test compares this field.
                if (mtc.TransportZone == "R")
                {
                    mtc.TransportZone = "A";
                }
            }
            // Rows are grouped by request, then type and zone, so each request's rows of one type
            // and zone are adjacent. QFTB rows are counted as Other below.
            foreach (var item in manifestTestComponentsTzList.OrderBy(s => s.ManifestId).ThenBy(s => s.ReqId).ThenBy(s => s.AccessionType).ThenBy(s => s.TransportZone))
            {
                if(item.Priority.ToUpper() != "STAT" && item.SpecimenCode.ToUpper() != "NOSPN" && item.TestCode != "QFTB"){
                    // The tracking values start as empty strings, so the first qualifying row is
                    // counted unless its request, type and zone are all empty strings.
                    if (item.ReqId != currentReqID || item.AccessionType != currentType || item.TransportZone != currentTransportZone)
                    {
                        if (item.AccessionType == "L" || item.AccessionType == "O")
                        {
                            if (item.TransportZone == "F")
                            {
                                _reqCounts.ClinFrozCount++;
                            }
                            else
                            {
                                _reqCounts.ClinAmbFefCount++;
                            }
                        }
                        if (item.AccessionType == "M")
                        {
                            if (item.TransportZone == "F")
                            {
                                _reqCounts.MicroFrozCount++;
                            }
                            else
                            {
                                _reqCounts.MicroAmbFefCount++;
                            }
                        }
                        if (item.AccessionType == "P")
                        {
                            if (item.TransportZone == "F")
                            {
                                _reqCounts.CytoFrozCount++;
                            }
                            else
                            {
                                _reqCounts.CytoAmbFefCount++;
                            }
                        }
                        if (item.AccessionType == "V" || item.AccessionType == "N")
                        {
                            if (item.TransportZone == "F")
                            {
                                _reqCounts.NonGynFrozCount++;
                            }
                            else
                            {
                                _reqCounts.NonGynAmbFefCount++;
                            }
                        }
                        if (item.AccessionType == "D")
                        {
                            if (item.TransportZone == "F")
                            {
                                _reqCounts.DNAFrozCount++;
                            }
                            else
                            {
                                _reqCounts.DNAAmbFefCount++;
                            }
                        }
                        if (item.AccessionType == "K" || item.AccessionType == "U" || item.AccessionType == "G" ||
                            item.AccessionType == "S" || item.AccessionType == "H" || item.AccessionType == "F")
                        {
                            if (item.TransportZone == "F")
                            {
                                _reqCounts.PathFrozCount++;
                            }
                            else
                            {
                                _reqCounts.PathAmbFefCount++;
                            }
                        }
                        if (item.AccessionType == "E")
                        {
                            if (item.TransportZone == "F")
                            {
                                _reqCounts.OthFrozCount++;
                            }
                            else
                            {
                                _reqCounts.OthAmbFefCount++;
                            }
                        }
                    }
                    currentReqID = item.ReqId;
                    currentType = item.AccessionType;
                    currentTransportZone = item.TransportZone;
                }
            }
            // Each request with a QFTB test adds one Other request, on top of any "E" rows counted
            // above, with the same STAT and NOSPN filters.
            var qftbs =
                manifestTestComponentsTzList
                    .Where(p => p.TestCode == "QFTB" && p.Priority.ToUpper() != "STAT" && p.SpecimenCode.ToUpper() != "NOSPN")
                    .GroupBy(a => a.ReqId)
                    .ToList();
            // For example, two requests with QFTB rows, one of them holding three such rows, add
            // 2.
            _reqCounts.OthAmbFefCount += qftbs.Count;
        }

        /// <summary>
        /// Fetches the rows through a new Manifests instance, passing the manifest ID, the given
        /// test code (null from the constructor) and null as the third argument.
        /// </summary>
        private static IEnumerable<ManifestTestComponentsTz> GetManifestTestComponentsTzList(string manifestId,
    string testCode)
        {
            var manifests = new Manifests();
            return manifests.GetManifestTestComponentsTz(manifestId, testCode, null);
        }
    }
}
