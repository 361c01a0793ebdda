// Stand-in for the PathConnect web service and its SiteMinder sign-in page, which can't be had here.
// This file: the specimen containers' data (area Specimens).
using System.Collections.Generic;
using System.Runtime.Serialization;
using MiteTec.Model;

namespace PathConnectStandIn
{
    /// <summary>
    /// SpecimenContainers: the containers a specimen can be collected in.
    /// </summary>
    public partial class StandInData
    {
        [DataMember] public List<SpecimenContainer> SpecimenContainers { get; set; } = new List<SpecimenContainer>();
    }
}
