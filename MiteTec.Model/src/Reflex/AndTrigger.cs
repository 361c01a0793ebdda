using System;
using System.Linq;
using System.Security;
using System.Runtime.Serialization;

namespace MiteTec.Model.Reflex
{
	/// <summary>
	/// Combined trigger that is true when both the left and right triggers are true.
	/// </summary>
	[DataContract()]
	public class AndTrigger : DomainObject, IReflexTrigger
	{
		/// <summary>
		/// The left side of the And triggers.
		/// </summary>
		[DataMember()]
		public IReflexTrigger LeftTrigger { get; private set; }

		/// <summary>
		/// The right side of the And trigger.
		/// </summary>
		[DataMember()]
		public IReflexTrigger RightTrigger { get; private set; }

		/// <summary>
		/// Constructor for the And trigger.
		/// </summary>
		/// <param name="leftTrigger">The left side of the trigger.</param>
		/// <param name="rightTrigger">The right side of the trigger.</param>
		public AndTrigger(IReflexTrigger leftTrigger, IReflexTrigger rightTrigger)
		{
			// Both sides must be present, because IsMatch calls them without checking for null.
			if (leftTrigger == null)
			{
				throw new ArgumentNullException("leftTrigger");
			}

			if (rightTrigger == null)
			{
				throw new ArgumentNullException("rightTrigger");
			}

			LeftTrigger = leftTrigger;
			RightTrigger = rightTrigger;
		}

		/// <summary>
		/// Method to check if this trigger matches the requisition information.
		/// </summary>
		/// <param name="reqInfo">Requisition information.</param>
		/// <param name="lookupProvider">Lookup provider for resolving reflex setting references.</param>
		/// <returns>True if this trigger matches the information, false if it does not.</returns>
		public bool IsMatch(ReqInfo reqInfo, IReflexLookupProvider lookupProvider)
		{
			// Short-circuits, so the right trigger is not evaluated when the left one fails.
			return LeftTrigger.IsMatch(reqInfo, lookupProvider) && RightTrigger.IsMatch(reqInfo, lookupProvider);
		}
	}
}
