/*
 * Prints an ABN PDF through PDFRender4NET. The PDF is either a form chosen by accession type from
 * the ABNs folder under the application base directory, or a document supplied as bytes. Both
 * overloads build print settings that fit pages to the paper, open the document, set the library
 * serial number and print. Failures are logged instead of rethrown, and the opened file is
 * disposed afterward.
 */
using System;
using System.IO;
using O2S.Components.PDFRender4NET;
using O2S.Components.PDFRender4NET.Printing;
using NLog;
using MiteTec.Model.Enumerations;
using System.Drawing.Printing;


namespace MiteTec.Business.Client
{
    public class ABN
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        public void PrintABN(AccessionType accType, PrinterSettings printerSettings)
        {
            // A null printerSettings throws before any file is opened; every later failure is only
            // logged.
            if (printerSettings == null)
            {
                throw new ArgumentNullException("printerSettings", "Printer Settings cannot be empty.");
            }
            var pdfPrintSettings = new PDFPrintSettings(printerSettings);
            pdfPrintSettings.PageScaling = PageScaling.Fit;

            string fileName;

            //Clinical
            if (accType == AccessionType.MolecularPathology || accType == AccessionType.Anatomic)
            {
                // MolecularPathology and Anatomic share the clinical form.
                fileName = "ClinicalABN.pdf";
            }

                //Cytology
            else if (accType == AccessionType.Cytology)
            {
                fileName = "CytologyABN.pdf";
            }

                //All Others
            else
            {
                // Every accession type not matched above gets the blank form.
                fileName = "BlankABN.pdf";
            }

            // Declared outside the try so the finally block can dispose it; it stays null when
            // Open throws.
            PDFFile file = null;
            try
            {
                file =
                    PDFFile.Open(AppDomain.CurrentDomain.BaseDirectory + @"\ABNs\" + fileName);

                file.SerialNumber = "YOUR-PDFRENDER4NET-SERIAL";
                file.Print(pdfPrintSettings); // Print to default printer
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Exception printing ABN's");
            }
            finally
            {
                file?.Dispose();
            }
        }

        public void PrintABN(byte[] pdfDocument, PrinterSettings printerSettings)
        {
            if (printerSettings == null)
            {
                throw new ArgumentNullException("printerSettings", "Printer Settings cannot be empty.");
            }
            var pdfPrintSettings = new PDFPrintSettings(printerSettings)
            {
                PageScaling = PageScaling.Fit
            };

            MemoryStream pdfStream = null;
            PDFFile file = null;
            try
            {
                // A null pdfDocument makes this constructor throw inside the try, so the error is
                // logged rather than propagated.
                pdfStream = new MemoryStream(pdfDocument);
                file = PDFFile.Open(pdfStream);

                file.SerialNumber = "YOUR-PDFRENDER4NET-SERIAL";
                file.Print(pdfPrintSettings);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Exception printing ABN's");
            }
            finally
            {
                // The PDF file is disposed before the stream it was opened on is closed.
                file?.Dispose();
                pdfStream?.Close();
            }
        }
    }
}
