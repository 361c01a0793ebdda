/*
 * Holds one serializable test rule record. SimpleRulesEngine.Operator.Apply reads RuleType and
 * Level to pair a test value with a rule, and ComparisonOperator to pick the comparison. It also
 * reads UnitOfMeasure, where "#" means a numeric comparison, and TargetValue for both sides. Level
 * is nullable, and two null Levels count as equal when rules are paired.
 */
using System.Runtime.Serialization;
using System;

namespace MiteTec.Model.TestRule
{
    [DataContract(Namespace="http://schemas.labgroup.example/pathconnect/mobile/2010/08")]
    public class TestRule : DomainObject
    {
        #region autoprops

        [DataMember]
        public int TestRulesId { get; set; }

        /// <summary>
        /// Every public property here also becomes an entry in the engine's reflection table, keyed
        /// by its name.
        /// </summary>
        [DataMember]
        public bool Active { get; set; }

        [DataMember]
        public DateTime EffectiveDate { get; set; }

        [DataMember]
        public string TestCode { get; set; }

        [DataMember]
        public string AccountNo { get; set; }

        [DataMember]
        public string DoctorCode { get; set; }

        [DataMember]
        public string PropertyName { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string RuleType { get; set; }

        [DataMember]
        public string ComparisonOperator { get; set; }

        [DataMember]
        public string TargetValue { get; set; }

        [DataMember]
        public string UnitOfMeasure { get; set; }

        [DataMember]
        public string LogicOperator { get; set; }

        [DataMember]
        public string Action { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public bool Negate { get; set; }
        
        [DataMember]
        public int? UnionId { get; set; }

        [DataMember]
        public int? Level { get; set; }
        
        #endregion
    }
}
