using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ServiceModel;
using MiteTec.Business.Client;
using MiteTec.Model;
using MiteTec.Model.Enumerations;
using Xunit;

namespace MiteTec.Tests
{
    /// <summary>
    /// J29 (requisitions: load, save, cancel, auto-accession) and J30 (requisition search, manifest
    /// membership, manifests) through 004's Requisitions and Manifests against the PathConnect
    /// stand-in with its sample data: account 100 has R5001 (Jane Doe, complete, on open manifest
    /// M0001), R5002 (John Smith, pending) and R5003 (cancelled); M0002 is closed; account 200 has
    /// R5004 (one auto-accessionable order) on M0003.
    /// </summary>
    public class RequisitionsTests : IDisposable
    {
        private readonly StandIn _standIn = new StandIn(StandIn.SampleData());
        private readonly Requisitions _requisitions = new Requisitions();
        private readonly Manifests _manifests = new Manifests();
        private readonly ClientAccount _account;

        public RequisitionsTests()
        {
            _account = _standIn.SignInAt("labuser", "secret", "100").CurrentClient;
        }

        public void Dispose()
        {
            _standIn.Dispose();
        }

        /// <summary>
        /// The requisition as loaded, its orders collected an hour ago (a complete requisition's
        /// orders must have been collected within the past seven days), for an account that
        /// takes minimal patient data (the sample patients have no insurance).
        /// </summary>
        private Requisition Recent(string reqId)
        {
            _account.AllowMinimumPatientData = true;
            var requisition = _requisitions.GetRequisitionByReqId(_account, reqId);
            foreach (var order in requisition.Orders)
            {
                order.CollectedDateTime = DateTime.Now.AddHours(-1);
            }
            return requisition;
        }

        [Fact]
        public void J29_LoadSaveCancelAndAutoAccession()
        {
            var loaded = _requisitions.GetRequisitionByReqId(_account, "R5001");
            Assert.Equal("Doe", loaded.Patient.LastName);
            Assert.Equal("D10", loaded.OrderingPhysician);
            Assert.Equal(new[] { "CBC", "VITD", "UCUL" }, loaded.Orders.Select(o => o.TestCode));
            Assert.Equal("R5002", _requisitions.GetRequisitionByAccountAndPlacerOrderId(_account, "PO-1002").ReqId);
            Assert.Null(_requisitions.GetRequisitionByReqId(_account, "R5004"));

            var pending = _requisitions.GetRequisitionByReqId(_account, "R5002");
            var before = _requisitions.GetRequisitionLastUpdated("100", "R5002");
            var saved = _requisitions.SaveRequisition(_account, pending, false);
            Assert.Equal("P", saved.Status);
            Assert.True(_requisitions.GetRequisitionLastUpdated("100", "R5002") > before);

            _requisitions.CancelRequisition("100", "R5002", "labuser");
            var cancelled = _requisitions.GetRequisitionByReqId(_account, "R5002");
            Assert.Equal("C", cancelled.Status);
            Assert.Equal("labuser", cancelled.CancelledBy);

            Assert.False(_requisitions.AutoAccessionRequisition(loaded));
            var oak = (ClientAccount)UserAccess.CurrentUser.GetUserLocations().Single(l => (l as ClientAccount)?.AccountNo == "200");
            Assert.True(_requisitions.AutoAccessionRequisition(_requisitions.GetRequisitionByReqId(oak, "R5004")));
            var accessioned = _requisitions.GetRequisitionByReqId(oak, "R5004");
            Assert.Equal(new[] { "L" + DateTime.Now.ToString("yy") + "-0001" }, accessioned.AccessionNumbers);
            Assert.Equal(accessioned.AccessionNumbers[0], accessioned.Orders[0].AccessionNumber);
            Assert.False(_requisitions.AutoAccessionRequisition(accessioned));
        }

