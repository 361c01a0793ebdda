// Stand-in for the PathConnect web service and its SiteMinder sign-in page, which can't be had here.
// This file: the look-ups area's lists.
using System.Collections.Generic;
using System.Runtime.Serialization;
using MiteTec.Model;

namespace PathConnectStandIn
{
    public partial class StandInData
    {
        [DataMember] public List<Doctor> Doctors { get; set; } = new List<Doctor>();
    }
}
