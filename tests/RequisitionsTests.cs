using System;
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
    /// M0001), R5002 (John Roe, pending) and R5003 (cancelled); M0002 is closed; account 200 has
    /// R5004 on M0003.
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

            Assert.True(_requisitions.AutoAccessionRequisition(loaded));
            var accessioned = _requisitions.GetRequisitionByReqId(_account, "R5001");
            var year = DateTime.Now.ToString("yy");
            Assert.Equal(new[] { "L" + year + "-0001", "M" + year + "-0001" }, accessioned.AccessionNumbers);
            Assert.False(_requisitions.AutoAccessionRequisition(accessioned));
        }
    }
}
