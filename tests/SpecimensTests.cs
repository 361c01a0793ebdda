/*
 * Checks how requisition specimens follow orders in the two handlers that
 * Specimens.GetHandlerForRequisition returns: SpecimensV3 when Version is left unset, and
 * SpecimensV2 when it is 2. SpecimensTests runs against a StandIn seeded with TestsTests.Data()
 * plus five catalogue tests that all need the SST container. It signs in at account 100 in its
 * constructor and fetches tests through the service. SpecimenRulesTests calls no service: it
 * builds tests in code, and its AOE answers reach the handlers through
 * Requisitions.UpdateRequisitionForAOEChange.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteTec.Business.Client;
using MiteTec.Business.Client.ViewModel;
using MiteTec.Model;
using MiteTec.Model.Enumerations;
using PathConnectStandIn;
using Xunit;

namespace MiteTec.Tests
{
    /// <summary>
    /// J33 specimen containers: the requisition's specimens follow its orders through the handler
    /// its version picks (SpecimensV2, SpecimensV3), with containers and requirements from the
    /// stand-in.
    /// </summary>
    public class SpecimensTests : IDisposable
    {
        /// <summary>
        /// The server must be started before the constructor signs in, and the sign-in must come
        /// before Order, which searches the catalogue through the service.
        /// </summary>
        private readonly StandIn _standIn = new StandIn(Data());
        private readonly Requisitions _requisitions = new Requisitions();
        private readonly ClientAccount _account;

        public SpecimensTests()
        {
            _account = _standIn.SignInAt("labuser", "secret", "100").CurrentClient;
        }

        public void Dispose()
        {
            _standIn.Dispose();
        }

        private static StandInData Data()
        {
            // Reuses the SST and CUP containers from TestsTests.Data(); the SST has MaxVolume 5,
            // which the volume splits below depend on.
            var data = TestsTests.Data();
            var sst = data.SpecimenContainers.Single(c => c.SpecimenCode == "SST");
            foreach (var code in new[] { "CX1", "CX2", "CX3" })
            {
                // Three microbiology tests of 2 each in a shareable SST; all three together would
                // need 6, over the tube's 5.
                data.Tests.Add(CatalogueTest(code, AccessionType.MicroBiology, Requirement(sst, 2, true)));
            }
            // Two core-lab tests of 3 each, used by the version 2 test.
            data.Tests.Add(CatalogueTest("CHEM", AccessionType.CoreLabs, Requirement(sst, 3, true)));
            data.Tests.Add(CatalogueTest("LYTE", AccessionType.CoreLabs, Requirement(sst, 3, true)));
            return data;
        }

        /// <summary>
        /// All four lists are set, empty unless requirements are given; SpecimenRulesTests uses
        /// this too.
        /// </summary>
        internal static Test CatalogueTest(string code, AccessionType accessionType, params SpecimenRequirement[] requirements)
        {
            return new Test
            {
                TestCode = code, TestName = code, AccessionType = accessionType, AOEQuestions = new List<TestAOEQuestion>(),
                IcdDefaults = new List<TestIcdDefault>(), TestComponents = new List<TestComponent>(), SpecimenRequirements = requirements.ToList()
            };
        }

        /// <summary>
        /// Required and preferred volume are equal, so the specimen volume is the same whichever
        /// one a handler reads; combined sets AllowCombinedSpecimen for sharing the container.
        /// </summary>
        internal static SpecimenRequirement Requirement(SpecimenContainer container, double volume, bool combined)
        {
            return new SpecimenRequirement
            {
                Container = container, RequiredVolume = volume, PreferredVolume = volume, Priority = 1,
                AllowCombinedSpecimen = combined, TransportZone = TransportZone.Refrigerated
            };
        }

        /// <summary>
        /// Takes the first catalogue match for account 100 and adds it with no doctor.
        /// </summary>
        private OrderedTest Order(Requisition requisition, string testCode)
        {
            return _requisitions.AddOrder(_account, null, requisition, new MiteTec.Business.Client.Tests().SearchTestsByTestCode("100", testCode)[0]);
        }

        /// <summary>
        /// Renders a specimen as container code, volume and assigned test codes, for example "SST 4
        /// CX1+CX2".
        /// </summary>
        private static string Contents(Specimen specimen)
        {
            return string.Format("{0} {1} {2}", specimen.Container.SpecimenCode, specimen.Volume,
                string.Join("+", specimen.AssignedOrders.Select(a => a.OrderedTest.TestCode)));
        }

        [Fact]
        public void Version3_OrdersShareContainersByVolumeAndLeaveWithTheirOrder()
        {
            var requisition = new Requisition { ClientAccount = _account, Patient = new Patient { Ssn = "222-33-4444" } };
            // No Version is set, and that gives the version 3 handler.
            Assert.IsType<SpecimensV3>(Specimens.GetHandlerForRequisition(requisition));

            foreach (var code in new[] { "CX1", "CX2", "CX3", "UCX" })
            {
                Order(requisition, code);
            }
            // CX1 and CX2 share one SST (2 + 2 = 4, within 5); adding CX3 would make 6, so it gets
            // a second SST. UCX gets a CUP of 10, its required volume. Sorting makes the check
            // independent of specimen order.
            Assert.Equal(new[] { "CUP 10 UCX", "SST 2 CX3", "SST 4 CX1+CX2" }, requisition.Specimens.Select(Contents).OrderBy(c => c));

            // Removing CX3 removes its tube, which held no other order.
            _requisitions.RemoveOrder(_account, requisition, _requisitions.GetOrder(requisition, "CX3"));
            Assert.Equal(new[] { "CUP 10 UCX", "SST 4 CX1+CX2" }, requisition.Specimens.Select(Contents).OrderBy(c => c));

            // The cup is taken away and another one put in its place.
            var handler = (SpecimensV3)Specimens.GetHandlerForRequisition(requisition);
            var culture = _requisitions.GetOrder(requisition, "UCX");
            // Removing the specimen also clears the culture's assignment to it.
            handler.RemoveSpecimen(requisition, requisition.Specimens.Single(s => s.Container.SpecimenCode == "CUP"));
            Assert.Empty(culture.AssignedSpecimens);
            var cup = handler.GetSpecimenContainers().Single(c => c.SpecimenCode == "CUP");
            // Only UCX is open for a cup; the remaining SST offers nothing because CX1 and CX2 are
            // already in it.
            var open = handler.GetAssignableOrdersForSpecimenContainer(cup, requisition.Orders);
            Assert.Empty(handler.GetAssignableOrdersForSpecimenContainer(requisition.Specimens.Single().Container, requisition.Orders));
            Assert.Equal(new[] { culture }, open.Select(o => o.OrderedTest));

            var newCup = handler.AddSpecimen(cup, TransportZone.Refrigerated, requisition, AccessionType.MicroBiology);
            // Mapping the open orders puts UCX in the new cup, after which no order is open for a
            // cup.
            handler.MapAssignableOrdersToSpecimens(newCup, open);
            Assert.Same(newCup, Assert.Single(culture.AssignedSpecimens).Specimen);
            var all = Assert.Single(handler.GetAllOrdersForSpecimen(newCup, requisition.Orders));
            Assert.True(all.IsAssigned);
            Assert.Empty(handler.GetAssignableOrdersForSpecimenContainer(cup, requisition.Orders));
        }

        [Fact]
        public void Version2_RequirementsAddUpInOneContainerPerZone()
        {
            var requisition = new Requisition { ClientAccount = _account, Version = 2, Patient = new Patient { Ssn = "222-33-4444" } };
            var handler = Specimens.GetHandlerForRequisition(requisition);
            Assert.IsType<SpecimensV2>(handler);

            Order(requisition, "CHEM");
            Order(requisition, "LYTE");
            var sst = Assert.Single(requisition.Specimens);
            // CHEM and LYTE add up to 6 in one SST, and two tubes are recommended, as 6 exceeds
            // the SST's MaxVolume of 5.
            Assert.Equal(Tuple.Create(6.0, 2, TransportZone.Refrigerated), Tuple.Create(sst.Volume, sst.RecommendedCount, sst.TransportZone));

            var cup = handler.GetSpecimenContainers().Single(c => c.SpecimenCode == "CUP");
            var first = handler.AddSpecimen(cup, TransportZone.Refrigerated, requisition, AccessionType.CoreLabs);
            var second = handler.AddSpecimen(cup, TransportZone.Refrigerated, requisition, AccessionType.CoreLabs);
            // Adding the same container in the same zone twice returns the one specimen and raises
            // its recommended count to 2, instead of creating a second specimen.
            Assert.Same(first, second);
            Assert.Equal(Tuple.Create(2, TransportZone.Refrigerated), Tuple.Create(first.RecommendedCount, first.TransportZone));

            // Only specimens that were collected stay.
            sst.ActualCount = 2;
            // sst has ActualCount 2; the cup, whose count was never set, is removed.
            handler.CleanUpUnusedSpecimens(requisition);
            Assert.Equal(new[] { sst }, requisition.Specimens);
        }
    }

    /// <summary>
    /// The rules the specimen handlers rest on, with the tests' requirements given (no service call).
    /// </summary>
    public class SpecimenRulesTests
    {
        private readonly Requisitions _requisitions = new Requisitions();

        private readonly ClientAccount _account = new ClientAccount("100", "Main Street Clinic") { SiteCodes = new Dictionary<AccessionType, SiteCode>() };

        /// <summary>
        /// A cup defined here because this class has no catalogue; MaxVolume 60.
        /// </summary>
        private readonly SpecimenContainer _cup = new SpecimenContainer { SpecimenCode = "CUP", Name = "Sterile cup", MaxVolume = 60 };

        private Requisition NewRequisition(int version)
        {
            return new Requisition { ClientAccount = _account, Version = version, Patient = new Patient { Ssn = "111-22-3333" } };
        }

        /// <summary>
        /// Gives the test an empty rule list, which no catalogue supplies here, before adding it
        /// with no doctor.
        /// </summary>
        private OrderedTest Order(Requisition requisition, Test test)
        {
            test.TestRules = new List<MiteTec.Model.TestRule.TestRule>();
            return _requisitions.AddOrder(_account, null, requisition, test);
        }

        /// <summary>
        /// A cytology test with a SPEC question carrying the specimen trigger and, when
        /// sourceTrigger is given, a SRC question carrying that trigger.
        /// </summary>
        private static Test AoeTest(string code, AOETriggerType specimenTrigger, AOETriggerType? sourceTrigger = null)
        {
            var test = SpecimensTests.CatalogueTest(code, AccessionType.NonGynCytology);
            test.AOEQuestions.Add(new TestAOEQuestion { ResultCode = "SPEC", Sequence = 1, IsVisible = true, DataType = AOEDataType.String,
                Triggers = new List<TestAOEQuestionTrigger> { new TestAOEQuestionTrigger { TriggerType = specimenTrigger } } });
            if (sourceTrigger != null)
            {
                test.AOEQuestions.Add(new TestAOEQuestion { ResultCode = "SRC", Sequence = 2, IsVisible = true, DataType = AOEDataType.String,
                    Triggers = new List<TestAOEQuestionTrigger> { new TestAOEQuestionTrigger { TriggerType = sourceTrigger.Value } } });
            }
            return test;
        }

        /// <summary>
        /// Sets the answer on the order's prompt, then lets Requisitions rework the requisition,
        /// which is how answers change specimens.
        /// </summary>
        private void Answer(Requisition requisition, OrderedTest order, string resultCode, string value)
        {
            order.AOEPrompts.Single(p => p.ResultCode == resultCode).AOEResultValue = value;
            _requisitions.UpdateRequisitionForAOEChange(_account, requisition, order);
        }

        [Fact]
        public void Version3_AnswersAddAContainerWithItsSourceSharedByLikeOrders()
        {
            var requisition = NewRequisition(3);
            var first = Order(requisition, AoeTest("FNA1", AOETriggerType.Specimen, AOETriggerType.AddContainer));
            var second = Order(requisition, AoeTest("FNA2", AOETriggerType.Specimen, AOETriggerType.AddContainer));
            Assert.Empty(requisition.Specimens);

            // The two orders are answered in opposite order. Both end in one SPEC-coded container
            // named by the SPEC answer, with the SRC answer as source, shared by both orders.
            Answer(requisition, first, "SPEC", "FLUID");
            Answer(requisition, first, "SRC", "LUNG");
            Answer(requisition, second, "SRC", "LUNG");
            Answer(requisition, second, "SPEC", "FLUID");
            var specimen = Assert.Single(requisition.Specimens);
            Assert.Equal("SPEC FLUID LUNG", string.Join(" ", specimen.Container.SpecimenCode, specimen.Container.Name, specimen.Source));
            Assert.Equal(new[] { first, second }, specimen.AssignedOrders.Select(a => a.OrderedTest));

            // A different source splits the second order into its own specimen.
            Answer(requisition, second, "SRC", "LIVER");
            Assert.Equal(new[] { "FLUID LIVER FNA2", "FLUID LUNG FNA1" }, requisition.Specimens
                .Select(s => s.Container.Name + " " + s.Source + " " + string.Join("+", s.AssignedOrders.Select(a => a.OrderedTest.TestCode))).OrderBy(s => s));
        }

        [Fact]
        public void Version2_AnswersAddASpecimenEach()
        {
            var requisition = NewRequisition(2);
            var order = Order(requisition, AoeTest("FNA", AOETriggerType.SpecimenIncrement));

            // Under version 2 the answer alone adds a specimen named after it with ActualCount 1;
            // clearing the answer removes it.
            Answer(requisition, order, "SPEC", "BRUSH");
            var specimen = Assert.Single(requisition.Specimens);
            Assert.Equal("BRUSH", specimen.Container.Name);
            Assert.Equal(1, specimen.ActualCount);

            Answer(requisition, order, "SPEC", "");
            Assert.Empty(requisition.Specimens);
        }

        [Fact]
        public void Version3_VolumeCountsEachRequirementByItsOwnRule()
        {
            // One cup requirement of 10 that may not be shared and one of 5 that may; the volumes
            // computed for them are kept as the baseline.
            var requisition = NewRequisition(3);
            var combined = SpecimensTests.Requirement(_cup, 5, true);
            Order(requisition, SpecimensTests.CatalogueTest("UCX", AccessionType.MicroBiology, SpecimensTests.Requirement(_cup, 10, false), combined));
            var volumes = requisition.Specimens.Select(s => s.Volume).ToList();

            // Removing an order of another kind recalculates every specimen's volume.
            var other = Order(requisition, SpecimensTests.CatalogueTest("GLU", AccessionType.ClinicalLab));
            // Adding and removing a clinical-lab order with no requirements must leave those
            // volumes as they were.
            _requisitions.RemoveOrder(_account, requisition, other);
            Assert.Equal(volumes, requisition.Specimens.Select(s => s.Volume));
        }

        [Fact]
        public void Version3_ACollectedContainerMappedToAnOrderWithoutRequirementsTakesTheNextOrder()
        {
            var requisition = NewRequisition(3);
            var handler = (SpecimensV3)Specimens.GetHandlerForRequisition(requisition);
            var hold = Order(requisition, SpecimensTests.CatalogueTest("HOLD", AccessionType.MicroBiology));
            var cup = handler.AddSpecimen(_cup, TransportZone.Refrigerated, requisition, AccessionType.MicroBiology);
            // HOLD has no requirements but is mapped to the cup by hand, and the cup is then
            // marked collected.
            handler.MapAssignableOrdersToSpecimens(cup, new[] { new AssignableOrder(hold, null, null) });
            cup.IsCollected = true;

            Order(requisition, SpecimensTests.CatalogueTest("UCX", AccessionType.MicroBiology, SpecimensTests.Requirement(_cup, 5, true)));
            // The new UCX, which needs a cup, takes over the collected cup instead of getting a
            // new one, and HOLD is no longer assigned to it.
            Assert.Same(cup, Assert.Single(requisition.Specimens));
            Assert.Equal("UCX", Assert.Single(cup.AssignedOrders).OrderedTest.TestCode);
        }
    }
}
