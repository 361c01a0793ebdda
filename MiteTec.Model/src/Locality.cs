/*
 * Pairs a city and state with a zip code as a serializable domain object.
 */
using System.Runtime.Serialization;

namespace MiteTec.Model
{
  [DataContract(Namespace = "http://schemas.mitetec.example/pathconnect/2008/08")]
  public class Locality : DomainObject
  {
    [DataMember]
    public string City { get; set; }

    [DataMember]
    public string State { get; set; }

    [DataMember]
    public string ZipCode { get; set; }
  }
}
