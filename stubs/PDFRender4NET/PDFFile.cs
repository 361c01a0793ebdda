// Stand-in for the commercial O2S PDFRender4NET library, which can't be had here: only the members
// that the business client calls. It does not render: Print hands the PDF to CUPS with `lp`.
// The serial number is kept but not checked.
using System;
using System.Diagnostics;
using System.IO;
using O2S.Components.PDFRender4NET.Printing;

namespace O2S.Components.PDFRender4NET
{
    public class PDFFile : IDisposable
    {
        private readonly byte[] _pdf;

        private PDFFile(byte[] pdf)
        {
            _pdf = pdf;
        }

        public string SerialNumber { get; set; }

        public static PDFFile Open(Stream stream)
        {
            var memory = new MemoryStream();
            stream.CopyTo(memory);
            return new PDFFile(memory.ToArray());
        }

        public static PDFFile Open(string fileName)
        {
            return new PDFFile(File.ReadAllBytes(fileName));
        }

        /// <summary>
        /// Sends the document to the printer of the settings; both scaling modes fit the page.
        /// </summary>
        public void Print(PDFPrintSettings settings)
        {
            var path = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(path, _pdf);
                var arguments = string.Format("-d \"{0}\" -o fit-to-page", settings.PrinterSettings.PrinterName);
                if (!string.IsNullOrEmpty(settings.DocumentName))
                {
                    arguments += string.Format(" -t \"{0}\"", settings.DocumentName);
                }
                var info = new ProcessStartInfo("lp", arguments + " \"" + path + "\"")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };
                using (var process = Process.Start(info))
                {
                    var error = process.StandardError.ReadToEnd();
                    process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    if (process.ExitCode != 0)
                    {
                        throw new IOException("lp failed: " + error.Trim());
                    }
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        public void Dispose()
        {
        }
    }
}
