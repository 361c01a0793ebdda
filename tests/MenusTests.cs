using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using MiteTec.Business.Client;
using MiteTec.Model;
using MiteTec.Model.Enumerations;
using Xunit;

namespace MiteTec.Tests
{
    /// <summary>
    /// J16 and J22 to J26: menus, grid layouts and error messages, client-service events, add-on
    /// search, custom panels, the HL7 interface queue and the legacy print queue, through 004's
    /// classes signed in as labuser at account 100 to the stand-in with its sample data.
    /// </summary>
    public class MenusTests : IDisposable
    {
        private readonly StandIn _standIn = new StandIn(StandIn.SampleData());

        public MenusTests()
        {
            _standIn.SignInAt("labuser", "secret", "100");
        }

        public void Dispose()
        {
            _standIn.Dispose();
        }

        [Fact]
        public void MenusAndGridLayouts_ComeInTheirSequence_PerMenuAndPerAccountAndGrid()
        {
            Assert.Equal(new[] { "All", "Final", "Preliminary" }, new MenuItems().GetMenuItems("ReportStatus").Select(i => i.DisplayName));
            // "Pending" comes before "Complete", so items follow their stored sequence, not
            // alphabetical order.
            Assert.Equal(new[] { "Pending", "Complete" }, new MenuItems().GetMenuItems("AddOnStatus").Select(i => i.DisplayValue));
            Assert.Empty(new MenuItems().GetMenuItems("NoSuchMenu"));

            var grid = new GridLayout();
            // Layouts are kept per account and grid. Account 100 has three columns with SSN
            // hidden, account 200 has one column 120 wide, and 900 faults.
            var columns = grid.GetGridLayoutItems("100", "ReportSearch");
            Assert.Equal(new[] { "AccessionNo", "LastName", "SSN" }, columns.Select(c => c.ColumnName));
            Assert.Equal(new[] { true, true, false }, columns.Select(c => c.ColumnVisible));
            Assert.Equal(new[] { 120 }, grid.GetGridLayoutItems("200", "ReportSearch").Select(c => c.DisplayWidth));
            Assert.ThrowsAny<FaultException>(() => grid.GetGridLayoutItems("900", "ReportSearch"));
        }

        [Fact]
        public void ErrorMessages_HoldATextForEveryErrorTypeButTheFooter_AndBothFooters()
        {
            // Every ErrorType except Footer must have exactly one message. Both sides are sorted
            // before comparison, so the dictionary's order does not matter.
            var shown = Enum.GetValues(typeof(ErrorType)).Cast<ErrorType>().Where(t => t != ErrorType.Footer);
            Assert.Equal(shown.OrderBy(t => t), ErrorMessages.Messages.Keys.OrderBy(t => t));
            Assert.All(ErrorMessages.Messages.Values, m => Assert.False(string.IsNullOrWhiteSpace(m)));
            Assert.StartsWith("Invalid Event Code", ErrorMessages.Messages[ErrorType.ClientServiceInsertError]);
            Assert.Contains("contact Client Services", ErrorMessages.ClientServicesFooter);
            Assert.Contains("contact MiteTec IS Support", ErrorMessages.ITSupportFooter);
        }

        /// <summary>
        /// Sends one fixed event with the given type, account and PSC code, and returns the event
        /// code the service assigns.
        /// </summary>
        private static string InsertEvent(string eventType, string accountNo, string pscCode)
        {
            return new ClientServices().InsertClientServices(eventType, new DateTime(2024, 1, 8, 9, 0, 0), "Pickup", "Lab User", "555-0100",
                accountNo, "", "", "Main Street Clinic", "", "", "", "", "Two boxes", pscCode, "Please pick up two boxes.");
        }

        [Fact]
        public void ClientServiceEvent_GetsTheNextEventCode_AndCourierPickupsAreCountedPerAccountOrPsc()
        {
            var services = new ClientServices();
            // Before any insert, account 100 already counts one courier pickup.
            Assert.Equal(1, services.CheckClientServiceByCourierAccount("100", ""));

            // Codes are handed out in turn: the first insert gets "10" and the next gets "11".
            Assert.Equal("10", InsertEvent(ClientServiceEvent.CourierPickup.ToString(), "100", ""));
            Assert.Equal("11", InsertEvent(ClientServiceEvent.ITHelp.ToString(), "100", ""));

            // Only the courier pickup raises the count from 1 to 2. The ITHelp event is not
            // counted.
            Assert.Equal(2, services.CheckClientServiceByCourierAccount("100", ""));
            // With an empty account, the count goes by PSC code. Account 200 with a null PSC
            // counts zero.
            Assert.Equal(1, services.CheckClientServiceByCourierAccount("", "P01"));
            Assert.Equal(0, services.CheckClientServiceByCourierAccount("200", null));
            // MessageBody is the last argument of InsertClientServices, and this confirms it
            // reaches the stored event.
            Assert.Equal("Please pick up two boxes.", _standIn.Data.ClientServiceEvents.Single(e => e.EventCode == "10").MessageBody);
        }

