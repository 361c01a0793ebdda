using NLog;
using MiteTec.Business.Service.Contracts;
using System;

namespace MiteTec.Business.Client
{
    // NOTE: This class is tightly coupled to UserAccess singleton & to IPathConnectWebService auto-generated proxy code.
    //       It is bad practice to use a singleton but I do not see a way to avoid it otherwise.
    //       Cut and paste coding is also not a good practice but I can't find a way to create .NET 4.0.3 proxy code that
    //       will work with the existing .NET 4.5.2 client.
    public class ClientServices
    {

        #region Private Data Members
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        #endregion

        #region Public Methods
        /// <summary>
        /// Submits a client service event and logs the event code the service returns.
        /// </summary>
        public string InsertClientServices(string eventType, DateTime eventDate, string eventTitle, string requestor, string requestorPhone, string accountNo, string patientName, string accessionNo,
                                             string accountName, string ssn, string doctorCode, string doctorName, string phlebotomists, string comment, string pscCode, string messageBody)
        {
            string eventCode = UserAccess.CurrentUser.PathConnectWebServiceProxy.InsertClientService(eventType, eventDate, eventTitle,
                requestor, requestorPhone, accountNo, patientName, accessionNo,
                accountName, ssn, doctorCode, doctorName, phlebotomists, comment, pscCode, messageBody);

            // The code is logged as returned, even when it is null or empty.
            _logger.Info(string.Format("Submitted Client Service event {0}", eventCode));

            return eventCode;
        }

        /// <summary>
        /// The meaning of the returned count is set by the service.
        /// </summary>
        public int CheckClientServiceByCourierAccount(string accountNo, string psc)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.CheckClientServiceByCourierAccount(accountNo, psc);
        }
        #endregion
    }
}
