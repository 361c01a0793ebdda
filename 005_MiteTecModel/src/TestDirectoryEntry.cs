using System.Runtime.Serialization;
using MiteTec.Model.Enumerations;

namespace MiteTec.Model
{
	/// <summary>
	/// Reference details for one test. No member carries DataMember, so under the DataContract
	/// serializer none of these values are sent.
	/// </summary>
	[DataContract(Namespace = "http://schemas.mitetec.example/pathconnect/2008/08")]
	public class TestDirectoryEntry : DomainObject
	{
		public string ReflabTestCode { get; set; }
		public string TestName { get; set; }
		public string TestMnemonic { get; set; }
		public string Collect { get; set; }
		public string Transport { get; set; }
		public string Unacceptable { get; set; }
		public string Remarks { get; set; }
		public string Cpt { get; set; }
		public string Methodology { get; set; }
		public string PedCollect { get; set; }
		public string PerformedDays { get; set; }
		public string ReferenceRange { get; set; }
		public string ReportTurnaroundTime { get; set; }
		public string Stability { get; set; }
		public string Notes { get; set; }
		public string InterpData { get; set; }
		public string Synonyms { get; set; }public double TransportVolume { get; set; }
		public TransportZone TransportTemperature { get; set; }
	}
}
