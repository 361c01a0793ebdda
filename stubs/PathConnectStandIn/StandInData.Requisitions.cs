// Stand-in for the PathConnect web service and its SiteMinder sign-in page, which can't be had here.
// This file: the requisitions' data (area Requisitions).
using System.Collections.Generic;
using System.Runtime.Serialization;
using MiteTec.Model;

namespace PathConnectStandIn
{
    /// <summary>
    /// Requisitions: the saved requisitions with their patients and orders.
    /// </summary>
    public partial class StandInData
    {
        [DataMember] public List<Requisition> Requisitions { get; set; } = new List<Requisition>();
    }
}
