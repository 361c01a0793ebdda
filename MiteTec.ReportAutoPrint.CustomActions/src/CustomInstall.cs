using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.ComponentModel;
using System.ServiceProcess;
using System.Windows.Forms;

namespace MiteTec.ReportAutoPrint.CustomActions
{
    /// <summary>
    /// RunInstaller(true) lets the install tooling discover and run this installer.
    /// </summary>
    [RunInstaller(true)]
    public class CustomInstall : Installer
    {
        private string _username;
        private string _password;
        private string _printerName;
        private float _printFrequency;
        private string _appfolder;

        private const string ServiceName = "PathConnect Report Auto Print";

        // Runs at install time for the service.
        public override void Install(IDictionary stateSaver)
        {
            // Get the properties that the user specified in the Options dialog.
            _appfolder = Context.Parameters["INSTALLDIR"];

            // If the custom configuration options were specified then bypass this dialog.
            if (!string.IsNullOrEmpty(Context.Parameters["USR"]) &&
                !string.IsNullOrEmpty(Context.Parameters["PWD"]) &&
                !string.IsNullOrEmpty(Context.Parameters["PRINTER"]) &&
                !string.IsNullOrEmpty(Context.Parameters["FREQ"])
                )
            {
                _username = Context.Parameters["USR"];
                _password = Context.Parameters["PWD"];
                _printerName = Context.Parameters["PRINTER"];
                // float.Parse uses the current culture and throws on a non-numeric FREQ, which
                // aborts the install.
                _printFrequency = float.Parse(Context.Parameters["FREQ"]);

                // Execute the installation.
                base.Install(stateSaver);
            }
            else
            {
                LicenseAcceptance licenseAcceptenceForm = new LicenseAcceptance();
                licenseAcceptenceForm.ShowDialog();
                if (licenseAcceptenceForm.LicenseAccepted)
                {
                    licenseAcceptenceForm.Dispose();
                    // Perform customizations via a config form.
                    ConfigureOptions configOptionsForm = new ConfigureOptions();
                    if (configOptionsForm.ShowDialog() == DialogResult.OK)
                    {
                        _username = configOptionsForm.Username;
                        _password = configOptionsForm.Password;
                        _printerName = configOptionsForm.PrinterName;
                        _printFrequency = configOptionsForm.PrintFrequency;

                        configOptionsForm.Dispose();

                        // Execute the installation.
                        base.Install(stateSaver);
                    }
                    else
                    {
                        configOptionsForm.Dispose();
                        // On cancel, base.Install is never called, so nothing is installed and the
                        // install is aborted (Windows Installer then rolls it back).
                        throw new InstallException("The service options were cancelled.");
                    }
                }
                else
                {
                    licenseAcceptenceForm.Dispose();
                    // Declining the license aborts the install the same way a cancelled options
                    // form does.
                    throw new InstallException("The license was declined.");
                }
            }
        }

        // Runs when the application is being installed.
        protected override void OnAfterInstall(IDictionary savedState)
        {
            base.OnAfterInstall(savedState);

            // The config file is found by the service name, so the service executable must be
            // named after it, e.g. "PathConnect Report Auto Print.exe.config" inside INSTALLDIR.
            var appConfigFile = Path.Combine(_appfolder, string.Format("{0}.exe.config", ServiceName));
            string content;

            try
            {
                using (var fileStream = new FileStream(appConfigFile, FileMode.Open))
                {
                    using (var streamReader = new StreamReader(fileStream))
                    {
                        content = streamReader.ReadToEnd();
                    }
                }
            }
            catch
            {
                // Any read failure, including a missing INSTALLDIR, is reported with the path it
                // tried.
                throw new InstallException(string.Format("Unable to access the service configuration file at: {0}.", appConfigFile));
            }

            // Replace the necessary configuration values in the config XML.
            content = content.Replace("[USERNAME]", _username);
            content = content.Replace("[PASSWORD]", _password);
            content = content.Replace("[PRINTERNAME]", _printerName);
            // The number is formatted with the current culture, so 2.5 may be written as "2,5" on
            // some systems.
            content = content.Replace("[PRINTFREQUENCY]", _printFrequency.ToString());

            // Write the updated configuration file back to disk.
            try
            {
                // Truncate needs the file to exist and empties it before the new content is
                // written.
                using (var fileStream = new FileStream(appConfigFile, FileMode.Truncate))
                {
                    using (var streamWriter = new StreamWriter(fileStream))
                    {
                        streamWriter.Write(content);
                    }
                }
            }
            catch
            {
                throw new InstallException(string.Format("Unable to write the service configuration file: {0}", appConfigFile));
            }
        }

