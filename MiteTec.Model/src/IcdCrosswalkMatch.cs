using System.Runtime.Serialization;
using MiteTec.Model.Enumerations;

namespace MiteTec.Model
{
	/// <summary>
	/// Encapsulates a single set of ICD-9 to ICD-10 crosswalk data.
	/// </summary>
	[DataContract(Namespace = "http://schemas.example/pathconnect/2008/08")]
	public class IcdCrosswalkMatch
	{
		/// <summary>
		/// ICD claim line object for ICD-9 or ICD-10.
		/// </summary>
		[DataMember]
		public IcdCode IcdCode { get; set; }

		/// <summary>
		/// Indicates whether the match is general equivalency, approximate, no map, etc.
		/// </summary>
		[DataMember]
		public IcdMatchType Match { get; set; }
	}
}
