// Stand-in for the PathConnect web service and its SiteMinder sign-in page, which can't be had here.
// This file: the data the stand-in serves, read from a DataContract XML file at start. Each kind of
// entity has one list; later kinds are added as further lists. Changes (released queue entries,
// audit entries, interface sends) live in memory only: the file is never written.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using MiteTec.Model.Enumerations;

namespace PathConnectStandIn
{
    /// <summary>
    /// The root of a data file: one list per kind of entity. Members are read in alphabetical order.
    /// </summary>
    [DataContract(Namespace = Namespace)]
    public class StandInData
    {
        public const string Namespace = "http://schemas.mitetec.com/pathconnect/standin";

        [DataMember] public List<StandInAuditEntry> AuditEntries { get; set; } = new List<StandInAuditEntry>();
        [DataMember] public List<StandInClient> ClientAccounts { get; set; } = new List<StandInClient>();
        [DataMember] public List<StandInInterfaceSend> InterfaceSends { get; set; } = new List<StandInInterfaceSend>();
        [DataMember] public List<StandInPsc> Pscs { get; set; } = new List<StandInPsc>();
        [DataMember] public List<StandInQueueEntry> ReportQueue { get; set; } = new List<StandInQueueEntry>();
        [DataMember] public List<StandInReport> Reports { get; set; } = new List<StandInReport>();
        [DataMember] public List<StandInUser> Users { get; set; } = new List<StandInUser>();

        /// <summary>
        /// Reads a data file. A report's PdfFile is read from the data file's folder into its Pdf.
        /// Lists missing from the file are empty.
        /// </summary>
        public static StandInData Load(string path)
        {
            StandInData data;
            using (var reader = XmlReader.Create(path))
            {
                data = (StandInData)new DataContractSerializer(typeof(StandInData)).ReadObject(reader);
            }
            data.AuditEntries = data.AuditEntries ?? new List<StandInAuditEntry>();
            data.ClientAccounts = data.ClientAccounts ?? new List<StandInClient>();
            data.InterfaceSends = data.InterfaceSends ?? new List<StandInInterfaceSend>();
            data.Pscs = data.Pscs ?? new List<StandInPsc>();
            data.ReportQueue = data.ReportQueue ?? new List<StandInQueueEntry>();
            data.Reports = data.Reports ?? new List<StandInReport>();
            data.Users = data.Users ?? new List<StandInUser>();

            foreach (var user in data.Users)
            {
                user.AccountNos = user.AccountNos ?? new List<string>();
                user.PscCodes = user.PscCodes ?? new List<string>();
            }

            var folder = Path.GetDirectoryName(Path.GetFullPath(path));
            foreach (var report in data.Reports)
            {
                if (!string.IsNullOrEmpty(report.PdfFile))
                {
                    report.Pdf = File.ReadAllBytes(Path.Combine(folder, report.PdfFile));
                }
            }
            return data;
        }
    }

    /// <summary>
    /// A user who can sign in: credentials, the PathConnectUserInfo fields and the user's locations.
    /// </summary>
    [DataContract(Namespace = StandInData.Namespace)]
    public class StandInUser
    {
        [DataMember] public List<string> AccountNos { get; set; } = new List<string>();
        [DataMember] public bool Agreement { get; set; }
        [DataMember] public DateTime AgreementDateTime { get; set; }
        [DataMember] public bool AllowChargesReport { get; set; }
        [DataMember] public bool DisallowReporting { get; set; }
        [DataMember] public int LogonId { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Password { get; set; }
        [DataMember] public string PathSysInits { get; set; }
        [DataMember] public List<string> PscCodes { get; set; } = new List<string>();
        [DataMember] public UserRole Role { get; set; }
        [DataMember] public string UserName { get; set; }
    }

    /// <summary>
    /// A client account (served as MiteTec.Model.ClientAccount).
    /// </summary>
    [DataContract(Namespace = StandInData.Namespace)]
    public class StandInClient
    {
        [DataMember] public string AccountNo { get; set; }
        [DataMember] public string Address1 { get; set; }
        [DataMember] public string City { get; set; }
        [DataMember] public bool IsActive { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public UserPermission Permission { get; set; }
        [DataMember] public string Phone1 { get; set; }
        [DataMember] public string State { get; set; }
        [DataMember] public bool UsePathConnectReportDelivery { get; set; }
        [DataMember] public string ZipCode { get; set; }
    }

    /// <summary>
    /// A patient service center (served as MiteTec.Model.Psc).
    /// </summary>
    [DataContract(Namespace = StandInData.Namespace)]
    public class StandInPsc
    {
        [DataMember] public string Address1 { get; set; }
        [DataMember] public string City { get; set; }
        [DataMember] public bool IsActive { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public UserPermission Permission { get; set; }
        [DataMember] public string Phone1 { get; set; }
        [DataMember] public string PscCode { get; set; }
        [DataMember] public string State { get; set; }
        [DataMember] public string ZipCode { get; set; }
    }

    /// <summary>
    /// One report of an accession for an account. A pending report has no PDF yet; the PDF comes
    /// inline (Pdf, base64) or from PdfFile, a file name relative to the data file's folder.
    /// </summary>
    [DataContract(Namespace = StandInData.Namespace)]
    public class StandInReport
    {
        [DataMember] public int AccessionID { get; set; }
        [DataMember] public string AccessionNo { get; set; }
        [DataMember] public string AccountNo { get; set; }
        [DataMember] public DateTime? DOB { get; set; }
        [DataMember] public string DoctorCode { get; set; }
        [DataMember] public string DoctorName { get; set; }
        [DataMember] public string FirstName { get; set; }
        [DataMember] public Guid GUID { get; set; }
        [DataMember] public bool IsAbnormal { get; set; }
        [DataMember] public bool IsPending { get; set; }
        [DataMember] public bool IsStat { get; set; }
        [DataMember] public string LastName { get; set; }
        [DataMember] public string MRN { get; set; }
        [DataMember] public byte[] Pdf { get; set; }
        [DataMember] public string PdfFile { get; set; }
        [DataMember] public DateTime? ProcedureDate { get; set; }
        [DataMember] public DateTime? ReportDate { get; set; }
        [DataMember] public string ReportType { get; set; }
        [DataMember] public string RequisitionID { get; set; }
        [DataMember] public string SSN { get; set; }
        [DataMember] public int VersionNo { get; set; }
    }

    /// <summary>
    /// A report waiting in its account's delivery queue (the report with this accession and type);
    /// release removes it.
    /// </summary>
    [DataContract(Namespace = StandInData.Namespace)]
    public class StandInQueueEntry
    {
        [DataMember] public int AccessionID { get; set; }
        [DataMember] public int ReportQueueID { get; set; }
        [DataMember] public string ReportType { get; set; }
    }

    /// <summary>
    /// What a user did: sign-in to a location, report access, queue release.
    /// </summary>
    [DataContract(Namespace = StandInData.Namespace)]
    public class StandInAuditEntry
    {
        [DataMember] public string Action { get; set; }
        [DataMember] public string Detail { get; set; }
        [DataMember] public DateTime Time { get; set; }
        [DataMember] public string UserName { get; set; }
    }

    /// <summary>
    /// A report sent to the account's interface.
    /// </summary>
    [DataContract(Namespace = StandInData.Namespace)]
    public class StandInInterfaceSend
    {
        [DataMember] public int AccessionID { get; set; }
        [DataMember] public string ReportType { get; set; }
        [DataMember] public DateTime Time { get; set; }
        [DataMember] public string UserInits { get; set; }
    }
}