        // Runs after the service has been successfully installed.
        protected override void OnCommitted(IDictionary savedState)
        {
            base.OnCommitted(savedState);

            ServiceController sc = null;
            try
            {
                // Start the service so we can test that it is configured properly.
                sc = new ServiceController(ServiceName);
                sc.Start();

                // Only show the ServiceVerification dialog if the UI was used to specify configuration options.
                if (string.IsNullOrEmpty(Context.Parameters["USR"]) ||
                    string.IsNullOrEmpty(Context.Parameters["PWD"]) ||
                    string.IsNullOrEmpty(Context.Parameters["PRINTER"]) ||
                    string.IsNullOrEmpty(Context.Parameters["FREQ"])
                    )
                {
                    // The service writes its trace next to its executable, e.g. "PathConnect
                    // Report Auto Print.trace".
                    var traceFilePath = Path.Combine(Context.Parameters["INSTALLDIR"], string.Format("{0}.trace", ServiceName));
                    var verificationDialog = new ServiceVerificationForm(traceFilePath);
                    verificationDialog.ShowDialog();
                    // The service keeps running only if verification saw a successful login.
                    if (!verificationDialog.Authenticated)
                    {
                        // Failed to connect, so shut the service down.
                        sc.Stop();
                    }
                    verificationDialog.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Only the message of the original exception is kept in the InstallException.
                throw new InstallException(string.Format("Error installing the service: {0}", ex.Message));
            }
            finally
            {
                // sc stays null if the ServiceController constructor threw.
                if (sc != null)
                {
                    sc.Dispose();
                }
            }
        }

        // Runs after the application has been removed from disk.
        protected override void OnAfterUninstall(IDictionary savedState)
        {
            // Clean up trace files from the installation folder.
            _appfolder = Context.Parameters["INSTALLDIR"];
            // Contains is tested against the file name, so any file in the folder whose name
            // includes "trace" anywhere is deleted, not just *.trace files.
            RemoveFiles(_appfolder, "trace");

            base.OnAfterUninstall(savedState);
        }

        private static void RemoveFiles(string appFolder, string match)
        {
            try
            {
                // Only files directly in the folder are scanned; subfolders are left alone.
                foreach (var file in Directory.GetFiles(appFolder))
                {
                    if (Path.GetFileName(file).Contains(match))
                    {
                        File.Delete(file);
                    }
                }
            }
            catch
            {
                // Best effort deleting; doesn't really matter much if we leave files on disk during uninstall.
            }
        }
    }

    // *************************************************************************
    // Model for service verification.
    // *************************************************************************
    public class ServiceVerification
    {
        private readonly string _traceFileName;
        private bool _authenticated;

        /// <summary>
        /// Reads the service's trace file once to decide whether the service logged in;
        /// Authenticated stays false until ShowMessage finds success.
        /// </summary>
        public ServiceVerification(string traceFileName)
        {
            _traceFileName = traceFileName;
            _authenticated = false;
        }

        public bool Authenticated { get { return _authenticated; } }

        public void ShowMessage()
        {
            try
            {
                string content;
                using (var fileStream = new FileStream(_traceFileName, FileMode.Open))
                {
                    using (var streamReader = new StreamReader(fileStream))
                    {
                        content = streamReader.ReadToEnd();
                    }
                }

                // Authentication counts only if the trace text holds this exact, case-sensitive
                // phrase.
                _authenticated = content.Contains("Authentication successful");
            }
            catch
            {
                // On exception the credentials are invalid and/or the PathConnect web service cannot be reached
                //  so just return with _authenticated in its default state.
                return;
            }
            finally
            {
                // Exactly one message box is shown on every path through ShowMessage.
                if (_authenticated)
                {
                    MessageBox.Show("The service is successfully communicating with the PathConnect web service!", "Authentication Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show("The service was installed correctly but was not able to authenticate to the PathConnect web service; the service will now be stopped.  The credentials entered may not be valid; please contact your MiteTec account manager for assistance.", "Authentication Failure", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                }
            }
        }
    }
}
