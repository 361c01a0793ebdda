/*
 * Draws text, lines, rectangles and images on a print page in inches, tracking a cursor in xpos
 * and ypos. A caller passes each PrintPage event to BeginPage, which binds the page Graphics,
 * resets the cursor and sets the page size. The caller then positions with SetPos, move or
 * PrintStringAt; text calls advance xpos by the measured width, and Newline moves down one font
 * height. All text goes through DrawText and MeasureString, which correct for libgdiplus on Mono
 * ignoring PageUnit. Callers make one instance per job and call Dispose at its end. The static
 * printerSettings, filled by SetupPrinter, is shared across the process.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace MiteTec.Business.Client
{
    public class Printer
    {
        /// <summary>
        /// Cursor position in inches from the page origin, with y growing downward.
        /// </summary>
        public double ypos;
        public double xpos;
        public double pagewidth;
        public double pagelength;
        /// <summary>
        /// Line-height multiplier used by Newline and PrintStringInRectangle; 1 gives single
        /// spacing.
        /// </summary>
        public float spacing = 1.0F;
        /// <summary>
        /// Replaced by every SetFont and disposed by the next one, unless _preventDisposeLastFont
        /// is set.
        /// </summary>
        public Font font;

        /// <summary>
        /// Only valid during the PrintPage event whose arguments BeginPage received.
        /// </summary>
        public Graphics g;
        /// <summary>
        /// Widths are in inches, because BeginPage sets PageUnit to Inch: 0.005 here, 0.01 medium
        /// and 0.02 bold.
        /// </summary>
        public Pen pen;
        public Pen penBold;
        public Pen penMedium;

        /// <summary>
        /// Set only by the SetFont overloads, so it stays 0 until the first SetFont.
        /// </summary>
        public double fontheight;

        /// <summary>
        /// One-shot flag: DisposeFont skips disposing the current font once and then clears it.
        /// </summary>
        public bool _preventDisposeLastFont;

        /// <summary>
        /// The base transform for the page; RestoreBaseTransform reapplies it after every temporary
        /// transform.
        /// </summary>
        private float _gRotateAngle;
        private float _gTranslateX;
        private float _gTranslateY;
        /// <summary>
        /// Incremented by each BeginPage from 0, so the first page sees 1.
        /// </summary>
        public int pagecount;
        static public PrinterSettings printerSettings;

        /// <summary>
        /// Needs no Graphics, so it can run in BeginPrint before any page exists.
        /// </summary>
        public Printer()
        {
            font = new Font("Arial", 10);
            pen = new Pen(Brushes.Black, (float)0.005);
            penBold = new Pen(Brushes.Black, (float)0.02);
            penMedium = new Pen(Brushes.Black, (float)0.01);

            pagecount = 0;

            _gRotateAngle = 0;
            _gTranslateX = 0;
            _gTranslateY = 0;
        }

        /// <summary>
        /// Releases whichever font is current at that moment, plus the three pens.
        /// </summary>
        public void Dispose()
        {
            // Release any resources used
            font.Dispose();
            pen.Dispose();
            penBold.Dispose();
            penMedium.Dispose();
        }

        public void vmove(double y)
        {
            ypos = y;
        }
        public void move(double x)
        {
            xpos = x;
        }

        public void BeginPage(PrintPageEventArgs e)
        {
            BeginPage(e, 0f, 0f, 0f);
        }

        /// <summary>
        /// The rotation and translation become the page's base transform, so every later
        /// RestoreBaseTransform returns to this rotation rather than to no transform.
        /// </summary>
        public void BeginPage(PrintPageEventArgs e, float rotateAngle, float translateX, float translateY)
        {
            // Draw on the page
            g = e.Graphics;

            // Set working units to inches
            g.PageUnit = GraphicsUnit.Inch;
            // libgdiplus: a printer's device units are points (its DpiX is the printer's
            // resolution), an image's (print preview) are pixels of DpiX.
            if (OnLibgdiplus)
                _textScale = (g.DpiX == e.PageSettings.PrinterResolution.X ? 72f : g.DpiX) / TextUnitsPerInch;

            // Store the page origin
            ypos = 0;
            xpos = 0;

            _gRotateAngle = rotateAngle;
            _gTranslateX = translateX;
            _gTranslateY = translateY;

            // Adjust for whether the page is in landscape or portrait
            if (e.PageSettings.Landscape)
            {
                // PaperSize is in hundredths of an inch and is swapped in landscape; 850 by 1100
                // gives an 11 in width and an 8.5 in length.
                pagewidth = e.PageSettings.PaperSize.Height / 100.0;
                pagelength = e.PageSettings.PaperSize.Width / 100.0;
            }
            else
            {
                pagewidth = e.PageSettings.PaperSize.Width / 100.0;
                pagelength = e.PageSettings.PaperSize.Height / 100.0;
            }

            pagecount++;

            // Replaces whatever transform the Graphics arrived with by the base transform.
            RestoreBaseTransform();
        }

        public void SetPos(double x, double y)
        {
            xpos = x;
            ypos = y;
        }

        private void DisposeFont()
        {
            if (!_preventDisposeLastFont)
                font.Dispose();
            _preventDisposeLastFont = false;
        }

        /// <summary>
        /// fontheight comes from GetHeight(g) and is in inches, so SetFont needs g and has to
        /// follow BeginPage.
        /// </summary>
        public void SetFont(String fontname, int size)
        {
            DisposeFont();
            font = new Font(fontname, size);
            fontheight = font.GetHeight(g);
        }

        public void SetFont(String fontname, float size)
        {
            DisposeFont();
            font = new Font(fontname, size);
            fontheight = font.GetHeight(g);
        }

        public void SetFont(String fontname, int size, FontStyle style)
        {
            DisposeFont();
            font = new Font(fontname, size, style);
            fontheight = font.GetHeight(g);
        }

        public void SetFont(Font baseFont, FontStyle fontStyle)
        {
            DisposeFont();
            font = new Font(baseFont, fontStyle);
            fontheight = font.GetHeight(g);
        }

        /// <summary>
        /// Passing true keeps the next SetFont from disposing the font made here.
        /// </summary>
        public void SetFont(Font baseFont, FontStyle fontStyle, bool preventDisposeFont)
        {
            DisposeFont();
            _preventDisposeLastFont = preventDisposeFont;
            // libgdiplus draws a PrivateFontCollection font (the barcode font) as empty boxes; the
            // same family installed for fontconfig, created by its name, draws.
            font = OnLibgdiplus ? new Font(baseFont.FontFamily.Name, baseFont.Size, fontStyle, baseFont.Unit) : new Font(baseFont, fontStyle);
            fontheight = font.GetHeight(g);
        }

        public void BoldOn()
        {
            // Rebuilds the current font with only the given style, and the size is cut to an int:
            // 8.5 pt becomes 8, and bold italic becomes just bold. ItalicOff and BoldOff both
            // return to regular.
            this.SetFont(this.font.Name, (int)this.font.Size, FontStyle.Bold);
        }

        public void BoldOff()
        {
            this.SetFont(this.font.Name, (int)this.font.Size, FontStyle.Regular);
        }

        public void ItalicOn()
        {
            this.SetFont(this.font.Name, (int)this.font.Size, FontStyle.Italic);
        }

        public void ItalicOff()
        {
            this.SetFont(this.font.Name, (int)this.font.Size, FontStyle.Regular);
        }

        /// <summary>
        /// Measures the current font again instead of reading fontheight, so it is right even after
        /// a font change outside SetFont.
        /// </summary>
        public void Newline()
        {
            ypos += font.GetHeight(g) * spacing;
            xpos = 0;
        }

        /// <summary>
        /// A zero-sized layout rectangle draws without wrapping or clipping. Only xpos moves, so
        /// consecutive calls continue on the same line.
        /// </summary>
        public void PrintString(string s)
        {
            DrawText(s, Brushes.Black, new RectangleF((float)xpos, (float)ypos, 0, 0), null);
            xpos += MeasureString(s).Width;
        }

        /// <summary>
        /// A black box the size of the measured text goes down first, and the text is drawn in
        /// white over it.
        /// </summary>
        public void PrintInverseString(string s)
        {
            SizeF stringSize = MeasureString(s);
            g.FillRectangle(Brushes.Black, (float)xpos, (float)ypos, stringSize.Width, stringSize.Height);
            DrawText(s, Brushes.White, new RectangleF((float)xpos, (float)ypos, 0, 0), null);
            xpos += MeasureString(s).Width;
        }

        /// <summary>
        /// xpos still advances by the width of the text as one line, even when it wraps inside the
        /// rectangle.
        /// </summary>
        public void PrintStringWrapped(string s, RectangleF rectangle)
        {
            DrawText(s, Brushes.Black, rectangle, null);
            xpos += MeasureString(s).Width;
        }

        /// <summary>
        /// The position is divided by the factors so that, after scaling, the text lands at xpos
        /// and ypos; for example, xpos 2 with factor 2 draws at 1, which scales back to 2 in. xpos
        /// advances by the unscaled width.
        /// </summary>
        public void PrintStringScaled(string s, float xFactor, float yFactor)
        {
            g.ScaleTransform(xFactor,yFactor);
            DrawText(s, Brushes.Black, new RectangleF((float)xpos / xFactor, (float)ypos / yFactor, 0, 0), null);
            xpos += MeasureString(s).Width;
            RestoreBaseTransform();
        }

        /// <summary>
        /// Rotates about the current transform's origin, not about the cursor.
        /// </summary>
        public void PrintStringRotated(string s, float angle)
        {
            g.RotateTransform(angle);
            DrawText(s, Brushes.Black, new RectangleF((float)xpos, (float)ypos, 0, 0), null);
            xpos += MeasureString(s).Width;
            RestoreBaseTransform();
        }

        public void PrintStringInRectangleRotated(string s, bool isHeader, float angle)
        {
            g.RotateTransform(angle);
            PrintStringInRectangle(s, isHeader);
            RestoreBaseTransform();
        }

        public void PrintStringInBounds(string s, double x1, double y1, double width, double height)
        {
            RectangleF boundingRect = new RectangleF((float)x1, (float)y1, (float)width, (float)height);
            DrawText(s, Brushes.Black, boundingRect, null);
        }

        /// <summary>
        /// True when the Mono.Runtime type can be found, that is when running on Mono.
        /// </summary>
        private static readonly bool OnLibgdiplus = Type.GetType("Mono.Runtime") != null;

        /// <summary>
        /// libgdiplus (mono) ignores PageUnit in DrawString and MeasureString: it lays text out in
        /// device units with fonts sized at 96 per inch. BeginPage sets the scale that makes those
        /// units 1/96 in; .NET needs none and uses the PageUnit (inches here).
        /// </summary>
        private static readonly float TextUnitsPerInch = OnLibgdiplus ? 96f : 1f;
        /// <summary>
        /// Stays 1 unless BeginPage sets it on libgdiplus.
        /// </summary>
        private float _textScale = 1f;

        /// <summary>
        /// Draws the text in the layout rectangle (width and height 0: unbounded) at the rectangle's
        /// place: drawn at 0,0 after a translation there, which is right on both platforms.
        /// </summary>
        private void DrawText(string s, Brush brush, RectangleF rectangle, StringFormat format)
        {
            // Saving and restoring the state keeps a caller's temporary rotation or scaling in
            // place after the text is drawn. Translating first puts the position in inches, and
            // the scale that follows applies only to the text.
            GraphicsState state = g.Save();
            g.TranslateTransform(rectangle.X, rectangle.Y);
            g.ScaleTransform(_textScale, _textScale);
            // Width and height are multiplied into text units, so 0 stays 0, which means
            // unbounded.
            g.DrawString(s, font, brush, new RectangleF(0, 0, rectangle.Width * TextUnitsPerInch, rectangle.Height * TextUnitsPerInch), format);
            g.Restore(state);
        }

        private SizeF MeasureString(string s)
        {
            SizeF size = g.MeasureString(s, font);
            // Converts the measured size back to inches; on .NET the divisor is 1, so the size is
            // unchanged.
            return new SizeF(size.Width / TextUnitsPerInch, size.Height / TextUnitsPerInch);
        }

        private void RestoreBaseTransform()
        {
            //Restore original XForm
            g.ResetTransform();
            // Translation first and rotation second, so the rotation turns about the translated
            // origin.
            g.TranslateTransform(_gTranslateX, _gTranslateY);
            g.RotateTransform(_gRotateAngle);
        }

        public void FillGrayRectangle(double x1, double y1, double width, double height)
        {
            g.FillRectangle(System.Drawing.Brushes.LightGray, (float)x1, (float)y1, (float)width, (float)height);
        }

        /// <summary>
        /// The box spans the measured text width and one line height times spacing, with the text
        /// centered vertically in it.
        /// </summary>
        public void PrintStringInRectangle(string s, bool isHeader)
        {
            StringFormat stringFormat = new StringFormat();
            stringFormat.LineAlignment = StringAlignment.Center;
            stringFormat.FormatFlags = StringFormatFlags.FitBlackBox | StringFormatFlags.NoWrap | StringFormatFlags.NoClip;

            float height = font.GetHeight(g) * spacing;
            float stringwidth = MeasureString(s).Width;

            RectangleF stringrect = new System.Drawing.RectangleF((float)xpos, (float)ypos, stringwidth, height);

            if (isHeader)
            {
                // The gray fill is drawn before the border so the border stays whole; the text is
                // drawn last so it stays on top.
                g.FillRectangle(Brushes.LightGray, stringrect);
            }
            g.DrawRectangle(pen, (float)xpos, (float)ypos, stringwidth, height);
            DrawText(s, Brushes.Black, stringrect, stringFormat);
            xpos += MeasureString(s).Width;
            stringFormat.Dispose();
        }

        public void PrintStringRight(string s, double r)
        {
            // The string ends at r; with r 8 and a 1.2 in string, it starts at 6.8.
            xpos = r - MeasureString(s).Width;
            PrintString(s);
        }

        public void PrintStringAt(string s, double x, double y)
        {
            xpos = x;
            ypos = y;
            PrintString(s);
        }

        public void CenterPrint(string s)
        {
            // Uses pagewidth from BeginPage; a 3 in string on an 8.5 in page starts at 2.75.
            double width = MeasureString(s).Width / 2.0;
            xpos = (pagewidth / 2) - width;
            PrintString(s);
        }

        public void PrintRectangle(double x1, double y1, double width, double height)
        {
            g.DrawRectangle(pen, (float)x1, (float)y1, (float)width, (float)height);
        }

        public void HLineW(double width)
        {
            g.DrawLine(pen, (float)xpos, (float)ypos, (float)xpos + (float)width, (float)ypos);
        }

        public void VLineW(double height)
        {
            g.DrawLine(pen, (float)xpos, (float)ypos, (float)xpos, (float)ypos + (float)height);
        }

        public void PrintImage(string filename, double x1, double y1, double width, double height)
        {
            try
            {
                // Any failure silently leaves the area blank.
                using (Image i = Image.FromFile(filename)) // can throw FileNotFoundException
                    g.DrawImage(i, (float)x1, (float)y1, (float)width, (float)height);
            }
            catch { }
        }

        public void CenterPrintColumn(string s, double startxpos, double columnwidth)
        {
            // For a column at 3 in, 1 in wide, and a 0.5 in string, the margin is 0.25 and the
            // text starts at 3.25. A string wider than the column gets a negative margin and
            // starts left of it.
            double margin = (columnwidth - MeasureString(s).Width) / 2.0;
            xpos = startxpos + margin;
            PrintString(s);
        }

        public void PrintRectangleBold(double x1, double y1, double width, double height)
        {
            g.DrawRectangle(penBold, (float)x1, (float)y1, (float)width, (float)height);
        }

        public void PrintRectangleMedium(double x1, double y1, double width, double height)
        {
            g.DrawRectangle(penMedium, (float)x1, (float)y1, (float)width, (float)height);
        }

        public void PrintLine(double x1, double y1, double x2, double y2)
        {
            g.DrawLine(pen, (float)x1, (float)y1, (float)x2, (float)y2);
        }

        public void PrintLineBold(double x1, double y1, double x2, double y2)
        {
            g.DrawLine(penBold, (float)x1, (float)y1, (float)x2, (float)y2);
        }

        public void PrintLineMedium(double x1, double y1, double x2, double y2)
        {
            g.DrawLine(penMedium, (float)x1, (float)y1, (float)x2, (float)y2);
        }

        public static string GetDefaultPrinterName()
        {
            // A new PrintDocument's settings name the system default printer.
            System.Drawing.Printing.PrintDocument p = new System.Drawing.Printing.PrintDocument();
            return p.PrinterSettings.PrinterName;
        }
        public static void SetupPrinter()
        {
            // The dialog opens with the previous choice when there is one. Only OK stores the new
            // settings; Cancel keeps the old ones.
            PrintDialog pd = new PrintDialog();
            pd.UseEXDialog = true;
            if (printerSettings != null)
                pd.PrinterSettings = printerSettings;
            if (pd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                printerSettings = pd.PrinterSettings;
            pd.Dispose();
        }
    }
}
