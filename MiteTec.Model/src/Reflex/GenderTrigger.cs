using System;
using System.Linq;
using System.Runtime.Serialization;

namespace MiteTec.Model.Reflex
{
	/// <summary>
	/// Gender trigger for a reflex rule.
	/// </summary>
	[DataContract()]
	public class GenderTrigger : DomainObject, IReflexTrigger
	{
		/// <summary>
		/// Gender for this trigger.  Must be M or F.
		/// </summary>
		[DataMember()]
		public string Gender { get; set; }

		/// <summary>
		/// Constructor for a gender trigger.
		/// </summary>
		/// <param name="gender">Gender for this trigger.  Must be M or F.</param>
		public GenderTrigger(string gender)
		{
			// Only the exact upper-case strings "M" and "F" are accepted.
			if (gender == null)
			{
				throw new ArgumentNullException("gender");
			}
			
			if (gender != "M" && gender != "F")
			{
				throw new ArgumentException("Gender must be M or F.", "gender");
			}

			Gender = gender;
		}

		/// <summary>
		/// Method to check if this trigger matches the requisition information.
		/// </summary>
		/// <param name="reqInfo">Requisition information.</param>
		/// <param name="lookupProvider">Lookup provider for resolving reflex setting references.</param>
		/// <returns>True if this trigger matches the information, false if it does not.</returns>
		public bool IsMatch(ReqInfo reqInfo, IReflexLookupProvider lookupProvider)
		{
			// Exact, case-sensitive comparison, so a lower-case or null PatientSex never matches.
			return reqInfo.PatientSex == Gender;
		}
	}
}
