/*
 * Passes accession and client-account calls straight to the web service proxy of
 * UserAccess.CurrentUser; it keeps no state of its own, so a current user must be set before any
 * call.
 */
using System.Collections.Generic;
using MiteTec.Model;

namespace MiteTec.Business.Client
{
    public class PrintService
    {
        public List<Accession> GetAccessions(int processCount)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetAccessions(processCount);
        }

        public void UpdateStatus(string accessionNo)
        {
            UserAccess.CurrentUser.PathConnectWebServiceProxy.UpdateStatus(accessionNo);
        }

        public ClientAccount GetClientAccountByAccountNo(string accountNo)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetClientAccountByAccountNo(accountNo);
        }
    }


}
