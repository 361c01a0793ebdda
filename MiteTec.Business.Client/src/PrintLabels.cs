/*
 * Prints one landscape label page for each specimen copy on a requisition. The constructor expands
 * the requisition's specimens into a list in which each specimen appears ActualCount times.
 * PrintTheLabels walks that list with _currentPage, drawing one entry per PrintPage event and
 * asking for another page until the list is used up. A requisition with no specimens still prints
 * one page saying so. Each label shows patient name, requisition id, container, specimen type and
 * ordering doctor. The class has no Dispose, so its fonts are released only by the finalizer.
 */
using MiteTec.Model;
using System;
using System.Drawing;
using System.Drawing.Printing;
using Enumerations = MiteTec.Model.Enumerations;

namespace MiteTec.Business.Client
{
    public class PrintLabels
    {
        private string _printerName;

        private System.Drawing.Text.PrivateFontCollection _fontCollection = new System.Drawing.Text.PrivateFontCollection();

        private System.Drawing.Font _barcodeFont;
        private Printer pr;

        private Requisition _req;
        private PrintDocument _printDoc;
        /// <summary>
        /// Index into _reqSpecimens of the label being drawn; it is reset per job in BeginPrint.
        /// </summary>
        private int _currentPage;
        /// <summary>
        /// A specimen with ActualCount 2 appears twice in a row, giving two identical labels; a
        /// count of 0 or less adds none.
        /// </summary>
        private System.Collections.Generic.List<Specimen> _reqSpecimens;

        public PrintLabels(Requisition req, string printername)
        {
            _req = req;
            _printerName = printername;

            _reqSpecimens = new System.Collections.Generic.List<Specimen>();

            foreach (Specimen spec in req.Specimens)
            {
                for (int copycount = 0; copycount < spec.ActualCount; copycount++)
                {
                    _reqSpecimens.Add(spec);
                }
            }




            // Throws if the font file cannot be loaded; Families[0] then needs at least one loaded
            // family.
            _fontCollection.AddFontFile(AppDomain.CurrentDomain.BaseDirectory + @"Fonts\C39ei1.ttf");
            _barcodeFont = new Font(_fontCollection.Families[0], 12);

            _printDoc = new System.Drawing.Printing.PrintDocument();
            _printDoc.BeginPrint += new PrintEventHandler(this.PrintDoc_BeginPrint);
            _printDoc.EndPrint += new PrintEventHandler(this.PrintDoc_EndPrint);
            _printDoc.PrintPage +=
                new PrintPageEventHandler(PrintDoc_PrintPage);
        }
        ~PrintLabels()
        {
            // The font is null when the constructor threw before creating it.
            _barcodeFont?.Dispose();
            _fontCollection.Dispose();
        }

        public void PrintDocument()
        {
            // Landscape and a zero left margin are set on the default page settings before Print,
            // so every page of the job gets them.
            _printDoc.PrinterSettings.PrinterName = _printerName;
            _printDoc.DefaultPageSettings.Landscape = true;
            _printDoc.DefaultPageSettings.Margins.Left = 0;
            _printDoc.Print();
        }

        private void PrintDoc_BeginPrint(object sender, PrintEventArgs e)
        {
            pr = new Printer();
            _currentPage = 0;
        }

        private void PrintDoc_EndPrint(object sender, System.Drawing.Printing.PrintEventArgs e)
        {
            // Cleanup any resources used by Printer
            pr.Dispose();
        }

        private void PrintDoc_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            PrintTheLabels(e);
        }

        private void PrintTheLabels(PrintPageEventArgs e)
        {
            pr.BeginPage(e);

            if (_printerName != null)
                _printDoc.PrinterSettings.PrinterName = _printerName;


            string containerInfo = string.Empty;
            string specimenInfo = string.Empty;
            if (_reqSpecimens.Count > 0)
            {
                // A specimen typed "UNKNOWN" still gets a label, with blank container and
                // specimen-type lines.
                if (_reqSpecimens[_currentPage].SpecimenType != "UNKNOWN")
                {
                    containerInfo = _reqSpecimens[_currentPage].ContainerDescription;
                    specimenInfo = _reqSpecimens[_currentPage].SpecimenType;
                }
            }

            if (_reqSpecimens.Count > 0)
            {
                PrintSpecimenLabels(containerInfo, specimenInfo, _reqSpecimens[_currentPage].AccessionType);

                // BeginPrint resets _currentPage, so printing this instance again starts at the
                // first label.
                ++_currentPage;
                // For example, with three entries the pages use indexes 0, 1 and 2, and the third
                // call sets HasMorePages to false.
                if (_reqSpecimens.Count > _currentPage)
                    e.HasMorePages = true;
                else
                    e.HasMorePages = false;
            }
            else
                PrintSpecimenLabels("", "No specimen info on requisition", null);
        }

        /// <summary>
        /// Draws from the page origin in 7 and 8 pt text. A null accType, used for the no-specimen
        /// page, never matches Cytology.
        /// </summary>
        private void PrintSpecimenLabels(string containerInfo, string specimenInfo, Enumerations.AccessionType? accType)
        {
            pr.xpos = 0;
            pr.ypos = 0;
            MiteTec.Model.Doctor doctor = new Doctors().GetDoctorByDoctorCode(_req.OrderingPhysician);

            string strReqId = _req.ReqId;
            string strPatientName = _req.Patient.LastName + "," + _req.Patient.FirstName;
            // "Last,First" is cut to 25 characters; a 30-character name keeps its first 25.
            if (strPatientName.Length > 25)
                strPatientName = strPatientName.Substring(0, 25);

            if (accType == Enumerations.AccessionType.Cytology)
            {
                pr.SetFont("Arial", 6);
                pr.xpos = 0;
                pr.ypos = 0;
                pr.PrintString("Place label vertically at the top of the tube.");
            }

            pr.SetFont("Arial", 8);
            pr.xpos = 0;
            pr.ypos = 0.3;

            // BoldOn keeps the current 8 pt size, and BoldOff returns to regular at the same size.
            pr.BoldOn();
            pr.PrintString(strPatientName);
            pr.BoldOff();

            pr.Newline();

            pr.SetFont("Arial", 7);
            pr.PrintString("   " + strReqId);
            pr.Newline();


            // When there is no container text, the Newline still runs, so the later lines keep the
            // same positions.
            if (containerInfo.Length > 0)
                pr.PrintString(containerInfo);
            pr.Newline();

            pr.PrintString("   " + specimenInfo);
            pr.Newline();

            pr.PrintString(doctor.Name);
        }
    }
}
