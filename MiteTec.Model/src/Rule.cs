namespace MiteTec.Model
{
    /// <summary>
    /// A validation rule for one property of a domain object. DomainObject lists a rule among the
    /// broken rules when ValidateRule returns false, and shows its Description as the error.
    /// </summary>
    public abstract class Rule
    {
        private string _propertyName;
        private string _description;

        protected Rule(string propertyName, string description)
        {
            _propertyName = propertyName;
            _description = description;
        }

        public string PropertyName
        {
            get { return _propertyName; }
        }

        public string Description
        {
            get { return _description; }
            protected set { _description = value; }
        }

        public abstract bool ValidateRule(DomainObject domainObject);
    }
}
