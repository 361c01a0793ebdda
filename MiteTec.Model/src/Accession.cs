/*
 * Serializable record that links an accession number to an account number and request id; unset
 * strings stay null.
 */
using System.Runtime.Serialization;

namespace MiteTec.Model
{
    [DataContract(Namespace="http://schemas.mitetec.com/pathconnect/2009/06")]
    public class Accession : DomainObject
    {
        [DataMember]
        public string AccessionNo { get; set; }

        [DataMember]
        public string AccountNo { get; set; }

        [DataMember]
        public string ReqId { get; set; }
    }
}
