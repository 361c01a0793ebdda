/*
 * A validation rule that reads a named property of a domain object by reflection and tests its
 * text form against a regular expression. Constructor flags decide whether a null value passes and
 * whether the match result is inverted; both default to false.
 */
using System;
using System.Text.RegularExpressions;
using System.Linq.Expressions;
using System.Reflection;
using NLog;

namespace MiteTec.Model
{
    public class RegexRule : Rule
    {
        private string _regex;
        private bool _allowNullValue;
        private bool _reverseResult;

        public RegexRule(string propertyName, string description, string regex)
            : base(propertyName, description)
        {
            _regex = regex;
        }
        public RegexRule(string propertyName, string description, string regex, bool allowNullValue)
            : base(propertyName, description)
        {
            _regex = regex;
            _allowNullValue = allowNullValue;
        }

        public RegexRule(string propertyName, string description, string regex, bool allowNullValue, bool reverseResult)
            : base(propertyName, description)
        {
            _regex = regex;
            _allowNullValue = allowNullValue;
            _reverseResult = reverseResult;
        }

        public override bool ValidateRule(DomainObject domainObject)
        {
            bool result = true;

            // get property value to check, call GetType on instance and GetProperty by name, then GetValue using supplied instance
            PropertyInfo pi = domainObject.GetType().GetProperty(PropertyName);
            // Any exception makes the rule fail rather than propagate, including a property name
            // that does not resolve (pi is null) and an invalid pattern.
            try
            {
                object pValue = pi.GetValue(domainObject, null);

                if (pValue != null)
                {
                    // The value's ToString text is what gets tested, and the match is unanchored
                    // unless the pattern anchors itself, so "[0-9]" passes "a1b".
                    if (Regex.Match(pValue.ToString(), _regex).Success)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }

                    // Inversion applies only to non-null values; for null the result depends
                    // solely on the allow-null flag.
                    if (_reverseResult)
                    {
                        result = !result;
                    }
                }
                else if (_allowNullValue)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }
    }
}
