// Stand-in for the PathConnect web service and its SiteMinder sign-in page, which can't be had here.
// This file: the requisitions area's manifest operations, computed from the stored requisitions.
using System.Collections.Generic;
using System.Linq;
using MiteTec.Model;
using MiteTec.Model.Enumerations;
using MiteTec.Model.Enumerations.Extensions;

namespace PathConnectStandIn
{
    public partial class PathConnectWebService
    {
        /// <summary>
        /// The location's requisitions on the manifest: one row per requisition, or with showSubReqs
        /// one per accession type of its orders.
        /// </summary>
        public List<RequisitionSearchResult> SearchRequisitionsByManifestId(string accountNo, string pscCode, string manifestId, bool showSubReqs)
        {
            var forPsc = RequireLocation(accountNo, pscCode);
            lock (_data)
            {
                return _data.Requisitions
                    .Where(r => r.ManifestId == manifestId && (forPsc ? r.PscCode == pscCode : r.AccountNo == accountNo))
                    .SelectMany(r => showSubReqs
                        ? r.Orders.GroupBy(o => o.AccessionType).Select(g => SearchRow(r, g.Key, g.ToList()))
                        : new[] { SearchRow(r, r.AccessionType, r.Orders.ToList()) })
                    .ToList();
            }
        }

        /// <summary>
        /// One row per order and assigned specimen (an order without specimens: one "NOSPN" row) of
        /// the user's requisitions on the manifest, optionally of one test code and one transport
        /// zone. Accession types are the manifest's one-letter codes, zones "A", "R" or "F".
        /// </summary>
        public List<ManifestTestComponentsTz> GetManifestTestComponentsTz(string manifestId, string testCode, string transportZone)
        {
            var user = CurrentUser();
            lock (_data)
            {
                var rows = new List<ManifestTestComponentsTz>();
                foreach (var requisition in _data.Requisitions.Where(r => r.ManifestId == manifestId && user.AccountNos.Contains(r.AccountNo)))
                {
                    foreach (var order in requisition.Orders.Where(o => string.IsNullOrEmpty(testCode) || o.TestCode == testCode))
                    {
                        foreach (var assignment in order.AssignedSpecimens.Count > 0 ? order.AssignedSpecimens.ToList() : new List<OrderedTestSpecimenAssignment> { null })
                        {
                            var specimen = assignment == null ? null : assignment.Specimen;
                            var zone = specimen == null ? order.TransportZone : specimen.TransportZone;
                            rows.Add(new ManifestTestComponentsTz
                            {
                                ReqId = requisition.ReqId,
                                ManifestId = manifestId,
                                AccessionType = order.AccessionType.ToAccessionTypeCode(true),
                                TestCode = order.TestCode,
                                TestDescription = order.TestName,
                                ComponentTest = assignment != null && assignment.TestComponent != null ? assignment.TestComponent.TestCode : order.TestCode,
                                SpecimenCode = specimen == null ? "NOSPN" : specimen.Container.SpecimenCode,
                                SpecimenID = specimen == null ? 0 : specimen.SampleId,
                                TransportZone = zone == TransportZone.Frozen ? "F" : zone == TransportZone.Refrigerated ? "R" : "A",
                                Priority = order.Priority.ToString().ToUpperInvariant()
                            });
                        }
                    }
                }
                return rows.Where(r => string.IsNullOrEmpty(transportZone) || r.TransportZone == transportZone).ToList();
            }
        }

        private static RequisitionSearchResult SearchRow(Requisition requisition, AccessionType accessionType, List<OrderedTest> orders)
        {
            return new RequisitionSearchResult
            {
                AccountNo = requisition.AccountNo, PscCode = requisition.PscCode, ReqId = requisition.ReqId,
                ReqDateTime = requisition.ReqDateTime, CollectedDateTime = requisition.CollectedDateTime,
                Status = requisition.Status, ManifestId = requisition.ManifestId, AccessionType = accessionType,
                TransportZone = orders.Aggregate(TransportZone.Unknown, (zone, o) => zone | o.TransportZone),
                Ssn = requisition.Ssn, Mrn = requisition.Mrn,
                LastName = requisition.Patient.LastName, FirstName = requisition.Patient.FirstName,
                DoctorName = requisition.Doctor == null ? null : requisition.Doctor.Name,
                OrderedTests = string.Join(",", orders.Select(o => o.TestCode)),
                OrderedTestNames = string.Join("|", orders.Select(o => o.TestName)),
                PlacerOrderID = requisition.PlacerOrderId, EnteredBy = requisition.EnteredBy
            };
        }
    }
}
