using System;
using System.Linq;
using System.Runtime.Serialization;

namespace MiteTec.Model.Reflex
{
	/// <summary>
	/// Negate trigger for a reflex rule.
	/// Is true when the trigger we are negating is not true.
	/// </summary>
	[DataContract()]
	public class NegateTrigger : DomainObject, IReflexTrigger
	{
		/// <summary>
		/// Trigger we are negating.
		/// </summary>
		[DataMember()]
		public IReflexTrigger TriggerToNegate { get; private set; }

		/// <summary>
		/// Constructor for a negate trigger.
		/// </summary>
		/// <param name="triggerToNegate">Trigger we are negating.</param>
		public NegateTrigger(IReflexTrigger triggerToNegate)
		{
			// Required, because IsMatch dereferences the trigger without checking.
			if (triggerToNegate == null)
			{
				throw new ArgumentNullException("triggerToNegate");
			}

			TriggerToNegate = triggerToNegate;
		}

		/// <summary>
		/// Method to check if this trigger matches the requisition information.
		/// </summary>
		/// <param name="reqInfo">Requisition information.</param>
		/// <param name="lookupProvider">Lookup provider for resolving reflex setting references.</param>
		/// <returns>True if this trigger matches the information, false if it does not.</returns>
		public bool IsMatch(ReqInfo reqInfo, IReflexLookupProvider lookupProvider)
		{
			// Also true when the inner trigger fails only because its data is missing, for example
			// when nothing is ordered.
			return !TriggerToNegate.IsMatch(reqInfo, lookupProvider);
		}
	}
}
