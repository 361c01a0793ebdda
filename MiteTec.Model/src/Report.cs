/*
 * Holds one stored report as a serialization data contract: accession and patient identifiers,
 * report type and date, version number, a Guid, and the report file as a byte array in PDF. It has
 * no logic of its own.
 */
using System;
using System.Runtime.Serialization;

namespace MiteTec.Model
{
    [DataContract(Namespace = "http://schemas.lab.example/connect/2008/08")]
    public class Report : DomainObject
    {
        [DataMember]
        public int AccessionID { get; set; }

        [DataMember]
        public string AccessionNo { get; set; }

        [DataMember]
        public string LastName { get; set; }

        [DataMember]
        public string FirstName { get; set; }

        [DataMember]
        public string SSN { get; set; }

        [DataMember]
        public string ReportType { get; set; }

        [DataMember]
        public DateTime ReportDate { get; set; }

        [DataMember]
        public Int32 VersionNo { get; set; }

        [DataMember]
        public Guid GUID { get; set; }

        [DataMember]
        public byte[] PDF { get; set; }
    }
}
