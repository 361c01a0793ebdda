/*
 * A validation rule whose broken-rule message is produced at check time. ValidateRule calls the
 * supplied delegate, which returns a pass/fail flag and a message, and keeps that message as
 * Description only when the check fails.
 */
using System.Collections.Generic;

namespace MiteTec.Model
{
	public class DynamicDescriptionRule : Rule
	{
		private DynamicDescriptionRuleDelegate _ruleDelegate;

		public DynamicDescriptionRule( string propertyName, string brokenDescription, DynamicDescriptionRuleDelegate ruleDelegate )
			: base( propertyName, brokenDescription )
		{
			this.RuleDelegate = ruleDelegate;
		}

		protected virtual DynamicDescriptionRuleDelegate RuleDelegate
		{
			get { return _ruleDelegate; }
			set { _ruleDelegate = value; }
		}

		/// <summary>
		/// The domainObject argument is not passed to the delegate, so the delegate must capture
		/// whatever it checks.
		/// </summary>
		public override bool ValidateRule( DomainObject domainObject )
		{
			KeyValuePair<bool, string> result = this.RuleDelegate();

			if ( result.Key )
			{
				// Clearing the description on success stops a message from an earlier failed check
				// from lingering.
				this.Description = string.Empty;
			}
			else
			{
				this.Description = result.Value;
			}

			return result.Key;
		}
	}
}
