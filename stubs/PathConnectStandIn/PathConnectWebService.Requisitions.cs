// Stand-in for the PathConnect web service and its SiteMinder sign-in page, which can't be had here.
// This file: the requisition and manifest operations, over StandInData.Requisitions and
// StandInData.Manifests. A location is given as a PSC code or, when that is null, an account
// number; either must be one of the signed-in user's. Search rows and manifest test components are
// computed from the stored requisitions.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ServiceModel;
using MiteTec.Model;
using MiteTec.Model.Enumerations;
using MiteTec.Model.Enumerations.Extensions;

namespace PathConnectStandIn
{
    public partial class PathConnectWebService
    {
        private const string ManifestOpen = "Open";

        /// <summary>
        /// The account's requisition with this id; null when there is none.
        /// </summary>
        public Requisition GetRequisitionByReqId(string accountNo, string reqId)
        {
            RequireAccount(accountNo);
            lock (_data)
            {
                return FindRequisition(accountNo, reqId);
            }
        }

        /// <summary>
        /// When the account's requisition was last saved; null when there is no such requisition.
        /// </summary>
        public DateTime? GetRequisitionLastUpdated(string accountNo, string reqId)
        {
            RequireAccount(accountNo);
            lock (_data)
            {
                var requisition = FindRequisition(accountNo, reqId);
                return requisition == null ? null : requisition.LastUpdated;
            }
        }

        /// <summary>
        /// The account's requisition with this client (placer) order id; null when there is none.
        /// </summary>
        public Requisition GetRequisitionByAccountNoAndPlacerOrderId(string accountNo, string placerOrderId)
        {
            RequireAccount(accountNo);
            lock (_data)
            {
                return _data.Requisitions.FirstOrDefault(r => r.AccountNo == accountNo && r.PlacerOrderId == placerOrderId);
            }
        }

        /// <summary>
        /// Stores the requisition of one of the user's accounts: a new one (no ReqId) gets the next
        /// requisition id, an existing one replaces the stored one. A cancelled requisition cannot
        /// be saved again, and a complete one ("O") must pass the model's validation unless
        /// saveInvalidReq is set. Saving stamps LastUpdated. Returns the stored requisition.
        /// </summary>
        public Requisition SaveRequisition(Requisition requisition, bool saveInvalidReq)
        {
            RequireAccount(requisition.AccountNo);
            lock (_data)
            {
                Requisition stored = null;
                if (!string.IsNullOrEmpty(requisition.ReqId))
                {
                    stored = FindRequisition(requisition.AccountNo, requisition.ReqId);
                    if (stored == null)
                    {
                        throw new FaultException(string.Format("Requisition {0} does not exist.", requisition.ReqId));
                    }
                    if (stored.Status == "C")
                    {
                        throw new FaultException(string.Format("Requisition {0} is cancelled.", requisition.ReqId));
                    }
                }
                if (requisition.Status == "O" && !saveInvalidReq && !requisition.IsValid)
                {
                    throw new FaultException("The requisition is not valid: " + requisition.Error);
                }

                if (stored == null)
                {
                    requisition.ReqId = "R" + (_data.Requisitions.Select(r => Number(r.ReqId)).DefaultIfEmpty(5000).Max() + 1);
                    _data.Requisitions.Add(requisition);
                }
                else
                {
                    _data.Requisitions[_data.Requisitions.IndexOf(stored)] = requisition;
                }
                requisition.LastUpdated = DateTime.Now;
                return requisition;
            }
        }

        /// <summary>
        /// Cancels the account's requisition and all its orders, recording who and when.
        /// </summary>
        public void CancelRequisition(string accountNo, string reqId, string UserName)
        {
            RequireAccount(accountNo);
            lock (_data)
            {
                var requisition = FindRequisition(accountNo, reqId);
                if (requisition == null)
                {
                    throw new FaultException(string.Format("Requisition {0} does not exist.", reqId));
                }
                requisition.Status = "C";
                foreach (var order in requisition.Orders)
                {
                    order.Status = "C";
                }
                requisition.CancelledBy = UserName;
                requisition.CancelledDate = requisition.LastUpdated = DateTime.Now;
            }
        }

