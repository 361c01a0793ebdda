using System.Runtime.Serialization;

namespace MiteTec.Model.Reflex
{
	/// <summary>
	/// Class for handling ordered test reflex targets.  We can add tests for an accession based on ordered tests,
	/// </summary>
	[DataContract()]
	public class OrderedTestReflexTarget : DomainObject, IReflexTarget
	{
		/// <summary>
		/// Requirement code for this target.
		/// </summary>
		public string Key
		{
			get
			{
				return string.Empty;
			}
		}
	}
}
