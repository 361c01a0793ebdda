// Stand-in for the PathConnect web service and its SiteMinder sign-in page, which can't be had here.
// This file: the look-up lists (doctors, facilities, localities, insurance payors, ICD codes).
using System.Collections.Generic;
using System.Runtime.Serialization;
using MiteTec.Model;

namespace PathConnectStandIn
{
    public partial class StandInData
    {
        [DataMember] public List<InsurancePayor> InsurancePayors { get; set; } = new List<InsurancePayor>();
    }
}
