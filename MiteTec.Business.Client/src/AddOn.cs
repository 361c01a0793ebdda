using System;
using System.Collections.Generic;
using MiteTec.Business.Service.Contracts;
using MiteTec.Model;

namespace MiteTec.Business.Client
{
    /// <summary>
    /// Search is delegated to the web service through the current user's proxy, so filtering by
    /// account, status and dates happens on the server side.
    /// </summary>
    public class AddOns
    {
        /// <summary>
        /// Return add on details based on the passed in parameters
        /// </summary>
        /// <param name="accountNo">Account to search for</param>
        /// <param name="status">Add on status</param>
        /// <param name="startDate">Start date to search for</param>
        /// <param name="endDate">End date to search for</param>
        public List<MiteTec.Model.AddOn> SearchAddOn(string accountNo, string status, DateTime? startDate, DateTime? endDate)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.SearchAddOn(accountNo, status, startDate, endDate);
        }
    }
}
