/*
 * Looks up a patient's last order dates within one client account. Each query is forwarded to the
 * current user's web service proxy, with the account's number added. The account is fixed at
 * construction, and the results come back as nullable dates with no local caching or checking.
 */
namespace MiteTec.Business.Client
{
    using System;

    using MiteTec.Model;
    using MiteTec.Model.Reflex;

    public class Reflex : IReflexLookupProvider
    {
        #region Fields

        /// <summary>
        /// Supplies the AccountNo sent with every lookup; it is set once in the constructor and
        /// never replaced.
        /// </summary>
        private readonly ClientAccount _account;

        #endregion

        #region Constructors and Destructors

        public Reflex(ClientAccount account)
        {
            _account = account;
        }

        #endregion

        #region Public Methods and Operators

        public DateTime? GetLastOrderDate(string ssn, string orderedTestCode)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetLastOrderDate(_account.AccountNo, ssn, orderedTestCode);
        }

        public DateTime? GetLastOrderDateForResult(string ssn, string resultCode, string resultValue)
        {
            return
                UserAccess.CurrentUser.PathConnectWebServiceProxy.GetLastOrderDateForResult(_account.AccountNo, ssn, resultCode, resultValue);
        }

        public DateTime? GetLastOrderDateForOrderAndResult(string ssn, string orderedTestCode, string resultCode, string resultValue)
        {
            return
                UserAccess.CurrentUser.PathConnectWebServiceProxy.GetLastOrderDateForOrderAndResult(
                    _account.AccountNo,
                    ssn,
                    orderedTestCode,
                    resultCode,
                    resultValue);
        }

        #endregion
    }
}
