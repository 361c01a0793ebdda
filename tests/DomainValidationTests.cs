using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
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
            var info = new PreAuthorizationInfo();
            Assert.True(info.IsValid);
            Assert.Null(info.Error);

            info.Status = PreAuthorizationStatus.Approved;
            info.AuthorizationNo = "A-1";

            Assert.False(info.IsValid);
            Assert.Equal(StartMissing + Environment.NewLine + EndMissing, info.Error);
            Assert.Equal(EndMissing, info[" EndDate "]);
            Assert.Null(info["AuthorizationNo"]);

            info.StartDate = info.EndDate = DateTime.Today;
            Assert.True(info.IsValid);
            Assert.Null(info["EndDate"]);
        }

        class Sample : DomainObject
        {
            public string Code { get; set; }
            public string Optional { get; set; }
            public string Comment { get; set; }

            protected override List<Rule> CreateRules()
            {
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

            Assert.Equal("Code must be digits.", sample["Code"]);
            Assert.Null(sample["Optional"]);
            Assert.Null(sample["Comment"]);
            Assert.Equal("No such property.", sample["Missing"]);

            sample.Code = "12";
            sample.Optional = "x";
            Assert.Null(sample["Code"]);
            Assert.Equal("Optional must be digits.", sample["Optional"]);
        }

        [Fact]
        public void RegexRule_Reversed_MatchBreaksTheRule()
        {
            var sample = new Sample { Comment = "<b>bold</b>" };
            Assert.Equal("Comment must not hold tags.", sample["Comment"]);

            sample.Comment = "plain";
            Assert.Null(sample["Comment"]);
        }

        [Fact]
        public void DynamicDescriptionRule_ShowsDelegateMessageOnFailure_AndClearsItOnSuccess()
        {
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
            var dynamicRule = order.GetBrokenRules("AOEPrompts").OfType<DynamicDescriptionRule>().Single();

            prompt.AOEResultValue = "12";
            Assert.Null(order["AOEPrompts"]);
            Assert.Equal(string.Empty, dynamicRule.Description);
        }
    }
}
