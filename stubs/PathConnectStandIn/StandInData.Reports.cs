// Stand-in for the PathConnect web service and its SiteMinder sign-in page, which can't be had here.
// This file: the Reports area's data (ABN documents) and what its calls record in memory (report
// accesses audited, reports sent to an interface).
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using MiteTec.Model.Enumerations;

namespace PathConnectStandIn
{
    public partial class StandInData
    {
        [DataMember] public List<StandInAbnDocument> AbnDocuments { get; set; } = new List<StandInAbnDocument>();

        /// <summary>
        /// Report accesses recorded by AuditUserAction (memory only, not read from the file).
        /// </summary>
        public List<StandInAudit> Audits { get; set; } = new List<StandInAudit>();

        /// <summary>
        /// Reports sent by SendToInterface (memory only, not read from the file).
        /// </summary>
        public List<StandInInterfaceSend> InterfaceSends { get; set; } = new List<StandInInterfaceSend>();
    }

    /// <summary>
    /// The ABN document (a PDF, base64 in the file) that GetAbnDocument serves at a location
    /// (an account number or PSC code).
    /// </summary>
    [DataContract(Namespace = StandInData.Namespace)]
    public class StandInAbnDocument
    {
        [DataMember] public string Location { get; set; }
        [DataMember] public byte[] Pdf { get; set; }
    }

    /// <summary>
    /// One AuditUserAction call: the action, the report's GUID and the user name given.
    /// </summary>
    public class StandInAudit
    {
        public AuditAction Action { get; set; }
        public Guid ReportGuid { get; set; }
        public string UserName { get; set; }
    }

    /// <summary>
    /// One SendToInterface call: the report (accession and type) and the user's initials given.
    /// </summary>
    public class StandInInterfaceSend
    {
        public int AccessionID { get; set; }
        public string ReportType { get; set; }
        public string UserInits { get; set; }
    }
}
