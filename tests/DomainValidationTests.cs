/*
 * Exercises rule-based validation of the domain model. Each object exposes IsValid, an Error that
 * joins the messages of all broken rules, and a string indexer that returns the message for one
 * property, and these are expected to update after a property changes with no explicit
 * revalidation call. The tests cover regex rules with their null-allowed and reversed modes, a
 * rule whose description comes from a delegate, ask-at-order-entry prompts under another culture,
 * edit cancellation, ordered-test checks on specimens and collection dates, equality and hashing
 * of value types, and data-contract round trips. Each test builds its own objects, so their run
 * order does not matter.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using MiteTec.Model;
using MiteTec.Model.Enumerations;
using Xunit;

namespace MiteTec.Tests
{
    public class DomainValidationTests
    {
        const string StartMissing = "An authorization start date is required when pre-authorization status is Approved.";
        const string EndMissing = "An authorization end date is required when pre-authorization status is Approved.";

        [Fact]
        public void ModelRules_ReportBrokenRulesByProperty_AndReevaluateAfterChanges()
        {
            // A fresh object with the default status breaks no rule, because the date rules only
            // apply once Status is Approved.
            var info = new PreAuthorizationInfo();
            Assert.True(info.IsValid);
            Assert.Null(info.Error);

            // Approved with an authorization number but no dates breaks exactly the two date
            // rules. AuthorizationNo itself reports null, which the indexer returns for a property
            // with no broken rule.
            info.Status = PreAuthorizationStatus.Approved;
            info.AuthorizationNo = "A-1";

            Assert.False(info.IsValid);
            Assert.Equal(StartMissing + Environment.NewLine + EndMissing, info.Error);
            // The property name is looked up despite the spaces around it, so " EndDate " finds
            // the EndDate rule.
            Assert.Equal(EndMissing, info[" EndDate "]);
            Assert.Null(info["AuthorizationNo"]);

            // The chained assignment sets both dates to today, and IsValid turns true with no
            // explicit revalidation call.
            info.StartDate = info.EndDate = DateTime.Today;
            Assert.True(info.IsValid);
            Assert.Null(info["EndDate"]);
        }

        /// <summary>
        /// The tests below show what the optional RegexRule arguments do: a fourth argument of true
        /// lets a null value pass, and a fifth of true makes a match break the rule.
        /// </summary>
        class Sample : DomainObject
        {
            public string Code { get; set; }
            public string Optional { get; set; }
            public string Comment { get; set; }

            protected override List<Rule> CreateRules()
            {
                // "Missing" names no property of Sample. Its rule is still expected to report
                // broken, even with pattern ".*" and null allowed, because there is no value to
                // read.
                return new List<Rule>
                {
                    new RegexRule("Code", "Code must be digits.", "^[0-9]+$"),
                    new RegexRule("Optional", "Optional must be digits.", "^[0-9]+$", true),
                    new RegexRule("Comment", "Comment must not hold tags.", "<", true, true),
                    new RegexRule("Missing", "No such property.", ".*", true),
                };
            }
        }

        [Fact]
        public void RegexRule_NullValue_BrokenUnlessAllowed_AndUnreadablePropertyIsBroken()
        {
            var sample = new Sample();

            // Code is null and its rule does not allow null, so it is broken before any value is
            // set. Optional and Comment pass while they are null.
            Assert.Equal("Code must be digits.", sample["Code"]);
            Assert.Null(sample["Optional"]);
            Assert.Null(sample["Comment"]);
            Assert.Equal("No such property.", sample["Missing"]);

            sample.Code = "12";
            // "x" does not match "^[0-9]+$". Once a value is present, allowing null no longer
            // helps, so Optional breaks.
            sample.Optional = "x";
            Assert.Null(sample["Code"]);
            Assert.Equal("Optional must be digits.", sample["Optional"]);
        }

        [Fact]
        public void RegexRule_Reversed_MatchBreaksTheRule()
        {
            // "<b>bold</b>" contains "<", so the reversed rule breaks. "plain" has no match and
            // passes.
            var sample = new Sample { Comment = "<b>bold</b>" };
            Assert.Equal("Comment must not hold tags.", sample["Comment"]);

            sample.Comment = "plain";
            Assert.Null(sample["Comment"]);
        }

        [Fact]
        public void DynamicDescriptionRule_ShowsDelegateMessageOnFailure_AndClearsItOnSuccess()
        {
            // The question is of type Integer and has its own error message, and "abc" cannot be
            // read as a whole number. The order's AOEPrompts rule therefore fails with a message
            // built from ResultText and AOEErrorMessage.
            var prompt = new OrderedTestAOEPrompt(new TestAOEQuestion
            {
                ResultText = "Fasting hours",
                DataType = AOEDataType.Integer,
                AOEErrorMessage = "Enter a whole number.",
                IsRequired = true,
                IsVisible = true,
            });
            prompt.AOEResult = new OrderedTestAOEResult { ResultValue = "abc" };
            var order = new OrderedTest(new Requisition())
            {
                AOEPrompts = new BindingList<OrderedTestAOEPrompt> { prompt },
            };

            Assert.Contains("The Ask At Order Entry question 'Fasting hours' has a missing or invalid response:"
                + Environment.NewLine + "Enter a whole number.", order["AOEPrompts"]);
            // Single() also asserts that exactly one DynamicDescriptionRule is broken for
            // AOEPrompts. The reference is kept so that its Description can be checked after the
            // rule passes.
            var dynamicRule = order.GetBrokenRules("AOEPrompts").OfType<DynamicDescriptionRule>().Single();

            // Setting a valid value through AOEResultValue revalidates the order. The rule's
            // Description is expected to be reset to empty rather than keep the old message.
            prompt.AOEResultValue = "12";
            Assert.Null(order["AOEPrompts"]);
            Assert.Equal(string.Empty, dynamicRule.Description);
        }

        /// <summary>
        /// Builds a required, visible prompt titled "Question" with the given data type and allowed
        /// values.
        /// </summary>
        static OrderedTestAOEPrompt Prompt(AOEDataType dataType, params TestAOEAllowedValue[] allowedValues)
        {
            return new OrderedTestAOEPrompt(new TestAOEQuestion
            {
                ResultText = "Question", DataType = dataType, IsRequired = true, IsVisible = true,
                AllowedValues = allowedValues.ToList(),
            });
        }

        [Fact]
        public void AOEPrompt_ResponsesAreStoredAndCheckedWhateverTheCultureOrMissingText()
        {
            // The culture is restored in finally so that a failed assertion cannot leave de-DE on
            // the thread for other tests.
            var culture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                var date = Prompt(AOEDataType.Date);
                // The stored value is year, month, day. Under de-DE it is still expected to come
                // back as month/day/year with slashes, so the display ignores the current culture.
                date.AOEResult = new OrderedTestAOEResult { ResultValue = "20150307" };
                Assert.Equal("03/07/2015", date.AOEResultValue);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            var list = Prompt(AOEDataType.List, new TestAOEAllowedValue { ResultValue = "Y", ResultText = "Yes" });
            // A List prompt whose result has no value is expected to report the required-response
            // message on AOEResultValue.
            list.AOEResult = new OrderedTestAOEResult();
            Assert.Equal("A response is required to this question.", list["AOEResultValue"]);

            var multi = Prompt(AOEDataType.MultiList, new TestAOEAllowedValue { ResultValue = "A" }, new TestAOEAllowedValue { ResultValue = "B", ResultText = "Beta" });
            // "b" is lower case and the allowed value "B" is upper case, and allowed value "A" has
            // no ResultText. The prompt is still expected to be valid.
            multi.AOEResult = new OrderedTestAOEResult { ResultValue = "b" };
            Assert.True(multi.IsValid);
        }

        [Fact]
        public void Patient_CancelEditRestoresAllowMinimalData()
        {
            var patient = new Patient();
            // BeginEdit takes a snapshot. CancelEdit must put AllowMinimalData back to false, and
            // with minimal data off the address rule applies again.
            patient.BeginEdit();
            patient.AllowMinimalData = true;
            patient.CancelEdit();

            Assert.False(patient.AllowMinimalData);
            Assert.Equal("Address 1 cannot be empty.", patient["Address1"]);
        }

        [Fact]
        public void OrderedTest_ValidatesWithoutTestSpecimenListsOrIcdCodes()
        {
            var requisition = new Requisition { Version = 3 };
            // The order has no Test at all. Validation must not throw and must report the missing
            // test.
            var noTest = new OrderedTest(requisition) { AccessionType = AccessionType.ClinicalLab };
            Assert.Contains("A test must be specified for each order.", noTest.Error);

            // WBC has one SpecimenRequirement and no specimen assigned, so the message names that
            // component.
            var component = new TestComponent { TestName = "WBC", SpecimenRequirements = new List<SpecimenRequirement> { new SpecimenRequirement() } };
            var onComponents = new OrderedTest(requisition)
            {
                AccessionType = AccessionType.ClinicalLab,
                Test = new Test { TestCode = "CBC", TestComponents = new List<TestComponent> { component } },
            };
            Assert.Equal("A specimen must be assigned to a component of this order (WBC).", onComponents["AssignedSpecimens"]);

            // HGB has no SpecimenRequirements list. RequiresSpecimen must cope with that and still
            // report true because WBC needs a specimen.
            onComponents.Test.TestComponents.Insert(0, new TestComponent { TestName = "HGB" });
            Assert.True(onComponents.RequiresSpecimen);

            // Test code "0TP" with a Diagnostic type and no ICD codes is expected to raise no
            // DiagnosisType error.
            var pap = new OrderedTest(requisition) { Test = new Test { TestCode = "0TP" }, DiagnosisType = IcdDiagnosisType.Diagnostic };
            Assert.Null(pap["DiagnosisType"]);
        }

        [Fact]
        public void OrderedTest_CollectedDateIsNotInTheFutureOfTheClientsOwnToday()
        {
            const string Future = "The collected date cannot be a future date.";
            // A client far ahead of this machine and one far behind: their today ends at their own midnight.
            foreach (var offset in new[] { TimeSpan.FromHours(14), TimeSpan.FromHours(-12) })
            {
                // ClientOffset holds the present moment at the client's offset, so its Date is the
                // client's calendar day, which can differ from this machine's day.
                var requisition = new Requisition { ClientOffset = DateTimeOffset.UtcNow.ToOffset(offset) };
                DateTime clientToday = requisition.ClientOffset.Date;
                // Each time is built at the client's offset and then converted to this machine's
                // local time, the form CollectedDateTime holds. For example, at +14:00 the
                // client's 23:00 is 09:00 UTC on the same day. 23:00 must pass, and 00:30 on the
                // next client day must fail.
                var lateToday = new OrderedTest(requisition) { CollectedDateTime = new DateTimeOffset(clientToday.AddHours(23), offset).LocalDateTime };
                var earlyTomorrow = new OrderedTest(requisition) { CollectedDateTime = new DateTimeOffset(clientToday.AddDays(1).AddMinutes(30), offset).LocalDateTime };
                // The ?? "" lets DoesNotContain run when the indexer returns null because the
                // property has no errors.
                Assert.DoesNotContain(Future, lateToday["CollectedDateTime"] ?? "");
                Assert.Contains(Future, earlyTomorrow["CollectedDateTime"]);
            }
        }

        [Fact]
        public void Equality_HashesWithoutCodes_AndComparesValuesNotHashes()
        {
            // Two SiteCodes with no codes set must hash without failing and compare equal, so the
            // set holds one.
            Assert.Single(new HashSet<SiteCode> { new SiteCode(), new SiteCode() });
            // A default status hashes like any other but is not in Statuses, because equality
            // compares values.
            Assert.DoesNotContain(new PreAuthorizationStatus(), PreAuthorizationStatus.Statuses);

            var icdDefault = new TestIcdDefault { IcdCode = new Icd10Code { Code = "R10.9" }, IcdType = IcdDiagnosisType.Diagnostic };
            // A string built to look like the object's composite key is not equal to it. Only
            // another TestIcdDefault with the same code and type is.
            Assert.False(icdDefault.Equals("R10.9^I10^" + IcdDiagnosisType.Diagnostic));
            Assert.True(icdDefault.Equals(new TestIcdDefault { IcdCode = new Icd10Code { Code = "R10.9" }, IcdType = IcdDiagnosisType.Diagnostic }));
        }

        /// <summary>
        /// Writes the value with DataContractSerializer and reads it back. Position is reset to 0
        /// because writing leaves the stream at its end.
        /// </summary>
        static T RoundTrip<T>(T value)
        {
            var serializer = new DataContractSerializer(typeof(T));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, value);
                stream.Position = 0;
                return (T)serializer.ReadObject(stream);
            }
        }

        [Fact]
        public void DataContracts_CarryTheirValues()
        {
            Assert.Equal("Diet", RoundTrip(new TestDirectoryEntry { TestName = "Diet" }).TestName);

            // Both the status code and the description of Approved must survive the round trip.
            var status = RoundTrip(PreAuthorizationStatus.Approved);
            Assert.Equal(new[] { "V", "Approved" }, new[] { status.StatusCode, status.Description });
        }
    }
}
