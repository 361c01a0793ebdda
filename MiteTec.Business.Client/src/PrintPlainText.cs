/*
 * Prints a block of text as Courier New lines across as many pages as needed, with a title on the
 * first page and a date and page-number footer on each page. The constructor splits the text into
 * lines and sets up the document, using the shared Printer.printerSettings when one was chosen
 * through Printer.SetupPrinter. Each PrintPage call continues from m_currentLine until the text
 * runs out or the page fills.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;

namespace MiteTec.Business.Client
{
    public class PrintPlainText
    {
        private Printer pr;

        private PrintDocument PrintDoc;

        private string m_pageOutput;
        private string m_strTitle;
        private string[] m_textLines;
        private int m_currentLine;

        public PrintPlainText(string pageOutput, string Title, bool Landscape)
        {
            m_pageOutput = pageOutput;
            m_strTitle = Title;

            // Splits only on Environment.NewLine, so other line breaks stay inside one line.
            // StringSplitOptions.None keeps empty lines as blank rows; empty text gives one empty
            // line.
            m_textLines = pageOutput.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            m_currentLine = 0;


            PrintDoc = new System.Drawing.Printing.PrintDocument();
            if (Printer.printerSettings != null)
                PrintDoc.PrinterSettings = Printer.printerSettings;
            // 850×1100 is in hundredths of an inch: an 8.5×11 in sheet, which the landscape flag
            // turns.
            var AdditionalPaperSize = new PaperSize("Letter", 850, 1100);
            PrintDoc.DefaultPageSettings.Landscape = Landscape;
            // The letter size is forced only in landscape; portrait keeps the printer's paper
            // size.
            if (Landscape)
                PrintDoc.DefaultPageSettings.PaperSize = AdditionalPaperSize;
            PrintDoc.BeginPrint += new PrintEventHandler(this.PrintDoc_BeginPrint);
            PrintDoc.EndPrint += new PrintEventHandler(this.PrintDoc_EndPrint);
            PrintDoc.PrintPage +=
                new PrintPageEventHandler(PrintDoc_PrintPage);
        }

        // PrintPage delegate is called for each page.
        // Set HasMorePages in the e to keep printing pages if needed.
        private void PrintDoc_PrintPlainText(object sender, PrintPageEventArgs e)
        {
            pr.BeginPage(e);

            // pagecount counts BeginPage calls on this job's Printer, which BeginPrint creates
            // new, so 1 means the first page.
            if (pr.pagecount == 1)
            {
                // Only print title on first page
                pr.SetFont("Arial", 18);
                pr.SetPos(0, .5);
                pr.PrintString(m_strTitle);
                pr.Newline();
                pr.Newline();
            }
            else
                pr.SetPos(1, .5);


            pr.SetFont("Courier New", 10);

            double leftmargin = 0.5;

            pr.xpos = 0.5;
            pr.xpos = leftmargin;
            pr.Newline();

            // m_currentLine is a field, so the next page resumes where this one stopped; BeginPrint
            // sets it back to the first line for each job.
            while (m_currentLine < m_textLines.Length)
            {
                pr.PrintStringAt(m_textLines[m_currentLine], leftmargin, pr.ypos);
                pr.Newline();
                m_currentLine++;
                // The page is treated as full once ypos is within 1 in of the bottom; on an 11 in
                // page, that is 10 in.
                if (pr.ypos >= (pr.pagelength - 1))
                {
                    pr.ypos = pr.pagelength - .75;
                    pr.PrintStringAt(DateTime.Today.ToShortDateString(), 0.5, pr.ypos);
                    pr.PrintStringRight("Page: " + pr.pagecount.ToString(), pr.pagewidth - 0.5);
                    e.HasMorePages = true;
                    break;
                }
            }
            // New footer on the last page too.
            pr.ypos = pr.pagelength - .75;
            pr.PrintStringAt(DateTime.Today.ToShortDateString(), 0.5, pr.ypos);
            pr.PrintStringRight("Page: " + pr.pagecount.ToString(), pr.pagewidth - 0.5);
        }

        /// <summary>
        /// Prints a bold label at x 0.5 and a regular value at x 2 in on one line, then moves down.
        /// </summary>
        private void PrintHeaderValue(string header, string value)
        {
            pr.xpos = .5;
            pr.SetFont("Courier New", 10, FontStyle.Bold);
            pr.PrintString(header);
            pr.xpos = 2;
            pr.SetFont("Courier New", 10, FontStyle.Regular);
            pr.PrintString(value);
            pr.Newline();
        }

        private void PrintDoc_BeginPrint(object sender, PrintEventArgs e)
        {
            pr = new Printer();
            m_currentLine = 0;
        }

        private void PrintDoc_EndPrint(object sender, System.Drawing.Printing.PrintEventArgs e)
        {
            // Cleanup any resources used by Printer
            pr.Dispose();
        }

        private void PrintDoc_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            PrintDoc_PrintPlainText(sender, e);
        }

        public void PrintDocument()
        {
            PrintDoc.Print();
        }
    }
}
