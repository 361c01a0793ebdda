namespace MiteTec.ReportAutoPrint
{
    partial class ProjectInstaller
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller;
        private System.ServiceProcess.ServiceInstaller serviceInstaller;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            serviceProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
            serviceInstaller = new System.ServiceProcess.ServiceInstaller();

            //
            // serviceProcessInstaller
            //
            serviceProcessInstaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            serviceProcessInstaller.Password = null;
            serviceProcessInstaller.Username = null;

            //
            // serviceInstaller
            //
            serviceInstaller.Description = "This service is provided by MiteTec to allow clients to auto print PathConnect reports.  Please contact your MiteTec account manager for information on obtaining credentials.";
            serviceInstaller.DisplayName = "PathConnect Report Auto Print";
            serviceInstaller.ServiceName = "PathConnect Report Auto Print";
            serviceInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;

            //
            // ProjectInstaller
            //
            Installers.AddRange(new System.Configuration.Install.Installer[] {
                    serviceProcessInstaller,
                    serviceInstaller});
        }

        #endregion
    }
}
