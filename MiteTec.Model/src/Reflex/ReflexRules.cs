/*
 * Evaluates reflex rules against a requisition. ReqInfo is a validated snapshot of the patient and
 * the ordered tests with their results. Each ReflexRule holds triggers and targets, and
 * CheckReflexRule returns the targets only when every trigger's IsMatch is true. A
 * QualitativeResultTrigger matches a result code and value found anywhere in the snapshot. A
 * TimeSinceLastOrderTrigger asks the lookup provider for the patient's last order date and matches
 * once enough months have passed.
 */
namespace MiteTec.Model.Reflex
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;

    [DataContract]
    public class ReqInfo : DomainObject
    {
        #region fields and autoprops

        [DataMember]
        public string PatientSsn { get; set; }

        [DataMember]
        public int PatientAge { get; private set; }

        [DataMember]
        public string PatientSex { get; private set; }

        [DataMember]
        public IEnumerable<OrderInfo> OrderedTests { get; private set; }
        #endregion

        /// <summary>
        /// Rejects a null SSN or ordered-test list, and an age outside 0 to 120 inclusive. A null
        /// sex becomes empty, and any sex other than exactly "M", "F" or empty throws; the check is
        /// case-sensitive, so "m" is rejected.
        /// </summary>
        public ReqInfo(string patientSsn, int patientAge, string patientSex, IEnumerable<OrderInfo> orderedTests)
        {
            if (patientSsn == null) { throw new ArgumentNullException("patientSsn"); }
            if (patientAge < 0 || patientAge > 120) { throw new ArgumentOutOfRangeException("patientAge"); }
            if (patientSex == null) { patientSex = String.Empty; }
            if (patientSex != String.Empty && patientSex != "M" && patientSex != "F")
            {
                throw new ArgumentException("Gender must be M, F, or empty.", "patientSex");
            }
            if (orderedTests == null) { throw new ArgumentNullException("orderedTests"); }

            this.PatientSsn = patientSsn;
            this.PatientAge = patientAge;
            PatientSex = patientSex;
            this.OrderedTests = orderedTests;
        }

        /// <summary>
        /// Builds a snapshot from a requisition, throwing if the requisition or its Orders
        /// collection is null. The patient's age goes through the constructor's 0 to 120 check.
        /// </summary>
        public static ReqInfo GetReqInfo(Requisition requisition) {
            if (requisition == null) { throw new ArgumentNullException("requisition"); }
            if (requisition.Orders == null) { throw new ArgumentException("Requisition orders collection cannot be null", "requisition"); }
            var ords = new List<OrderInfo>();
            foreach (OrderedTest ordt in requisition.Orders) {
                // Each order gets an empty result list, so a QualitativeResultTrigger never
                // matches a snapshot built here.
                ords.Add(new OrderInfo(ordt.TestCode, new List<ResultInfo>()));
            }
            return new ReqInfo(requisition.Patient.Ssn, requisition.Patient.GetAge(), requisition.Patient.Sex, ords);
        }

    }

    [DataContract]
    public class QualitativeResultTrigger : DomainObject, IReflexTrigger
    {
        #region fields and auto properties

        [DataMember]
        public string ResultCode { get; private set; }

        [DataMember]
        public string ResultValue { get; private set; }

        #endregion

        /// <summary>
        /// Stores the code and value uppercased so that matching against ResultInfo, which also
        /// uppercases, ignores case.
        /// </summary>
        public QualitativeResultTrigger(string resultCode, string resultValue)
        {
            if (resultCode == null) { throw new ArgumentNullException("resultCode"); }
            if (resultCode.Length == 0) { throw new ArgumentException("ResultCode cannot be empty.", "resultCode"); }

            ResultCode = resultCode.ToUpper();
            ResultValue = resultValue.ToUpper();
        }

        public bool IsMatch(ReqInfo reqInfo, IReflexLookupProvider lookupProvider)
        {
            // Flattens the results of every ordered test and compares each code and value with
            // exact string equality. Any one hit is enough: code "HGB" with value "LOW" matches if
            // any ordered test has that result.
            var results = from od in reqInfo.OrderedTests
                          from r in od.Results
                          where (r.ResultCode == ResultCode && r.ResultValue == ResultValue)
                          select r;
            return results.Count() > 0;
        }

    }

    /// <summary>
    /// The KnownType list lets the serializer handle the concrete trigger and target classes stored
    /// behind the interface-typed fields.
    /// </summary>
    [DataContract]
    [KnownType(typeof(AgeTrigger))]
    [KnownType(typeof(AndTrigger))]
    [KnownType(typeof(AOEReflexTarget))]
    [KnownType(typeof(GenderTrigger))]
    [KnownType(typeof(NegateTrigger))]
    [KnownType(typeof(NumericResultTrigger))]
    [KnownType(typeof(OrderedTestReflexTarget))]
    [KnownType(typeof(OrderTrigger))]
    [KnownType(typeof(OrTrigger))]
    [KnownType(typeof(QualitativeResultTrigger))]
    [KnownType(typeof(TimeSinceLastOrderTrigger))]
    public class ReflexRule : DomainObject
    {
        #region fields and auto properties

        [DataMember]
        private IEnumerable<IReflexTarget> _targets;
        [DataMember]
        private IEnumerable<IReflexTrigger> _triggers;
        #endregion

        public ReflexRule(IEnumerable<IReflexTarget> targets, IEnumerable<IReflexTrigger> triggers)
        {
            if (targets == null) { throw new ArgumentNullException("targets"); }
            if (triggers == null) { throw new ArgumentNullException("triggers"); }

            _targets = targets;
            _triggers = triggers;
        }

        /// <summary>
        /// ANDs every trigger and returns the whole target collection on success, or null (not an
        /// empty collection) when any trigger fails. An empty or null trigger list counts as a
        /// match, so the targets are returned unconditionally.
        /// </summary>
        public IEnumerable<IReflexTarget> CheckReflexRule(ReqInfo reqInfo, IReflexLookupProvider lookupProvider)
        {
            if (reqInfo == null) { throw new ArgumentNullException("reqInfo"); }

            IEnumerable<IReflexTarget> result = null;
            bool aggregateResult = true;

            if (_triggers != null) {
                foreach (IReflexTrigger trigger in _triggers) {
                    // Because && short-circuits, once one trigger returns false the later
                    // triggers' IsMatch is not called at all.
                    aggregateResult = aggregateResult && trigger.IsMatch(reqInfo, lookupProvider);
                }
            }

            if (aggregateResult == true) {
                result = _targets;
            }

            return result;
        }
    }

    [DataContract]
    public class ResultInfo : DomainObject
    {
        #region fields and autoprops

        [DataMember]
        public string ResultCode { get; set; }
        [DataMember]
        public string ResultValue { get; set; }

        #endregion

        public ResultInfo(string resultCode, string resultValue)
        {
            if (resultCode == null) { throw new ArgumentNullException("resultCode"); }
            if (resultCode.Length == 0) { throw new ArgumentException("ResultCode cannot be empty.", "resultCode"); }
            // A null value becomes empty, and both strings are uppercased. The setters are public,
            // so values assigned later are not uppercased.
            if (resultValue == null) { resultValue = String.Empty; }

            ResultCode = resultCode.ToUpper();
            ResultValue = resultValue.ToUpper();
        }
    }

    [DataContract]
    public class TimeSinceLastOrderTrigger : DomainObject, IReflexTrigger
    {
        #region fields and auto properties

        [DataMember]
        public string OrderedTestCode { get; set; }

        [DataMember]
        public int MonthsSinceLastOrder { get; set; }

        #endregion

        /// <summary>
        /// A null test code throws, and so does a negative month count; zero is accepted.
        /// </summary>
        public TimeSinceLastOrderTrigger(string orderedTestCode, int monthsSinceLastOrder)
        {
            if (orderedTestCode == null) { throw new ArgumentNullException("orderedTestCode"); }
            if (monthsSinceLastOrder < 0) { throw new ArgumentException("Months Since Last Order must be greater than zero.", "monthsSinceLastOrder"); }

            OrderedTestCode = orderedTestCode;
            MonthsSinceLastOrder = monthsSinceLastOrder;

        }

        /// <summary>
        /// Returns true when there is no lookup provider or no previous order date. Otherwise it
        /// returns true only if the last order date plus MonthsSinceLastOrder falls strictly before
        /// today. Example: with 6 months and a last order 7 months ago, the sum is a month ago, so
        /// it is true. With 0 months, an order dated today gives false.
        /// </summary>
        public bool IsMatch(ReqInfo reqInfo, IReflexLookupProvider lookupProvider)
        {
            var result = true;   // default to true if no last order date can be found.
            if (lookupProvider != null) {
                var lastOrderDate = lookupProvider.GetLastOrderDate(reqInfo.PatientSsn, OrderedTestCode);
                if (lastOrderDate.HasValue) {
                    // Check to see if the "MonthsSinceLastOrder" date is < today to indicate that the order must be redone.
                    result = lastOrderDate.Value.AddMonths(MonthsSinceLastOrder) < DateTime.Today;
                }
            }

            return result;
        }
    }
}