        /// <summary>
        /// Accessions a saved, complete requisition: each of its orders whose test is auto
        /// accessionable ("Y") and has no accession number yet gets the next number of its
        /// accession type (type code, year, sequence), as the lab system would. Returns whether any
        /// order was accessioned. The stored requisition is the one changed.
        /// </summary>
        public bool PostRequisitionAutoAccession(Requisition requisition)
        {
            RequireAccount(requisition.AccountNo);
            lock (_data)
            {
                var stored = FindRequisition(requisition.AccountNo, requisition.ReqId);
                if (stored == null || stored.Status != "O")
                {
                    return false;
                }
                var orders = stored.Orders.Where(o => o.Status != "C" && string.IsNullOrEmpty(o.AccessionNumber)
                    && o.Test != null && string.Equals(o.Test.AutoAccessionable, "Y", StringComparison.OrdinalIgnoreCase)).ToList();
                foreach (var sameType in orders.GroupBy(o => o.AccessionType))
                {
                    var prefix = string.Format("{0}{1:yy}-", sameType.Key.ToAccessionTypeCode(), DateTime.Now);
                    var accessionNo = prefix + (_data.Requisitions.SelectMany(r => r.Orders)
                        .Where(o => o.AccessionNumber != null && o.AccessionNumber.StartsWith(prefix))
                        .Select(o => Number(o.AccessionNumber.Substring(prefix.Length))).DefaultIfEmpty(0).Max() + 1).ToString("0000");
                    foreach (var order in sameType)
                    {
                        order.AccessionNumber = accessionNo;
                    }
                    stored.AccessionNumbers = stored.AccessionNumbers ?? new BindingList<string>();
                    stored.AccessionNumbers.Add(accessionNo);
                }
                if (orders.Count > 0)
                {
                    stored.LastUpdated = DateTime.Now;
                }
                return orders.Count > 0;
            }
        }

        /// <summary>
        /// The location's requisitions that match every given criterion (a null one matches all):
        /// status, requisition date from/to (whole days), accession type (of the requisition or
        /// of one of its orders), transport zone (of one of its orders), patient SSN and MRN.
        /// </summary>
        public List<RequisitionSearchResult> SearchRequisitionsByQuery(string accountNo, string pscCode, string status, DateTime? fromReqDate, DateTime? toReqDate, AccessionType? accessionType, TransportZone? transportZone, string ssn, string mrn, bool showSubReqs)
        {
            return SearchRows(accountNo, pscCode, showSubReqs, r =>
                (string.IsNullOrEmpty(status) || r.Status == status)
                && (fromReqDate == null || r.ReqDateTime.Date >= fromReqDate.Value.Date)
                && (toReqDate == null || r.ReqDateTime.Date <= toReqDate.Value.Date)
                && (accessionType == null || r.AccessionType == accessionType || r.Orders.Any(o => o.AccessionType == accessionType))
                && (transportZone == null || r.Orders.Any(o => (o.TransportZone & transportZone.Value) != 0))
                && (string.IsNullOrEmpty(ssn) || r.Ssn == ssn)
                && (string.IsNullOrEmpty(mrn) || r.Mrn == mrn));
        }

        /// <summary>
        /// The location's requisitions of that day.
        /// </summary>
        public List<RequisitionSearchResult> SearchRequisitionsForDate(string accountNo, string pscCode, DateTime orderDate, bool showSubReqs)
        {
            return SearchRows(accountNo, pscCode, showSubReqs, r => r.ReqDateTime.Date == orderDate.Date);
        }

