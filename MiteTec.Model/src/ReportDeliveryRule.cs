/*
 * Serializable rule pairing a doctor code and account number with a report type and a delivery
 * type, all stored as plain strings.
 */
using System.Runtime.Serialization;

namespace MiteTec.Model
{
    [DataContract(Namespace = "http://schemas.mitetec.com/pathconnect/2008/08")]
    public class ReportDeliveryRule : DomainObject
    {
        [DataMember]
        public string DoctorCode { get; set; }

        [DataMember]
        public string AccountNo { get; set; }

        [DataMember]
        public string ReportType { get; set; }

        [DataMember]
        public string DeliveryType { get; set; }
    }}
