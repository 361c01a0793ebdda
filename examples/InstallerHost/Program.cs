using System;
using System.Collections;
using System.Configuration.Install;
using System.Linq;
using MiteTec.ReportAutoPrint.CustomActions;

namespace InstallerHost
{
    // Plays Windows Installer's part for CustomInstall under mono, whose Installer base class
    // raises no events and whose installutil passes no parameters.
    // Usage: InstallerHost install|commit|uninstall /INSTALLDIR=dir [/USR=u /PWD=p /PRINTER=name /FREQ=n]
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            // mono's InstallContext(null, args) keeps the '/' in the key and lower-cases the values
            // ("/usr" = "u", folder and password lower-cased), so the "/KEY=value" pairs are read here.
            var installer = new CustomInstall { Context = new InstallContext() };
            foreach (var arg in args.Skip(1))
            {
                var pair = arg.TrimStart('/').Split(new[] { '=' }, 2);
                installer.Context.Parameters[pair[0]] = pair.Length > 1 ? pair[1] : "true";
            }
            var state = new Hashtable();
            try
            {
                switch (args.Length > 0 ? args[0] : "")
                {
                    case "install":
                        // A declined licence or cancelled options throw an InstallException: nothing is written.
                        installer.Install(state);
                        Raise(installer, "OnAfterInstall", state);
                        Console.WriteLine("Installed: service configuration written in {0}.", installer.Context.Parameters["INSTALLDIR"]);
                        break;
                    case "commit":
                        Raise(installer, "OnCommitted", state);
                        Console.WriteLine("Committed: service started.");
                        break;
                    case "uninstall":
                        installer.Uninstall(state);
                        Raise(installer, "OnAfterUninstall", state);
                        Console.WriteLine("Uninstalled: trace files removed from {0}.", installer.Context.Parameters["INSTALLDIR"]);
                        break;
                    default:
                        Console.Error.WriteLine("Usage: InstallerHost install|commit|uninstall /INSTALLDIR=dir [/USR=u /PWD=p /PRINTER=name /FREQ=n]");
                        return 2;
                }
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("{0}: {1}", ex.GetType().Name, ex.Message);
                return 1;
            }
        }

        // The installer events are protected; a delegate bound by name calls the override.
        private static void Raise(Installer installer, string method, IDictionary state)
        {
            ((Action<IDictionary>)Delegate.CreateDelegate(typeof(Action<IDictionary>), installer, method))(state);
        }
    }
}
