// Stand-in for the PathConnect web service and its SiteMinder sign-in page, which can't be had here.
// This file: the patients, per client account.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using MiteTec.Model;

namespace PathConnectStandIn
{
    public partial class StandInData
    {
        [DataMember] public List<StandInPatient> Patients { get; set; } = new List<StandInPatient>();
    }

    /// <summary>
    /// A patient of a client account, and the dates of the patient's insurance policies (which the
    /// model's PatientInsurance does not hold), as the eligibility check reads them.
    /// </summary>
    [DataContract(Namespace = StandInData.Namespace)]
    public class StandInPatient
    {
        [DataMember] public string AccountNo { get; set; }
        [DataMember] public Patient Patient { get; set; }
        [DataMember] public List<StandInPolicy> Policies { get; set; } = new List<StandInPolicy>();

        [OnDeserializing]
        private void NoPolicies(StreamingContext context)
        {
            Policies = new List<StandInPolicy>();
        }
    }

    /// <summary>
    /// The coverage dates of the policy with this insurance ID; no TerminationDate: still in force.
    /// </summary>
    [DataContract(Namespace = StandInData.Namespace)]
    public class StandInPolicy
    {
        [DataMember] public DateTime EffectiveDate { get; set; }
        [DataMember] public string PatientInsuranceId { get; set; }
        [DataMember] public DateTime? TerminationDate { get; set; }
    }
}
