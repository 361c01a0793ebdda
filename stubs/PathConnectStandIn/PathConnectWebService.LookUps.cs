// Stand-in for the PathConnect web service and its SiteMinder sign-in page, which can't be had here.
// This file: the LookUps area's operations (doctors, client accounts, facilities, localities, payors,
// ICD codes), over the loaded data.
using System.Linq;
using MiteTec.Model;

namespace PathConnectStandIn
{
    public partial class PathConnectWebService
    {
        /// <summary>
        /// The user's client account with this number.
        /// </summary>
        public ClientAccount GetClientAccountByAccountNo(string accountNo)
        {
            RequireAccount(accountNo);
            lock (_data)
            {
                return _data.ClientAccounts.FirstOrDefault(c => c.AccountNo == accountNo);
            }
        }
    }
}
