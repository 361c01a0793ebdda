/*
 * Creates the ServiceVerification model with the trace file path and runs its ShowMessage from the
 * Shown event, after which the form closes itself. Authenticated then reads the model's answer.
 */
using System.Windows.Forms;

namespace MiteTec.ReportAutoPrint.CustomActions
{
    // Runs the ServiceVerification model once it is shown, keeps its answer and closes.
    public class ServiceVerificationForm : Form
    {
        private readonly ServiceVerification _verification;

        public bool Authenticated { get { return _verification.Authenticated; } }

        public ServiceVerificationForm(string traceFilePath)
        {
            _verification = new ServiceVerification(traceFilePath);
            Text = "Service Verification";
            Controls.Add(new Label { Text = "Verifying the service...", Dock = DockStyle.Fill });
            Shown += (sender, e) => { _verification.ShowMessage(); Close(); };
        }
    }
}
