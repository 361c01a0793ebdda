/*
 * Collects the reflex targets that two sets of reflex rules produce for one requisition and merges
 * them by target key. GetReflexTargets runs the client rules first and the doctor rules second
 * through GetTargetsFromTriggers, which concatenates the output of each rule's CheckReflexRule.
 */
using System;
using System.Collections.Generic;

namespace MiteTec.Model.Reflex
{
	public static class ReflexCoordinator
	{
		public static IEnumerable<IReflexTarget> GetReflexTargets(
			IEnumerable<ReflexRule> clientReflexRules,
			IEnumerable<ReflexRule> doctorReflexRules,
			ReqInfo reqInfo,
			IReflexLookupProvider lookupProvider) 
		{
			if (reqInfo == null)
			{
				throw new ArgumentNullException("reqInfo");
			}

			// Keyed by IReflexTarget.Key, so a later target with the same key replaces an earlier
			// one, and a doctor-rule target overrides a client-rule target with that key.
			Dictionary<string, IReflexTarget> uniqueReflexTargets = new Dictionary<string, IReflexTarget>();

			// Process Client reflex triggers first
			if (clientReflexRules != null)
			{
				IEnumerable<IReflexTarget> reflexTargets = GetTargetsFromTriggers(clientReflexRules, reqInfo, lookupProvider);

				foreach (var target in reflexTargets)
				{
					if (target != null)
					{
						uniqueReflexTargets[target.Key] = target;
					}
				}
			}

			// Process Doctor reflex triggers second
			if (doctorReflexRules != null)
			{
				IEnumerable<IReflexTarget> reflexTargets = GetTargetsFromTriggers(doctorReflexRules, reqInfo, lookupProvider);

				foreach (var target in reflexTargets)
				{
					if (target != null)
					{
						uniqueReflexTargets[target.Key] = target;
					}
				}
			}

			return uniqueReflexTargets.Values;
		}
		
		private static IEnumerable<IReflexTarget> GetTargetsFromTriggers(
			IEnumerable<ReflexRule> reflexRules,
			ReqInfo reqInfo,
			IReflexLookupProvider lookupProvider)
		{
			List<IReflexTarget> targets = new List<IReflexTarget>();
			foreach (var reflexRule in reflexRules)
			{
				IEnumerable<IReflexTarget> outboundTargets = reflexRule.CheckReflexRule(reqInfo, lookupProvider);

				// A rule that returns null adds nothing; null entries inside a returned list pass
				// through here and are skipped by GetReflexTargets.
				if (outboundTargets != null)
				{
					targets.AddRange(outboundTargets);
				}
			}
			return targets;
		}
	}
}