        [Fact]
        public void J30_SearchAndManifestMembership()
        {
            Assert.Equal(new[] { "R5001" }, _requisitions.SearchRequisitionsByQuery("100", null, "O", null, null, null, null, null, null, false).Select(r => r.ReqId));
            var day = new DateTime(2024, 1, 5);
            Assert.Equal(new[] { "R5001" }, _requisitions.SearchRequisitionsByQuery("100", null, null, day, day, null, TransportZone.Frozen, null, null, false).Select(r => r.ReqId));
            var smith = _requisitions.SearchRequisitionsByQuery("100", null, null, null, null, null, null, "222-33-4444", null, false).Single();
            Assert.Equal("Smith, John", smith.FullName);
            Assert.Equal(new[] { "ClinicalLab", "MicroBiology" },
                _requisitions.SearchRequisitionsByQuery("100", null, null, null, null, null, null, null, "M1001", true).Where(r => r.ReqId == "R5001").Select(r => r.AccessionType.ToString()));
            Assert.Empty(_requisitions.GetTodaysRequisitions("100", null));

            Assert.Equal(new[] { "R5001" }, _requisitions.SearchRequisitionsByManifestId("100", null, "M0001", false).Select(r => r.ReqId));
            smith.ManifestId = "M0001";
            _requisitions.AddRequisitionToManifest(smith);
            Assert.Equal(2, _requisitions.GetRequisitionCountByManifestId("100", null, "M0001"));
            _requisitions.RemoveRequisitionFromManifest(smith);
            Assert.Equal(1, _requisitions.GetRequisitionCountByManifestId("100", null, "M0001"));
        }

        [Fact]
        public void J30_Manifests()
        {
            Assert.Equal(new[] { "M0002", "M0001" }, _manifests.GetManifestsBySearch(_account, AccessionType.ClinicalLab, new DateTime(2024, 1, 1), null, false).Select(m => m.ManifestId));
            Assert.Equal(new[] { "M0001" }, _manifests.GetManifestsBySearch(_account, null, new DateTime(2024, 1, 1), null, true).Select(m => m.ManifestId));
            Assert.Equal(new[] { "Doe, Jane" }, _manifests.GetManifestByManifestId(_account, "M0001").Requisitions.Select(r => r.FullName));
            Assert.Null(_manifests.GetManifestByManifestId(_account, "M0003"));
            Assert.Equal("M0001", _manifests.GetOpenManifest(_account, AccessionType.ClinicalLab).ManifestId);

            var components = _manifests.GetManifestTestComponentsTz("M0001", null, null);
            Assert.Equal(new[] { "CBC NOSPN A", "VITD NOSPN F", "UCUL UCUP R" }, components.Select(c => c.TestCode + " " + c.SpecimenCode + " " + c.TransportZone));
            Assert.Equal(new[] { "VITD" }, _manifests.GetManifestTestComponentsTz("M0001", null, "F").Select(c => c.TestCode));
        }

        /// <summary>
        /// Saving: completing a valid requisition makes it and its orders "O"; an add-on
        /// requisition stays "A"; one whose orders are all cancelled becomes "C"; a new one gets
        /// the next id and is among today's requisitions; one without a patient is saved with its
        /// new add-on.
        /// </summary>
        [Fact]
        public void Save_StatusRules()
        {
            var completed = _requisitions.SaveRequisition(_account, Recent("R5002"), true);
            Assert.Equal("O", completed.Status);
            Assert.All(completed.Orders, o => Assert.Equal("O", o.Status));

            var allCancelled = _requisitions.GetRequisitionByReqId(_account, "R5002");
            foreach (var order in allCancelled.Orders)
            {
                order.Status = "C";
            }
            Assert.Equal("C", _requisitions.SaveRequisition(_account, allCancelled, true).Status);

            var addOn = _requisitions.GetRequisitionByReqId(_account, "R5001");
            addOn.Status = "A";
            Assert.Equal("A", _requisitions.SaveRequisition(_account, addOn, true).Status);

            var fresh = _requisitions.GetRequisitionByReqId(_account, "R5001");
            fresh.ReqId = null;
            fresh.Status = null;
            fresh.ReqDateTime = DateTime.Now;
            var saved = _requisitions.SaveRequisition(_account, fresh, false);
            Assert.Equal("R5005", saved.ReqId);
            Assert.Equal("P", saved.Status);
            Assert.Equal(new[] { "R5005" }, _requisitions.GetTodaysRequisitions("100", null).Select(r => r.ReqId));

            // A requisition without a patient takes a pay method and is saved with its new add-on.
            var noPatient = _requisitions.GetRequisitionByReqId(_account, "R5001");
            noPatient.Patient = null;
            noPatient.Status = "A";
            _requisitions.UpdatePayMethodForAllOrders(noPatient, BillingType.PatientSelfPay, _account);
            noPatient.Orders[0].IsAddOn = true;
            noPatient.Orders[0].Status = null;
            Assert.Equal("A", _requisitions.SaveRequisition(_account, noPatient, false).Status);
        }

