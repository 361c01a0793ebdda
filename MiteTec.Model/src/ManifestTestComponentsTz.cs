/*
 * Flattens one test component of a requisition on a manifest. It holds the requisition and
 * manifest ids, accession type, test and component codes, description, specimen code and id,
 * transport zone and priority. Every value is a string except the integer SpecimenID.
 */
using System.Runtime.Serialization;

namespace MiteTec.Model
{
    public class ManifestTestComponentsTz
    {
        [DataMember]
        public string ReqId { get; set; }
        [DataMember]
        public string ManifestId { get; set; }
        [DataMember]
        public string AccessionType { get; set; }
        [DataMember]
        public string TestCode { get; set; }
        [DataMember]
        public string TestDescription { get; set; }
        [DataMember]
        public string ComponentTest { get; set; }
        [DataMember]
        public string SpecimenCode { get; set; }
        [DataMember]
        public string TransportZone { get; set; }
        [DataMember]
        public int SpecimenID { get; set; }
        [DataMember]
        public string Priority { get; set; }
    }
}
