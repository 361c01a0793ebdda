// Stand-in for the PathConnect web service and its SiteMinder sign-in page, which can't be had here.
// This file: the test catalogue operations the stand-in serves (area Tests), and the last order
// dates that reflex rules look up, computed from the requisitions in the data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using MiteTec.Model;

namespace PathConnectStandIn
{
    public partial class PathConnectWebService
    {
        /// <summary>
        /// The tests whose code starts with the given code (any case), ordered by code, so an exact
        /// match comes first. A test comes without its AOE questions, ICD defaults and specimen
        /// requirements: those have operations of their own.
        /// </summary>
        public List<Test> SearchTestsByTestCode(string accountNo, string testCode)
        {
            RequireAccount(accountNo);
            lock (_data)
            {
                return _data.Tests
                    .Where(t => t.TestCode.StartsWith(testCode ?? "", StringComparison.OrdinalIgnoreCase))
                    .OrderBy(t => t.TestCode, StringComparer.Ordinal)
                    .Select(TestWithoutDetails)
                    .ToList();
            }
        }

        /// <summary>
        /// The test's AOE questions with their triggers and allowed values, in question sequence;
        /// none for an unknown test.
        /// </summary>
        public List<TestAOEQuestion> GetTestAOEQuestions(string testCode)
        {
            CurrentSession();
            lock (_data)
            {
                var test = FindTest(testCode);
                return test == null || test.AOEQuestions == null
                    ? new List<TestAOEQuestion>()
                    : test.AOEQuestions.OrderBy(q => q.Sequence).ToList();
            }
        }

        /// <summary>
        /// The test's default diagnosis codes; none for an unknown test.
        /// </summary>
        public List<TestIcdDefault> GetTestIcdDefaults(string testCode)
        {
            CurrentSession();
            lock (_data)
            {
                var test = FindTest(testCode);
                return test == null || test.IcdDefaults == null ? new List<TestIcdDefault>() : test.IcdDefaults.ToList();
            }
        }

        /// <summary>
        /// The test's specimen requirements, by priority; none for an unknown test.
        /// </summary>
        public List<SpecimenRequirement> GetSpecimenRequirementsByTestCode(string testCode)
        {
            CurrentSession();
            lock (_data)
            {
                var test = FindTest(testCode);
                return test == null || test.SpecimenRequirements == null
                    ? new List<SpecimenRequirement>()
                    : test.SpecimenRequirements.OrderBy(r => r.Priority).ToList();
            }
        }

        /// <summary>
        /// The active rules of the test (by its code) that are in effect today.
        /// </summary>
        public List<MiteTec.Model.TestRule.TestRule> GetTestRules(string testName)
        {
            CurrentSession();
            lock (_data)
            {
                return _data.TestRules
                    .Where(r => string.Equals(r.TestCode, testName, StringComparison.OrdinalIgnoreCase)
                        && r.Active && r.EffectiveDate <= DateTime.Now)
                    .ToList();
            }
        }

        /// <summary>
        /// When the patient with this SSN last had the test ordered on one of the account's
        /// requisitions (the latest collection time of such an order); null when never.
        /// </summary>
        public DateTime? GetLastOrderDate(string accountNo, string ssn, string orderedTestCode)
        {
            return LastOrderDate(accountNo, ssn, o => IsTest(o, orderedTestCode));
        }

        /// <summary>
        /// As GetLastOrderDate, for an order of any test that has this result (AOE answer).
        /// </summary>
        public DateTime? GetLastOrderDateForResult(string accountNo, string ssn, string resultCode, string resultValue)
        {
            return LastOrderDate(accountNo, ssn, o => HasResult(o, resultCode, resultValue));
        }

        /// <summary>
        /// As GetLastOrderDate, for an order of the test that has this result (AOE answer).
        /// </summary>
        public DateTime? GetLastOrderDateForOrderAndResult(string accountNo, string ssn, string orderedTestCode, string resultCode, string resultValue)
        {
            return LastOrderDate(accountNo, ssn, o => IsTest(o, orderedTestCode) && HasResult(o, resultCode, resultValue));
        }

        private DateTime? LastOrderDate(string accountNo, string ssn, Func<OrderedTest, bool> matches)
        {
            RequireAccount(accountNo);
            lock (_data)
            {
                var dates = _data.Requisitions
                    .Where(r => r.AccountNo == accountNo && r.Patient != null && r.Patient.Ssn == ssn && r.Orders != null)
                    .SelectMany(r => r.Orders)
                    .Where(matches)
                    .Select(o => o.CollectedDateTime)
                    .ToList();
                return dates.Count == 0 ? (DateTime?)null : dates.Max();
            }
        }

        private static bool IsTest(OrderedTest order, string testCode)
        {
            return string.Equals(order.TestCode, testCode, StringComparison.OrdinalIgnoreCase);
        }

        private static bool HasResult(OrderedTest order, string resultCode, string resultValue)
        {
            return order.AOEResults != null && order.AOEResults.Any(r =>
                string.Equals(r.ResultCode, resultCode, StringComparison.OrdinalIgnoreCase)
                && string.Equals(r.ResultValue, resultValue, StringComparison.OrdinalIgnoreCase));
        }

        private Test FindTest(string testCode)
        {
            return _data.Tests.FirstOrDefault(t => string.Equals(t.TestCode, testCode, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A copy of the test without its AOE questions, ICD defaults and specimen requirements.
        /// </summary>
        private static Test TestWithoutDetails(Test test)
        {
            var serializer = new DataContractSerializer(typeof(Test));
            Test copy;
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, test);
                stream.Position = 0;
                copy = (Test)serializer.ReadObject(stream);
            }
            copy.AOEQuestions = null;
            copy.IcdDefaults = null;
            copy.SpecimenRequirements = null;
            return copy;
        }
    }
}
