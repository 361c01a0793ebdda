/*
 * Holds one menu entry: the text shown, the value it carries and a Sequence number for ordering
 * among entries.
 */
using System.Runtime.Serialization;

namespace MiteTec.Model
{
    [DataContract(Namespace = "http://schemas.mitetec.example/pathconnect/2008/08")]
    public class MenuItem : DomainObject
    {
        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public string DisplayValue { get; set; }

        [DataMember]
        public int Sequence { get; set; }
    }
}
