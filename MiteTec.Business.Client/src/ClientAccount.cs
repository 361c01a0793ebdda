using System.Collections.Generic;
using System.Linq;
using MiteTec.Business.Service.Contracts;
using MiteTec.Model;

namespace MiteTec.Business.Client
{
    // NOTE: This class is tightly coupled to UserAccess singleton & to IPathConnectWebService auto-generated proxy code.
    //       It is bad practice to use a singleton but I do not see a way to avoid it otherwise.
    //       Cut and paste coding is also not a good practice but I can't find a way to create .NET 4.0.3 proxy code that
    //       will work with the existing .NET 4.5.2 client.
    public class ClientAccounts
    {

        #region Public Methods
        /// <summary>
        /// Multisite accounts are hidden, so a match on a multisite account comes back as null.
        /// pscCode is not used.
        /// </summary>
        public MiteTec.Model.ClientAccount GetClientAccountByAccountNo(string pscCode, string accountNo)
        {
            MiteTec.Model.ClientAccount account = UserAccess.CurrentUser.PathConnectWebServiceProxy.GetClientAccountByAccountNo(accountNo);
            if (account != null && account.IsMultisite)
                account = null;
            return account;
        }

        /// <summary>
        /// Multisite accounts are filtered out of the result. pscCode is not used.
        /// </summary>
        public List<MiteTec.Model.ClientAccount> GetClientAccountsByName(string pscCode, string accountName)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetClientAccountsByName(accountName).
                Where(a => !(a.IsMultisite)).ToList();
        }

        /// <summary>
        /// The result is returned unfiltered, so multisite accounts can appear here, unlike the
        /// other two lookups.
        /// </summary>
        public MiteTec.Model.ClientAccount GetClientAccountByListenerIdAndServicingFacilityCandidates(string listenerId, List<string> servicingFacilityCandidates)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetClientAccountByListenerIdAndServicingFacilityCandidates(listenerId, servicingFacilityCandidates);
        }
        #endregion
    }
}
