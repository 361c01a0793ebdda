/*
 * Carries one row of a report search as a serialization data contract. The row holds patient
 * identifiers and birth date, requisition and accession numbers, report type, procedure and report
 * dates, and doctor and client details. It also holds a queue entry, abnormal and stat flags, and
 * a text HasReport field. It has no logic of its own.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace MiteTec.Model
{
    [DataContract(Namespace = "http://schemas.lab.example/connect/2008/08")]
    [SuppressMessage("Microsoft.Maintainability", "CA1506", Justification = "Only auto-generated (Partial) properties")]
    public class ReportSearchResults : DomainObject
    {
        [DataMember]
        public string LastName { get; set; }

        [DataMember]
        public string FirstName { get; set; }

        [DataMember]
        public string SSN { get; set; }

        [DataMember]
        public string MRN { get; set; }

        /// <summary>
        /// The dates and ReportQueueID are nullable, so a row can carry none of them, unlike the
        /// plain int AccessionID.
        /// </summary>
        [DataMember]
        public DateTime? DOB { get; set; }

        [DataMember]
        public string RequisitionID { get; set; }

        [DataMember]
        public string ReportType { get; set; }

        [DataMember]
        public string AccessionNo { get; set; }

        [DataMember]
        public int AccessionID { get; set; }

        [DataMember]
        public DateTime? ProcedureDate { get; set; }

        [DataMember]
        public DateTime? ReportDate { get; set; }

        [DataMember]
        public string DoctorCode { get; set; }

        [DataMember]
        public string DoctorName { get; set; }

        [DataMember]
        public string AccountNo { get; set; }

        [DataMember]
        public string ClientName { get; set; }

        [DataMember]
        public int? ReportQueueID { get; set; }

        [DataMember]
        public bool IsAbnormal { get; set; }

        [DataMember]
        public bool IsStat { get; set; }

        [DataMember]
        public string HasReport { get; set; }
    }
}
