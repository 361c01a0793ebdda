namespace MiteTec.Model
{
    /// <summary>
    /// A rule whose outcome is the result of a parameterless delegate.
    /// </summary>
    public class SimpleRule : Rule
    {
        private SimpleRuleDelegate _ruleDelegate;

        public SimpleRule(string propertyName, string description, SimpleRuleDelegate ruleDelegate)
            : base(propertyName, description)
        {
            _ruleDelegate = ruleDelegate;
        }

        public override bool ValidateRule(DomainObject domainObject)
        {
            return _ruleDelegate();
        }
    }
}
