/*
 * Exercises the installer's custom actions in a throwaway folder under the temp path. A silent
 * install's parameters replace the placeholders in the service's config. A non-numeric frequency
 * makes Install throw. Uninstall deletes the files whose names contain "trace", but only in the
 * install folder itself. Raise calls the protected after-install and after-uninstall handlers
 * directly.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using MiteTec.ReportAutoPrint.CustomActions;
using Xunit;

namespace MiteTec.Tests
{
    public class CustomInstallTests : IDisposable
    {
        private const string ConfigName = "PathConnect Report Auto Print.exe.config";
        // A GUID folder name cannot hold "trace" (hex digits only), so only the file names match.
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            // Deletes the folder recursively, including the subfolder and any files a test leaves
            // behind.
            Directory.Delete(_folder, true);
        }

        // As examples/InstallerHost does it: mono's Installer base raises no events, so the
        // protected handler is called through a delegate bound by name.
        private static void Raise(Installer installer, string method)
        {
            ((Action<IDictionary>)Delegate.CreateDelegate(typeof(Action<IDictionary>), installer, method))(new Hashtable());
        }

        private CustomInstall SilentInstaller(string freq)
        {
            // Passes these parameters as a silent install would supply them. The frequency stays a
            // string so that a test can pass a non-number.
            var installer = new CustomInstall { Context = new InstallContext() };
            installer.Context.Parameters["INSTALLDIR"] = _folder;
            installer.Context.Parameters["USR"] = "jsmith";
            installer.Context.Parameters["PWD"] = "Secr3t";
            installer.Context.Parameters["PRINTER"] = "PDF";
            installer.Context.Parameters["FREQ"] = freq;
            return installer;
        }

        [Fact]
        public void SilentInstallRewritesTheConfig()
        {
            var config = Path.Combine(_folder, ConfigName);
            // Each placeholder appears once in bare markup, so the expected text shows exactly
            // which parameter fills which placeholder.
            File.WriteAllText(config, "<u>[USERNAME]</u><p>[PASSWORD]</p><n>[PRINTERNAME]</n><f>[PRINTFREQUENCY]</f>");
            var installer = SilentInstaller("4");

            installer.Install(new Hashtable());
            Raise(installer, "OnAfterInstall");

            Assert.Equal("<u>jsmith</u><p>Secr3t</p><n>PDF</n><f>4</f>", File.ReadAllText(config));
        }

        [Fact]
        public void NonNumericFrequencyAbortsTheInstall()
        {
            // The bad frequency already fails inside Install.
            Assert.Throws<FormatException>(() => SilentInstaller("four").Install(new Hashtable()));
        }

        [Fact]
        public void UninstallRemovesTraceFilesInTheFolderOnly()
        {
            Directory.CreateDirectory(Path.Combine(_folder, "sub"));
            foreach (var name in new[] { "service.trace", "old-trace.log", "notes.txt", ConfigName, Path.Combine("sub", "inner.trace") })
            {
                File.WriteAllText(Path.Combine(_folder, name), "x");
            }

            Raise(SilentInstaller("4"), "OnAfterUninstall");

            // "old-trace.log" is deleted too, so the match is on "trace" anywhere in the name.
            // "inner.trace" survives because subfolders are not searched.
            Assert.False(File.Exists(Path.Combine(_folder, "service.trace")));
            Assert.False(File.Exists(Path.Combine(_folder, "old-trace.log")));
            Assert.True(File.Exists(Path.Combine(_folder, "notes.txt")));
            Assert.True(File.Exists(Path.Combine(_folder, ConfigName)));
            Assert.True(File.Exists(Path.Combine(_folder, "sub", "inner.trace")));
        }
    }
}
