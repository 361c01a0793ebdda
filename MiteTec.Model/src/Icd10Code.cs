using System.Runtime.Serialization;

namespace MiteTec.Model
{
	/// <summary>
	/// Represents an ICD-10 (International Classification of Diseases) diagnosis code.
	/// </summary>
	[DataContract(Namespace = "http://schemas.example/pathconnect/2008/08")]
	public class Icd10Code : IcdCode
	{
		/// <summary>
		/// Constructor for an Icd10Code.
		/// </summary>
		public Icd10Code()
			: base()
		{
            // Marks the code as ICD-10; the value is what tells an IcdCode's coding system apart
            // when codes are exchanged.
            CodingSystem = "I10";
		}
	}
}
