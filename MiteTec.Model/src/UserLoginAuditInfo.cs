/*
 * Plain holder for the details recorded about one login: machine, user, account, remote IP, client
 * version, environment, .NET versions, and web service name and version.
 */
namespace MiteTec.Model
{
    public class UserLoginAuditInfo
    {
        public string ComputerName { get; set; }
        public string UserName { get; set; }
        public string ClientVersion { get; set; }
        public string RemoteIPAddress { get; set; }
        public string AccountNo { get; set; }
        public string ClientEnvironment { get; set; }
        public string ClientDotNetVersions { get; set; }
        public string WebServiceName { get; set; }
        public string WebServiceVersion { get; set; }
    }
}