        /// <summary>
        /// A requisition that fails 005's validation (no ordering physician) is saved pending even
        /// when completion is asked for, unless the account's interface completes all requisitions.
        /// </summary>
        [Fact]
        public void Save_InvalidRequisition_StaysPendingUnlessTheAccountForcesCompletion()
        {
            var invalid = Recent("R5002");
            Assert.True(invalid.IsValid, invalid.Error);
            invalid.Doctor = null;
            Assert.False(invalid.IsValid);
            Assert.Contains("An Ordering Physician must be specified.", invalid.Error);
            Assert.Equal("P", _requisitions.SaveRequisition(_account, invalid, true).Status);

            _account.InterfaceSettings.CompleteAllReqs = true;
            Assert.Equal("O", _requisitions.SaveRequisition(_account, invalid, true).Status);
        }

        [Fact]
        public void Cancel_CancelsEveryOrder_AndACancelledRequisitionCannotBeSaved()
        {
            _requisitions.CancelRequisition("100", "R5001", "labuser");
            var cancelled = _requisitions.GetRequisitionByReqId(_account, "R5001");
            Assert.All(cancelled.Orders, o => Assert.Equal("C", o.Status));
            Assert.ThrowsAny<FaultException>(() => _requisitions.SaveRequisition(_account, cancelled, false));
            Assert.ThrowsAny<FaultException>(() => _requisitions.CancelRequisition("100", "R9999", "labuser"));
        }

        /// <summary>
        /// Closing a manifest: it is no longer the open one and takes no requisitions; adding a
        /// requisition without a manifest then opens a new one.
        /// </summary>
        [Fact]
        public void Manifest_CloseAndOpen()
        {
            _manifests.UpdateManifestStatus(_account, "M0001", "Closed");
            Assert.Null(_manifests.GetOpenManifest(_account, AccessionType.ClinicalLab));
            var smith = _requisitions.SearchRequisitionsByQuery("100", null, "P", null, null, null, null, null, null, false).Single();
            smith.ManifestId = "M0001";
            Assert.ThrowsAny<FaultException>(() => _requisitions.AddRequisitionToManifest(smith));

            smith.ManifestId = null;
            _requisitions.AddRequisitionToManifest(smith);
            var opened = _manifests.GetOpenManifest(_account, AccessionType.ClinicalLab);
            Assert.Equal("M0004", opened.ManifestId);
            Assert.Equal(new[] { "R5002" }, opened.Requisitions.Select(r => r.ReqId));
        }

        /// <summary>
        /// RemoveIcd removes every entry with the code, also two in a row (here the same code under
        /// both coding systems), and also from an order whose diagnosis type is not chosen yet.
        /// </summary>
        [Fact]
        public void RemoveIcd_RemovesEveryEntryOfTheCode()
        {
            var requisition = _requisitions.GetRequisitionByReqId(_account, "R5002");
            var order = requisition.Orders[0];
            order.IcdCodes = new BindingList<IcdCode> { new Icd9Code { Code = "R73.09" }, new Icd10Code { Code = "R73.09" }, new Icd10Code { Code = "Z00.00" } };
            _requisitions.RemoveIcd(new Icd10Code { Code = "R73.09" }, requisition, AccessionType.ClinicalLab);
            Assert.Equal(new[] { "Z00.00" }, order.IcdCodes.Select(i => i.Code));

            // A test with several ICD defaults leaves the diagnosis type to the user.
            var test = SpecimensTests.CatalogueTest("PAP", AccessionType.ClinicalLab);
            test.TestRules = new List<MiteTec.Model.TestRule.TestRule>();
            test.IcdDefaults.Add(new TestIcdDefault { IcdCode = new Icd10Code { Code = "Z01.419" }, IcdType = IcdDiagnosisType.RoutineGyn });
            test.IcdDefaults.Add(new TestIcdDefault { IcdCode = new Icd10Code { Code = "Z00.00" }, IcdType = IcdDiagnosisType.Screening });
            var pap = _requisitions.AddOrder(_account, null, requisition, test);
            Assert.Null(pap.DiagnosisType);
            pap.IcdCodes = new BindingList<IcdCode> { new Icd10Code { Code = "Z00.00" } };
            _requisitions.RemoveIcd(new Icd10Code { Code = "Z00.00" }, requisition, AccessionType.ClinicalLab);
            Assert.Empty(pap.IcdCodes);
        }
    }
}
