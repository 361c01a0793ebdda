/*
 * Carries three serialized counts, for reports, abnormal ones and stat ones, with no logic of its
 * own.
 */
using System.Runtime.Serialization;

namespace MiteTec.Model
{
    [DataContract(Namespace = "http://schemas.lab.example/connect/2008/08")]
    public class ReportDeliveryCounts : DomainObject
    {
        [DataMember]
        public int ReportCount { get; set; }

        [DataMember]
        public int AbnormalCount { get; set; }

        [DataMember]
        public int StatCount { get; set; }
    }
}
