/*
 * Holds reference details for one test as plain settable properties that the data contract
 * serializer reads and writes; the class has no checks or logic, so every value is whatever a
 * caller or the serializer last set.
 */
using System.Runtime.Serialization;
using MiteTec.Model.Enumerations;

namespace MiteTec.Model
{
	/// <summary>
	/// Reference details for one test.
	/// </summary>
	[DataContract(Namespace = "http://schemas.mitetec.example/pathconnect/2008/08")]
	public class TestDirectoryEntry : DomainObject
	{
		/// <summary>
		/// Unlike the reflex target codes, this code is neither checked nor upper-cased here, so
		/// callers must match its case themselves.
		/// </summary>
		[DataMember]
		public string ReflabTestCode { get; set; }
		[DataMember]
		public string TestName { get; set; }
		[DataMember]
		public string TestMnemonic { get; set; }
		[DataMember]
		public string Collect { get; set; }
		[DataMember]
		public string Transport { get; set; }
		[DataMember]
		public string Unacceptable { get; set; }
		[DataMember]
		public string Remarks { get; set; }
		[DataMember]
		public string Cpt { get; set; }
		[DataMember]
		public string Methodology { get; set; }
		[DataMember]
		public string PedCollect { get; set; }
		[DataMember]
		public string PerformedDays { get; set; }
		[DataMember]
		public string ReferenceRange { get; set; }
		[DataMember]
		public string ReportTurnaroundTime { get; set; }
		[DataMember]
		public string Stability { get; set; }
		[DataMember]
		public string Notes { get; set; }
		[DataMember]
		public string InterpData { get; set; }
		[DataMember]
		public string Synonyms { get; set; }
		/// <summary>
		/// This is numeric, unlike the text fields, so it defaults to zero when unset.
		/// </summary>
		[DataMember]
		public double TransportVolume { get; set; }
		/// <summary>
		/// Typed by the TransportZone enumeration rather than free text.
		/// </summary>
		[DataMember]
		public TransportZone TransportTemperature { get; set; }
	}
}
