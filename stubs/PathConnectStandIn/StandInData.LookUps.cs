// Stand-in for the PathConnect web service and its SiteMinder sign-in page, which can't be had here.
// This file: the LookUps area's lists.
using System.Collections.Generic;
using System.Runtime.Serialization;
using MiteTec.Model;

namespace PathConnectStandIn
{
    /// <summary>
    /// LmrpInclusions: the ICD codes that support a CPT code's medical necessity (LMRP);
    /// LmrpExclusions: the ICD codes that do not.
    /// </summary>
    public partial class StandInData
    {
        [DataMember] public List<StandInLmrpCode> LmrpExclusions { get; set; } = new List<StandInLmrpCode>();
        [DataMember] public List<StandInLmrpCode> LmrpInclusions { get; set; } = new List<StandInLmrpCode>();
    }

    /// <summary>
    /// An ICD code (ICD-9 or ICD-10) listed for a CPT code.
    /// </summary>
    [DataContract(Namespace = StandInData.Namespace)]
    public class StandInLmrpCode
    {
        [DataMember] public string CptCode { get; set; }
        [DataMember] public IcdCode IcdCode { get; set; }
    }
}
