/*
 * Describes one grid column's layout: its data column name, header text, visibility, position by
 * ColumnSequence, and separate widths for screen display and for printing.
 */
using System.Runtime.Serialization;

namespace MiteTec.Model
{
  [DataContract(Namespace = "http://schemas.mitetec.example/pathconnect/2008/08")]
  public class GridLayoutItem : DomainObject
  {
    [DataMember]
    public string ColumnName { get; set; }

    [DataMember]
    public bool ColumnVisible { get; set; }

    [DataMember]
    public string ColumnHeader { get; set; }

    [DataMember]
    public int ColumnSequence { get; set; }

    [DataMember]
    public int DisplayWidth { get; set; }

    [DataMember]
    public int PrintWidth { get; set; }
  }
}
