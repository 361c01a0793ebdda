using MiteTec.Business.Service.Contracts;
using MiteTec.Model;
using System.Collections.Generic;
using System.Linq;
namespace MiteTec.Business.Client
{
    // NOTE: This class is tightly coupled to UserAccess singleton & to IPathConnectWebService auto-generated proxy code.
    //       It is bad practice to use a singleton but I do not see a way to avoid it otherwise.
    //       Cut and paste coding is also not a good practice but I can't find a way to create .NET 4.0.3 proxy code that
    //       will work with the existing .NET 4.5.2 client.
    public class ComplianceCheck
    {

        #region Public Methods
        /// <summary>
        /// overrideModifiers defaults to false, so callers that leave it out keep the default
        /// modifier handling.
        /// </summary>
        public List<ComplianceProblemInfo> ValidateClinicalTestsForRequisition(Requisition requisition, bool overrideModifiers = false)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.ValidateClinicalTestsForRequisition(requisition, overrideModifiers);
        }

        /// <summary>
        /// Copies the lists with ToList because the proxy takes List arguments; null tests or
        /// icdCodes throw before any call is made.
        /// </summary>
        public List<ComplianceProblemInfo> ValidateClinicalTests(IList<Test> tests, IList<MiteTec.Model.IcdCode> icdCodes, string codingSystem)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.ValidateClinicalTests(tests.ToList(), icdCodes.ToList(), codingSystem);
        }
        #endregion
    }
}
