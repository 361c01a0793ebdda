/*
 * Checks order entry in Requisitions and the reflex and test rules it uses. TestsTests signs in at
 * account 100 on a StandIn seeded by Data() and builds orders from tests fetched through the
 * service. Its data is one user, an account with set bill types and a glucose reflex rule, the SST
 * and CUP containers, three tests, two glucose test rules and two earlier glucose orders.
 * OrderEntryRulesTests calls no service: it builds tests in code and checks AOE child prompts,
 * reflex triggers and which rules win, SimpleRulesEngine comparisons, default billing, ICD codes
 * shared by accession type, order syncing and a hematology recommendation.
 */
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
        /// <summary>
        /// Started before the constructor signs in; each test gets its own server, since xUnit
        /// makes a new instance per test.
        /// </summary>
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

        /// <summary>
        /// Internal so that SpecimensTests can start from the same data and add tests to it.
        /// </summary>
        internal static StandInData Data()
        {
            var data = new StandInData();
            data.Users.Add(new StandInUser
            {
                Password = "secret",
                UserInfo = new PathConnectUserInfo("labuser", "Lab User", 7, false, DateTime.MinValue, null, UserRole.Client, false, false),
                AccountNos = new List<string> { "100" }
            });
            // As the tests read these bill types, ClinicalLab orders come out ClientBill and
            // MicroBiology ones CabBill. AllowMinimumPatientData is what lets a self-pay
            // clinical-lab order mark the patient for minimal data.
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

            // SST holds 5 and CUP 60; SpecimensTests relies on these volumes.
            var sst = new SpecimenContainer { SpecimenCode = "SST", Name = "Serum separator tube", Type = "SERUM", MaxVolume = 5 };
            var cup = new SpecimenContainer { SpecimenCode = "CUP", Name = "Sterile cup", Type = "URINE", MaxVolume = 60 };
            data.SpecimenContainers.AddRange(new[] { sst, cup });

            // GLU has the FAST question that the reflex rule answers, and a shareable SST
            // requirement of 1 required, 2 preferred.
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
            // UCX needs a CUP of 10 required, 20 preferred, not shareable;
            // AddOrder_BuildsTheOrderFromTheCatalogue expects a specimen volume of 10.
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
            // Rule 1 is active and asks for an age of at least 18; rule 2 is inactive, and only
            // rule 1 is expected on the fetched GLU test.
            data.TestRules.Add(new TestRule { TestRulesId = 1, Active = true, EffectiveDate = new DateTime(2020, 1, 1), TestCode = "GLU", RuleType = "Age", Level = 1, ComparisonOperator = ">=", TargetValue = "18", UnitOfMeasure = "#" });
            data.TestRules.Add(new TestRule { TestRulesId = 2, Active = false, EffectiveDate = new DateTime(2020, 1, 1), TestCode = "GLU", RuleType = "Age", Level = 2, ComparisonOperator = "<", TargetValue = "5", UnitOfMeasure = "#" });

            // Earlier glucose orders: two years ago for one patient, last month for another.
            data.Requisitions.Add(SavedRequisition("100", "111-22-3333", "GLU", DateTime.Today.AddYears(-2)));
            data.Requisitions.Add(SavedRequisition("100", "222-33-4444", "GLU", DateTime.Today.AddMonths(-1)));
            return data;
        }

        /// <summary>
        /// Each allowed value uses itself as its text; the question has no triggers.
        /// </summary>
        private static TestAOEQuestion Question(string code, string text, AOEDataType type, int sequence, bool visible, params string[] allowed)
        {
            return new TestAOEQuestion
            {
                ResultCode = code, ResultText = text, DataType = type, Sequence = sequence, IsVisible = visible,
                AllowedValues = allowed.Select(v => new TestAOEAllowedValue { ResultValue = v, ResultText = v }).ToList(),
                Triggers = new List<TestAOEQuestionTrigger>()
            };
        }

        /// <summary>
        /// An earlier requisition with one order of the test, its collection time and a FAST=Y
        /// answer; the Reflex lookups below find it by the patient's SSN.
        /// </summary>
        private static Requisition SavedRequisition(string accountNo, string ssn, string testCode, DateTime collected)
        {
            var requisition = new Requisition { ClientAccount = new ClientAccount(accountNo, null), Patient = new Patient { Ssn = ssn } };
            var order = new OrderedTest(requisition) { Test = new Test { TestCode = testCode }, CollectedDateTime = collected };
            order.AOEResults = new System.ComponentModel.BindingList<OrderedTestAOEResult> { new OrderedTestAOEResult { ResultCode = "FAST", ResultValue = "Y" } };
            requisition.Orders.Add(order);
            return requisition;
        }

        /// <summary>
        /// A female patient with a fixed birth date, old enough for the rule requiring age 18 or
        /// more.
        /// </summary>
        private Requisition NewRequisition(string ssn)
        {
            return new Requisition { ClientAccount = _account, Patient = new Patient { Ssn = ssn, Sex = "F", Dob = new DateTime(1980, 5, 1) } };
        }

        /// <summary>
        /// Fetches the test from the service for account 100 and takes the first match.
        /// </summary>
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
            // Prompts, zone, pay method, diagnosis type and rules all come from the catalogue and
            // account. That gives the FAST question, Refrigerated, ClientBill for GLU and CabBill
            // for UCX, Diagnostic since GLU has no ICD defaults, and only active rule 1.
            Assert.Equal(new[] { "FAST" }, glucose.AOEPrompts.Select(p => p.ResultCode));
            Assert.Equal(TransportZone.Refrigerated, glucose.TransportZone);
            Assert.Equal(BillingType.ClientBill, glucose.PayMethod);
            Assert.Equal(BillingType.CabBill, culture.PayMethod);
            Assert.Equal(IcdDiagnosisType.Diagnostic, glucose.DiagnosisType);
            Assert.Equal(new[] { 1 }, glucose.Test.TestRules.Select(r => r.TestRulesId));
            // A single specimen is expected: the culture's CUP of 10, to which the culture is
            // assigned.
            var specimen = Assert.Single(requisition.Specimens);
            Assert.Equal("CUP", specimen.Container.SpecimenCode);
            Assert.Equal(TransportZone.Refrigerated, specimen.TransportZone);
            Assert.Equal(10, specimen.Volume);
            Assert.Same(specimen, Assert.Single(culture.AssignedSpecimens).Specimen);
        }
        [Fact]
        public void Reflex_AnswersWhenTheLastOrderIsOverAYearOld()
        {
            var overdue = NewRequisition("111-22-3333");
            var recent = NewRequisition("222-33-4444");

            // Both orders match the GLU order trigger, but only the first patient's last glucose
            // order is over twelve months old. So only that order gets FAST=Y, and the other's
            // answer stays empty.
            var reflexed = _requisitions.AddOrder(_account, null, overdue, Search("GLU"));
            var notReflexed = _requisitions.AddOrder(_account, null, recent, Search("GLU"));

            Assert.Equal("Y", reflexed.AOEPrompts.Single(p => p.ResultCode == "FAST").AOEResultValue);
            Assert.Equal("", notReflexed.AOEPrompts.Single(p => p.ResultCode == "FAST").AOEResultValue);
            var reflex = new Reflex(_account);
            // Lookups take the code and value in any case: "fast" and "y" find the saved FAST=Y
            // answer.
            Assert.Equal(DateTime.Today.AddYears(-2), reflex.GetLastOrderDateForResult("111-22-3333", "fast", "y"));
            Assert.Equal(DateTime.Today.AddMonths(-1), reflex.GetLastOrderDateForOrderAndResult("222-33-4444", "GLU", "FAST", "Y"));
            // No UCX order was saved for this patient, so there is no date.
            Assert.Null(reflex.GetLastOrderDateForOrderAndResult("222-33-4444", "UCX", "FAST", "Y"));
            // The test's rules from the catalogue: age at least 18.
            Assert.True(SimpleRulesEngine.Operator.Apply(new TestRule { RuleType = "Age", Level = 1, TargetValue = "42" }, reflexed.Test.TestRules));
            // 9 fails rule 1's minimum of 18; the inactive rule 2 is not on the test and plays no
            // part.
            Assert.False(SimpleRulesEngine.Operator.Apply(new TestRule { RuleType = "Age", Level = 1, TargetValue = "9" }, reflexed.Test.TestRules));
        }

        [Fact]
        public void Billing_FollowsTheAccountAndThePayMethodChosen()
        {
            var requisition = NewRequisition("222-33-4444");
            var glucose = _requisitions.AddOrder(_account, null, requisition, Search("GLU"));
            var culture = _requisitions.AddOrder(_account, null, requisition, Search("UCX"));

            // The binding list for this account, by key: ClientBill, PatientBill and
            // PatientSelfPay.
            Assert.Equal("ClientBill PatientBill PatientSelfPay",
                string.Join(" ", _requisitions.GetAllowedBillingTypesForBinding(_account).Select(b => b.Key)));
            // Self-pay for MicroBiology changes only the culture: the glucose order keeps
            // ClientBill, and the patient is not yet allowed minimal data.
            _requisitions.UpdatePayMethod(requisition, BillingType.PatientSelfPay, AccessionType.MicroBiology, _account);
            Assert.Equal(Tuple.Create(BillingType.ClientBill, BillingType.PatientSelfPay), Tuple.Create(glucose.PayMethod, culture.PayMethod));
            Assert.False(requisition.Patient.AllowMinimalData);
            // Self-pay for ClinicalLab turns AllowMinimalData on; moving every order to
            // PatientBill turns it off again.
            _requisitions.UpdatePayMethod(requisition, BillingType.PatientSelfPay, AccessionType.ClinicalLab, _account);
            Assert.True(requisition.Patient.AllowMinimalData);
            _requisitions.UpdatePayMethodForAllOrders(requisition, BillingType.PatientBill, _account);
            Assert.Equal(Tuple.Create(BillingType.PatientBill, BillingType.PatientBill), Tuple.Create(glucose.PayMethod, culture.PayMethod));
            Assert.False(requisition.Patient.AllowMinimalData);
            // Neither a compliance check nor a pre-authorization check is required for this
            // account and requisition.
            Assert.False(_requisitions.RequiresComplianceCheck(_account, requisition));
            Assert.False(_requisitions.RequiresPreAuthorizationCheck(_account, requisition));
        }
    }

    /// <summary>
    /// The rules order entry rests on (004 Requisitions, 005 Reflex and TestRule), on tests whose
    /// catalogue details are given, so no service call is made.
    /// </summary>
    public class OrderEntryRulesTests
    {
        private readonly Requisitions _requisitions = new Requisitions();

        /// <summary>
        /// No reflex rules and no minimal-data flag. ReflexRules is set only inside the one test
        /// that needs it, and that does not reach other tests, since each test gets a new instance.
        /// </summary>
        private readonly ClientAccount _account = new ClientAccount("100", "Main Street Clinic")
        {
            SiteCodes = new Dictionary<AccessionType, SiteCode>(),
            PapBillType = BillingType.ClientBill,
            LabBillType = BillingType.PatientBill,
            SurgicalBillType = BillingType.CabBill
        };

        private readonly Requisition _requisition;

        public OrderEntryRulesTests()
        {
            _requisition = new Requisition { ClientAccount = _account, Patient = new Patient { Ssn = "111-22-3333", Sex = "F", Dob = new DateTime(1980, 5, 1) } };
        }

        /// <summary>
        /// Unlike SpecimensTests.CatalogueTest, this one takes AOE questions, has no specimen
        /// requirements and already has an empty TestRules list.
        /// </summary>
        private static Test CatalogueTest(string code, AccessionType accessionType, params TestAOEQuestion[] questions)
        {
            return new Test
            {
                TestCode = code, TestName = code, AccessionType = accessionType,
                AOEQuestions = questions.ToList(), IcdDefaults = new List<TestIcdDefault>(),
                SpecimenRequirements = new List<SpecimenRequirement>(), TestComponents = new List<TestComponent>(),
                TestRules = new List<TestRule>()
            };
        }

        private static TestAOEQuestion Question(string code, int sequence, bool visible, AOEDataType type = AOEDataType.String, params TestAOEQuestionTrigger[] triggers)
        {
            return new TestAOEQuestion { ResultCode = code, ResultText = code, Sequence = sequence, IsVisible = visible, DataType = type, Triggers = triggers.ToList() };
        }

        /// <summary>
        /// Triggered children are marked required; value is the answer that fires a single-child
        /// trigger, and null where the trigger is a count.
        /// </summary>
        private static TestAOEQuestionTrigger Trigger(AOETriggerType type, string value, string child)
        {
            return new TestAOEQuestionTrigger { TriggerType = type, ResultValue = value, ChildResultCode = child, ChildIsRequired = true };
        }

        /// <summary>
        /// Matches only the top-level prompt (sequence 0), since triggered children can repeat a
        /// result code with sequences 1, 2 and so on.
        /// </summary>
        private void Answer(OrderedTest order, string resultCode, string value)
        {
            order.AOEPrompts.Single(p => p.ResultCode == resultCode && p.ResultSequence == 0).AOEResultValue = value;
            _requisitions.UpdateRequisitionForAOEChange(_account, _requisition, order);
        }

        /// <summary>
        /// Code and sequence together, for example "SLIDE2" for the second triggered SLIDE prompt.
        /// </summary>
        private static IEnumerable<string> Prompts(OrderedTest order)
        {
            return order.AOEPrompts.Select(p => p.ResultCode + p.ResultSequence);
        }

        [Fact]
        public void AoeAnswers_TriggerCountedAndDirectChildQuestions()
        {
            var order = _requisitions.AddOrder(_account, null, _requisition, CatalogueTest("CYTO", AccessionType.NonGynCytology,
                Question("NSLIDE", 1, true, AOEDataType.String, Trigger(AOETriggerType.MultiChild, null, "SLIDE")),
                Question("SITES", 2, true, AOEDataType.MultiList, Trigger(AOETriggerType.SingleChild, "CX", "CXTYPE")),
                Question("SLIDE", 3, false),
                Question("CXTYPE", 4, false)));
            // SLIDE and CXTYPE are hidden questions that no answer has triggered yet, so only the
            // two top-level prompts exist.
            Assert.Equal(new[] { "NSLIDE0", "SITES0" }, Prompts(order));

            Answer(order, "NSLIDE", "2");
            // NSLIDE 2 adds SLIDE with sequences 1 and 2. The multi-list answer "VG.cx" counts as
            // selecting CX despite the case, and adds CXTYPE at sequence 0.
            Answer(order, "SITES", "VG.cx");
            Assert.Equal(new[] { "NSLIDE0", "SITES0", "CXTYPE0", "SLIDE1", "SLIDE2" }, Prompts(order));
            // Triggered children are required and visible even though their questions are hidden.
            Assert.True(order.AOEPrompts.Where(p => p.ResultSequence > 0).All(p => p.IsRequired && p.IsVisible));

            // A count that is not a number, and a selection without the value, take the children away.
            Answer(order, "NSLIDE", "two");
            Answer(order, "SITES", "VG");
            Assert.Equal(new[] { "NSLIDE0", "SITES0" }, Prompts(order));
            // Only the two top-level answers remain as results.
            Assert.Equal(2, order.AOEResults.Count);
        }

        [Fact]
        public void ReflexTriggers_EachKindAndTheirCombinations()
        {
            var rules = new List<ReflexRule>
            {
                Rule("AGE", new AgeTrigger(30, 50)),
                Rule("AGE65", new AgeTrigger(44, 65)),
                Rule("FEMALE", new GenderTrigger("F")),
                Rule("MALE", new GenderTrigger("M")),
                Rule("ORDER", new OrderTrigger("glu")),
                Rule("NOTORDER", new NegateTrigger(new OrderTrigger("UCX"))),
                Rule("NUMERIC", new NumericResultTrigger("wbc", 5, 10)),
                Rule("NUMERICTOP", new NumericResultTrigger("WBC", 10, 12)),
                Rule("AND", new AndTrigger(new GenderTrigger("F"), new OrderTrigger("UCX"))),
                Rule("OR", new OrTrigger(new GenderTrigger("M"), new OrderTrigger("GLU"))),
                Rule("ALL", new GenderTrigger("F"), new AgeTrigger(44), new OrderTrigger("GLU")),
            };
            // A 44-year-old woman whose GLU order has a WBC of 9.5 and whose CBC has a WBC that is
            // not a number.
            var reqInfo = new ReqInfo("111-22-3333", 44, "F", new[]
            {
                new OrderInfo("GLU", new[] { new ResultInfo("WBC", "9.5") }),
                new OrderInfo("CBC", new[] { new ResultInfo("WBC", "not done") })
            });

            var targets = ReflexCoordinator.GetReflexTargets(rules, null, reqInfo, null);

            // Fired: AGE (44 in 30–50), AGE65 (44 is the lower bound), FEMALE, ORDER ("glu"
            // matches GLU), NOTORDER (no UCX), NUMERIC (9.5 in 5–10), OR (GLU ordered) and ALL.
            // Not fired: MALE, NUMERICTOP (9.5 below 10) and AND (no UCX). The ordinal sort makes
            // the check independent of rule order.
            Assert.Equal(new[] { "AGE", "AGE65", "ALL", "FEMALE", "NOTORDER", "NUMERIC", "OR", "ORDER" },
                targets.Cast<AOEReflexTarget>().Select(t => t.ResultCode).OrderBy(c => c, StringComparer.Ordinal));
        }

        private static ReflexRule Rule(string resultCode, params IReflexTrigger[] triggers)
        {
            // Each rule targets GLU with its own name as the result code, so the fired targets
            // name the rules.
            return new ReflexRule(new IReflexTarget[] { new AOEReflexTarget("GLU", resultCode, "Y") }, triggers);
        }

        [Fact]
        public void ReflexRules_DoctorTargetsReplaceTheAccountsAndAnAnswerGivenIsKept()
        {
            _account.ReflexRules = new[] { new ReflexRule(new IReflexTarget[] { new AOEReflexTarget("GLU", "FAST", "N"), new AOEReflexTarget("GLU", "HOURS", "8") }, new IReflexTrigger[] { new GenderTrigger("F") }) };
            var doctor = new Doctor { ReflexRules = new[] { new ReflexRule(new IReflexTarget[] { new AOEReflexTarget("glu", "fast", "Y") }, new IReflexTrigger[] { new AgeTrigger(18, 120) }) } };
            var glucose = CatalogueTest("GLU", AccessionType.ClinicalLab, Question("FAST", 1, true), Question("HOURS", 2, true));

            var order = _requisitions.AddOrder(_account, doctor, _requisition, glucose);
            // FAST is Y from the doctor's age rule, though written in lower case, instead of N
            // from the account's rule; HOURS 8 still comes from the account, since the doctor sets
            // no HOURS.
            Assert.Equal(new[] { "Y", "8" }, order.AOEPrompts.Select(p => p.AOEResultValue));

            // An answer entered by hand is not overwritten when adding another order runs the
            // rules again.
            order.AOEPrompts[1].AOEResultValue = "12";
            _requisitions.AddOrder(_account, doctor, _requisition, CatalogueTest("UCX", AccessionType.MicroBiology));
            Assert.Equal(new[] { "Y", "12" }, order.AOEPrompts.Select(p => p.AOEResultValue));
        }

        [Fact]
        public void TestRules_CompareAsNumbersOnlyWithTheNumberUnit()
        {
            var rules = new List<TestRule>
            {
                new TestRule { RuleType = "Age", Level = 1, ComparisonOperator = "GreaterThanEqual", TargetValue = "9", UnitOfMeasure = "#" },
                new TestRule { RuleType = "Code", Level = 1, ComparisonOperator = "<", TargetValue = "9", UnitOfMeasure = "" }
            };

            // With unit "#" the values compare as numbers, so 10 >= 9 passes and 8.5 does not;
            // "GreaterThanEqual" is accepted as well as ">=".
            Assert.True(SimpleRulesEngine.Operator.Apply(new TestRule { RuleType = "Age", Level = 1, TargetValue = "10" }, rules));
            Assert.False(SimpleRulesEngine.Operator.Apply(new TestRule { RuleType = "Age", Level = 1, TargetValue = "8.5" }, rules));
            // With no unit the Code rule compares as text, where "10" sorts before "9", so "10" <
            // "9" holds.
            Assert.True(SimpleRulesEngine.Operator.Apply(new TestRule { RuleType = "Code", Level = 1, TargetValue = "10" }, rules));
            // No Age rule exists at level 2, and the result is false.
            Assert.False(SimpleRulesEngine.Operator.Apply(new TestRule { RuleType = "Age", Level = 2, TargetValue = "10" }, rules));
        }

        [Fact]
        public void TestRules_HasAtLeastOneAndEqualWithoutAValue()
        {
            var rules = new List<TestRule>
            {
                new TestRule { RuleType = "Panel", Level = 1, ComparisonOperator = "hasAtLeastOne", TargetValue = "B12" },
                new TestRule { RuleType = "Code", Level = 1, ComparisonOperator = "equal", TargetValue = "9" }
            };

            // hasAtLeastOne passes when one of the comma-separated values is B12.
            Assert.True(SimpleRulesEngine.Operator.Apply(new TestRule { RuleType = "Panel", Level = 1, TargetValue = "FOL,B12" }, rules));
            Assert.False(SimpleRulesEngine.Operator.Apply(new TestRule { RuleType = "Panel", Level = 1, TargetValue = "FOL" }, rules));
            // Equal fails when the rule being checked has no TargetValue.
            Assert.False(SimpleRulesEngine.Operator.Apply(new TestRule { RuleType = "Code", Level = 1 }, rules));
        }

        [Fact]
        public void BillingType_DefaultsByAccessionTypeAndFollowsTheGroup()
        {
            // Expected defaults for this account: ClinicalLab and HistReview give ClientBill,
            // FNAHeld and GenericLabel2 give PatientBill, PapDirect gives None and
            // SurgicalPathology gives CabBill.
            Assert.Equal("ClientBill ClientBill PatientBill PatientBill None CabBill", string.Join(" ",
                new[] { AccessionType.ClinicalLab, AccessionType.HistReview, AccessionType.FNAHeld, AccessionType.GenericLabel2, AccessionType.PapDirect, AccessionType.SurgicalPathology }
                    .Select(a => _requisitions.GetDefaultBillingType(a, _account))));

            var first = _requisitions.AddOrder(_account, null, _requisition, CatalogueTest("GLU", AccessionType.ClinicalLab));
            first.PayMethod = BillingType.PatientBill;
            // A second ClinicalLab order copies the pay method now on the first, rather than
            // taking the default.
            var second = _requisitions.AddOrder(_account, null, _requisition, CatalogueTest("A1C", AccessionType.ClinicalLab));
            Assert.Equal(BillingType.PatientBill, second.PayMethod);

            var research = new Requisition { ClientAccount = _account, IsResearchCase = true, Patient = new Patient { Ssn = "1" } };
            // A research case gives PatientSelfPay instead of the ClinicalLab default.
            Assert.Equal(BillingType.PatientSelfPay, _requisitions.AddOrder(_account, null, research, CatalogueTest("GLU", AccessionType.ClinicalLab)).PayMethod);
        }

        [Fact]
        public void Icd_AddAndRemoveKeepTheOrdersOfTheAccessionTypeAlike()
        {
            var screening = new TestIcdDefault { IcdCode = new Icd10Code { Code = "Z12.4", Description = "Screening" }, IcdType = IcdDiagnosisType.Screening };
            var pap = CatalogueTest("PAP", AccessionType.ClinicalLab);
            pap.IcdDefaults.Add(screening);
            var first = _requisitions.AddOrder(_account, null, _requisition, pap);
            var second = _requisitions.AddOrder(_account, null, _requisition, CatalogueTest("GLU", AccessionType.ClinicalLab));
            var other = _requisitions.AddOrder(_account, null, _requisition, CatalogueTest("BX", AccessionType.SurgicalPathology));
            // PAP has an ICD default and starts with no diagnosis type; GLU has none and starts as
            // Diagnostic.
            Assert.Null(first.DiagnosisType);
            Assert.Equal(IcdDiagnosisType.Diagnostic, second.DiagnosisType);

            var anemia = new Icd10Code { Code = "D64.9", Description = "Anemia" };
            _requisitions.AddIcd(anemia, _requisition, AccessionType.ClinicalLab);
            // The same code again, as a new object, adds no second D64.9.
            _requisitions.AddIcd(new Icd10Code { Code = "D64.9" }, _requisition, AccessionType.ClinicalLab);
            // Choosing Screening puts the test's own default object first. Its code is shared with
            // the other ClinicalLab order after D64.9, and the SurgicalPathology order gets
            // nothing.
            _requisitions.UpdateIcdForDiagnosisType(first, _requisition, new TestIcdDefault { IcdCode = new Icd10Code { Code = "Z12.4" }, IcdType = IcdDiagnosisType.Screening });
            Assert.Equal(new[] { "Z12.4", "D64.9" }, first.IcdCodes.Select(i => i.Code));
            Assert.Same(screening, first.IcdCodes[0]);
            Assert.Equal(IcdDiagnosisType.Screening, first.DiagnosisType);
            Assert.Equal(new[] { "D64.9", "Z12.4" }, second.IcdCodes.Select(i => i.Code));
            Assert.Empty(other.IcdCodes);

            // Choosing Diagnostic takes the test's default codes away again.
            _requisitions.UpdateIcdForDiagnosisType(first, _requisition, new TestIcdDefault { IcdCode = new Icd10Code(), IcdType = IcdDiagnosisType.Diagnostic });
            // Z12.4 leaves both ClinicalLab orders; D64.9 stays.
            Assert.Equal(new[] { "D64.9" }, first.IcdCodes.Concat(second.IcdCodes).Select(i => i.Code).Distinct());
            Assert.Equal(IcdDiagnosisType.Diagnostic, first.DiagnosisType);
            _requisitions.RemoveIcd(anemia, _requisition, AccessionType.ClinicalLab);
            Assert.Empty(first.IcdCodes.Concat(second.IcdCodes));

            // A new order of the type starts with the codes its siblings have.
            _requisitions.AddIcd(anemia, _requisition, AccessionType.ClinicalLab);
            Assert.Equal(new[] { "D64.9" }, _requisitions.AddOrder(_account, null, _requisition, CatalogueTest("A1C", AccessionType.ClinicalLab)).IcdCodes.Select(i => i.Code));
        }

        [Fact]
        public void Orders_SyncedRemovedAndClearedByAccessionType()
        {
            var history = _requisitions.AddOrder(_account, null, _requisition, CatalogueTest("HIST", AccessionType.HistReview));
            var glucose = _requisitions.AddOrder(_account, null, _requisition, CatalogueTest("GLU", AccessionType.ClinicalLab));
            // While a ClinicalLab order is present the HistReview order takes ClinicalLab; after
            // glucose is removed it returns to HistReview.
            Assert.Equal(AccessionType.ClinicalLab, history.AccessionType);

            glucose.CollectedDateTime = new DateTime(2026, 3, 4, 8, 10, 0);
            glucose.Modifier = "59";
            // Copies glucose's collection time to the other order; clearing modifiers then sets
            // glucose's to an empty string.
            _requisitions.SyncCollectedTimeFromOrder(_requisition, glucose);
            _requisitions.ClearAllTestModifiers(_requisition);
            Assert.Equal(glucose.CollectedDateTime, history.CollectedDateTime);
            Assert.Equal("", glucose.Modifier);

            _requisitions.RemoveOrder(_account, _requisition, glucose);
            Assert.Equal(new[] { history }, _requisition.Orders);
            Assert.Equal(AccessionType.HistReview, history.AccessionType);
        }

        [Fact]
        public void Hemato_ComprehensiveRecommendedOnlyWhenNotChosen()
        {
            var order = _requisitions.AddOrder(_account, null, _requisition, CatalogueTest("HEME", AccessionType.HematoPathology,
                Question("HMMORPH", 1, true), Question("HMFLOW", 2, true), Question("HMCYTO", 3, true), Question("HMCOMP", 4, true)));
            // Answers the first three prompts, which in sequence order are HMMORPH, HMFLOW and
            // HMCYTO.
            foreach (var prompt in order.AOEPrompts.Take(3))
            {
                prompt.AOEResultValue = "Y";
            }
            // Comprehensive is recommended while HMCOMP is unanswered, and no longer once it is Y.
            Assert.True(_requisitions.RecommendComprehensiveForHemato(order));

            order.AOEPrompts[3].AOEResultValue = "Y";
            Assert.False(_requisitions.RecommendComprehensiveForHemato(order));
        }
    }
}
