/*
 * Pairs a test name and result with two integer totals, TotResultAll and TotResult; the
 * constructor starts the strings empty and the counts at zero.
 */
using System.Runtime.Serialization;

namespace MiteTec.Model
{
  [DataContract(Namespace = "http://schemas.mitetec.example/pathconnect/2008/08")]
  public class CytologyDNATotals
  {
    [DataMember]
    public string TestName { get; set; }

    [DataMember]
    public string TestResult { get; set; }

    [DataMember]
    public int TotResultAll { get; set; }

    [DataMember]
    public int TotResult { get; set; }

    public CytologyDNATotals()
    {
      this.TestName = "";
      this.TestResult = "";
      this.TotResultAll = 0;
      this.TotResult = 0;
    }
  }
}
