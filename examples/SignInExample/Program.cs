/*
 * Drives UserAccess through one sign-in from the command line and prints the resulting state. It
 * returns 0 on success, 1 on any failure or exception and 2 on bad usage, and the finally block
 * disposes CurrentUser on every path.
 */
using System;
using System.Linq;
using MiteTec.Business.Client;
using MiteTec.Model;

namespace SignInExample
{
    // Signs in through the business client (004) the way the Report Auto Print service does:
    // SiteMinder form login, the current user, the user's locations, then one location made current.
    // The service addresses come from SignInExample.exe.config (004's settings).
    // Usage: SignInExample user password [location: account number or PSC code; default the first]
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("Usage: SignInExample user password [accountNo|pscCode]");
                return 2;
            }
            try
            {
                // Must be set before AuthenticateUser, which calls GetSessionToken on it; left
                // null, that call throws NullReferenceException.
                UserAccess.SiteMinderAuthenticationHelper = new SilentSiteMinderAuthenticationHelper(args[0], args[1]);
                if (!UserAccess.CurrentUser.AuthenticateUser())
                {
                    Console.WriteLine("Could not sign in as {0}.", args[0]);
                    return 1;
                }
                var user = UserAccess.CurrentUser;
                Console.WriteLine("Signed in: {0} ({1}), role {2}", user.UserInfo.UserName, user.UserInfo.Name, user.UserInfo.Role);

                var locations = user.GetUserLocations();
                Console.WriteLine("Locations: {0}", locations.Count);
                foreach (var location in locations)
                {
                    Console.WriteLine("  {0} {1} {2} ({3})", location is Psc ? "PSC   " : "Client", Code(location), location.Name, location.Permission);
                }
                // Checked after printing so an empty list is still reported as "Locations: 0";
                // locations[0] below would otherwise throw.
                if (locations.Count == 0)
                {
                    return 1;
                }

                // Without a third argument the first location is taken, which is a client account
                // whenever the user has one, since GetUserLocations lists clients before PSCs. A
                // code is compared against account numbers and PSC codes alike, so on a clash the
                // first match wins.
                var chosen = args.Length > 2 ? locations.FirstOrDefault(l => Code(l) == args[2]) : locations[0];
                if (chosen == null)
                {
                    Console.WriteLine("The user has no location {0}.", args[2]);
                    return 1;
                }
                user.SetCurrentLocation(chosen);
                Console.WriteLine("Current location: {0} {1}; in PSC mode: {2}", Code(chosen), chosen.Name, user.InPscMode);
                // SetCurrentLocation sets only one of CurrentClient and CurrentPsc, so for a fresh
                // user the other stays null and prints (none).
                Console.WriteLine("Current client: {0}", user.CurrentClient == null ? "(none)" : user.CurrentClient.AccountNo + " " + user.CurrentClient.Name);
                Console.WriteLine("Current PSC: {0}", user.CurrentPsc == null ? "(none)" : user.CurrentPsc.PscCode + " " + user.CurrentPsc.Name);
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0}: {1}", ex.GetType().Name, ex.Message);
                return 1;
            }
            finally
            {
                // If no current user exists at this point, the getter first creates one only for
                // it to be disposed.
                UserAccess.CurrentUser.Dispose();
            }
        }

        private static string Code(Location location)
        {
            var psc = location as Psc;
            // Any location that is not a Psc is cast to ClientAccount, so another Location subtype
            // would throw InvalidCastException, as SetCurrentLocation's cast would.
            return psc != null ? psc.PscCode : ((ClientAccount)location).AccountNo;
        }
    }
}