        /// <summary>
        /// The location's requisitions on the manifest.
        /// </summary>
        public List<RequisitionSearchResult> SearchRequisitionsByManifestId(string accountNo, string pscCode, string manifestId, bool showSubReqs)
        {
            return SearchRows(accountNo, pscCode, showSubReqs, r => r.ManifestId == manifestId);
        }

        /// <summary>
        /// How many of the location's requisitions are on the manifest.
        /// </summary>
        public int GetRequisitionCountByManifestId(string accountNo, string pscCode, string manifestId)
        {
            return SearchRows(accountNo, pscCode, false, r => r.ManifestId == manifestId).Count;
        }

        /// <summary>
        /// Puts the requisition of the search row on the row's manifest, or, when the row names
        /// none, on its location's open manifest of the row's accession type (opening a new one
        /// when there is none). The manifest must be open.
        /// </summary>
        public void AddRequisitionToManifest(RequisitionSearchResult requisition)
        {
            RequireAccount(requisition.AccountNo);
            lock (_data)
            {
                var stored = RequireRequisition(requisition);
                var location = LocationOf(stored);
                Manifest manifest;
                if (string.IsNullOrEmpty(requisition.ManifestId))
                {
                    manifest = OpenManifest(location, requisition.AccessionType);
                    if (manifest == null)
                    {
                        manifest = new Manifest
                        {
                            ManifestId = "M" + (_data.Manifests.Select(m => Number(m.ManifestId)).DefaultIfEmpty(0).Max() + 1).ToString("0000"),
                            ManifestDateTime = DateTime.Now, LocationCode = location, Status = ManifestOpen,
                            AccessionType = requisition.AccessionType
                        };
                        _data.Manifests.Add(manifest);
                    }
                }
                else
                {
                    manifest = RequireOpenManifest(location, requisition.ManifestId);
                }
                stored.ManifestId = manifest.ManifestId;
                stored.LastUpdated = DateTime.Now;
            }
        }

        /// <summary>
        /// Takes the requisition of the search row off its manifest, which must be open.
        /// </summary>
        public void RemoveRequisitionFromManifest(RequisitionSearchResult requisition)
        {
            RequireAccount(requisition.AccountNo);
            lock (_data)
            {
                var stored = RequireRequisition(requisition);
                if (stored.ManifestId != null)
                {
                    RequireOpenManifest(LocationOf(stored), stored.ManifestId);
                }
                stored.ManifestId = null;
                stored.LastUpdated = DateTime.Now;
            }
        }

        /// <summary>
        /// The location's manifests of the accession type (null: all types) dated from fromDate
        /// (null: today) to toDate (null: no end), whole days; with openOnly only the open ones.
        /// Each carries its requisitions.
        /// </summary>
        public List<Manifest> GetManifestsBySearch(string accountNo, string pscCode, AccessionType? accessionType, DateTime? fromDate, DateTime? toDate, bool openOnly)
        {
            var location = LocationCode(accountNo, pscCode);
            lock (_data)
            {
                var from = (fromDate ?? DateTime.Today).Date;
                return _data.Manifests.Where(m => m.LocationCode == location
                        && (accessionType == null || m.AccessionType == accessionType)
                        && m.ManifestDateTime.Date >= from && (toDate == null || m.ManifestDateTime.Date <= toDate.Value.Date)
                        && (!openOnly || m.Status == ManifestOpen))
                    .OrderBy(m => m.ManifestDateTime)
                    .Select(WithRequisitions).ToList();
            }
        }

        /// <summary>
        /// The location's manifest with this id, with its requisitions; null when there is none.
        /// </summary>
        public Manifest GetManifestByManifestId(string accountNo, string pscCode, string manifestId)
        {
            var location = LocationCode(accountNo, pscCode);
            lock (_data)
            {
                var manifest = _data.Manifests.FirstOrDefault(m => m.LocationCode == location && m.ManifestId == manifestId);
                return manifest == null ? null : WithRequisitions(manifest);
            }
        }

