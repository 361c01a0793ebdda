// Stand-in for the PathConnect web service and its SiteMinder sign-in page, which can't be had here.
// This file: the Menus area's data (menus, grid layouts, client-service events, add-ons, custom
// panels, the HL7 interface queue and its code mappings, the legacy print queue), read from the
// data file like the other lists. The small StandIn... classes hold what the model's types lack:
// the key they are filed under (menu name, account and grid, account, listener and code).
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using MiteTec.Model;
using MiteTec.Model.Enumerations;

namespace PathConnectStandIn
{
    public partial class StandInData
    {
        [DataMember] public List<StandInAddOn> AddOns { get; set; } = new List<StandInAddOn>();
        [DataMember] public List<StandInClientServiceEvent> ClientServiceEvents { get; set; } = new List<StandInClientServiceEvent>();
        [DataMember] public List<StandInCustomPanel> CustomPanels { get; set; } = new List<StandInCustomPanel>();
        [DataMember] public List<StandInGridLayout> GridLayouts { get; set; } = new List<StandInGridLayout>();
        [DataMember] public List<HL7Message> HL7Messages { get; set; } = new List<HL7Message>();
        [DataMember] public List<StandInInterfaceBillingType> InterfaceBillingTypes { get; set; } = new List<StandInInterfaceBillingType>();
        [DataMember] public List<StandInInterfaceRelation> InterfaceRelations { get; set; } = new List<StandInInterfaceRelation>();
        [DataMember] public List<StandInMenu> Menus { get; set; } = new List<StandInMenu>();
        [DataMember] public List<Accession> PrintQueue { get; set; } = new List<Accession>();
    }

    /// <summary>
    /// An add-on request of an account.
    /// </summary>
    [DataContract(Namespace = StandInData.Namespace)]
    public class StandInAddOn
    {
        [DataMember] public string AccountNo { get; set; }
        [DataMember] public AddOn AddOn { get; set; }
    }

    /// <summary>
    /// A client-service event as InsertClientService takes it, with the event code it was given.
    /// </summary>
    [DataContract(Namespace = StandInData.Namespace)]
    public class StandInClientServiceEvent
    {
        [DataMember] public string AccessionNo { get; set; }
        [DataMember] public string AccountName { get; set; }
        [DataMember] public string AccountNo { get; set; }
        [DataMember] public string Comment { get; set; }
        [DataMember] public string DoctorCode { get; set; }
        [DataMember] public string DoctorName { get; set; }
        [DataMember] public string EventCode { get; set; }
        [DataMember] public DateTime EventDate { get; set; }
        [DataMember] public string EventTitle { get; set; }
        [DataMember] public ClientServiceEvent EventType { get; set; }
        [DataMember] public string MessageBody { get; set; }
        [DataMember] public string PatientName { get; set; }
        [DataMember] public string Phlebotomists { get; set; }
        [DataMember] public string PscCode { get; set; }
        [DataMember] public string Requestor { get; set; }
        [DataMember] public string RequestorPhone { get; set; }
        [DataMember] public string Ssn { get; set; }
    }

    /// <summary>
    /// A stored custom panel: inactive ones are not listed; ChangedBy is who inserted or last updated it.
    /// </summary>
    [DataContract(Namespace = StandInData.Namespace)]
    public class StandInCustomPanel
    {
        [DataMember] public bool Active { get; set; }
        [DataMember] public string ChangedBy { get; set; }
        [DataMember] public CustomPanel Panel { get; set; }
    }

    /// <summary>
    /// The columns of one grid for one account.
    /// </summary>
    [DataContract(Namespace = StandInData.Namespace)]
    public class StandInGridLayout
    {
        [DataMember] public string AccountNo { get; set; }
        [DataMember] public string GridName { get; set; }
        [DataMember] public List<GridLayoutItem> Items { get; set; } = new List<GridLayoutItem>();
    }

    /// <summary>
    /// An HL7 listener's bill type code and the billing type it stands for.
    /// </summary>
    [DataContract(Namespace = StandInData.Namespace)]
    public class StandInInterfaceBillingType
    {
        [DataMember] public InterfaceBillingType BillingType { get; set; }
        [DataMember] public string InterfaceBillType { get; set; }
        [DataMember] public string ListenerId { get; set; }
    }

    /// <summary>
    /// An HL7 listener's relation code (for one relationship type, e.g. guarantor or subscriber)
    /// and the patient relation it stands for.
    /// </summary>
    [DataContract(Namespace = StandInData.Namespace)]
    public class StandInInterfaceRelation
    {
        [DataMember] public string InterfaceRelation { get; set; }
        [DataMember] public string ListenerId { get; set; }
        [DataMember] public PatientRelation PatientRelation { get; set; }
        [DataMember] public string RelationshipType { get; set; }
    }

    /// <summary>
    /// A named menu and its entries.
    /// </summary>
    [DataContract(Namespace = StandInData.Namespace)]
    public class StandInMenu
    {
        [DataMember] public List<MenuItem> Items { get; set; } = new List<MenuItem>();
        [DataMember] public string Name { get; set; }
    }
}
