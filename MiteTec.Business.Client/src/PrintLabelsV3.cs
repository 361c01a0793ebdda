/*
 * Prints one specimen label per page on small landscape label stock, walking the requisition's
 * collected, non-placeholder specimens in order. The constructor filters the specimens, loads the
 * barcode font and wires the PrintDocument events. PrintDocument sets the printer, margins and
 * paper size, applies driver-specific settings from a settings file, and starts the job.
 * BeginPrint creates a fresh Printer and resets the page index, each PrintPage draws the specimen
 * at that index and advances it, and EndPrint disposes the Printer. Specimens with assigned orders
 * get the full layout with barcode, tests and departments, and those without get a shorter
 * old-style label.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Printing;
using MiteTec.Model;
using MiteTec.Model.Enumerations;
using MiteTec.Printing.Utility;
using NLog;
using System.Globalization;

namespace MiteTec.Business.Client
{
    /// <summary>
    /// Class to print specimen labels.
    /// </summary>
    public class PrintLabelsV3 : IDisposable
    {
        /// <summary>
        /// Shared by every instance and used for trace and error logging while printer settings are
        /// detected.
        /// </summary>
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        private string _printerName;
        /// <summary>
        /// Holds the barcode font file loaded in the constructor; _barcodeFont is built from its
        /// first family, so both are disposed together in Dispose and in the finalizer.
        /// </summary>
        private PrivateFontCollection _fontCollection = new PrivateFontCollection();
        private Font _barcodeFont;
        
        /// <summary>
        /// Drawing surface for the current print job: created in PrintDoc_BeginPrint and disposed
        /// in PrintDoc_EndPrint, so it can be used only inside the page events.
        /// </summary>
        private Printer pr = null;

        private Requisition _req;
        private PrintDocument _printDoc;
        /// <summary>
        /// Index into _reqSpecimens of the label that the next PrintPage event draws; it is set
        /// back to 0 at the start of each job.
        /// </summary>
        private int _currentPage;
        /// <summary>
        /// The list is built once in the constructor, so specimens added to or removed from the
        /// requisition later are not seen by this instance.
        /// </summary>
        private List<Specimen> _reqSpecimens;

        public PrintLabelsV3(Requisition req, string printername)
        {
            _req = req;
            _printerName = printername;
            // Only specimens that are collected and whose container is not a placeholder get a
            // label, one page each. Example: three specimens, one uncollected and one in a
            // placeholder container, leave a single page.
            _reqSpecimens = _req.Specimens.Where(s => s.IsCollected && !s.Container.IsPlaceholder).ToList();

            // The font file is read from a Fonts folder under the application base directory, and
            // the first family in the collection becomes a 12-point barcode font.
            _fontCollection.AddFontFile(AppDomain.CurrentDomain.BaseDirectory + "Fonts\\C39ei1.ttf");
            _barcodeFont = new Font(_fontCollection.Families[0], 12);

            _printDoc = new PrintDocument();
            _printDoc.BeginPrint += PrintDoc_BeginPrint;
            _printDoc.EndPrint += PrintDoc_EndPrint;
            _printDoc.PrintPage += PrintDoc_PrintPage;
        }

        /// <summary>
        /// Releases the font objects when the object is finalized, unless Dispose released them.
        /// </summary>
        ~PrintLabelsV3()
        {
            // The font is null when the constructor threw before creating it.
            _barcodeFont?.Dispose();
            _fontCollection.Dispose();
        }

        /// <summary>
        /// Releases the print document and the font objects at once.
        /// </summary>
        public void Dispose()
        {
            // SuppressFinalize after disposing keeps the finalizer from disposing the fonts a
            // second time.
            _printDoc.Dispose();
            _barcodeFont.Dispose();
            _fontCollection.Dispose();
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Prints the supplied Requisition to print specimen labels for each collected specimen over 
        /// a custom page size opening the page at half the width and height before printing each.
        /// </summary>
        public void PrintDocument()
        {
            // The printer name must be set before LoadCustomPrinterSettings, because that method
            // looks up the driver by this name.
            _printDoc.PrinterSettings.PrinterName = _printerName;

            // Driver-specific settings are loaded before the landscape, margin and paper values
            // below, so those values are applied on top of them.
            this.LoadCustomPrinterSettings(_printDoc.PrinterSettings);

            // Landscape and zero margins are set on both the document's default page settings and
            // the printer settings' defaults.
            _printDoc.DefaultPageSettings.Landscape = true;
            _printDoc.DefaultPageSettings.Margins.Left = 0;
            _printDoc.DefaultPageSettings.Margins.Top = 0;
            _printDoc.DefaultPageSettings.Margins.Right = 0;
            _printDoc.DefaultPageSettings.Margins.Bottom = 0;
            
            _printDoc.PrinterSettings.DefaultPageSettings.Landscape = true;
            _printDoc.PrinterSettings.DefaultPageSettings.Margins.Left = 0;
            _printDoc.PrinterSettings.DefaultPageSettings.Margins.Top = 0;
            _printDoc.PrinterSettings.DefaultPageSettings.Margins.Right = 0;
            _printDoc.PrinterSettings.DefaultPageSettings.Margins.Bottom = 0;

            // With OriginAtMargins on and every margin at zero, drawing coordinates start at the
            // corner of the label.
            _printDoc.OriginAtMargins = true;
            // PaperSize dimensions are in hundredths of an inch, so the label is 1.00 by 2.25
            // inches before the landscape turn.
            var paperSize = new PaperSize("SpecimenLabel", 100, 225);
            _printDoc.DefaultPageSettings.PaperSize = paperSize;
            
            // Print runs the BeginPrint, PrintPage and EndPrint handlers before it returns.
            _printDoc.Print();
        }

        /// <summary>
        /// Called to load Dymo printer setting and augment windows printing APIs to print to Dymo 450 successfully.
        /// </summary>
        private void LoadCustomPrinterSettings(PrinterSettings printerSettings)
        {
            _logger.Log(LogLevel.Trace, "In PrintLabelsV3 - LoadCustomPrinterSettings");
            string printerDriverName = null;

            try
            {
                _logger.Log(LogLevel.Trace, "Getting drivername...");
                // The driver name is looked up from the name on the settings passed in. If it
                // comes back null, the ToUpper call below throws, and the catch logs that and
                // leaves the settings as they were.
                printerDriverName = new WinSpoolPrinterInfo().GetDriverNameForPrinterName(printerSettings.PrinterName);
                _logger.Log(LogLevel.Trace, "Got drivername: " + printerDriverName);

                var customPrintSettings = new CustomPrinterSettings();
                // A driver name that contains DYMO in any case and also 450 picks a settings file
                // by Windows version. The 400 check runs only when the 450 check fails, and any
                // other driver keeps its settings unchanged.
                if (printerDriverName.ToUpper().Contains("DYMO") && printerDriverName.Contains("450"))
                {
                    _logger.Log(LogLevel.Trace, "Detected DYMO 450 driver");
                    string binFile = "DymoSettings450.bin";

                    // The version is read from the login audit's client environment text, and the
                    // first matching branch wins. Text that matches none of them keeps the plain
                    // DymoSettings450.bin name.
                    string userEnvironment = UserAccess.CurrentUser.UserInfo.LoginAuditInfo.ClientEnvironment;
                    _logger.Log(LogLevel.Trace, "User environmentinfo is " + userEnvironment);
                    if (userEnvironment.Contains("Windows 7") || userEnvironment.Contains("Windows Server 2008"))
                    {
                        binFile = "DymoSettings450.Win7.bin"; //it should be in the DLL output directory
                        _logger.Log(LogLevel.Trace, "Using windows 7 bin file");
                    }
                    else if (userEnvironment.Contains("Windows 8") || userEnvironment.Contains("Windows Server 2012"))
                    {
                        binFile = "DymoSettings450.Win8.bin"; //it should be in the DLL output directory
                        _logger.Log(LogLevel.Trace, "Using windows 8 bin file");
                    }
                    else if (userEnvironment.Contains("Windows 10") || userEnvironment.Contains("Windows Server 2016"))
                    {
                        _logger.Log(LogLevel.Trace, "Using windows 10 bin file, but looking at release first...");
                        // The release is whatever follows the last "Release " in the environment
                        // text. Example: text ending "Release 1809" gives 1809, which is at least
                        // 1709, so the 1709 file is chosen. Text with no "Release " leaves the
                        // whole string, which does not parse, so the plain Win10 file is used.
                        string[] releaseSplit = userEnvironment.Split(new[] { "Release " }, StringSplitOptions.None);
                        string release = releaseSplit.Last();
                        int releaseVersion = 0;
                        _logger.Log(LogLevel.Trace, "Release is " + release);
                        // TryParse guards the int.Parse that follows, so a non-numeric release
                        // falls to the else branch instead of throwing.
                        if (int.TryParse(release, out releaseVersion) && int.Parse(release) >= 1709)
                        {
                            binFile = "DymoSettings450.Win10.1709.bin";
                            _logger.Log(LogLevel.Trace, "Using 1709 build");
                        }
                        else
                        {
                            binFile = "DymoSettings450.Win10.bin"; //it should be in the DLL output directory
                            _logger.Log(LogLevel.Trace, "Not using 1709 build");
                        }
                    }
                    _logger.Log(LogLevel.Trace, "File name is " + binFile);

                    // Settings are loaded into the print document's own PrinterSettings, which
                    // PrintDocument also passes in as printerSettings, using the chosen file name
                    // with no directory.
                    customPrintSettings.LoadPrinterSettings(_printDoc.PrinterSettings, binFile);
                    _logger.Log(LogLevel.Trace, "PrintLabelsV3 - Finished loading printer settings");
                }
                else if (printerDriverName.ToUpper().Contains("DYMO") && printerDriverName.Contains("400"))
                {
                    _logger.Log(LogLevel.Trace, "Detected Dymo 400 ... god help you");
                    customPrintSettings.LoadPrinterSettings(_printDoc.PrinterSettings, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DymoSettings400.bin"));
                }
            }
            catch (Exception e)
            {
                // Any failure while detecting or loading settings is logged with the printer and
                // driver names and then swallowed, so printing goes ahead with the settings
                // already in place.
                _logger.Error(e, string.Format("Failed to set custom printer settings for printer name ({0}), driver name ({1})", _printerName, printerDriverName));
            }
        }

        /// <summary>
        /// A new Printer is created for each print job and disposed when the job ends; each job
        /// starts at the first specimen.
        /// </summary>
        private void PrintDoc_BeginPrint(object sender, PrintEventArgs e)
        {
            pr = new Printer();
            _currentPage = 0;
        }

        private void PrintDoc_EndPrint(object sender, PrintEventArgs e)
        {
            //You must Dispose of the printer object, or else the printing won't actually get
            //sent to the printer! Your code seems to work fine without this line, but the reason
            //why is that the garbage collector will eventually dispose of the printer object,
            //but if you print a lot of pages without disposing, you'll see that the printer
            //won't output anything until thousands of pages have been put into the print buffer.
            pr.Dispose();
        }

        /// <summary>
        /// Event handler for printing single pages during document printing.
        /// </summary>
        /// <param name="sender">PrintDocument that throws the event</param>
        /// <param name="e">Parameeters for printing the page to draw the label.</param>
        private void PrintDoc_PrintPage(object sender, PrintPageEventArgs e)
        {
            PrintTheLabels(e);
        }

        /// <summary>
        /// Prints the requisition associated with the print job. Prints a single specimen label.
        /// </summary>
        private void PrintTheLabels(PrintPageEventArgs e)
        {
            // The page's event args go to the job's Printer before any position or drawing call
            // for this label.
            pr.BeginPage(e, 180f, 2.15f, 1f);

            if (_printerName != null)
            {
                _printDoc.PrinterSettings.PrinterName = _printerName;
            }

            // With no eligible specimens, the job is cancelled on its first page and nothing is
            // printed.
            if (_reqSpecimens.Count > 0)
            {
                // Specimens with assigned orders get the full layout; the others fall back to the
                // older, shorter label.
                if ((_reqSpecimens[_currentPage].AssignedOrders != null) && (_reqSpecimens[_currentPage].AssignedOrders.Count > 0))
                {
                    PrintSpecimenLabel(_reqSpecimens[_currentPage]);
                }
                else
                {
                    string containerInfo = string.Empty;
                    string specimenInfo = string.Empty;
                    // A specimen type of UNKNOWN leaves both the container text and the specimen
                    // text blank on the old label.
                    if (_reqSpecimens[_currentPage].SpecimenType != "UNKNOWN")
                    {
                        containerInfo = _reqSpecimens[_currentPage].ContainerDescription;
                        specimenInfo = _reqSpecimens[_currentPage].SpecimenType;
                    }

                    PrintOldSpecimenLabel(containerInfo, specimenInfo, _reqSpecimens[_currentPage].AccessionType);
                }

                //Need to print a different specimen now since there are more collected
                _currentPage ++;

                // Pages continue while unprinted specimens remain.
                if (_reqSpecimens.Count > _currentPage)
                {
                    // Example: with 3 specimens, pages 0 and 1 set HasMorePages and page 2 clears
                    // it, which ends the job after three labels.
                    e.HasMorePages = true;
                }
                else
                {
                    e.HasMorePages = false;
                }
            }
            else
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Pints a specimen label to the printer instance. 
        /// </summary>
        /// <param name="specimen">The specimen to print</param>
        private void PrintSpecimenLabel(Specimen specimen)
        {
            // Column x positions and the row step for the layout below. section1 is the barcode
            // column, section2 the left text column, and section5 the transport zone column.
            double section1 = 0.0;
            double section2 = 0.15;
            double section25 = 0.9;
            double section3 = 1.2;
            double section35 = 1.6;
            double section4 = 1.78;  
            double section5 = 1.975;

            double linespacing = 0.115;

            if ((specimen.AssignedOrders == null) || (specimen.AssignedOrders.Count == 0))
            {
                // PrintTheLabels makes the same check before calling this method, so calls from
                // there do not raise this exception.
                throw new ArgumentException("No orders assigned to specimen", "specimen");
            }

            // The layout runs top-down: ypos is advanced by linespacing after each row, except
            // where a section resets it to a fixed value.
            pr.ypos = 0.0275;

            #region Probably OK to print SPID
            // This one decision controls three outputs: the text sample ID here, the barcode, and
            // the rotated last four digits.
            bool printSampleId = ShouldPrintSampleId(specimen);
            #endregion
            
            #region SampleID
            pr.SetFont( "Arial", 8 );
            pr.xpos = section2;
            if(printSampleId == true)
            {
                pr.PrintString(specimen.SampleId.ToString(CultureInfo.InvariantCulture));
            }
            
            #endregion

            #region Collected date
            // The collection time comes from the first assigned order only and is printed with a
            // two-digit year and a 24-hour clock.
            DateTime collDate = specimen.AssignedOrders[0].OrderedTest.CollectedDateTime;
            pr.xpos = section3;
            pr.PrintString(collDate.ToString("MM/dd/yy HH:mm"));
            #endregion

            pr.ypos = pr.ypos + linespacing;

            #region Patient Name
            // The name is written as Last,First with no space and cut to 25 characters. Age and
            // sex go in bold on the same row at section35.
            string name = _req.Patient.LastName + "," + _req.Patient.FirstName;
            if (name.Length > 25)
            {
                name = name.Substring(0, 25);
            }

            pr.xpos = section2;
            pr.BoldOn();
            pr.PrintString( name );

            pr.xpos = section35;
            pr.PrintString(string.Format("{0} {1}", _req.Patient.GetAge(), _req.Patient.Sex));
            pr.BoldOff();
            #endregion

            pr.ypos = pr.ypos + linespacing;

            #region Accession Number
            // Only the first order's accession number is read; when it is null or empty, the
            // requisition ID is printed instead.
            string accessionNumber = specimen.AssignedOrders[0].OrderedTest.AccessionNumber; //Should always be the same for all orders
            if (string.IsNullOrEmpty(accessionNumber))
            {
                accessionNumber = _req.ReqId; //Requisition number is the fallback
            }
            #endregion p

            #region Accession Number
            pr.xpos = section2;
            pr.PrintString( accessionNumber );

            pr.xpos = section3;

            if (_req.Patient.Dob.HasValue)
            {
                // DOB is printed only when it has a value, in the current culture's short date
                // format.
                pr.PrintString(string.Format("DOB: {0}", _req.Patient.Dob.Value.ToShortDateString()));
            }
            // The extra 0.015 gives the barcode row a slightly larger gap than the other rows.
            pr.ypos = pr.ypos + linespacing + 0.015;
            #endregion

            #region Barcode
            pr.SetFont(_barcodeFont, FontStyle.Regular, true);
            pr.xpos = section1;
            if (printSampleId == true)
            {
                // The sample ID is wrapped in asterisks and drawn in the barcode font, stretched
                // 2.2 times vertically. When the ID is not printed, this row stays empty.
                pr.PrintStringScaled(string.Format("*{0}*", specimen.SampleId), 1.0f, 2.2f);
            }
            #endregion
            
            #region Fancy Line Sort bar
            string sortChar = "";
            // Collects each non-blank LineSort value, taken from the test component when the order
            // has one and from the ordered test otherwise. A value already contained in the
            // collected text, even as part of a longer value, is skipped.
            foreach (var orderedTest in specimen.AssignedOrders.ToList())
            {
                if (orderedTest.TestComponent != null)
                {
                    if (orderedTest.TestComponent.LineSort != null && orderedTest.TestComponent.LineSort.Trim() != "" && !sortChar.Contains(orderedTest.TestComponent.LineSort))
                        sortChar += orderedTest.TestComponent.LineSort;
                }
                else
                {
                    if (orderedTest.OrderedTest.Test.LineSort != null && orderedTest.OrderedTest.Test.LineSort.Trim() != "" && !sortChar.Contains(orderedTest.OrderedTest.Test.LineSort))
                        sortChar += orderedTest.OrderedTest.Test.LineSort;
                }
            }
            
            if (sortChar != "")
            {
                // The collected characters are sorted and cut to three. Example: values C, A, D
                // and B give ABCD after sorting, which prints as ABC in inverse text at section4.
                sortChar = new String(sortChar.OrderBy(c => c).ToArray());
                if (sortChar.Length > 3)
                {
                    sortChar = sortChar.Substring(0, 3);
                }
                pr.SetFont("Calibri", 11);
                pr.xpos = section4;
                // This row is placed one line below the barcode row and is drawn only when at
                // least one sort value was found.
                pr.ypos = pr.ypos + linespacing;
                pr.BoldOn();
                pr.PrintInverseString(string.Format(sortChar, ""));
                pr.BoldOff();
            }
            #endregion

            #region Make the Test List
            // The test list is placed at a fixed height, whatever the rows above did to ypos.
            pr.ypos = 0.77;
            pr.SetFont("Arial", 6);
            
            // Only the length of this array is used, to decide below whether the specimen group is
            // shown beside the tests.
            string[] testCodes = specimen.AssignedOrders.Select(ao => ao.TestComponent != null ? ao.TestComponent.TestCode : ao.OrderedTest.TestCode).ToArray();

            pr.xpos = section2;
            int rcLengthCount = 0;
            foreach (var orderedTest in specimen.AssignedOrders)
            {
                bool emphasize = false;
                string rc;

                if (orderedTest.TestComponent != null)
                {
                    emphasize = orderedTest.TestComponent.EmphasizeLabel;
                    rc = orderedTest.TestComponent.TestCode;
                }
                else
                {
                    emphasize = orderedTest.OrderedTest.Test.EmphasizeLabel;
                    rc = orderedTest.OrderedTest.TestCode;
                }

                // The running length counts each code plus its trailing space. Once the total
                // reaches 36, this order and every later one print an ellipsis instead, even a
                // code short enough to fit. Example: codes of 4, 6 and 9 characters add 5, 7 and
                // 10 for a total of 22, so all three print.
                rcLengthCount = rcLengthCount + (rc + " ").Length;

                if (rcLengthCount < 36)
                {
                    // Emphasized tests are printed inverted and others normally, through the
                    // helper below.
                    this.PrintString(emphasize, rc + " ");
                }
                else
                {
                    this.PrintString(emphasize, "...");
                }
            }

            // The specimen group is shown when it is present and there are at most three assigned
            // orders. Otherwise a source description is shown, but only for container, placeholder
            // and pathology accession types.
            if ((!string.IsNullOrEmpty(specimen.SpecimenGroup)) && (testCodes.Length <= 3))
            {
                pr.xpos = section3;
                pr.PrintString(specimen.SpecimenGroup);
            }
            else if (!string.IsNullOrEmpty(specimen.SourceDescription))
            {
                if (specimen.AccessionType == AccessionType.CollectionContainer || specimen.AccessionType == AccessionType.ContainerPlaceHolder
                    || specimen.AccessionType == AccessionType.DermatoPathology || specimen.AccessionType == AccessionType.SurgicalPathology || specimen.AccessionType == AccessionType.PlaceHolderTissue)
                {
                    pr.xpos = section3;
                    pr.PrintString(string.Format("SRC: {0}", specimen.SourceDescription));
                }
            }
            #endregion

            //Dept:
            pr.ypos = pr.ypos + linespacing - .02;
            // Departments are taken from the component or the ordered test, the same way as the
            // codes above, with duplicates removed. Their count also decides later whether the
            // last four digits are boxed.
            string[] depts = specimen.AssignedOrders.Select(ao => ao.TestComponent != null ? ao.TestComponent.Department : ao.OrderedTest.Test.Department).Distinct().ToArray();
            pr.xpos = section2;
            string deptString = string.Format("Dept: {0}", string.Join(" ", depts));
            // Text longer than 26 characters keeps its first 26 and gets an ellipsis. Example:
            // "Dept: CHEM HEME MICRO URINE" is 27 characters, so it prints as "Dept: CHEM HEME
            // MICRO URIN...".
            if (deptString.Length > 26)
            {
                deptString = string.Format("{0}...", deptString.Substring(0, 26));
            }

            pr.PrintString(string.Format(deptString, ""));

            //Container/Source

            string container;
            // Container and placeholder types print the container's short name, or its specimen
            // code when the short name is empty, at section35. Other types print the container
            // description joined to any source with a hyphen, starting further left at section25.
            if (specimen.AccessionType == AccessionType.CollectionContainer || specimen.AccessionType == AccessionType.ContainerPlaceHolder)
            {
                if (!string.IsNullOrEmpty(specimen.Container.ShortName))
                {
                    container = specimen.Container.ShortName;
                }
                else
                {
                    container = specimen.Container.SpecimenCode;
                }

                pr.xpos = section35;
            }
            else
            {
                container = specimen.ContainerDescription;

                if (!string.IsNullOrEmpty(specimen.SourceDescription))
                {
                    container = container + "-" + specimen.SourceDescription;
                }
                pr.xpos = section25;
            }
            // Text over 24 characters keeps its first 23 plus an ellipsis, for 26 characters in
            // all.
            if (container.Length > 24)
            {
                container = string.Format("{0}...", container.Substring(0, 23));
            }
            pr.BoldOn();
            pr.PrintString(container);
            pr.BoldOff();

            //Transport
            var transportZone = EnumUtil<TransportZone>.GetEnumAsString( specimen.TransportZone ).Substring(0,1);

            pr.xpos = section5;
            pr.BoldOn();
            pr.PrintString(transportZone);
            pr.BoldOff();
            // The font goes back to 8-point Arial for the rotated text that follows.
            pr.SetFont("Arial", 8);

            #region Stats
            string stat = string.Empty;
            // S marks the label when any assigned order is Stat; otherwise an empty string is
            // drawn in the same place.
            if (specimen.AssignedOrders.Any(ao => ao.OrderedTest.Priority == TestPriority.Stat))
            {
                stat = "S";
            }
            pr.xpos = -.9;
            pr.ypos = .02;
            pr.BoldOn();
            pr.PrintStringRotated( stat, -90.0f );
            pr.BoldOff();
            #endregion

            #region SampleID Last 4
            // Example: sample ID 123456789 prints as 6789, while IDs of four or fewer characters
            // print whole.
            string individualSampleId = specimen.SampleId.ToString(CultureInfo.InvariantCulture);
            if (individualSampleId.Length > 4)
            {
                individualSampleId = individualSampleId.Substring(individualSampleId.Length - 4);
            }
            pr.xpos = -.35;
            pr.ypos = .02;
            if(printSampleId == true)
            {
                // When the specimen's orders span more than one department, the last four digits
                // are drawn inside a rectangle.
                if(depts.Length > 1)
                {
                    pr.PrintStringInRectangleRotated(individualSampleId, false, -90.0f);
                }
                else
                {
                    pr.PrintStringRotated( individualSampleId, -90.0f );
                }
            }
            #endregion
        }

        /// <summary>
        /// Prints a string based on the emphasize flag. If emphasize is true, 
        /// will print the supplied text inverted. otherwise prints with normal font.
        /// </summary>
        /// <param name="emphasize">Tells us if Inverted printing should be used.</param>
        /// <param name="text">The text to print</param>
        private void PrintString(bool emphasize, string text)
        {
            if (emphasize)
            {
                pr.PrintInverseString( text );
            }
            else
            {
                pr.PrintString( text );
            }
        }

        /// <summary>
        /// Determines if it is safe to print a SPID. Based on specimen types.
        /// </summary>
        /// <param name="specimen">The specimen in question</param>
        /// <returns>Boolean flag that indicates whether it is safe to print a SPID.</returns>
        private bool ShouldPrintSampleId(Specimen specimen)
        {
            bool printSampleId;
            // Only the four types listed print a sample ID. Every other accession type, such as
            // the pathology types named in PrintSpecimenLabel, gets no text ID, no barcode and no
            // last four digits.
            switch (specimen.AccessionType)
            {
                case AccessionType.CollectionContainer:
                case AccessionType.ContainerPlaceHolder:
                case AccessionType.General:
                case AccessionType.Unknown:
                    printSampleId = true;
                    break;
                default:
                    printSampleId = false;
                    break;
            }
            return printSampleId;
        }
        
        /// <summary>
        /// Prints out the old style specimen label on the Dymo 450
        /// </summary>
        /// <param name="containerInfo">Information about the container for the specimen</param>
        /// <param name="specimenInfo">Information about the specimen being collected.</param>
        /// <param name="accType">Accession type of the specimen being collected.</param>
        private void PrintOldSpecimenLabel(string containerInfo, string specimenInfo, AccessionType? accType)
        {
            pr.xpos = 0;
            pr.ypos = 0;

            // The ordering physician is fetched by code for each old-style label, and only its
            // Name is printed, on the last row.
            Doctor doc = new Doctors().GetDoctorByDoctorCode(_req.OrderingPhysician);

            string reqId = _req.ReqId;
            string name = _req.Patient.LastName + "," + _req.Patient.FirstName;
            if (name.Length > 25)
            {
                name = name.Substring(0, 25);
            }

            // Only collection containers get the placement instruction, in 6-point type at the top
            // edge.
            if (accType == AccessionType.CollectionContainer)
            {
                pr.SetFont("Arial", 6);
                pr.xpos = 0;
                pr.ypos = 0;
                pr.PrintString(@"Place label vertically at the top of the tube.");
            }

            pr.SetFont("Arial", 8);
            pr.xpos = 0;
            // The name starts at a fixed 0.3 down; each later row follows a Newline in 7-point
            // type.
            pr.ypos = .3;
            pr.BoldOn();
            pr.PrintString( name );
            pr.BoldOff();
            pr.Newline();
            pr.SetFont("Arial", 7);
            // The requisition ID and the specimen text are indented by three spaces under the
            // name.
            pr.PrintString("   " + reqId);
            pr.Newline();
            // An empty container text prints nothing, but the Newline after it still advances, so
            // the rows below keep their places.
            if (containerInfo.Length > 0)
            {
                pr.PrintString(containerInfo);
            }
            pr.Newline();
            pr.PrintString( "   " + specimenInfo);
            pr.Newline();
            pr.PrintString(doc.Name);
        }
    }
}