        /// <summary>
        /// The location's open manifest of the accession type, with its requisitions; null when
        /// there is none (AddRequisitionToManifest opens one).
        /// </summary>
        public Manifest GetOpenManifest(string accountNo, string pscCode, AccessionType accessionType)
        {
            var location = LocationCode(accountNo, pscCode);
            lock (_data)
            {
                var manifest = OpenManifest(location, accessionType);
                return manifest == null ? null : WithRequisitions(manifest);
            }
        }

        /// <summary>
        /// Sets the status ("Open", "Closed") of the location's manifest.
        /// </summary>
        public void UpdateManifestStatus(string accountNo, string pscCode, string manifestId, string status)
        {
            var location = LocationCode(accountNo, pscCode);
            lock (_data)
            {
                var manifest = _data.Manifests.FirstOrDefault(m => m.LocationCode == location && m.ManifestId == manifestId);
                if (manifest == null)
                {
                    throw new FaultException(string.Format("Manifest {0} does not exist at {1}.", manifestId, location));
                }
                manifest.Status = status;
            }
        }

        /// <summary>
        /// One row per order and assigned specimen (an order without specimens: one "NOSPN" row) of
        /// the user's requisitions on the manifest, optionally only of one test code and one
        /// transport zone. Accession types are the manifest's one-letter codes, zones "A"
        /// (ambient), "R" (refrigerated) or "F" (frozen), priorities "ROUTINE" or "STAT".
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
                        var assignments = order.AssignedSpecimens.Count > 0 ? order.AssignedSpecimens.ToList()
                            : new List<OrderedTestSpecimenAssignment> { null };
                        foreach (var assignment in assignments)
                        {
                            var specimen = assignment == null ? null : assignment.Specimen;
                            var zone = specimen == null ? order.TransportZone : specimen.TransportZone;
                            rows.Add(new ManifestTestComponentsTz
                            {
                                ReqId = requisition.ReqId, ManifestId = manifestId,
                                AccessionType = order.AccessionType.ToAccessionTypeCode(true),
                                TestCode = order.TestCode, TestDescription = order.TestName,
                                ComponentTest = assignment != null && assignment.TestComponent != null ? assignment.TestComponent.TestCode : order.TestCode,
                                SpecimenCode = specimen == null ? "NOSPN" : specimen.Container.SpecimenCode,
                                SpecimenID = specimen == null ? 0 : specimen.SampleId,
                                TransportZone = (zone & TransportZone.Frozen) != 0 ? "F" : (zone & TransportZone.Refrigerated) != 0 ? "R" : "A",
                                Priority = order.Priority.ToString().ToUpperInvariant()
                            });
                        }
                    }
                }
                return rows.Where(r => string.IsNullOrEmpty(transportZone) || r.TransportZone == transportZone).ToList();
            }
        }

        /// <summary>
        /// The search rows of the location's requisitions that match: without showSubReqs one row
        /// per requisition (its accession type, the zones of all its orders); with showSubReqs one
        /// row per accession type of its orders (the sub requisitions), ordered by date.
        /// </summary>
        private List<RequisitionSearchResult> SearchRows(string accountNo, string pscCode, bool showSubReqs, Func<Requisition, bool> match)
        {
            var location = LocationCode(accountNo, pscCode);
            lock (_data)
            {
                var rows = new List<RequisitionSearchResult>();
                foreach (var requisition in _data.Requisitions.Where(r => LocationOf(r) == location && match(r)).OrderBy(r => r.ReqDateTime))
                {
                    if (showSubReqs)
                    {
                        rows.AddRange(requisition.Orders.GroupBy(o => o.AccessionType).Select(g => SearchRow(requisition, g.Key, g.ToList())));
                    }
                    else
                    {
                        rows.Add(SearchRow(requisition, requisition.AccessionType, requisition.Orders.ToList()));
                    }
                }
                return rows;
            }
        }

        private static RequisitionSearchResult SearchRow(Requisition requisition, AccessionType accessionType, List<OrderedTest> orders)
        {
            var patient = requisition.Patient;
            return new RequisitionSearchResult
            {
                AccountNo = requisition.AccountNo, PscCode = requisition.PscCode, ReqId = requisition.ReqId,
                ReqDateTime = requisition.ReqDateTime, CollectedDateTime = requisition.CollectedDateTime,
                Status = requisition.Status, ManifestId = requisition.ManifestId, AccessionType = accessionType,
                // One zone a row, as the manifest groups it: any Ambient or Refrigerated order puts
                // the row in that group (its frozen components make the Frozen copy), else the orders' zone.
                TransportZone = orders.Select(o => o.TransportZone)
                    .OrderBy(z => z == TransportZone.Ambient || z == TransportZone.Refrigerated ? 0 : 1).FirstOrDefault(),
                Ssn = requisition.Ssn, Mrn = requisition.Mrn,
                LastName = patient == null ? null : patient.LastName, FirstName = patient == null ? null : patient.FirstName,
                DoctorName = requisition.Doctor == null ? null : requisition.Doctor.Name,
                OrderedTests = string.Join(",", orders.Select(o => o.TestCode)),
                OrderedTestNames = string.Join("|", orders.Select(o => o.TestName)),
                PlacerOrderID = requisition.PlacerOrderId, EnteredBy = requisition.EnteredBy,
                PviPatientLocation = requisition.PviPatientLocation,
                CancelledBy = requisition.CancelledBy, CancelledDate = requisition.CancelledDate
            };
        }

        private Manifest WithRequisitions(Manifest manifest)
        {
            manifest.Requisitions = _data.Requisitions.Where(r => r.ManifestId == manifest.ManifestId && LocationOf(r) == manifest.LocationCode)
                .Select(r => SearchRow(r, r.AccessionType, r.Orders.ToList())).ToList();
            return manifest;
        }

        private Manifest OpenManifest(string location, AccessionType accessionType)
        {
            return _data.Manifests.FirstOrDefault(m => m.LocationCode == location && m.AccessionType == accessionType && m.Status == ManifestOpen);
        }

        private Manifest RequireOpenManifest(string location, string manifestId)
        {
            var manifest = _data.Manifests.FirstOrDefault(m => m.LocationCode == location && m.ManifestId == manifestId);
            if (manifest == null || manifest.Status != ManifestOpen)
            {
                throw new FaultException(string.Format("Manifest {0} is not an open manifest of {1}.", manifestId, location));
            }
            return manifest;
        }

        private Requisition FindRequisition(string accountNo, string reqId)
        {
            return _data.Requisitions.FirstOrDefault(r => r.AccountNo == accountNo && r.ReqId == reqId);
        }

        private Requisition RequireRequisition(RequisitionSearchResult row)
        {
            var stored = FindRequisition(row.AccountNo, row.ReqId);
            if (stored == null)
            {
                throw new FaultException(string.Format("Requisition {0} does not exist.", row.ReqId));
            }
            return stored;
        }

        /// <summary>
        /// A requisition entered at a PSC belongs to the PSC's manifests, any other to its account's.
        /// </summary>
        private static string LocationOf(Requisition requisition)
        {
            return string.IsNullOrEmpty(requisition.PscCode) ? requisition.AccountNo : requisition.PscCode;
        }

        /// <summary>
        /// The location code: the PSC code when one is given, else the account number; a fault
        /// unless it is one of the signed-in user's.
        /// </summary>
        private string LocationCode(string accountNo, string pscCode)
        {
            return RequireLocation(accountNo, pscCode) ? pscCode : accountNo;
        }

        /// <summary>
        /// The number at the end of an id such as R5001 or M0002 (0 when there is none).
        /// </summary>
        private static int Number(string id)
        {
            int number;
            int.TryParse(new string((id ?? "").SkipWhile(c => !char.IsDigit(c)).ToArray()), out number);
            return number;
        }
    }
}
