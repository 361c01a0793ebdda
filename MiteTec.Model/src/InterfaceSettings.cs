/*
 * Holds flags for an interface: whether ordering and results interfaces exist, whether patient id,
 * visit number and order id are required, and CompleteAllReqs.
 */
using System.Runtime.Serialization;

namespace MiteTec.Model
{
  [DataContract(Namespace = "http://schemas.mitetec.example/pathconnect/2008/08")]
  public class InterfaceSettings : DomainObject
  {
    [DataMember]
    public bool HasOrderingInterface { get; set; }

    [DataMember]
    public bool HasResultsInterface { get; set; }

    [DataMember]
    public bool RequiresPatientId { get; set; }

    [DataMember]
    public bool RequiresVisitNo { get; set; }

    [DataMember]
    public bool RequiresOrderId { get; set; }

    [DataMember]
    public bool CompleteAllReqs { get; set; }

    /// <summary>
    /// Five flags are set to false explicitly; RequiresVisitNo keeps the bool default, which is
    /// also false.
    /// </summary>
    public InterfaceSettings()
    {
      this.HasOrderingInterface = false;
      this.HasResultsInterface = false;
      this.RequiresPatientId = false;
      this.RequiresOrderId = false;
      this.CompleteAllReqs = false;
    }
  }
}