        [Fact]
        public void ClientServiceEvent_OfAnUnknownType_ComesBackWithoutACode_AndAnotherAccountIsRefused()
        {
            // An unknown event type gives null instead of a code, and the store is expected to
            // hold 3 events afterwards.
            Assert.Null(InsertEvent("NoSuchEvent", "100", ""));
            Assert.Equal(3, _standIn.Data.ClientServiceEvents.Count);
            Assert.ThrowsAny<FaultException>(() => InsertEvent(ClientServiceEvent.CourierPickup.ToString(), "900", ""));
            Assert.ThrowsAny<FaultException>(() => new ClientServices().CheckClientServiceByCourierAccount("100", "P99"));
        }

        [Fact]
        public void AddOnSearch_FiltersByAccountStatusAndCollectionDates()
        {
            var addOns = new AddOns();
            // Account, status and both collection dates together leave only LIPID.
            var january = addOns.SearchAddOn("100", "Pending", new DateTime(2024, 1, 1), new DateTime(2024, 1, 31));
            Assert.Equal(new[] { "LIPID" }, january.Select(a => a.test_code));
            Assert.Equal("Brown", january[0].last_name);
            Assert.Equal(new DateTime(2024, 1, 5, 8, 0, 0), january[0].collected_date);

            // Null status and dates apply no filter, and results keep the order LIPID, TSH, A1C.
            Assert.Equal(new[] { "LIPID", "TSH", "A1C" }, addOns.SearchAddOn("100", null, null, null).Select(a => a.test_code));
            // An empty status also means no filter. A lower date bound alone drops LIPID, which
            // was collected before it.
            Assert.Equal(new[] { "TSH", "A1C" }, addOns.SearchAddOn("100", "", new DateTime(2024, 1, 6), null).Select(a => a.test_code));
            Assert.Equal(new[] { "CBC" }, addOns.SearchAddOn("200", "Pending", null, null).Select(a => a.test_code));
            Assert.ThrowsAny<FaultException>(() => addOns.SearchAddOn("900", null, null, null));
        }

        [Fact]
        public void CustomPanels_ListInsertUpdateAndEditTheirTests()
        {
            var panels = new CustomPanels();
            var list = panels.GetCustomPanelsByAccount("100");
            // Account 100 starts with two panels, listed in their sequence.
            Assert.Equal(new[] { "Annual Physical", "Cardiac Risk" }, list.CustomPanels.Select(p => p.Name));

            var diabetes = new MiteTec.Model.CustomPanel("100", "Diabetes", 3, true, new List<Test> { new Test { TestCode = "A1C", TestName = "Hemoglobin A1c" } });
            // The new panel gets PanelId 5. ChangedBy records "LU" for this user.
            Assert.Equal(5, panels.InsertCustomPanel(diabetes));
            Assert.Equal("LU", _standIn.Data.CustomPanels.Single(p => p.Panel.PanelId == 5).ChangedBy);

            var annual = list.CustomPanels[0];
            var cardiac = list.CustomPanels[1];
            // AddTest changes only the local panel. The service is told separately to add GLU and
            // to remove CRP.
            cardiac.AddTest(new Test { TestCode = "GLU", TestName = "Glucose" });
            panels.InsertCustomPanelTest(cardiac, "GLU");
            panels.RemoveCustomPanelTest(cardiac, "CRP");
            cardiac.Name = "Heart";
            cardiac.Sequence = 1;
            // The renamed panel is updated with true and still appears, first because of sequence
            // 1. The annual panel updated with false no longer appears in the list.
            panels.UpdateCustomPanel(cardiac, true);
            panels.UpdateCustomPanel(annual, false);

            var after = panels.GetCustomPanelsByAccount("100").CustomPanels;
            Assert.Equal(new[] { "Heart", "Diabetes" }, after.Select(p => p.Name));
            // The PanelIds show that "Heart" is the former cardiac panel and "Diabetes" is the one
            // just inserted.
            Assert.Equal(new[] { 1, 5 }, after.Select(p => p.PanelId));
            // CRP is gone and GLU is present, so both test changes reached the service.
            Assert.Equal(new[] { "GLU", "LIPID" }, after[0].Tests.Select(t => t.TestCode));
            Assert.Equal("Hemoglobin A1c", after[1].Tests.Single().TestName);
            // Account 200's panels are unaffected by the edits to account 100.
            Assert.Equal(new[] { "Well Child" }, panels.GetCustomPanelsByAccount("200").CustomPanels.Select(p => p.Name));
        }

