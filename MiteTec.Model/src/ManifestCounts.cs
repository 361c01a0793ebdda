/*
 * Pairs an Opened timestamp with a requisition count, ReqCount.
 */
using System;
using System.Runtime.Serialization;

namespace MiteTec.Model
{
  [DataContract(Namespace = "http://schemas.mitetec.example/pathconnect/2008/08")]
  public class ManifestCounts : DomainObject
  {
    [DataMember]
    public DateTime Opened { get; set; }

    [DataMember]
    public int ReqCount { get; set; }
  }
}
