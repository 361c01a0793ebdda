using System.Collections.Generic;
using MiteTec.Business.Service.Contracts;
using ChargeLookup.Model;
using MiteTec.Model;
using MiteTec.Model.Enumerations;

namespace MiteTec.Business.Client
{
    /// <summary>
    /// Converge Charge Code lookup service
    /// </summary>
    public class ChargeLookup
    {
        /// <summary>
        /// Get all possible charge codes (node) for a given test code including details on whether pre-auth is required, etc.
        /// </summary>
        /// <param name="requisition">The containing order collection.</param>
        /// <param name="orderedTest">The test to lookup charges for.</param>
        /// <returns>All possible charge codes for the test.</returns>
        public TestChargeInfo GetTestCharges(Requisition requisition, OrderedTest orderedTest)
        {
            var chargeSearchInfo = this.GetSearchInfo(requisition, orderedTest);

            return GetTestCharges(chargeSearchInfo);
        }

        /// <summary>
        /// Get all possible charge codes (node) for a given test code including details on whether pre-auth is required, etc.
        /// </summary>
        /// <param name="searchInfo">The charge code search criteria.</param>
        /// <returns>All possible charge codes for the test.</returns>
        public TestChargeInfo GetTestCharges(ChargeCodeSearchInfo searchInfo)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetTestCharges(searchInfo);
        }

        /// <summary>
        /// Get all possible tests charges that require pre-authorization
        /// </summary>
        /// <param name="requisition">The containing order collection.</param>
        /// <param name="orderedTest">The test to lookup charges for.</param>
        /// <returns>All possible pre-auth charge codes for the test and expanded to contain all child test components</returns>
        public IList<TestChargeInfo> GetTestChargesFlat(Requisition requisition, OrderedTest orderedTest)
        {
            var chargeSearchInfo = this.GetSearchInfo(requisition, orderedTest);

            // Flattens the charge tree and keeps only nodes requiring pre-authorization, so an
            // empty list means no component needs pre-auth.
            return this.GetTestCharges(chargeSearchInfo).GetFlatListOfCharges(ci => ci.RequiresPreAuthorization);
        }

        /// <summary>
        /// Get all possible tests charges that require pre-authorization
        /// </summary>
        /// <param name="searchInfo">The charge code search criteria.</param>
        /// <returns>All possible pre-auth charge codes for the test and expanded to contain all child test components</returns>
        public IList<TestChargeInfo> GetTestChargesFlat(ChargeCodeSearchInfo searchInfo)
        {
            return this.GetTestCharges(searchInfo).GetFlatListOfCharges(ci => ci.RequiresPreAuthorization);
        }

        /// <summary>
        /// Get all possible charges that require pre-authorization
        /// </summary>
        /// <param name="requisition">The containing order collection.</param>
        /// <param name="orderedTest">The test to lookup charges for.</param>
        /// <returns>All possible pre-auth charge codes for the test and expanded to contain all child test components</returns>
        public IList<TestChargeInfo> GetAllPreAuthCharges(Requisition requisition, OrderedTest orderedTest)
        {
            var chargeSearchInfo = this.GetSearchInfo(requisition, orderedTest);

            // Same filter as GetTestChargesFlat; both overload pairs return identical results for
            // identical input.
            return this.GetTestCharges(chargeSearchInfo).GetFlatListOfCharges(ci => ci.RequiresPreAuthorization);
        }

        /// <summary>
        /// Get all possible charges that require pre-authorization
        /// </summary>
        /// <param name="searchInfo">The charge code search criteria.</param>
        /// <returns>All possible pre-auth charge codes for the test and expanded to contain all child test components</returns>
        public IList<TestChargeInfo> GetAllPreAuthCharges(ChargeCodeSearchInfo searchInfo)
        {
            return this.GetTestCharges(searchInfo).GetFlatListOfCharges(ci => ci.RequiresPreAuthorization);
        }

        /// <summary>
        /// Gets all possible charges that require preauth.
        /// </summary>
        public IList<TestChargeInfo> GetAllPreAuthChargesForRequisition(Requisition requisition)
        {
            // Results from every test on the requisition are concatenated in service order;
            // duplicates across tests are kept.
            var result = new List<TestChargeInfo>();
            var charges = GetTestChargesForRequisition(requisition);
            foreach (var charge in charges)
            {
                result.AddRange(charge.GetFlatListOfCharges(ci => ci.RequiresPreAuthorization));
            }
            return result;
        }

        /// <summary>
        /// Get all possible charges for the entire requisition
        /// </summary>
        /// <param name="requisition">The searching requisition to lookup charges for</param>
        /// <returns>All possible charge codes for the requisition</returns>
        public IList<TestChargeInfo> GetTestChargesForRequisition(Requisition requisition)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetTestChargesForRequisition(requisition);
        }

        /// <summary>
        /// Builds lookup criteria from the requisition: only the first insurance record is used as
        /// payor, and a patient without insurance gets an empty payor code and group.
        /// </summary>
        private ChargeCodeSearchInfo GetSearchInfo(Requisition requisition, OrderedTest orderedTest)
        {
            // BillMethod is always sent as patient bill for lookups built from a requisition and
            // test; callers passing their own ChargeCodeSearchInfo choose it themselves.
            return new ChargeCodeSearchInfo
            {
                BillMethod = (int)BillingType.PatientBill,
                DateOfService = requisition.ProcedureDateTime,
                PayorCode = requisition.Patient.HasInsurance ? requisition.Patient.PtInsuranceRecords[0].Payor.PathSysCode : "",
                PayorGroupNo = requisition.Patient.HasInsurance ? requisition.Patient.PtInsuranceRecords[0].Group : string.Empty,
                TestCode = orderedTest.TestCode
            };
        }
    }
}
