// Stand-in for the PathConnect web service and its SiteMinder sign-in page, which can't be had here.
// This file: the requisitions and manifests the stand-in serves (read from the data file with the
// other lists). Search rows and a manifest's test components are computed from the requisitions.
using System.Collections.Generic;
using System.Runtime.Serialization;
using MiteTec.Model;

namespace PathConnectStandIn
{
    public partial class StandInData
    {
        /// <summary>
        /// Manifests of every location (LocationCode: an account number or a PSC code); Status is
        /// "Open" or "Closed". Their Requisitions are filled from Requisitions when served.
        /// </summary>
        [DataMember] public List<Manifest> Manifests { get; set; } = new List<Manifest>();

        /// <summary>
        /// Saved requisitions with their patient, doctor, orders and specimens; ManifestId names
        /// the manifest a requisition is on.
        /// </summary>
        [DataMember] public List<Requisition> Requisitions { get; set; } = new List<Requisition>();
    }
}