        [Fact]
        public void CustomPanelEdits_AreRecordedUnderTheLoginName_WhenTheUserHasNoPathSysInits()
        {
            // The user's info is replaced with its fourth argument set to true, and the user signs
            // in again so the new info takes effect.
            _standIn.Data.Users[0].UserInfo = new PathConnectUserInfo("labuser", "Lab User", 7, true, DateTime.MinValue, null, UserRole.Client, false, false);
            _standIn.SignInAt("labuser", "secret", "100");
            var panels = new CustomPanels();

            panels.UpdateCustomPanel(panels.GetCustomPanelsByAccount("100").CustomPanels[0], true);
            // Panel 2 is the first one listed for 100, and its edit is now recorded under the
            // login name.
            Assert.Equal("labuser", _standIn.Data.CustomPanels.Single(p => p.Panel.PanelId == 2).ChangedBy);
            Assert.ThrowsAny<FaultException>(() => panels.InsertCustomPanel(new MiteTec.Model.CustomPanel("900", "Other", 1, true, new List<Test>())));
        }

        [Fact]
        public void HL7Queue_ListsByListenerDirectionAndType_TakesTheFirstN_RetypesAndDeletes()
        {
            var hl7 = new HL7Messages();
            // Messages are filtered by listener, direction and type, which gives 11 and 12.
            var orders = hl7.GetHL7Messages("LIS1", InterfaceDirection.In, "ORM");
            Assert.Equal(new[] { 11, 12 }, orders.Select(m => m.MessageId));
            Assert.Equal("S24-0202", orders[0].AccessionNo);
            // The count query has no listener argument and takes the first N matches.
            Assert.Equal(new[] { 11, 12 }, hl7.GetHl7MessagesByCount(2, InterfaceDirection.In, "ORM").Select(m => m.MessageId));
            Assert.Equal(new[] { 15 }, hl7.GetHl7MessagesByCount(5, InterfaceDirection.Out, "ORU").Select(m => m.MessageId));

            // Message 11 is deleted and message 12 is retyped to ADT.
            hl7.DeleteHL7Message(orders[0], 35.5);
            hl7.UpdateHL7MessageType(orders[1], "ADT");

            // 13 did not appear in LIS1's ORM list, so it belongs to another listener. It is now
            // the only inbound ORM left.
            Assert.Equal(new[] { 13 }, hl7.GetHl7MessagesByCount(5, InterfaceDirection.In, "ORM").Select(m => m.MessageId));
            // 12 now sits beside 14 under ADT.
            Assert.Equal(new[] { 12, 14 }, hl7.GetHL7Messages("LIS1", InterfaceDirection.In, "ADT").Select(m => m.MessageId));
        }

        [Fact]
        public void InterfaceMappings_GiveTheListenersPatientRelationAndBillingType()
        {
            var hl7 = new HL7Messages();
            // The mapping depends on listener, code and role. Code 02 is Spouse as LIS1's
            // subscriber, Other as LIS1's guarantor, and Child for LIS2.
            Assert.Equal(PatientRelation.Spouse, hl7.GetPatientRelationForInterface("LIS1", "02", "Subscriber"));
            Assert.Equal(PatientRelation.Other, hl7.GetPatientRelationForInterface("LIS1", "02", "Guarantor"));
            Assert.Equal(PatientRelation.Child, hl7.GetPatientRelationForInterface("LIS2", "02", "Subscriber"));
            // An unmapped relation code faults rather than falling back to a default.
            Assert.ThrowsAny<FaultException>(() => hl7.GetPatientRelationForInterface("LIS1", "99", "Subscriber"));

            // IsSelfPay survives the trip only because BillingType is read first.
            var selfPay = hl7.GetBillingTypeForInterface("LIS1", "P");
            Assert.Equal(BillingType.PatientBill, selfPay.BillingType);
            Assert.True(selfPay.IsSelfPay);
            Assert.False(hl7.GetBillingTypeForInterface("LIS1", "I").IsSelfPay);
            Assert.Equal(BillingType.CabBill, hl7.GetBillingTypeForInterface("LIS2", "C").BillingType);
            // An unmapped billing code gives null instead of a fault, unlike the relation mapping.
            Assert.Null(hl7.GetBillingTypeForInterface("LIS1", "X"));
        }

        [Fact]
        public void LegacyPrintQueue_ListsTheUsersWaitingAccessions_MarksOnePrinted_AndLooksUpItsAccount()
        {
            var print = new PrintService();
            // GetAccessions takes at most the given number of the user's waiting accessions.
            Assert.Equal(new[] { "S24-0101", "S24-0103" }, print.GetAccessions(2).Select(a => a.AccessionNo));

            // Once S24-0101 is marked printed, it drops out of the waiting list.
            print.UpdateStatus("S24-0101");

            var waiting = print.GetAccessions(10);
            Assert.Equal(new[] { "S24-0103", "S24-0104" }, waiting.Select(a => a.AccessionNo));
            Assert.Equal("Oak Avenue Pediatrics", print.GetClientAccountByAccountNo(waiting[0].AccountNo).Name);
            // S24-0102 is not among the waiting accessions, and marking it is expected to fault.
            Assert.ThrowsAny<FaultException>(() => print.UpdateStatus("S24-0102"));
        }
    }
}
