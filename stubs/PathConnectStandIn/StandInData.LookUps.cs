// Stand-in for the PathConnect web service and its SiteMinder sign-in page, which can't be had here.
// This file: the look-up lists (doctors, facilities, localities, insurance payors, ICD codes, the
// ICD-9 to ICD-10 crosswalk and the LMRP lists per CPT code), and the small classes for the links
// that the model has no type for.
using System.Collections.Generic;
using System.Runtime.Serialization;
using MiteTec.Model;
using MiteTec.Model.Enumerations;

namespace PathConnectStandIn
{
    public partial class StandInData
    {
        [DataMember] public List<StandInAccountDoctor> AccountDoctors { get; set; } = new List<StandInAccountDoctor>();
        [DataMember] public List<StandInClientInsurancePayor> ClientInsurancePayors { get; set; } = new List<StandInClientInsurancePayor>();
        [DataMember] public List<Doctor> Doctors { get; set; } = new List<Doctor>();
        [DataMember] public List<Facility> Facilities { get; set; } = new List<Facility>();
        [DataMember] public List<Icd10Code> Icd10Codes { get; set; } = new List<Icd10Code>();
        [DataMember] public List<Icd9Code> Icd9Codes { get; set; } = new List<Icd9Code>();
        [DataMember] public List<StandInIcdCrosswalk> IcdCrosswalk { get; set; } = new List<StandInIcdCrosswalk>();
        [DataMember] public List<InsurancePayor> InsurancePayors { get; set; } = new List<InsurancePayor>();
        [DataMember] public List<StandInListenerAccount> ListenerAccounts { get; set; } = new List<StandInListenerAccount>();
        [DataMember] public List<StandInLmrpCode> LmrpExclusions { get; set; } = new List<StandInLmrpCode>();
        [DataMember] public List<StandInLmrpCode> LmrpInclusions { get; set; } = new List<StandInLmrpCode>();
        [DataMember] public List<Locality> Localities { get; set; } = new List<Locality>();
    }

    /// <summary>
    /// The doctor with this code orders for the account (GetDoctorByAccountNo).
    /// </summary>
    [DataContract(Namespace = StandInData.Namespace)]
    public class StandInAccountDoctor
    {
        [DataMember] public string AccountNo { get; set; }
        [DataMember] public string DoctorCode { get; set; }
    }

    /// <summary>
    /// A payor as the account knows it: Payor.PathSysCode is the MiteTec code, Payor.ClientCode
    /// the account's own code for it.
    /// </summary>
    [DataContract(Namespace = StandInData.Namespace)]
    public class StandInClientInsurancePayor
    {
        [DataMember] public string AccountNo { get; set; }
        [DataMember] public InsurancePayor Payor { get; set; }
    }

    /// <summary>
    /// HL7 messages of the interface listener ListenerId whose servicing facility is
    /// ServicingFacility belong to the account.
    /// </summary>
    [DataContract(Namespace = StandInData.Namespace)]
    public class StandInListenerAccount
    {
        [DataMember] public string AccountNo { get; set; }
        [DataMember] public string ListenerId { get; set; }
        [DataMember] public string ServicingFacility { get; set; }
    }

    /// <summary>
    /// One line of the ICD-9 to ICD-10 crosswalk: the two codes (of Icd9Codes and Icd10Codes) and
    /// how well they match.
    /// </summary>
    [DataContract(Namespace = StandInData.Namespace)]
    public class StandInIcdCrosswalk
    {
        [DataMember] public string Icd10Code { get; set; }
        [DataMember] public string Icd9Code { get; set; }
        [DataMember] public IcdMatchType Match { get; set; }
    }

    /// <summary>
    /// One ICD code of a CPT code's LMRP list (LmrpInclusions: the diagnoses that support the
    /// procedure; LmrpExclusions: those that do not). CodingSystem is "I9" (a code of Icd9Codes)
    /// or "I10" (of Icd10Codes), as IcdCode.CodingSystem.
    /// </summary>
    [DataContract(Namespace = StandInData.Namespace)]
    public class StandInLmrpCode
    {
        [DataMember] public string CodingSystem { get; set; }
        [DataMember] public string CptCode { get; set; }
        [DataMember] public string IcdCode { get; set; }
    }
}
