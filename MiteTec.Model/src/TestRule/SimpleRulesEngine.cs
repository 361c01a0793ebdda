/*
 * Evaluates test rules through a small engine of boolean gates and an Operator class. The Operator
 * class's static constructor builds three tables once: an alias map from operator spellings to
 * canonical names, comparison functions keyed by canonical name, and TestRule's properties found
 * by reflection. Apply pairs a test value with the rule that has the same RuleType and Level. It
 * then applies that rule's operator to the two TargetValue strings, comparing them as numbers only
 * when the rule's UnitOfMeasure is "#".
 */
namespace MiteTec.Model.TestRule
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;

    using NLog;

    public class SimpleRulesEngine
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        #region minimalistic operators

        /// <summary>
        /// The gates use the non-short-circuit &amp; and |. LogicNorGate is true only when all
        /// three inputs are false.
        /// </summary>
        public static bool LogicAndGate(bool a, bool b, bool c) { return a & b & c; }

        public static bool LogicNorGate(bool a, bool b, bool c) { return !(a | b | c); }

        public static bool AndGate(bool a, bool b) { return a & b; }

        public static bool OrGate(bool a, bool b) { return a | b; }

        public static bool NorGate(bool a, bool b) { return !(a | b); }
        #endregion

        #region interesting things to try

        public class Operator
        {
            /// <summary>
            /// NameMap lookup ignores case and folds aliases such as "&lt;" and "less_than" to one
            /// canonical name.
            /// </summary>
            static Operator()
            {
                // Every alias, such as "<", "less_than" or "hasAtLeastOne", resolves to a key of
                // SOperators. An unlisted spelling makes Apply throw KeyNotFoundException.
                NameMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                              {
                                  {"less_than", "less than"},
                                  {"less than", "less than"},
                                  {"<", "less than"},
                                  {"LessThanEqual", "less than equal"},
                                  {"<=", "less than equal"},
                                  {"=<", "less than equal"},
                                  
                                  {"greater_than", "greater than"},
                                  {"greater than", "greater than"},
                                  {">", "greater than"},
                                  {"GreaterThanEqual", "greater than equal"},
                                  {">=", "greater than equal"},
                                  {"=>", "greater than equal"},
                                  
                                  {"equal", "equal"},
                                  {"=", "equal"},

                                  {"hasAtLeastOne", "Contains"}
                              };
                SOperators = new Dictionary<string, Func<object, object, bool>>();
                SOperators["less than"] = s_opLessThan;
                SOperators["less than equal"] = s_opLessThanEqual;
                SOperators["greater than"] = s_opGreaterThan;
                SOperators["greater than equal"] = s_opGreaterThanEqual;
                SOperators["equal"] = s_opEqual;
                SOperators["Contains"] = s_opContains;
                // Indexes TestRule's public properties by name; GetPropValue uses only the
                // "TargetValue" entry.
                SProperties = typeof (TestRule).GetProperties().ToDictionary(propInfo => propInfo.Name);
                
            }

            private static readonly Dictionary<string, Func<object, object, bool>> SOperators;

            private static readonly Dictionary<string, PropertyInfo> SProperties;

            //Dictionary with Key as what i get from the Rule and Value as the string tobe used.
            private static readonly Dictionary<string, string> NameMap;

            /// <summary>
            /// The comparison operators return false for a null operand, operands of different
            /// runtime types, or a left operand that is not IComparable, instead of throwing.
            /// </summary>
            private static bool s_opLessThan(object obj1, object obj2)
            {
                if (obj1 == null || obj2 == null || obj1.GetType() != obj2.GetType() || !(obj1 is IComparable))
                    return false;
                return ((IComparable) obj1).CompareTo(obj2) < 0;
            }

            private static bool s_opLessThanEqual(object obj1, object obj2)
            {
                if (obj1 == null || obj2 == null || obj1.GetType() != obj2.GetType() || !(obj1 is IComparable))
                    return false;
                // "Less than or equal" is a strict CompareTo test ORed with Equals; the
                // greater-than-or-equal version below works the same way.
                return ((IComparable) obj1).CompareTo(obj2) < 0 || obj1.Equals(obj2);
            }

            private static bool s_opGreaterThan(object obj1, object obj2)
            {
                if (obj1 == null || obj2 == null || obj1.GetType() != obj2.GetType() || !(obj1 is IComparable))
                    return false;
                return ((IComparable) obj1).CompareTo(obj2) > 0;
            }

            private static bool s_opGreaterThanEqual(object obj1, object obj2)
            {
                if (obj1 == null || obj2 == null || obj1.GetType() != obj2.GetType() || !(obj1 is IComparable))
                    return false;
                return ((IComparable) obj1).CompareTo(obj2) > 0 || obj1.Equals(obj2);
            }

            private static bool s_opEqual(object obj1, object obj2)
            {
                // Uses the left operand's Equals, so two strings must match exactly and
                // case-sensitively; a null left operand gives false.
                return obj1 != null && obj1.Equals(obj2);
            }

            private static bool s_opContains(object obj1, object obj2)
            {
                // The test value holds at least one occurrence of the rule's value.
                if (obj1 == null || obj2 == null)
                    return false;
                // Checks for a case-sensitive substring of the ToString forms: "ABC123" contains
                // "123", but "abc" does not contain "B".
                return obj1.ToString().Contains(obj2.ToString());
            }
        
            /// <summary>
            /// The operator is applied as op(test value, rule value). Example: rule "&lt;" with
            /// TargetValue "10" and UnitOfMeasure "#", and a test value of "5", gives 5 &lt; 10, so
            /// true.
            /// </summary>
            public static bool Apply(TestRule testValue, List<TestRule> testRules)
            {
                // Takes the first rule whose RuleType and Level both equal the test value's; a
                // null Level matches only a null Level.
                var rule = testRules.Find(delegate(TestRule x) { return x.RuleType.Equals(testValue.RuleType) && x.Level.Equals(testValue.Level); });
                if (rule == null)
                {
                    Log.Error("Invalid Rule Type [{0}].", testValue.RuleType);
                    return false;
                }
                // Without "#", both values stay strings and compare as text, so "10" counts as
                // less than "9".
                if (rule.UnitOfMeasure != "#")
                    return SOperators[NameMap[rule.ComparisonOperator.ToLower()]](GetPropValue(testValue), GetPropValue(rule));
                else
                {
                    var testValueU = GetPropValue(testValue);
                    var conditionU = GetPropValue(rule);
                    return SOperators[NameMap[rule.ComparisonOperator.ToLower()]](Convert.ToDouble(testValueU), Convert.ToDouble(conditionU));
                }
            }

            /// <summary>
            /// Always reads TargetValue through reflection, whatever the rule's PropertyName says.
            /// Any failure, such as a null rule, is logged and returns null, and the operators
            /// treat null as false.
            /// </summary>
            private static object GetPropValue(TestRule testRule)
            {
                try
                {
                    return SProperties["TargetValue"].GetGetMethod(false).Invoke(testRule, null);
                }
                catch(Exception ex)
                {
                    Log.Error(ex);
                }
                return null;
            }
        }
        #endregion
    }
}
