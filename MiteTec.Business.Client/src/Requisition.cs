using NLog;

using MiteTec.Business.Client.ViewModel;
using MiteTec.Business.Service.Contracts;
using MiteTec.Model;
using MiteTec.Model.Enumerations;
using MiteTec.Model.Exceptions;
using MiteTec.Model.Reflex;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;

namespace MiteTec.Business.Client
{
    public class Requisitions
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        #region Read requisition

        /// <summary>
        /// Gets the Requisition model object associated with the specified Requisition ID.
        /// </summary>
        /// <param name="account"></param>
        /// <param name="reqId"></param>
        /// <returns></returns>
        public Model.Requisition GetRequisitionByReqId(ClientAccount account, string reqId)
        {
            Model.Requisition req = UserAccess.CurrentUser.PathConnectWebServiceProxy.GetRequisitionByReqId(account.AccountNo, reqId);

            // A requisition that is not found comes back as null, with no load adjustments.
            if (req != null)
            {
                req = UpdateRequisitionOnLoad(account, req, Specimens.GetHandlerForRequisition(req));
            }

            return req;
        }

        /// <summary>
        /// Gets the DateTime stamp value for the timestamp of the last change to the
        /// requisition, or null if the requisition was not found.
        /// </summary>
        /// <param name="accountNo"></param>
        /// <param name="reqId"></param>
        /// <returns></returns>
        public DateTime? GetRequisitionLastUpdated(string accountNo, string reqId)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetRequisitionLastUpdated(accountNo, reqId);
        }

        /// <summary>
        /// Gets the Requisition model object associated with the specified Placer Order Id.
        /// </summary>
        /// <param name="account">Current client account.</param>
        /// <param name="placerOrderId">Placer Order Id to lookup the requisition by.</param>
        /// <returns>Populated Requisition model object.</returns>
        public Model.Requisition GetRequisitionByAccountAndPlacerOrderId(ClientAccount account, string placerOrderId)
        {
            Model.Requisition req = UserAccess.CurrentUser.PathConnectWebServiceProxy.GetRequisitionByAccountNoAndPlacerOrderId(account.AccountNo, placerOrderId);

            if (req != null)
            {
                req = UpdateRequisitionOnLoad(account, req, Specimens.GetHandlerForRequisition(req));
            }

            return req;
        }

        /// <summary>
        /// Performs adjustments and updates on a Requisition after it has been loaded from a service call.
        /// </summary>
        private Model.Requisition UpdateRequisitionOnLoad(ClientAccount account, Model.Requisition requisition, Specimens bizSpecimens)
        {
            //
            //Initialize the bound AllowMinimumPatientData property on the Patient object
            //with the value gotten from the database for the client account.  This 
            //property is to override PayMethod for minimal patient data allowance.
            //
            if (requisition.Patient != null)
            {
                // Copies the account setting onto the loaded patient. Requisitions without a
                // patient skip this.
                requisition.Patient.AllowMinimalData = account.AllowMinimumPatientData;
            }
            //
            //Sync AOE result values from other ordered tests to newly loaded orders.
            //Prime settings for AOE display prompts.
            //
            foreach (OrderedTest order in requisition.Orders)
            {
                RefreshAOEPrompts(order);
            }

            foreach (OrderedTest order in requisition.Orders)
            {
                //
                //Need to update specimen list at point of loading requisition in case the specimens previously
                //have been moved to another container group than the one that the current settings say they should
                //be assigned to.  UpdateReqSpecimensForNewOrder also clears ghost specimens in log-in mode.
                //
                if(requisition.Version > 2 && order.AssignedSpecimens.Count == 0 && 
                    requisition.Status != "A")
                {
                    bizSpecimens.UpdateReqSpecimensForNewOrder(requisition, order);
                }

                //
                //FNA and generic label orders are excluded here.
                //
                else if (order.AccessionType != AccessionType.FNANotHeld && order.AccessionType != AccessionType.FNAHeld &&
                    order.AccessionType != AccessionType.GenericLabel1 && order.AccessionType != AccessionType.GenericLabel2 &&
                    order.AccessionType != AccessionType.GenericLabel3)
                {
                    bizSpecimens.UpdateReqSpecimensForNewOrder(requisition, order);
                }
            }

            // Specimens are normalised once, after all orders have been processed.
            bizSpecimens.NormalizeSpecimens(requisition.Specimens);

            return requisition;
        }

        #endregion

        #region Create/Update requisition

        private void UpdateStatusForSave(Model.Requisition requisition, bool completeReq, bool forceCompleteReq)
        {
            string newReqStatus;

            // A requisition in add-on status "A" keeps that status whatever its orders look like.
            if (requisition.Status == "A")
            {
                newReqStatus = "A";
            }
            else if (CheckAllOrdersCancelled(requisition.Orders))
            {
                newReqStatus = "C";
            }
            else
            {
                // When forceCompleteReq is set, the requisition becomes "O" even if IsValid is
                // false, but only if completion was requested.
                if (completeReq && ((forceCompleteReq || requisition.IsValid)))
                {
                    newReqStatus = "O";
                }
                else
                {
                    newReqStatus = "P";
                }
            }

            //
            //Updated to patch test statuses from requisition status.  For example, if a test is loaded up 
            //that has an "A" status and it is saved in Client Services, then it should have an "A" status
            //that shows up now with Type II messages.
            //
            //Cancelled tests are not updated by the overall requisition status setting routine.
            //
            if (newReqStatus != "C")
            {
                //
                //Loop through orders updating statuses.
                //
                foreach (OrderedTest order in requisition.Orders)
                {
                    string newOrderStatus;

                    //
                    //Add-on orders are not updated with the overall requisition status setting 
                    //if it is not to be complete (except for P to O conversion).
                    //
                    if (order.Status == "A")
                    {
                        newOrderStatus = "A";
                    }
                    else if (order.Status == "C")
                    {
                        newOrderStatus = "C";
                    }
                    else
                    {
                        // Add-on orders that are neither "A" nor "C" are promoted to "O" even when
                        // the requisition stays pending.
                        if (newReqStatus == "O" || order.IsAddOn)
                        {
                            newOrderStatus = "O";
                        }
                        else
                        {
                            newOrderStatus = "P";
                        }
                    }

                    //
                    //Patch the status of the test.
                    //
                    order.Status = newOrderStatus;
                }
            }

            //
            //Patch the status of the requisition.
            //
            requisition.Status = newReqStatus;
        }

        /// <summary>
        /// Checks to make sure that if there are orders, they all have statuses of "C" for cancelled.
        /// Returns false if there are no orders on the requisition - returns true only if there
        /// are orders on the requisition and all the statuses are cancelled.
        /// </summary>
        /// <param name="orders"></param>
        /// <returns></returns>
        private bool CheckAllOrdersCancelled(IList<OrderedTest> orders)
        {
            bool allCancelled;

            // An empty or null order list returns false, so a requisition with no orders is never
            // treated as cancelled.
            if (orders != null && orders.Count > 0)
            {
                allCancelled = true;

                foreach (var order in orders)
                {
                    if (order.Status != "C")
                    {
                        allCancelled = false;
                    }
                }
            }
            else
            {
                allCancelled = false;
            }

            return allCancelled;
        } 

        private IList<OrderedTest> GetAddOnOrders(IList<OrderedTest> orders)
        {
            IList<OrderedTest> addOns = new List<OrderedTest>();

            foreach (OrderedTest order in orders)
            {
                if (order.IsAddOn)
                {
                    // Only add-ons that are new (no status yet) or still pending are returned.
                    // Add-ons already in "O", "A" or "C" are left out.
                    if (string.IsNullOrEmpty(order.Status) || order.Status == "P")
                    {
                        addOns.Add(order);
                    }
                }
            }

            return addOns;
        }

		///
		/// <summary>
		/// Saves a Requisition to the database. 
		/// </summary>
		/// <param name="account">
		/// A <see cref="ClientAccount"/>
		/// </param>
		/// <param name="requisition">
		/// A <see cref="Model.Requisition"/>
		/// </param>
		/// <param name="completeReq">
		/// A <see cref="System.Boolean"/>
		/// </param>
		/// <returns>
		/// A <see cref="Model.Requisition"/>
		/// </returns>
        public Model.Requisition SaveRequisition(ClientAccount account, 
			Model.Requisition requisition, bool completeReq)
        {
            // Unused specimens are cleaned up first, so extra holding orders are only added for
            // specimens that survive the cleanup.
            Specimens.GetHandlerForRequisition(requisition).CleanUpUnusedSpecimens(requisition);

            //
            //Add extra holding container and tests, if needed, when we are about to complete a
            //version 3.x+ req.  Added separate possibility to force complete for Client Services.
            //
            if (completeReq && requisition.Version > 2)
            {
                AddExtraOrdersForUnusedSpecimens(account, requisition);
            }

            IPathConnectWebService client = UserAccess.CurrentUser.PathConnectWebServiceProxy;

            //
            //Saving a version 3 history requisition needs to check and see if the 
            //transport zone needs to be changed before saving the requisition off to
            //Path.
            //
            IList<OrderedTest> newAddOns = GetAddOnOrders(requisition.Orders);

            bool forceCompleteReq = false;
            if (account.InterfaceSettings != null)
            {
                forceCompleteReq = account.InterfaceSettings.CompleteAllReqs;
            }

            UpdateStatusForSave(requisition, completeReq, forceCompleteReq);

            // Zone correction runs whenever the account forces completion, even if the caller did
            // not ask to complete.
            if (completeReq || forceCompleteReq)
            {
                CheckTransportZoneForPhleb(requisition);
            }

            //
            //If any of the add-ons are new, then after saving the requisition, create a record
            //that allows these tests to show up for production entry.  Cancelled tests do not need to
            //have this information entered in.
            //
            if (requisition.Status != "C" && newAddOns.Count > 0)
            {
                CreateClientServicesEvent(account, requisition, newAddOns);
            }

            //
            //Set values for new reqs where procedure date and collected date are unchanged on the tests.
            //Adding this logic here to catch anything that is loaded for client services without this 
            //value being properly set.
            //
            if (requisition.Orders.Count > 0)
            {
                // The earliest order collection time becomes both the procedure and collected time
                // of the requisition. For example, orders collected at 08:10 and 09:30 give 08:10.
                // The Count check guards Min, which throws on an empty sequence.
                DateTime minOrderCollectionDate = requisition.Orders.Select(o => o.CollectedDateTime).Min();
                requisition.ProcedureDateTime = requisition.CollectedDateTime = minOrderCollectionDate;
            }

			requisition.EnteredBy = UserAccess.CurrentUser.UserInfo.UserName;
			//
			//Log-in program needs to override default logged in role for entered role.
			//
			requisition.EnteredRole = UserAccess.CurrentUser.UserInfo.Role.ToString() ?? "";

			if (UserAccess.CurrentUser.InPscMode)
			{
				// In PSC mode the requisition is recorded against its PSC code; otherwise it is
				// recorded against its account number.
				requisition.EnteredLocation = requisition.PscCode;
			}
			else
			{
				requisition.EnteredLocation = requisition.AccountNo;
			}

			// The service returns the saved requisition, and that returned object is what the
			// caller gets back, not the one passed in.
			var savedReq = client.SaveRequisition(requisition, forceCompleteReq);

            _logger.Info("Saved requisition {0}, status {1}", savedReq.ReqId, savedReq.Status);

            return savedReq;
        }

        /// <summary>
        /// Checks to see if a requisition is to be a phlebotomy only requisition, and if it is, then
        /// the transport zone for all specimens must be changed from outside testing to urine/phleb only
        /// zone.  This is to overwrite the setting that specimens require transport to PHL that gets
        /// assigned to routine tests.
        /// </summary>
        /// <param name="requisition"></param>
        private void CheckTransportZoneForPhleb(Model.Requisition requisition)
        {
            int orderCount = requisition.Orders.Count();
            // A requisition with no orders is left unchanged.
            if (orderCount <= 0)
            {
                return;
            }

            //
            //Get count of specimens needed for outside testing.
            //
            int outsideCount = requisition.Orders.Where(o => (o.TransportZone == TransportZone.OutsideTesting)).Count();
            if (outsideCount > 0)
            {
                //
                //Get count of phlebotomy only specimens.
                //
                int phlebCount = requisition.Orders.Where(
                    o => o.TransportZone == TransportZone.UrineAndPhlebOnly
                        && (o.TestCode == "PHLEB" || o.TestCode == "VENCB")).Count();

                //
                //Is the container count for phleb the same as the sum of orders?  (In other words, is every
                //order a phlebotomy only order?)
                //
                if (phlebCount > 0 && orderCount == (phlebCount + outsideCount))
                {
                    //
                    //Every order is coded as PHL only when it should be going to outside testing.
                    //
                    foreach (OrderedTest order in requisition.Orders)
                    {
                        // TransportZone is tested as flags, so any zone with the urine-only or
                        // urine-and-phleb bit set is moved to outside testing. This applies to
                        // orders here and to specimens below.
                        if (((order.TransportZone & TransportZone.UrineOnly) > 0) ||
                             ((order.TransportZone & TransportZone.UrineAndPhlebOnly) > 0))
                        {
                            order.TransportZone = TransportZone.OutsideTesting;
                        }
                    }

                    foreach (Specimen spec in requisition.Specimens)
                    {
                        if (((spec.TransportZone & TransportZone.UrineOnly) > 0) ||
                            ((spec.TransportZone & TransportZone.UrineAndPhlebOnly) > 0))
                        {
                            spec.TransportZone = TransportZone.OutsideTesting;
                        }
                    }
                }
            }
        }

        private void AddExtraOrdersForUnusedSpecimens(ClientAccount account, Model.Requisition requisition)
        {
            List<string> orderedTestCodes = requisition.Orders.Select(o => o.TestCode.ToUpper()).ToList();
            // Only FNA and generic-label specimens count as unused, and only when collected or a
            // placeholder and not assigned to any order. They are sorted by specimen code, so
            // suffixes are handed out in a stable order.
            var unusedSpecimens = requisition.Specimens
                .Where(s => (s.AccessionType == AccessionType.FNANotHeld || s.AccessionType == AccessionType.FNAHeld 
                    || s.AccessionType == AccessionType.GenericLabel1 || s.AccessionType == AccessionType.GenericLabel2
                    || s.AccessionType == AccessionType.GenericLabel3) && (s.IsCollected || s.Container.IsPlaceholder) && s.AssignedOrders.Count == 0)
                .OrderBy(s => s.Container.SpecimenCode).ToList();
            if (unusedSpecimens.Count > 0)
            {
                Tests bizTests = new Tests();
                SpecimensV3 bizSpecimens = new SpecimensV3();
                foreach (Specimen s in unusedSpecimens)
                {
                    // The base and the ordered codes are both upper-cased, so the Contains check
                    // in GetExtraTestCodeFromBase compares codes in the same case.
                    string nextTestCode = GetExtraTestCodeFromBase(s.Container.ExtraTestCode.ToUpper(), orderedTestCodes);
                    if (!string.IsNullOrEmpty(nextTestCode))
                    {
                        // Recorded before the test search, so a later specimen with the same
                        // extra-test base gets the next suffix even if this search finds no test.
                        orderedTestCodes.Add(nextTestCode);
                        List<Test> matchingTests = bizTests.SearchTestsByTestCode(requisition.AccountNo, nextTestCode);
                        if(matchingTests.Count > 0)
                        {
                            // Passes skipSpecimenUpdate so AddOrder does not build new specimens.
                            // The new order is mapped onto the existing unused specimen just below
                            // instead.
                            OrderedTest newOrder = AddOrder(account, null, requisition, matchingTests[0], true);
                            // AddOrder takes the accession type from the test, so it is
                            // overwritten here with the specimen's type before ICDs are cascaded
                            // for that type.
                            newOrder.AccessionType = s.AccessionType;
                            SyncIcd9Codes(requisition, s.AccessionType);
                            List<AssignableOrder> assignableOrders = new List<AssignableOrder>(new AssignableOrder[] { new AssignableOrder(newOrder, null, null) });
                            bizSpecimens.MapAssignableOrdersToSpecimens(s, assignableOrders);
                        }
                    }
                }
            }
        }

        private string GetExtraTestCodeFromBase(string extraTestBase, List<string> orderedTestCodes)
        {
            string rslt = null;

            bool found = false;
            // Tries the base code with suffixes 1 to 19 and returns the first one not yet ordered.
            // With base "X" and "X1" already ordered, the result is "X2". When all 19 are taken,
            // the result is null and the caller adds nothing.
            for (int i = 1; !found && i < 20; i++)
            {
                string testCode = string.Format("{0}{1}", extraTestBase, i);
                if (!orderedTestCodes.Contains(testCode))
                {
                    found = true;
                    rslt = testCode;
                }
            }

            return rslt;
        }

        private void CreateClientServicesEvent(ClientAccount client, Model.Requisition requisition, IList<OrderedTest> orders)
        {
            string pscCode = string.Empty;

            if (UserAccess.CurrentUser.InPscMode)
            {
                pscCode = UserAccess.CurrentUser.CurrentPsc.PscCode;
            }

            string timeZone;
            // The zone label follows whether daylight saving is in effect right now on this
            // machine, and is mapped through the TimeZoneDesignations descriptions.
            if (TimeZone.CurrentTimeZone.IsDaylightSavingTime(DateTime.Now))
            {
               timeZone = EnumUtil<TimeZoneDesignations>.GetEnumValueStringFromDescription(TimeZone.CurrentTimeZone.DaylightName, true);
            }
            else
            {
               timeZone = EnumUtil<TimeZoneDesignations>.GetEnumValueStringFromDescription(TimeZone.CurrentTimeZone.StandardName, true);
            }
            
            Model.Patient patient = requisition.Patient;
            UserAccess user = UserAccess.CurrentUser;
            List<string> accessions = new List<string>();
            foreach (var o in requisition.Orders)
            {
                // Accession numbers are collected once each, in first-seen order, from all orders
                // on the requisition, not only the new add-ons.
                if (!string.IsNullOrEmpty(o.AccessionNumber) && !accessions.Contains(o.AccessionNumber))
                {
                    accessions.Add(o.AccessionNumber);
                }
            }

            StringBuilder accessionNumbers = new StringBuilder();
            for (int i = 0; i < accessions.Count; i++)
            {
                if (i > 0)
                {
                    accessionNumbers.Append(", ");
                }
                accessionNumbers.Append(accessions[i]);
            }

            StringBuilder sbEventLongText = new StringBuilder();
            // Each field line ends with two newlines, so fields in the event text are separated by
            // blank lines.
            sbEventLongText.AppendFormat("User's timestamp:     {0}{1}{1}", DateTime.Now.ToString("MM/dd/yyyy  h:mm:ss  tt") + "  " + timeZone, Environment.NewLine);
            sbEventLongText.AppendFormat("Patient:              {0}{1}{1}", patient != null ? patient.LastName + ", " + patient.FirstName : "", Environment.NewLine);
			sbEventLongText.AppendFormat("Accession No:         {0}{1}{1}", accessionNumbers.ToString(), Environment.NewLine);
            bool isFirstTest = true;
            var dxcodes = new List<IcdCode>();

            // Only the new add-on orders are listed. The first one carries the "Test Code:" label
            // and the rest are indented to the same column.
            foreach (var order in orders)
            {
                if (isFirstTest)
                {
                    sbEventLongText.Append("Test Code:            ");
                }
                else
                {
                    sbEventLongText.Append("                      ");
                }
                sbEventLongText.AppendFormat("{0}{1}", order.TestCode + " - " + order.TestName, Environment.NewLine);
                sbEventLongText.Append(GetAOEAsString(order));
                // Diagnosis codes from all listed add-ons are merged without duplicates and
                // printed once after the tests.
                AddIcdCodesToList(order.IcdCodes, dxcodes);
                isFirstTest = false;
            }

            sbEventLongText.Append(GetICDAsString(dxcodes));

            sbEventLongText.Append(Environment.NewLine);
            sbEventLongText.AppendFormat("Req Internal Comment: {0}{1}{1}", requisition.InternalComment, Environment.NewLine);
            sbEventLongText.AppendFormat("Req Report Comment:   {0}{1}{1}", requisition.ReportComment, Environment.NewLine);
            sbEventLongText.AppendFormat("Requisition ID:       {0}{1}{1}", requisition.ReqId, Environment.NewLine);
            sbEventLongText.AppendFormat("Client Account:       {0}{1}{1}", client.AccountNo + " - " + client.Name, Environment.NewLine);
            sbEventLongText.AppendFormat("Name of Requestor:    {0}{1}{1}", user.UserInfo.Name, Environment.NewLine);
            sbEventLongText.AppendFormat("Requestor Phone #:    {0}{1}{1}", client.Phone1 ?? "", Environment.NewLine);

            ClientServices clientServices = new ClientServices();
            clientServices.InsertClientServices(ClientServiceEvent.AddOnRequest.ToString(), DateTime.Now, string.Empty, user.UserInfo.Name,
                client.Phone1, requisition.AccountNo, string.Empty, string.Empty, client.Name, string.Empty, string.Empty, string.Empty,
                client.Phlebotomists, string.Empty, pscCode, sbEventLongText.ToString());
        }

        private void AddIcdCodesToList(IList newIcdCodes, IList<IcdCode> icdList)
        {
            foreach (IcdCode code in newIcdCodes)
            {
                // Duplicates are detected with IcdCode equality, so two codes count as one only if
                // they compare equal.
                if (!icdList.Contains(code))
                {
                    icdList.Add(code);
                }
            }
        }

        private string GetAOEAsString(OrderedTest order)
        {
            StringBuilder sbAddOn = new StringBuilder();
            bool hasAOE = false;

            if (order.AOEPrompts != null)
            {
                foreach (var prompt in order.AOEPrompts)
                {
                    // Prompts with no answer are left out, and the heading is written only if at
                    // least one answer exists.
                    if (!string.IsNullOrEmpty(prompt.AOEResultValue))
                    {
                        if (!hasAOE)
                        {
                            sbAddOn.AppendFormat("Ask at Order Entry Information:{0}", Environment.NewLine);
                            hasAOE = true;
                        }
                        sbAddOn.AppendFormat("\t{0}{2}\t\t{1}{2}", prompt.ResultText, prompt.GetAOEResultValueForDisplay(), Environment.NewLine);
                    }
                }
            }
            if (hasAOE)
            {
                sbAddOn.Append(Environment.NewLine);
            }
            return sbAddOn.ToString();
        }

        private string GetICDAsString(IList<IcdCode> icdCodes)
        {
            StringBuilder sbAddOn = new StringBuilder();
            bool hasICD9 = false;

            // A null or empty list yields an empty string, with no heading.
            if (icdCodes != null)
            {
                foreach (var icd in icdCodes)
                {
                    if (!hasICD9)
                    {
                        sbAddOn.AppendFormat("Diagnosis Codes:{0}", Environment.NewLine);
                        hasICD9 = true;
                    }
                    sbAddOn.AppendFormat("\t{0}\t\t{1}{2}", icd.Code, icd.Description, Environment.NewLine);
                }
            }

            if (hasICD9)
            {
                sbAddOn.Append(Environment.NewLine);
            }
            return sbAddOn.ToString();
        }


        /// <summary>
        /// Cancels a saved requisition by the given requisition ID.
        /// The calling program is responsible for ensuring that the user 
        /// of the system has approved the cancellation.
        /// </summary>
        /// <param name="reqId"></param>
        public void CancelRequisition(string accountNo, string reqId, string UserName)
        {
            UserAccess.CurrentUser.PathConnectWebServiceProxy.CancelRequisition(accountNo, reqId, UserName);

            _logger.Warn("Cancelled requisition {0}", reqId);
        }
        #endregion

        #region AOE

        /// <summary>
        /// Builds the AOE prompt list for the specified order.  This also syncs up results from the Order to the orders.
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        private List<OrderedTestAOEPrompt> BuildAOEPrompts(OrderedTest order)
        {
            // Both checks throw rather than return an empty list, so a caller that has not loaded
            // the test or its AOE questions fails loudly.
            if (order.Test == null)
            {
                throw new MiteTecException("Cannot build AOE prompts.  Test information is missing from the order.");
            }

            if (order.Test.AOEQuestions == null)
            {
                throw new MiteTecException(string.Format("Cannot build AOE prompts.  AOE information for test {0} has not been loaded.", order.Test.TestCode));
            }

            List<OrderedTestAOEPrompt> newPrompts = new List<OrderedTestAOEPrompt>();
            foreach (var question in order.Test.AOEQuestions)
            {
                // Only visible questions are added up front; hidden ones appear only when a
                // trigger below brings them in as children.
                if (question.IsVisible)
                {
                    newPrompts.Add(new OrderedTestAOEPrompt(question));
                }
            }

            //
            //Now add the child questions for any AOE that are selected and the trigger has been satisfied.
            //
            foreach (var result in order.AOEResults)
            {

                // A trigger is only considered on the question whose result code matches this
                // result's code.
                var matchingTriggers = from q in order.Test.AOEQuestions
                                       from t in q.Triggers
                                       where q.ResultCode == result.ResultCode && IsAOETriggerMatch(q, t, result)
                                       select t;

                foreach (var trigger in matchingTriggers)
                {
                    // If no question matches the child result code, the trigger is skipped.
                    TestAOEQuestion question = order.Test.AOEQuestions.Where(q => q.ResultCode == trigger.ChildResultCode).FirstOrDefault();
                    if (question != null)
                    {
                        if (trigger.TriggerType == AOETriggerType.MultiChild)
                        {
                            //
                            //Trigger the specified number of prompts for counting results.  Example would be CYTO1-CYTO12 prompts.
                            //
                            int promptCount;
                            // A value that does not parse leaves promptCount at 0, so no counted
                            // child prompts are added. For example, "3" adds sequences 1, 2 and 3.
                            int.TryParse(result.ResultValue, out promptCount);
                            for (int seq = 0; seq < promptCount; seq++)
                            {
                                // Counted children are numbered from 1, not 0.
                                AddChildAOEPrompt(newPrompts, question, trigger.ChildIsRequired, seq + 1);
                            }
                        }
                        else if (trigger.TriggerType == AOETriggerType.SingleChild)
                        {
                            // A direct trigger reuses the triggering result's own sequence, so
                            // each repeated parent gets its own child prompt.
                            AddChildAOEPrompt(newPrompts, question, trigger.ChildIsRequired, result.ResultCodeSequence);
                        }
                    }
                }
            }

            //
            //Final sequential sort.
            //
            newPrompts.Sort();

            //
            //There is now a list of AOE prompts that represent the AOE that belong to the client.
            //
            return newPrompts;
        }

        private bool IsAOETriggerMatch(TestAOEQuestion question, TestAOEQuestionTrigger trigger, OrderedTestAOEResult result)
        {
            bool rslt = false;

            // A result with no result code or no value never fires a trigger.
            if (!string.IsNullOrEmpty(result.ResultCode))
            {
                rslt = !string.IsNullOrEmpty(result.ResultValue);

                if (rslt)
                {
                    if (question.DataType == AOEDataType.MultiList)
                    {
                        // Multiple-select answers hold several codes joined by '.'. For example,
                        // "A.B" matches a trigger value of "B". The comparison ignores case.
                        rslt = result.ResultValue.Split('.').Any(rc => rc.ToUpper() == trigger.ResultValue.ToUpper());
                    }
                    else
                    {
                        // A trigger with no value fires on any non-empty answer.
                        rslt = string.IsNullOrEmpty(trigger.ResultValue) || (trigger.ResultValue.ToUpper() == result.ResultValue.ToUpper());
                    }
                }
            }

            return rslt;
        }

        /// <summary>
        /// Adds the child AOE prompt to the list given the spec and result sequence.
        /// </summary>
        /// <param name="prompts"></param>
        /// <param name="question"></param>
        /// <param name="resultSequence"></param>
        private void AddChildAOEPrompt(List<OrderedTestAOEPrompt> prompts, TestAOEQuestion childQuestion, bool isRequired, int resultSequence)
        {
            // Prompts are keyed by result code plus sequence. A child that is already listed,
            // either visible or triggered earlier, is updated in place rather than added twice.
            OrderedTestAOEPrompt prompt = prompts.Where(
                p => p.ResultCode == childQuestion.ResultCode
                && p.ResultSequence == resultSequence).FirstOrDefault();

            if (prompt == null)
            {
                prompt = new OrderedTestAOEPrompt(childQuestion, resultSequence);
                prompts.Add(prompt);
            }

            prompt.IsRequired = isRequired;
            prompt.IsVisible = true;
        }

        /// <summary>
        /// After the number of prompts have been adjusted to meet triggering for additional prompts, it is now time to 
        /// sync up all of the results with the prompts that are in use on the order.
        /// </summary>
        /// <param name="order"></param>
        private void MapAOEValuesToPrompts(OrderedTest order)
        {
            foreach (var prompt in order.AOEPrompts)
            {
                foreach (var result in order.AOEResults)
                {
                    // If several results share the same code and sequence, the last one in the
                    // list is the one attached.
                    if (prompt.ResultCode == result.ResultCode && prompt.ResultSequence == result.ResultCodeSequence)
                    {
                        prompt.AOEResult = result;
                    }
                }
            }

            //Now check and see if any prompts have null results, that way default results can be created appropriately.
            foreach (var prompt in order.AOEPrompts)
            {
                // A prompt can still point at a result that has since been removed from the order.
                // The Contains check makes sure such a prompt also gets a fresh result.
                if (prompt.AOEResult == null || !order.AOEResults.Contains(prompt.AOEResult))
                {
                    // Every prompt leaves this method with a result attached. The value is the
                    // prompt's default, or an empty string when there is no default.
                    OrderedTestAOEResult newResult = new OrderedTestAOEResult()
                    {
                        ResultCode = prompt.ResultCode,
                        ResultCodeSequence = prompt.ResultSequence,
                        ResultValue = ""
                    };
                    if (!string.IsNullOrEmpty(prompt.DefaultValue))
                    {
                        newResult.ResultValue = prompt.DefaultValue;
                    }
                    order.AOEResults.Add(newResult);
                    prompt.AOEResult = newResult;
                }
            }
        }

        /// <summary>
        /// Removes AOE Results from orders that are no longer mapped to visible prompts.
        /// </summary>
        /// <param name="order"></param>
        private void CleanUpUnmappedResults(OrderedTest order)
        {
            List<OrderedTestAOEResult> resultsToRemove = new List<OrderedTestAOEResult>();

            foreach (var result in order.AOEResults)
            {
                // A result is kept only if some prompt references that exact instance. Matching
                // code and sequence is not enough.
                var mappedResults = from p in order.AOEPrompts
                                    where p.AOEResult == result
                                    select p;

                if (mappedResults.FirstOrDefault() == null)
                {
                    resultsToRemove.Add(result);
                }
            }

            foreach (var result in resultsToRemove)
            {
                order.AOEResults.Remove(result);
            }
        }

        private DateTime GetDefaultCollectedDateTime(Model.Requisition requisition, AccessionType accessionType)
        {
            DateTime collectedDate = requisition.CollectedDateTime;
            bool foundDate = false;

            // Scans from the newest order backwards, so a new order copies the collection time of
            // the last order added with the same accession type.
            for (int i = requisition.Orders.Count - 1; i >= 0; i--)
            {
                if (requisition.Orders[i].AccessionType == accessionType)
                {
                    collectedDate = requisition.Orders[i].CollectedDateTime;
                    foundDate = true;
                    break;
                }
            }

            //
            //If the AccessionType is a history review client request, then if its not found
            //then the collection date should be set to the regular accession type.
            //
            if (accessionType == AccessionType.HistReview && !foundDate)
            {
                collectedDate = GetDefaultCollectedDateTime(requisition, AccessionType.ClinicalLab);
            }

            return collectedDate;
        }

        /// <summary>
        /// Adds an order for the specified test to the requisition.
        /// </summary>
        /// <param name="requisition">Requisition that the order is to be added to.</param>
        /// <param name="test">Test model pulled from the caller.</param>
        /// <returns></returns>
        public OrderedTest AddOrder(ClientAccount account, Doctor doctor, Model.Requisition requisition, Test test)
        {
            return AddOrder(account, doctor, requisition, test, false);
        }

        public OrderedTest AddOrder(ClientAccount account, Doctor doctor, Model.Requisition requisition, Test test, bool skipSpecimenUpdate)
        {
            Tests bizTests = new Tests();
            Specimens bizSpecimens = Specimens.GetHandlerForRequisition(requisition);

            //
            //Populate any child objects that may or may not have been populated by the caller passing into this method.
            //
            if (test.AOEQuestions == null)
            {
                test.AOEQuestions = bizTests.GetTestAOEQuestions(test.TestCode);
            }

            if (test.IcdDefaults == null)
            {
                test.IcdDefaults = bizTests.GetTestIcdDefaults(test.TestCode);
            }

            if (test.SpecimenRequirements == null)
            {
                test.SpecimenRequirements = bizSpecimens.GetSpecimenRequirementsByTestCode(test.TestCode);
            }

            // A test with no direct specimen requirements gets them worked out from its
            // components.
            if (test.SpecimenRequirements.Count == 0)
            {
                test = SetSpecimenRequirementsForComponentTests(bizSpecimens, test);
            }

            if (test.TestRules == null)
            {
                test.TestRules = bizTests.GetTestRules(test.TestCode);
            }

            //
            //Create a new order and then start adding to the order based on information provided by the caller.
            //
            OrderedTest order = new OrderedTest(requisition)
            {
                Test = test,
                AccessionType = test.AccessionType,
                IcdCodes = new BindingList<IcdCode>(),
                AOEResults = new BindingList<OrderedTestAOEResult>(),
                AssignedSpecimens = new BindingList<OrderedTestSpecimenAssignment>(),
                CollectedDateTime = GetDefaultCollectedDateTime(requisition, test.AccessionType),
            };

            // The order is added to the requisition before reflex and AOE processing, because
            // those steps read requisition.Orders and have to see the new order.
            requisition.Orders.Add(order);

            order.TransportZone = order.GetDefaultTransportZone();
            order.SiteCode = GetOrderSiteCode(account, order);

            //
            //Bring in test reflex to force add additional AOE tests on orders before the UI
            //updates.  This has to be done before loading the AOE prompts.
            //
            ProcessTestReflex(account, doctor, requisition);

            RefreshAOEPrompts(order);

            //
            //For clinical tests AOE results should be synced with other tests.
            //
            if (test.AccessionType == AccessionType.ClinicalLab || test.AccessionType == AccessionType.HistReview)
            {
                // Answers are copied from sibling clinical or history orders only into prompts
                // that are still empty.
                SyncAOEResultsToTestFromReq(requisition, order);
                SyncAccessionTypes(account, requisition);
                UpdateHPVReflexFromHPVOrders(requisition);
            }

            order.DiagnosisType = null;

            // Reuses a non-diagnostic diagnosis type already chosen on another order of the same
            // accession type, but only when this test lists that type among its ICD defaults.
            IcdDiagnosisType existingIcdType = requisition.Orders
                .Where(o =>
                    o.AccessionType == order.AccessionType
                    && o.DiagnosisType != null
                    && !o.DiagnosisType.Equals(IcdDiagnosisType.Diagnostic))
                .Select(o => o.DiagnosisType).FirstOrDefault();

            if (existingIcdType != null)
            {
                TestIcdDefault types = order.Test.IcdDefaults.FirstOrDefault(idef => idef.IcdType.Equals(existingIcdType));

                if (types != null)
                {
                    order.DiagnosisType = existingIcdType;
                    order.UseHCPCS = types.UseHCPCSForMedicareScreening && requisition.IsMedicare;
                }
            }

            // With no inherited type, Diagnostic is assumed only when the test has no ICD defaults
            // or only a Diagnostic one. Otherwise the type stays null for the user to choose.
            if (order.DiagnosisType == null)
            {
                if (test.IcdDefaults.Count == 0)
                {
                    order.DiagnosisType = IcdDiagnosisType.Diagnostic;
                }
                else if (test.IcdDefaults.Count == 1 && test.IcdDefaults[0].IcdType.Equals(IcdDiagnosisType.Diagnostic))
                {
                    order.DiagnosisType = IcdDiagnosisType.Diagnostic;
                }
            }

            order.PayMethod = GetOrderBillingType(requisition, order.AccessionType, account);
            // Orders added while the requisition is in add-on status are flagged as add-ons and
            // get no specimen update here.
            order.IsAddOn = requisition.Status == "A";

            if (!skipSpecimenUpdate && !order.IsAddOn)
            {
                //
                //Now that the order is completely mapped, sync up the specimen list.
                //
                bizSpecimens.UpdateReqSpecimensForNewOrder(requisition, order);
            }

            // Copies ICD codes already on other orders of the same accession type onto the new
            // order.
            SyncIcd9Codes(requisition, order.AccessionType);

            return order;
        }

        private Test SetSpecimenRequirementsForComponentTests(Specimens bizSpecimens, Test test)
        {
            // Components are read in list order, and each one's Level says how deep it is. A level
            // is ordered only while every level above it has no specimen requirements. For
            // example, if the level 1 component has none, level 2 components are used. If a level
            // 1 component has specs, level 2 components below it are skipped.
            int maxOrderedLevel = 1; //Start at the top level

            for (int i = 0; i < test.TestComponents.Count; i++)
            {
                int componentLevel = test.TestComponents[i].Level;

                if (componentLevel <= maxOrderedLevel)
                {
                    if (test.TestComponents[i].SpecimenRequirements == null)
                    {
                        test.TestComponents[i].SpecimenRequirements = bizSpecimens.GetSpecimenRequirementsByTestCode(test.TestComponents[i].TestCode);
                    }

                    if (test.TestComponents[i].SpecimenRequirements.Count == 0)
                    {
                        //
                        //If this component doesn't have any specs then the level below decides what to order.
                        //
                        maxOrderedLevel = componentLevel + 1;
                    }
                    else
                    {
                        //
                        //We have specs to order at this level, so we might have to order specimens from the
                        //test defined on this level but skip the next.
                        //
                        maxOrderedLevel = componentLevel;
                    }
                }
                else if (test.TestComponents[i].SpecimenRequirements == null)
                {
                    //
                    //This most likely doens't cause any issues, but previously the code that was grabbing
                    //the specimens required on the fly for components was affecting final outcomes, so this
                    //retains the healthy integrity of previous behaviors.
                    //
                    test.TestComponents[i].SpecimenRequirements = new List<SpecimenRequirement>();
                }
            }

            return test;
        }

        private void ProcessTestReflex(ClientAccount account, Doctor doctor, Model.Requisition requisition)
        {
            // The lookup provider is created even when account is null, and null rule sets are
            // passed through as they are.
            IReflexLookupProvider lookupProvider = new Reflex(account);

            IEnumerable<ReflexRule> accountReflex = null;
            IEnumerable<ReflexRule> doctorReflex = null;

            if (account != null)
            {
                //
                //Load all client reflex rules.
                //
                accountReflex = account.ReflexRules;
            }

            if (doctor != null)
            {
                //
                //Load all doctor reflex rules.
                //
                doctorReflex = doctor.ReflexRules;
            }

            //
            //Get reflex targets for forcing test ordering.
            //
            IEnumerable<IReflexTarget> targets = ReflexCoordinator.GetReflexTargets(
                accountReflex,
                doctorReflex,
                ReqInfo.GetReqInfo(requisition),
                lookupProvider);

            // Only AOE reflex targets are acted on here. Other target kinds are ignored.
            foreach (IReflexTarget target in targets)
            {
                AOEReflexTarget aoeTarget = target as AOEReflexTarget;
                if (aoeTarget != null)
                {
                    ProcessAOETestReflexTarget(aoeTarget, requisition);
                }
            }

        }

        private void ProcessAOETestReflexTarget(AOEReflexTarget aoeTarget, Model.Requisition requisition)
        {
            // Applies to the first order with the target test code. Targets for tests that are not
            // ordered are ignored.
            var ordTest = requisition.Orders.Where(o => o.TestCode == aoeTarget.OrderedTestCode).FirstOrDefault();
            if (ordTest != null)
            {
                var ordAOE = ordTest.AOEResults.Where(r => r.ResultCode == aoeTarget.ResultCode).FirstOrDefault();
                if (ordAOE == null)
                {
                    ordAOE = new OrderedTestAOEResult()
                    {
                        ResultCode = aoeTarget.ResultCode,
                        ResultCodeSequence = 0
                    };

                    ordTest.AOEResults.Add(ordAOE);
                }

                // An answer the user already gave is never overwritten by a reflex value.
                if (string.IsNullOrEmpty(ordAOE.ResultValue))
                {
                    ordAOE.ResultValue = aoeTarget.ResultValue;
                }
            }
        }

        /// <summary>
        /// Retrieves the site code assigned to a client that pertains to the order record.
        /// If a site code has not been loaded for the account, then a blank site code object 
        /// is returned.  Otherwise the matched code is returned.
        /// 
        /// Example: a blank site code is needed immediately for form printing when a requisition is new (not saved).
        /// This method will retrieve the existing site codes keyed off of account type.
        /// </summary>
        /// <param name="account"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        private SiteCode GetOrderSiteCode(ClientAccount account, OrderedTest order)
        {
            SiteCode s;

            // Accounts with no site code for this accession type get a blank code, so printing
            // still has a value.
            if (account.SiteCodes.ContainsKey(order.AccessionType))
            {
                s = account.SiteCodes[order.AccessionType];
            }
            else
            {
                s = new SiteCode() { Code = "", Facility = "" };
            }

            return s;
        }

        public void SyncAccessionTypes(ClientAccount account, Model.Requisition requisition)
        {
            //
            //Sync up bill types automatically when the user changes the accession types.
            //
            AccessionType accessionType = AccessionType.HistReview;

            //
            //Pick up the lowest accession type from our two accession types.
            //
            var clinicalTests = requisition.Orders.Where(o => o.Test.AccessionType == AccessionType.ClinicalLab);
            if (clinicalTests.Count() > 0)
            {
                accessionType = AccessionType.ClinicalLab;
            }

            var histTests = requisition.Orders.Where(o => o.Test.AccessionType == AccessionType.HistReview);

            //
            //Now loop throuch all hist tests and sync up the accession and the bill type for the test.
            //
            foreach (OrderedTest hist in histTests)
            {
                if (hist != null)
                {
                    if (hist.AccessionType != accessionType)
                    {
                        hist.AccessionType = accessionType;
                    }
                }
            }
        }

        private void SyncIcd9Codes(Model.Requisition requisition, AccessionType accessionType)
        {
            //
            //Collect any ICDs to be updated across all tests.
            //
            Dictionary<string, IcdCode> icdsToCascade = new Dictionary<string, IcdCode>();

            foreach (var order in requisition.Orders)
            {
                if (order.AccessionType == accessionType)
                {
                    foreach (var icd in order.IcdCodes)
                    {
                        // The first ICD seen for each code wins. The union covers only orders of
                        // the given accession type.
                        if (!icdsToCascade.ContainsKey(icd.Code))
                        {
                            icdsToCascade.Add(icd.Code, icd);
                        }
                    }
                }
            }

            //
            //Now, loop through all orders and ensure that each contains
            //all of the codes being cascaded.
            //
            foreach (var order in requisition.Orders)
            {
                foreach (var icd in icdsToCascade.Values)
                {
                    //
                    //Only for orders on the same accession type though.
                    //
                    if (order.AccessionType == accessionType && !order.IcdCodes.Contains(icd))
                    {
                        order.IcdCodes.Add(icd);
                    }
                }
            }
        }

        private void RefreshAOEPrompts(OrderedTest order)
        {
            // Orders loaded without prompts get an empty bound list so the merge below has
            // something to work on.
            if (order.AOEPrompts == null)
            {
                order.AOEPrompts = new BindingList<OrderedTestAOEPrompt>();
            }

            // Order matters here. Prompts are built from the test definition and current results,
            // then merged into the bound list, then given result objects. Unused hidden system
            // prompts are dropped after that, and only then are results with no prompt removed.
            // Running the cleanup before the mapping would delete results that were about to be
            // attached.
            var newPrompts = BuildAOEPrompts(order);
            SyncAOEPromptsToOrder(order, newPrompts);
            MapAOEValuesToPrompts(order);
            CleanUpUnusedSystemPrompts(order);
            CleanUpUnmappedResults(order);
        }

        private void CleanUpUnusedSystemPrompts(OrderedTest order)
        {
            List<OrderedTestAOEPrompt> promptsToRemove = new List<OrderedTestAOEPrompt>();

            foreach (var prompt in order.AOEPrompts)
            {
                //Clean-up process for hidden system prompts that may have gotten left
                //out during previous routines.
                if (prompt.DataType == AOEDataType.System &&
                        prompt.IsVisible == false && string.IsNullOrEmpty(prompt.AOEResultValue))
                {
                    promptsToRemove.Add(prompt);
                }
            }

            foreach (var aoePrompt in promptsToRemove)
            {
                //
                //Don't need to remove results, handled by call above in method that
                //removes stale results that can't be mapped to existing prompts.  This change was made
                //for AppLogic #210976.  We also could potentially be misfiring bool checks in the
                //data entry due to the additional unwarranted results still being hung around on
                //existing ordes (AG_COM) being hidden.
                //
                order.AOEPrompts.Remove(aoePrompt);
            }
        }

        /// <summary>
        /// This syncronizes a list of new AOE prompts to the list that currently belongs to the order.
        /// Required and Visible properties are synced up, new prompts are inserted into the list of
        /// prompts, and old prompts are removed.  If an old prompt is removed, then that prompt's result
        /// is removed too.
        /// </summary>
        /// <param name="order"></param>
        private void SyncAOEPromptsToOrder(OrderedTest order, List<OrderedTestAOEPrompt> newPrompts)
        {
            BindingList<OrderedTestAOEPrompt> existingPrompts = order.AOEPrompts;

            List<OrderedTestAOEPrompt> promptsToRemove = new List<OrderedTestAOEPrompt>();

            foreach (OrderedTestAOEPrompt np in newPrompts)
            {
                OrderedTestAOEPrompt ep = existingPrompts.Where(p => p.ResultCode == np.ResultCode && p.ResultSequence == np.ResultSequence).FirstOrDefault();

                if (ep == null)
                {
                    //Not found - must be a new prompt!
                    if (existingPrompts.Count == 0)
                    {
                        //First one in the list!
                        existingPrompts.Add(np);
                    }
                    else
                    {
                        //Insert by sequence!
                        bool inserted = false;
                        // An empty list never reaches this loop; the branch above adds the first
                        // prompt directly.
                        for (int i = 0; i < existingPrompts.Count && !inserted; i++)
                        {
                            // The new prompt goes in front of the first existing prompt it does
                            // not sort after, and at the end when it sorts after all of them. If
                            // existing sequences are 1, 3, 5, a new 4 lands before 5 and a new 6
                            // is added at the end. This keeps a sorted list sorted without
                            // re-sorting the bound list.
                            if (np.CompareTo(existingPrompts[i]) <= 0)
                            {
                                existingPrompts.Insert(i, np);
                                inserted = true;
                            }
                            else if (i == existingPrompts.Count - 1)
                            {
                                existingPrompts.Add(np);
                                inserted = true;
                            }
                        }
                    }
                }
                else
                {
                    //Found existing prompt, just need to check some bits!
                    ep.IsRequired = np.IsRequired;
                    ep.IsVisible = np.IsVisible;
                }
            }

            //
            //Identify existing prompts to be removed.
            //
            foreach (OrderedTestAOEPrompt ep in existingPrompts)
            {
                // Any existing prompt whose code and sequence are not in the rebuilt list is
                // removed together with its result.
                OrderedTestAOEPrompt np = newPrompts.Where(p => p.ResultCode == ep.ResultCode && p.ResultSequence == ep.ResultSequence).FirstOrDefault();

                if (np == null)
                {
                    //Existing prompt not found in the new collection - mark for removal!
                    promptsToRemove.Add(ep);
                }
            }

            foreach (OrderedTestAOEPrompt ep in promptsToRemove)
            {
                //Clean up results!
                if (ep.AOEResult != null && order.AOEResults.Contains(ep.AOEResult))
                {
                    order.AOEResults.Remove(ep.AOEResult);
                }

                //Remove prompt!
                if (existingPrompts.Contains(ep))
                {
                    existingPrompts.Remove(ep);
                }
            }
        }

        /// <summary>
        /// Adds an ICD code to all orders on a requisition for an already existing ICD code that the requisition contains.
        /// </summary>
        /// <param name="icd"></param>
        public void AddIcd(IcdCode icd, Model.Requisition requisition, AccessionType accessionType)
        {
            // Null when a plain ICD code is passed, in which case the OrderBy below gives no
            // preference by type.
            TestIcdDefault passedDefault = icd as TestIcdDefault;
            
            // Only orders of the given accession type are changed.
            foreach (var order in requisition.Orders.Where(o => o.AccessionType == accessionType))
            {
                IcdCode existingIcd = order.IcdCodes.Where(i => i.Code == icd.Code && i.CodingSystem == icd.CodingSystem).FirstOrDefault();

                //
                //If the ICD is contained in the Test defaults specified and multiple defaults contain this ICD, then
                //the ICD default state is honored and selected in place of the passed state if it is not the un-required
                //and mapped state.
                //
                var icdDefault = order.Test.IcdDefaults
                    .Where(idef => idef.Code == icd.Code && idef.CodingSystem == icd.CodingSystem)
                    .OrderBy(idef => passedDefault != null && idef.IcdType.Equals(passedDefault.IcdType) ? 1 : 2)
                    .FirstOrDefault();

                if (icdDefault != null)
                {
                    icd = icdDefault;

                    //
                    //Remove any existing IcdCode and add the base Icd to the list.  Preserves insert order behavior
                    //when bumping from NC to C ICD Types.
                    //
                    if (existingIcd != null)
                    {
                        if (!existingIcd.Equals(icd))
                        {
                            order.IcdCodes.Remove(existingIcd);
                            // The default replaces any differing existing entry and is put at the
                            // front of the list.
                            order.IcdCodes.Insert(0, icd);
                        }
                    }
                    else
                    {
                        order.IcdCodes.Insert(0, icd);
                    }

                    //
                    //Remove any old default type ICD codes on any orders for this ICD where multiple forms
                    //of the Icd are the default on the order.
                    //
                    foreach (var idef in order.IcdCodes.Where(i => i is TestIcdDefault && !i.Equals(icdDefault)
                        && order.Test.IcdDefaults.Contains(i) && order.Test.IcdDefaults.Contains(icdDefault)).ToList())
                    {
                        order.IcdCodes.Remove(idef);
                    }

                    //
                    //If the ICD is defined as a default code, then add the add the order ICD
                    //to the collection.
                    //
                    if (order.Test.IcdDefaults.Any(idef => idef.IcdType.Equals(icdDefault.IcdType)))
                    {
                        order.DiagnosisType = icdDefault.IcdType;
                    }
                }
                else
                {
                    // A code that is not a test default is added at the end, and only when not
                    // already present.
                    if (existingIcd == null)
                    {
                        //Just add the guy...
                        order.IcdCodes.Add(icd);
                    }
                }
            }
        }

        public void RemoveIcd(IcdCode icd, Model.Requisition requisition, AccessionType accessionType)
        {
            //Determine the "null" diagnosis type to use if the ICD being removed is the requisitions current choice.
            IcdDiagnosisType diagType = IcdDiagnosisType.Diagnostic;

            TestIcdDefault icdDefault = icd as TestIcdDefault;
            if (icdDefault != null)
            {
                diagType = icdDefault.IcdType;
            }

            foreach (var order in requisition.Orders.Where(o => o.AccessionType == accessionType))
            {
                //Loop through ordered ICD codes...
                for (int i = 0; i < order.IcdCodes.Count; i++)
                {
                    // Matches on code only, whatever the coding system.
                    if (order.IcdCodes[i].Code == icd.Code)
                    {
                        order.IcdCodes.RemoveAt(i--);
                    }

                    if (object.Equals(order.DiagnosisType, diagType))
                    {
                        order.DiagnosisType = IcdDiagnosisType.Diagnostic;
                    }
                }
            }
        }

        #endregion AOE

        #region Billing Type

        /// <summary>
        /// Returns a collection of billing types that is allowable for the account and then returns a string associated with that type.
        /// </summary>
        /// <param name="accountNo"></param>
        /// <returns></returns>
        public List<KeyValuePair<BillingType, String>> GetAllowedBillingTypesForBinding(ClientAccount account)
        {
            //
            //Gets the string enum name from the generic enum utility.  This is to properly
            //support and the description attributes that we have on a few enums like BillingType.
            //
            List<KeyValuePair<BillingType, String>> rlst = new List<KeyValuePair<BillingType, String>>();

            // EClient is offered only when at least one of the account's three bill types is
            // EClient. Insurance and self-pay are always offered, in that order.
            if (account.PapBillType == BillingType.ClientBill ||
                account.SurgicalBillType == BillingType.ClientBill ||
                account.LabBillType == BillingType.ClientBill)
            {
                rlst.Add(new KeyValuePair<BillingType, string>(
                    BillingType.ClientBill,
                    EnumUtil<BillingType>.GetEnumAsString(BillingType.ClientBill)));
            }

            rlst.Add(new KeyValuePair<BillingType, String>(
                BillingType.PatientBill,
                EnumUtil<BillingType>.GetEnumAsString(BillingType.PatientBill)));

            rlst.Add(new KeyValuePair<BillingType, String>(
                BillingType.PatientSelfPay,
                EnumUtil<BillingType>.GetEnumAsString(BillingType.PatientSelfPay)));

            return rlst;
        }

        /// <summary>
        /// Given the accountNo from params, return the billing type as a BillingType object.  
        /// This deserializes the accession type string put into the requisition for a billing type.
        /// </summary>
        /// <param name="requisition"></param>
        /// <returns></returns>
        public BillingType GetDefaultBillingType(AccessionType accessionType, ClientAccount account)
        {
            BillingType bt;

            switch (accessionType)
            {
                // Clinical and history go to the pap bill type, FNA and generic-label to the lab
                // bill type, and PapDirect to Unspecified. Every other type falls to the surgical
                // bill type.
                case AccessionType.ClinicalLab:
                case AccessionType.HistReview:
                    bt = account.PapBillType;
                    break;

                case AccessionType.FNANotHeld:
                case AccessionType.FNAHeld:
                case AccessionType.GenericLabel1:
                case AccessionType.GenericLabel2:
                case AccessionType.GenericLabel3:
                    bt = account.LabBillType;
                    break;

                case AccessionType.PapDirect:
                    bt = BillingType.None;
                    break;
                
                default:
                    bt = account.SurgicalBillType;
                    break;
            }

            return bt;
        }

        #endregion

        #region Search

        /// <summary>
        /// Returns requisition matching query parameters.
        /// </summary>
        /// <param name="status"></param>
        /// <param name="accessionType"></param>
        /// <param name="transportZone"></param>
        /// <param name="ssn"></param>
        /// <param name="mrn"></param>
        /// <param name="showSubReqs">
        /// Uses 3 states: false means only MAIN reqs; 
        /// blank means MAIN and SUB reqs; 
        /// true means only SUB reqs.
        /// </param>
        /// <returns></returns>
        public List<RequisitionSearchResult> SearchRequisitionsByQuery(string accountNo, string pscCode, string status, DateTime? fromReqDate, DateTime? toReqDate,
            AccessionType? accessionType, TransportZone? transportZone, string ssn, string mrn, bool showSubReqs)
        {
			return UserAccess.CurrentUser.PathConnectWebServiceProxy.SearchRequisitionsByQuery(accountNo, pscCode,
				status, fromReqDate, toReqDate, accessionType, transportZone, ssn, mrn, showSubReqs);
		}

        /// <summary>
        /// Gets Todays Requisitions
        /// Uses pscCode to get all requisitions for a Phlebotomist Location.
        /// </summary>
        /// <param name="accountNo"></param>
        /// <param name="pscCode"></param>
        /// <returns></returns>
        public List<RequisitionSearchResult> GetTodaysRequisitions(string accountNo, string pscCode)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.SearchRequisitionsForDate(accountNo, pscCode, DateTime.Today, false);
        }

        public List<RequisitionSearchResult> SearchRequisitionsByManifestId(string accountNo, string pscCode, string manifestId, bool showSubReqs)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.SearchRequisitionsByManifestId(accountNo, pscCode, manifestId, showSubReqs);
        }

        public int GetRequisitionCountByManifestId(string accountNo, string pscCode, string manifestId)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetRequisitionCountByManifestId(accountNo, pscCode, manifestId);
        }

        #endregion

        #region Order Methods

        /// <summary>
        /// The AOE can be tied directly to WOPI prompts, which contain a 
        /// custom pick list for direct mapping to what is set on orders. 
        /// The pick list is broken out/delimited into an array.  
        /// Each AOE can be assigned a distinct result for mapping it back to the order.
        /// </summary>
        /// <param name="requisition"></param>
        /// <param name="order"></param>
        /// <param name="resultCode"></param>
        /// <param name="resultValue"></param>
        /// <param name="resultSequence"></param>
        public void UpdateRequisitionForAOEChange(ClientAccount account, Model.Requisition requisition, OrderedTest order)
        {
            RefreshAOEPrompts(order);

            if (order.Test.AccessionType == AccessionType.ClinicalLab || 
                order.Test.AccessionType == AccessionType.HistReview)
            {
                SyncAOEResultsToReqFromTest(requisition, order);
                SyncAccessionTypes(account, requisition);
            }

            //
            //Now - update the specimens due to any possible changes.  This is mainly for PAP
            //tests that wonbt get added until the AOE says "add me".
            //
            Specimens.GetHandlerForRequisition(requisition).UpdateSpecimensFromAOE(order.AccessionType, requisition);
        }

        /// <summary>
        /// Syncs AOE responses applicable to all tests/orders in order.
        /// For example: HETERO, which when answered in any AOE prompt 
        /// for any test, should be updated in the prompt list for all other orders.
        /// </summary>
        /// <param name="requisition"></param>
        /// <param name="order">Specific order that is being updated.</param>
        private void SyncAOEResultsToReqFromTest(Model.Requisition requisition, OrderedTest order)
        {
            // Copies this order's answers to other clinical or history orders. Only prompts with
            // the same code and sequence, an existing empty result, and an allowed value are
            // filled.
            if (order.AccessionType == AccessionType.ClinicalLab || order.AccessionType == AccessionType.HistReview)
            {
                foreach (var prompt in order.AOEPrompts)
                {
                    var promptsToUpdate = from o in requisition.Orders
                                          from p in o.AOEPrompts
                                          where (o.AccessionType == AccessionType.ClinicalLab || o.AccessionType == AccessionType.HistReview)
                                             && o != order
                                             && p.ResultCode == prompt.ResultCode
                                             && p.ResultSequence == prompt.ResultSequence
                                             && !string.IsNullOrEmpty(prompt.AOEResultValue)
                                             && prompt.IsValid
                                          select p;

                    // Materialised first, because assigning AOEResultValue changes the values the
                    // query filters on.
                    foreach (var ag in promptsToUpdate.Where(a => a.AOEResult != null && a.AOEResultValue.Length == 0).ToList())
                    {
                        if (ag.HasAllowedValue(prompt.AOEResultValue))
                        {
                            ag.AOEResultValue = prompt.AOEResultValue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Syncs result from the AOE on other orders to be updated in the prompts on this specific test.  
        /// For example: if HETER changes from N to Y on another clinical test, then when a new Clinical test is added, 
        /// then HETER should be synced to Y from the already existing order.
        /// </summary>
        /// <param name="requisition"></param>
        /// <param name="order"></param>
        private void SyncAOEResultsToTestFromReq(Model.Requisition requisition, OrderedTest order)
        {
            // Pulls a value from the first other clinical or history order that has an answer for
            // the same code and sequence. It fills only an empty prompt and only with a value the
            // prompt allows.
            if (order.AccessionType == AccessionType.ClinicalLab || order.AccessionType == AccessionType.HistReview)
            {
                foreach (var prompt in order.AOEPrompts)
                {
                    var otherPrompts = from o in requisition.Orders
                                       from p in o.AOEPrompts
                                       where (o.AccessionType == AccessionType.ClinicalLab || o.AccessionType == AccessionType.HistReview)
                                          && o != order
                                          && p.ResultCode == prompt.ResultCode
                                          && p.ResultSequence == prompt.ResultSequence
                                          && !string.IsNullOrEmpty(p.AOEResultValue)
                                       select new { O = o, P = p };

                    if (otherPrompts.FirstOrDefault() != null)
                    {
                        var otherPrompt = otherPrompts.FirstOrDefault().P;

                        if (prompt.AOEResult != null && prompt.AOEResultValue == string.Empty && prompt.HasAllowedValue(otherPrompt.AOEResultValue))
                        {
                            prompt.AOEResultValue = otherPrompt.AOEResultValue;
                        }
                    }
                }
            }
        }

        private void UpdateHPVReflexFromHPVOrders(Model.Requisition requisition)
        {
            // Uses the first HPVRF result found on any order.
            var hpvrflx = requisition.Orders.Select(o => new { o, a = o.AOEResults }).SelectMany(t => t.a, (t, ar) => new { t.o, a = ar }).Where(t => t.a.ResultCode == "HPVRF").Select(t => new { Order = t.o, AOEResult = t.a }).FirstOrDefault();

            if (hpvrflx != null)
            {
                var hpvLRF = hpvrflx.Order;
                var aoe = hpvrflx.AOEResult;

                if (hpvLRF != null && aoe != null)
                {
                    var orders = requisition.Orders.Where(o => o.TestCode.StartsWith("0HPV") && o.AccessionType == AccessionType.ClinicalLab);
                    bool requiredHRRF = false;
                    bool requiredLRRF = false;

                    foreach (var ord in orders)
                    {
                        if (ord.TestCode == "0HPVH")
                        {
                            requiredHRRF = true;
                        }

                        if (ord.TestCode == "0HPVL")
                        {
                            requiredLRRF = true;
                        }
                    }

                    // An ordered 0HPVL takes priority over 0HPVH. With neither ordered, the
                    // existing value is kept.
                    if (requiredLRRF)
                    {
                        aoe.ResultValue = "HPVHLREG";
                    }
                    else if (requiredHRRF)
                    {
                        aoe.ResultValue = "HPVHREG";
                    }
                }
            }
        }

        /// <summary>
        /// Removes an order from the existing order collection.  It syncs up accession types between orders on the same accession type
        /// to sync renewed bill account types.  It also updates the speciment collection.
        /// </summary>
        /// <param name="requisition"></param>
        /// <param name="serReqId"></param>
        /// <param name="order"></param>
        public void RemoveOrder(ClientAccount account, Model.Requisition requisition, OrderedTest orderToRemove)
        {
            //
            //Remove the ordered test from the collection.
            //
            if (requisition.Orders.Contains(orderToRemove))
            {
                // The order is removed before the accession types are synced, so the sync no
                // longer counts it.
                requisition.Orders.Remove(orderToRemove);
            }

            //
            //Now perform any extra things that need to happen when a test is removed,
            //such as cleaning up specimens and recoding bill type.
            //
            if (orderToRemove.Test.AccessionType == AccessionType.ClinicalLab || orderToRemove.Test.AccessionType == AccessionType.HistReview)
            {
                SyncAccessionTypes(account, requisition);
            }

            // Only the V3 specimen handler removes specimens for a removed order; other handlers
            // leave specimens alone.
            SpecimensV3 bizSpecimens = Specimens.GetHandlerForRequisition(requisition) as SpecimensV3;
            if (bizSpecimens != null)
            {
                bizSpecimens.RemoveSpecimenForRemovedOrder(requisition, orderToRemove);
            }
        }

        public void UpdateIcdForDiagnosisType(OrderedTest order, Model.Requisition requisition, TestIcdDefault icdDefault)
        {
            if (order != null && icdDefault != null)
            {
                //
                //To respect what the state of the ICD is that is defined on the test and the type 
                //(NC (not-covered) or C (covered)), select the ICD and then set it as the default ICD code for this group.
                //Otherwise don't make any assumptions about how the ICD should be coded in the list because the radio
                //buttons are mutually exclusive.
                //
                TestIcdDefault testIcdDefault = order.Test.IcdDefaults
                    .Where(idef => idef.IcdType.Equals(icdDefault.IcdType) && idef.CodingSystem == icdDefault.CodingSystem).FirstOrDefault();

                if (testIcdDefault != null)
                {
                    icdDefault = testIcdDefault;
                }

                // Choosing Diagnostic or MCNonCovered clears every default-type code from this
                // test on orders of the same accession type. Any other type adds the code instead.
                if (object.Equals(icdDefault.IcdType, IcdDiagnosisType.Diagnostic) || object.Equals(icdDefault.IcdType, IcdDiagnosisType.MCNonCovered))
                {
                    //
                    //If no default diagnoses are set for the test, then a Dx IcdDiagnosisType gets set so that
                    //existing ICD codes on the requisition don't clutter other ICD types being selected.  This also
                    //will always revert the type of a code from regular to un-required when the un-required gets clicked
                    //on and the regular default code is selected.
                    //
                    var codesToRemove = order.IcdCodes.Where(i => i is TestIcdDefault && order.Test.IcdDefaults.Contains(i)).ToList();

                    //
                    //Have all the IcdCodes get removed except the one that was just selected.  
                    //
                    //Important note: this doesn't work for prompt and others where the prompts type received
                    //is the Dx activation, which removes all IcdCodes including the prompt IcdCode.  This
                    //works for orders that have a Dx activation.  For other stuff we'll save the states
                    //of the IcdCodes in the test and then re-add them if the state was not chanced to
                    //MCNonCovered or Diagnosis
                    //
                    foreach (IcdCode code in codesToRemove)
                    {
                        RemoveIcd(code, requisition, order.AccessionType);
                    }

                    order.DiagnosisType = icdDefault.IcdType;
                    // HCPCS is used only for Medicare requisitions whose selected default allows
                    // it for screening.
                    order.UseHCPCS = icdDefault.UseHCPCSForMedicareScreening && requisition.IsMedicare;
                }
                else
                {
                    AddIcd(icdDefault, requisition, order.AccessionType);
                    order.UseHCPCS = icdDefault.UseHCPCSForMedicareScreening && requisition.IsMedicare;
                }
            }
        }

        public OrderedTest GetOrder(Model.Requisition requisition, String testCode)
        {
            return requisition.Orders.Where(o => o.TestCode == testCode).FirstOrDefault();
        }

        /// <summary>
        /// Sets the pay method for each order to the new value. Used for initial pay method set
        /// and eclient bill type alternevely unifying pay methods across all orders.
        /// </summary>
        /// <param name="requisition"></param>
        /// <param name="current"></param>
        /// <param name="payMethod"></param>
        public void UpdatePayMethodForAllOrders(Model.Requisition requisition, BillingType payMethod, ClientAccount account)
        {
            foreach (var order in requisition.Orders)
            {
                order.PayMethod = payMethod;
            }

            // Minimal patient data is allowed only for self-pay, and only if the account allows
            // it. Any other pay method turns it off. Without a patient only the pay methods change.
            if (requisition.Patient != null)
            {
                if (payMethod == BillingType.PatientSelfPay)
                {
                    requisition.Patient.AllowMinimalData = account.AllowMinimumPatientData;
                }
                else
                {
                    requisition.Patient.AllowMinimalData = false;
                }
            }
        }

        /// <summary>
        /// Passes through the orders, and where the AccessionType matches when the user changes the pay method on a particular
        /// accession method, then update the entire group.
        /// </summary>
        /// <param name="payType"></param>
        /// <param name="accessionType"></param>
        public void UpdatePayMethod(Model.Requisition requisition, BillingType payMethod, AccessionType accessionType, ClientAccount account)
        {
            bool foundNonSelfPay = false;

            foreach (OrderedTest order in requisition.Orders)
            {
                if (order.AccessionType == accessionType)
                {
                    order.PayMethod = payMethod;
                }

                if (order.PayMethod != BillingType.PatientSelfPay)
                {
                    foundNonSelfPay = true;
                }
            }

            // Patient can be null here, in which case only the pay methods change.
            if (requisition.Patient != null)
            {
                if (foundNonSelfPay)
                {
                    requisition.Patient.AllowMinimalData = false;
                }
                else
                {
                    requisition.Patient.AllowMinimalData = account.AllowMinimumPatientData;
                }
            }
        }

        private BillingType GetOrderBillingType(Model.Requisition requisition, AccessionType accessionType, ClientAccount account)
        {
            BillingType type = BillingType.None;

            foreach (OrderedTest order in requisition.Orders)
            {
                // The last order of the same accession type with a set pay method decides.
                // Research cases with none fall back to self-pay, and everything else falls back
                // to the account default.
                if (order.AccessionType == accessionType && order.PayMethod != BillingType.None)
                {
                    type = order.PayMethod;
                }
            }

            //
            //Research use studies
            //
            if (type == BillingType.None)
            {
                if (requisition.IsResearchCase)
                {
                    type = BillingType.PatientSelfPay;
                }
                else
                {
                    type = GetDefaultBillingType(accessionType, account);
                }
            }

            return type;
        }

        public void SyncCollectedTimeFromOrder(Model.Requisition requisition, OrderedTest currentOrder)
        {
            // Copies the current order's collection time to every other order of the same
            // accession type.
            var otherOrders = from o in requisition.Orders
                              where o != currentOrder && o.AccessionType == currentOrder.AccessionType
                              select o;

            foreach (var o in otherOrders)
            {
                o.CollectedDateTime = currentOrder.CollectedDateTime;
            }
        }

        #endregion Order Methods

        /// <summary>
        /// Checks to see if the Requisition requires a compliance check on save.
        /// </summary>
        /// <param name="requisition"></param>
        /// <returns></returns>
        public bool RequiresComplianceCheck(ClientAccount account, Model.Requisition requisition)
        {
            //
            //Compliance checks are to be performed on tests where insurance billing type is selected and 
            //only in the case of clients that we bill through SS and not self-pay; insurance selected records only.
            //
            List<AccessionType> clinicalAccessionTypes = new List<AccessionType> { 
                AccessionType.FNANotHeld,
                AccessionType.FNAHeld, 
                AccessionType.GenericLabel1,
                AccessionType.GenericLabel2,
                AccessionType.GenericLabel3 };

            // Needs a non-self-pay FNA or generic-label order, plus either a Medicare requisition
            // or a CAB client.
            bool reqInsurance = requisition.Orders.Any(
                o => o.PayMethod != BillingType.PatientSelfPay && clinicalAccessionTypes.Contains(o.AccessionType)) && 
                (requisition.IsMedicare || account.IsCabClient);

            //
            //Adding check for Medicare recs on requisition to make sure they also get checked 
            //since certain accession types (PAPs for example) don't get checked unless
            //the client is a CAB client.
            //
            bool medicareHistory = requisition.Orders.Any(o => o.AccessionType == AccessionType.HistReview) && requisition.IsMedicare;

            return reqInsurance | medicareHistory;
        }

        public bool RequiresPreAuthorizationCheck(ClientAccount account, Model.Requisition requisition)
        {
            // Only for accounts with predetermination turned on, and only when clinical or
            // molecular orders exist. Self-pay with no insurance and research cases are exempt.
            bool perform = account.DoInsurancePredetermination;
            if (perform)
            {
                bool requisitionhasClinicalOrders = requisition.HaveClinicalOrder();
                bool requisitionhasMolecularOrders = requisition.HaveMolecularOrder();
                perform = requisitionhasClinicalOrders || requisitionhasMolecularOrders;
                perform = perform && !requisition.IsNoInsuranceSelfPay && !requisition.IsResearchCase;
            }

            return perform;
        }

        public void ClearAllTestModifiers(Model.Requisition requisition)
        {
            foreach (OrderedTest order in requisition.Orders)
            {
                //
                //Clear the modifier.  AppLogic #187232.
                //
                if (!string.IsNullOrEmpty(order.Modifier))
                {
                    order.Modifier = string.Empty;
                }
            }
        }

        #region Hemato comp suggestion

        /// <summary>
        /// Static sweep.  If the test is hemato, and certain AOE criteria is met, 
        /// then the comprehensive check box gets checked off automatically.  The
        /// results of this check will determine what the possible AOE results are.
        /// </summary>
        /// <param name="order"></param>
        public bool RecommendComprehensiveForHemato(OrderedTest order)
        {
            bool rec = false;

            if (order.Test.AccessionType == AccessionType.HematoPathology)
            {
                bool comp = false;
                bool morph = false;
                bool flow = false;
                bool cyto = false;
                bool fsh = false;
                bool mol = false;

                foreach (var prompt in order.AOEPrompts)
                {
                    switch (prompt.ResultCode)
                    {
                        // Answers count only when exactly "Y". Comprehensive is suggested when it
                        // is not already selected, morphology and flow are both selected, and at
                        // least one of cyto, FISH or molecular is selected.
                        case "HMCOMP":
                            comp = prompt.AOEResultValue == "Y";
                            break;
                        case "HMMORPH":
                            morph = prompt.AOEResultValue == "Y";
                            break;
                        case "HMFLOW":
                            flow = prompt.AOEResultValue == "Y";
                            break;
                        case "HMCYTO":
                            cyto = prompt.AOEResultValue == "Y";
                            break;
                        case "HMFSH":
                            fsh = prompt.AOEResultValue == "Y";
                            break;
                        case "HMMOL":
                            mol = prompt.AOEResultValue == "Y";
                            break;
                        default:
                            break;
                    }
                }

                if (!comp && morph && flow && (cyto || fsh || mol))
                {
                    rec = true;
                }
            }

            return rec;
        }

        #endregion

        public void RemoveRequisitionFromManifest(RequisitionSearchResult requisition)
        {
            UserAccess.CurrentUser.PathConnectWebServiceProxy.RemoveRequisitionFromManifest(requisition);
        }

        public void AddRequisitionToManifest(RequisitionSearchResult requisition)
        {
            UserAccess.CurrentUser.PathConnectWebServiceProxy.AddRequisitionToManifest(requisition);
		}

		public bool AutoAccessionRequisition(Model.Requisition requisition)
		{
			return UserAccess.CurrentUser.PathConnectWebServiceProxy.PostRequisitionAutoAccession(requisition);
		}
    }
}
