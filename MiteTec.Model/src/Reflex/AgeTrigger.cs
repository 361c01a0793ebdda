using System;
using System.Linq;
using System.Security;
using System.Runtime.Serialization;

namespace MiteTec.Model.Reflex
{
	/// <summary>
	/// Age trigger for a reflex rule.
	/// </summary>
	[DataContract()]
	public class AgeTrigger : DomainObject, IReflexTrigger
	{
		/// <summary>
		/// Min age for this trigger to true.
		/// </summary>
		[DataMember()]
		public int MinAge { get; private set; }

		/// <summary>
		/// Max age for this trigger to be true.  If equal to the min age, trigger is true on that exact age.
		/// </summary>
		[DataMember()]
		public int MaxAge { get; private set; }

		/// <summary>
		/// Constructor for an exact age trigger.  Exact age in years.
		/// </summary>
		/// <param name="exactAgeYears">Exact age in years for this trigger to be true.</param>
		public AgeTrigger(int exactAgeYears)
		{
			// Ages are whole years from 0 to 120 inclusive.
			if (exactAgeYears < 0 || exactAgeYears > 120)
			{
				throw new ArgumentOutOfRangeException("exactAgeYears");
			}

			MinAge = exactAgeYears;
			MaxAge = exactAgeYears;
		}
		
		/// <summary>
		/// Constructor for a trigger with an age range.  Upper and lower bounds in years.
		/// </summary>
		/// <param name="minAgeYears">The minimum age for this trigger in years.</param>
		/// <param name="maxAgeYears">The maximum age for this trigger in years.
		/// Must be at least the minimum age.</param>
		public AgeTrigger(int minAgeYears, int maxAgeYears)
		{
			if (minAgeYears < 0 || minAgeYears > 120)
			{
				throw new ArgumentOutOfRangeException("minAgeYears");
			}

			if (maxAgeYears < 0 || maxAgeYears > 120)
			{
				throw new ArgumentOutOfRangeException("maxAgeYears");
			}

			// Equal bounds are allowed and act as an exact-age trigger.
			if (minAgeYears > maxAgeYears)
			{
				throw new ArgumentOutOfRangeException("maxAgeYears");
			}

			MinAge = minAgeYears;
			MaxAge = maxAgeYears;
		}

		/// <summary>
		/// Method to check if this trigger matches the requisition information.
		/// </summary>
		/// <param name="reqInfo">Requisition information.</param>
		/// <param name="lookupProvider">Lookup provider for resolving reflex setting references.</param>
		/// <returns>True if this trigger matches the information, false if it does not.</returns>
		public bool IsMatch(ReqInfo reqInfo, IReflexLookupProvider lookupProvider)
		{
			bool isMatch = false;
			// Equal bounds match only that age. Otherwise the range excludes MaxAge: with 18 to
			// 65, age 18 matches but 65 does not.
			if (MinAge == MaxAge && reqInfo.PatientAge == MinAge)
			{
				isMatch = true;
			}
			else if (reqInfo.PatientAge >= MinAge && reqInfo.PatientAge < MaxAge)
			{
				isMatch = true;
			}
			return isMatch;
		}
	}
}
