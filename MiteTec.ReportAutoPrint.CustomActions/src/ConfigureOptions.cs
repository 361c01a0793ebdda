/*
 * Builds a fixed-size dialog in code, with four labelled inputs and OK/Cancel buttons. The caller
 * shows it and, on DialogResult.OK, reads the typed values through the read-only properties, which
 * return the controls' current contents. The printer list is filled from the installed printers
 * before AddRow lays out the rows on a 28-pixel pitch.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace MiteTec.ReportAutoPrint.CustomActions
{
    // Asks for the service's credentials, printer and prints per hour; OK returns DialogResult.OK.
    public class ConfigureOptions : Form
    {
        private readonly TextBox _username = new TextBox();
        private readonly TextBox _password = new TextBox { UseSystemPasswordChar = true };
        private readonly ComboBox _printer = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        /// <summary>
        /// NumericUpDown keeps the value between 1 and 3600 and starts it at 1.
        /// </summary>
        private readonly NumericUpDown _printFrequency = new NumericUpDown { Minimum = 1, Maximum = 3600, Value = 1 };

        public string Username { get { return _username.Text; } }
        public string Password { get { return _password.Text; } }
        /// <summary>
        /// With a DropDownList combo, Text is the selected item, or empty when no printer is
        /// installed.
        /// </summary>
        public string PrinterName { get { return _printer.Text; } }
        /// <summary>
        /// With the default of zero DecimalPlaces the value is a whole number; it is converted from
        /// decimal.
        /// </summary>
        public float PrintFrequency { get { return (float)_printFrequency.Value; } }

        public ConfigureOptions()
        {
            Text = "Configure Options";
            ClientSize = new Size(320, 160);

            foreach (string printer in PrinterSettings.InstalledPrinters)
            {
                _printer.Items.Add(printer);
            }
            // Setting index 0 on an empty list would throw ArgumentOutOfRangeException, hence the
            // check.
            if (_printer.Items.Count > 0)
            {
                _printer.SelectedIndex = 0;
            }

            AddRow(0, "User name", _username);
            AddRow(1, "Password", _password);
            AddRow(2, "Printer", _printer);
            AddRow(3, "Prints per hour", _printFrequency);

            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(150, 125) };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(235, 125) };
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            // Enter and Esc press these buttons, and under ShowDialog their DialogResult closes
            // the form.
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        private void AddRow(int row, string label, Control control)
        {
            // Each label sits 3 pixels below its control so the text lines up; row 2, for example,
            // puts the label at y 69 and the control at y 66.
            Controls.Add(new Label { Text = label, Location = new Point(10, 13 + row * 28), AutoSize = true });
            control.SetBounds(120, 10 + row * 28, 190, 20);
            Controls.Add(control);
        }
    }
}
