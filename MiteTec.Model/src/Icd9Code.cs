using System.Runtime.Serialization;

namespace MiteTec.Model
{
	/// <summary>
	/// Represent an ICD-9 (Internation Classification of Diseases) diagnosis code.
	/// </summary>
	[DataContract(Namespace = "http://schemas.example/pathconnect/2008/08")]
	public class Icd9Code : IcdCode
	{
		/// <summary>
		/// Constructor for an Icd9Code.
		/// </summary>
		public Icd9Code()
			: base()
		{
            // Marks the code as ICD-9; the value is what tells an IcdCode's coding system apart
            // when codes are exchanged.
            CodingSystem = "I9";
		}
	}
}
