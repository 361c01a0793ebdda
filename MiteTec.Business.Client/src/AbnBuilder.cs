using System;

namespace MiteTec.Business.Client
{
    /// <summary>
    /// Thin client wrapper; the document is built by the web service and this class only forwards
    /// the request for the current user.
    /// </summary>
    public class AbnBuilder
    {
        /// <summary>
        /// Gets a byte array of an ABN. 
        /// </summary>
        /// <param name="abn">ABN structure</param>
        /// <returns>Byte array of the doc.</returns>
        public byte[] GetAbnDocument(PathSys.AbnBuilder.Model.Abn abn)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetAbnDocument(abn);
        }
    }
}
