/*
 * Shows the licence text, read from an embedded resource, in a read-only box above Accept and
 * Decline buttons. Both buttons close the form, and only Accept sets LicenseAccepted first, so
 * closing by the title bar leaves it false.
 */
using System.IO;
using System.Windows.Forms;

namespace MiteTec.ReportAutoPrint.CustomActions
{
    // Shows the licence text; LicenseAccepted is true only after Accept is clicked.
    public class LicenseAcceptance : Form
    {
        public bool LicenseAccepted { get; private set; }

        public LicenseAcceptance()
        {
            Text = "License Agreement";
            Width = 500;
            Height = 400;

            var licenseText = new RichTextBox { ReadOnly = true, Dock = DockStyle.Fill };
            // The resource must be named exactly License.txt; otherwise GetManifestResourceStream
            // returns null and the StreamReader constructor throws ArgumentNullException.
            using (var reader = new StreamReader(GetType().Assembly.GetManifestResourceStream("License.txt")))
            {
                licenseText.Text = reader.ReadToEnd();
            }

            var acceptButton = new Button { Text = "Accept", Dock = DockStyle.Bottom };
            acceptButton.Click += (sender, e) => { LicenseAccepted = true; Close(); };
            var declineButton = new Button { Text = "Decline", Dock = DockStyle.Bottom };
            declineButton.Click += (sender, e) => Close();

            Controls.Add(licenseText);
            Controls.Add(acceptButton);
            Controls.Add(declineButton);
        }
    }
}
