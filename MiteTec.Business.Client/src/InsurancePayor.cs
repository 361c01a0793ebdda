using MiteTec.Business.Service.Contracts;
using MiteTec.Model;
using System.Collections.Generic;
namespace MiteTec.Business.Client
{
    // NOTE: This class is tightly coupled to UserAccess singleton & to IPathConnectWebService auto-generated proxy code.
    //       It is bad practice to use a singleton but I do not see a way to avoid it otherwise.
    //       Cut and paste coding is also not a good practice but I can't find a way to create .NET 4.0.3 proxy code that
    //       will work with the existing .NET 4.5.2 client.
    public class InsurancePayors
    {

        #region Public Methods
        /// <summary>
        /// Payor lookups, either global or scoped to a client account.
        /// </summary>
        public MiteTec.Model.InsurancePayor GetInsurancePayorByMiteTecCode(string miteTecCode)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetInsurancePayorByMiteTecCode(miteTecCode);
        }

        public List<MiteTec.Model.InsurancePayor> GetInsurancePayorBySearch(string miteTecCode, string name, string address1, string address2, string city, string state, string zipCode)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetInsurancePayorBySearch(miteTecCode, name, address1, address2, city, state, zipCode);
        }

        /// <summary>
        /// account must not be null, because only its AccountNo is sent.
        /// </summary>
        public MiteTec.Model.InsurancePayor GetClientInsurancePayorByMiteTecCode(MiteTec.Model.ClientAccount account, string miteTecCode)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetClientInsurancePayorByMiteTecCode(account.AccountNo, miteTecCode);
        }

        public MiteTec.Model.InsurancePayor GetClientInsurancePayorByClientCode(MiteTec.Model.ClientAccount account, string clientInsuranceCode)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetClientInsurancePayorByClientCode(account.AccountNo, clientInsuranceCode);
        }

        /// <summary>
        /// Search scoped to the client's payors; the search fields are passed as given.
        /// </summary>
        public List<MiteTec.Model.InsurancePayor> GetClientInsurancePayorBySearch(MiteTec.Model.ClientAccount account, string miteTecCode, string name, string address1, string address2, string city, string state, string zipCode)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetClientInsurancePayorBySearch(account.AccountNo, miteTecCode, name, address1, address2, city, state, zipCode);
        }
        #endregion
    }
}
