/*
 * Wraps the charge operations of the web service proxy held by UserAccess.CurrentUser, passing
 * account number and billing type straight through and returning the service's results unchanged.
 * Each call reads CurrentUser when it runs, so a user with a proxy must be set first.
 */
using System;
using System.Collections.Generic;
using MiteTec.Business.Service.Contracts;
using MiteTec.Model;
using MiteTec.Model.Enumerations;

namespace MiteTec.Business.Client
{
    public class ChargesReport
    {
        #region Public Methods
        public List<ChargesReportItem> GetNewChargesByAccount(string accountNo, BillingType billMethod, bool useTestName)
        {          
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetNewChargesByAccount(accountNo, billMethod );
        }

        /// <summary>
        /// The date range and byProcedureDate flag are forwarded as given, with no check that
        /// fromDate precedes toDate.
        /// </summary>
        public List<ChargesReportItem> GetChargesByAccountByDate(string accountNo, BillingType billMethod, DateTime fromDate, DateTime toDate, bool byProcedureDate, bool useTestName)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetChargesByAccountByDate(accountNo, billMethod, fromDate, toDate, byProcedureDate);
        }

        public void AcceptCharges(string accountNo, BillingType billMethod)
        {
            UserAccess.CurrentUser.PathConnectWebServiceProxy.AcceptCharges(accountNo, billMethod);
        }
        #endregion
    }
}
