/*
 * Holds a diagnosis with two integer totals, TotDiagAll and TotDiag; the constructor starts the
 * diagnosis empty and both totals at zero, so a new instance has no null member.
 */
using System.Runtime.Serialization;

namespace MiteTec.Model
{
  [DataContract(Namespace = "http://schemas.mitetec.example/pathconnect/2008/08")]
  public class CytologyPapTotals
  {
    [DataMember]
    public string Diagnosis { get; set; }

    [DataMember]
    public int TotDiagAll { get; set; }

    [DataMember]
    public int TotDiag { get; set; }
	
    public CytologyPapTotals() 
    {
	  this.Diagnosis = "";
      this.TotDiagAll = 0;
      this.TotDiag = 0;
    }
  }
}
