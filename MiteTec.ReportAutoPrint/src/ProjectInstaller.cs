/*
 * Installer found by install tools through RunInstaller(true); its designer part registers the
 * service to start automatically under LocalSystem.
 */
using System.ComponentModel;
using System.Configuration.Install;

namespace MiteTec.ReportAutoPrint
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();
        }
    }
}
