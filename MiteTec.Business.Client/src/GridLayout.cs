using MiteTec.Business.Service.Contracts;
using MiteTec.Model;
using System.Collections.Generic;

namespace MiteTec.Business.Client
{
    // NOTE: This class is tightly coupled to UserAccess singleton & to IPathConnectWebService auto-generated proxy code.
    //       It is bad practice to use a singleton but I do not see a way to avoid it otherwise.
    //       Cut and paste coding is also not a good practice but I can't find a way to create .NET 4.0.3 proxy code that
    //       will work with the existing .NET 4.5.2 client.
    public class GridLayout
    {
        #region Public Methods
        /// <summary>
        /// Grid column layout for an account and a named grid.
        /// </summary>
        public List<GridLayoutItem> GetGridLayoutItems(string accountNo, string gridName)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetGridLayoutItems(accountNo, gridName);
        }
        #endregion
    }
}
