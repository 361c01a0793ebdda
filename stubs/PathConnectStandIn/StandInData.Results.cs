// Stand-in for the PathConnect web service and its SiteMinder sign-in page, which can't be had here.
// This file: the Results area's lists (cumulative reports, charges, charge codes, courier).
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ChargeLookup.Model;
using MiteTec.Model;
using MiteTec.Model.Enumerations;

namespace PathConnectStandIn
{
    /// <summary>
    /// ClinicalResults, SurgicalResults and CytologyResults are the result rows of the cumulative
    /// reports; ResultAccessions gives each accession's account and physician. Charges are the
    /// accounts' charges, TestCharges the charge-code trees of the tests (001's types) and
    /// PreAuthorizations the charge codes that a payor pre-authorizes. CourierSchedules are the
    /// courier's stops at accounts and PSCs.
    /// </summary>
    public partial class StandInData
    {
        [DataMember] public List<StandInCharge> Charges { get; set; } = new List<StandInCharge>();
        [DataMember] public List<ClinicalResult> ClinicalResults { get; set; } = new List<ClinicalResult>();
        [DataMember] public List<CourierSchedule> CourierSchedules { get; set; } = new List<CourierSchedule>();
        [DataMember] public List<CytologyResult> CytologyResults { get; set; } = new List<CytologyResult>();
        [DataMember] public List<StandInPreAuthorization> PreAuthorizations { get; set; } = new List<StandInPreAuthorization>();
        [DataMember] public List<StandInResultAccession> ResultAccessions { get; set; } = new List<StandInResultAccession>();
        [DataMember] public List<SurgicalResult> SurgicalResults { get; set; } = new List<SurgicalResult>();
        [DataMember] public List<TestChargeInfo> TestCharges { get; set; } = new List<TestChargeInfo>();
    }

    /// <summary>
    /// One charge of an account, billed by BillMethod; new until the account accepts it.
    /// </summary>
    [DataContract(Namespace = StandInData.Namespace)]
    public class StandInCharge
    {
        [DataMember] public bool Accepted { get; set; }
        [DataMember] public string AccountNo { get; set; }
        [DataMember] public BillingType BillMethod { get; set; }
        [DataMember] public ChargesReportItem Item { get; set; }
    }

    /// <summary>
    /// The payor with this code requires pre-authorization for this charge code.
    /// </summary>
    [DataContract(Namespace = StandInData.Namespace)]
    public class StandInPreAuthorization
    {
        [DataMember] public string ChargeCode { get; set; }
        [DataMember] public string PayorCode { get; set; }
    }

    /// <summary>
    /// The account and referring physician (doctor code) of the accession whose results carry this
    /// Accession_Id.
    /// </summary>
    [DataContract(Namespace = StandInData.Namespace)]
    public class StandInResultAccession
    {
        [DataMember] public int AccessionId { get; set; }
        [DataMember] public string AccountNo { get; set; }
        [DataMember] public string PhysCode { get; set; }
    }
}
