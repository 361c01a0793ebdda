using System;
using System.Collections.Generic;
using System.Linq;
using MiteTec.Business.Client;
using MiteTec.Model;
using MiteTec.Model.Enumerations;
using MiteTec.Model.Reflex;
using MiteTec.Model.TestRule;
using PathConnectStandIn;
using Xunit;

namespace MiteTec.Tests
{
    /// <summary>
    /// J31 order entry, J32 diagnosis and billing rules and J41 reflex and test rules: 004's
    /// Requisitions signed in to the stand-in, whose test catalogue the orders are built from.
    /// </summary>
    public class TestsTests : IDisposable
    {
        private readonly StandIn _standIn = new StandIn(Data());
        private readonly Requisitions _requisitions = new Requisitions();
        private readonly ClientAccount _account;

        public TestsTests()
        {
            _account = _standIn.SignInAt("labuser", "secret", "100").CurrentClient;
        }

        public void Dispose()
        {
            _standIn.Dispose();
        }

        internal static StandInData Data()
        {
            var data = new StandInData();
            data.Users.Add(new StandInUser
            {
                Password = "secret",
                UserInfo = new PathConnectUserInfo("labuser", "Lab User", 7, false, DateTime.MinValue, null, UserRole.Client, false, false),
                AccountNos = new List<string> { "100" }
            });
            var account = new ClientAccount("100", "Main Street Clinic")
            {
                SiteCodes = new Dictionary<AccessionType, SiteCode>(),
                PapBillType = BillingType.ClientBill,
                LabBillType = BillingType.PatientBill,
                SurgicalBillType = BillingType.CabBill,
                AllowMinimumPatientData = true,
                // A glucose order whose last one is over a year old is to be taken fasting.
                ReflexRules = new List<ReflexRule>
                {
                    new ReflexRule(new IReflexTarget[] { new AOEReflexTarget("GLU", "FAST", "Y") },
                        new IReflexTrigger[] { new OrderTrigger("GLU"), new TimeSinceLastOrderTrigger("GLU", 12) })
                }
            };
            data.ClientAccounts.Add(account);

            var sst = new SpecimenContainer { SpecimenCode = "SST", Name = "Serum separator tube", Type = "SERUM", MaxVolume = 5 };
            var cup = new SpecimenContainer { SpecimenCode = "CUP", Name = "Sterile cup", Type = "URINE", MaxVolume = 60 };
            data.SpecimenContainers.AddRange(new[] { sst, cup });

            data.Tests.Add(new Test
            {
                TestCode = "GLU", TestName = "Glucose", AccessionType = AccessionType.ClinicalLab, Orderable = true,
                TestComponents = new List<TestComponent>(),
                AOEQuestions = new List<TestAOEQuestion>
                {
                    Question("FAST", "Fasting?", AOEDataType.List, 1, true, "Y", "N"),
                },
                IcdDefaults = new List<TestIcdDefault>(),
                SpecimenRequirements = new List<SpecimenRequirement>
                {
                    new SpecimenRequirement { Container = sst, RequiredVolume = 1, PreferredVolume = 2, Priority = 1, TransportZone = TransportZone.Refrigerated, AllowCombinedSpecimen = true }
                }
            });
            data.Tests.Add(new Test { TestCode = "GLUT", TestName = "Glucose tolerance", AccessionType = AccessionType.ClinicalLab, TestComponents = new List<TestComponent>() });
            data.Tests.Add(new Test
            {
                TestCode = "UCX", TestName = "Urine culture", AccessionType = AccessionType.MicroBiology, Orderable = true,
                TestComponents = new List<TestComponent>(),
                AOEQuestions = new List<TestAOEQuestion>(),
                IcdDefaults = new List<TestIcdDefault>(),
                SpecimenRequirements = new List<SpecimenRequirement>
                {
                    new SpecimenRequirement { Container = cup, RequiredVolume = 10, PreferredVolume = 20, Priority = 1, TransportZone = TransportZone.Refrigerated }
                }
            });
            data.TestRules.Add(new TestRule { TestRulesId = 1, Active = true, EffectiveDate = new DateTime(2020, 1, 1), TestCode = "GLU", RuleType = "Age", Level = 1, ComparisonOperator = ">=", TargetValue = "18", UnitOfMeasure = "#" });
            data.TestRules.Add(new TestRule { TestRulesId = 2, Active = false, EffectiveDate = new DateTime(2020, 1, 1), TestCode = "GLU", RuleType = "Age", Level = 2, ComparisonOperator = "<", TargetValue = "5", UnitOfMeasure = "#" });

            // Earlier glucose orders: two years ago for one patient, last month for another.
            data.Requisitions.Add(SavedRequisition("100", "111-22-3333", "GLU", DateTime.Today.AddYears(-2)));
            data.Requisitions.Add(SavedRequisition("100", "222-33-4444", "GLU", DateTime.Today.AddMonths(-1)));
            return data;
        }

        private static TestAOEQuestion Question(string code, string text, AOEDataType type, int sequence, bool visible, params string[] allowed)
        {
            return new TestAOEQuestion
            {
                ResultCode = code, ResultText = text, DataType = type, Sequence = sequence, IsVisible = visible,
                AllowedValues = allowed.Select(v => new TestAOEAllowedValue { ResultValue = v, ResultText = v }).ToList(),
                Triggers = new List<TestAOEQuestionTrigger>()
            };
        }

        private static Requisition SavedRequisition(string accountNo, string ssn, string testCode, DateTime collected)
        {
            var requisition = new Requisition { ClientAccount = new ClientAccount(accountNo, null), Patient = new Patient { Ssn = ssn } };
            requisition.Orders.Add(new OrderedTest(requisition) { Test = new Test { TestCode = testCode }, CollectedDateTime = collected });
            return requisition;
        }

        private Requisition NewRequisition(string ssn)
        {
            return new Requisition { ClientAccount = _account, Patient = new Patient { Ssn = ssn, Sex = "F", Dob = new DateTime(1980, 5, 1) } };
        }

        private Test Search(string testCode)
        {
            return new MiteTec.Business.Client.Tests().SearchTestsByTestCode("100", testCode)[0];
        }

        [Fact]
        public void AddOrder_BuildsTheOrderFromTheCatalogue()
        {
            var requisition = NewRequisition("222-33-4444");

            var glucose = _requisitions.AddOrder(_account, null, requisition, Search("GLU"));
            var culture = _requisitions.AddOrder(_account, null, requisition, Search("UCX"));

            Assert.Same(glucose, _requisitions.GetOrder(requisition, "GLU"));
            Assert.Equal(new[] { "FAST" }, glucose.AOEPrompts.Select(p => p.ResultCode));
            Assert.Equal(TransportZone.Refrigerated, glucose.TransportZone);
            Assert.Equal(BillingType.ClientBill, glucose.PayMethod);
            Assert.Equal(BillingType.CabBill, culture.PayMethod);
            Assert.Equal(IcdDiagnosisType.Diagnostic, glucose.DiagnosisType);
            Assert.Equal(new[] { 1 }, glucose.Test.TestRules.Select(r => r.TestRulesId));
            var specimen = Assert.Single(requisition.Specimens);
            Assert.Equal("CUP", specimen.Container.SpecimenCode);
            Assert.Equal(TransportZone.Refrigerated, specimen.TransportZone);
            Assert.Equal(10, specimen.Volume);
            Assert.Same(specimen, Assert.Single(culture.AssignedSpecimens).Specimen);
        }
    }
}
