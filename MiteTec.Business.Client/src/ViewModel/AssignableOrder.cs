using System.Collections.Generic;
using System.Linq;
using MiteTec.Model;
using MiteTec.Model.Enumerations;

namespace MiteTec.Business.Client.ViewModel
{
    /// <summary>
    /// An ordered test, or one component of it, that can be assigned to a specimen, with the
    /// specimen requirements it brings.
    /// </summary>
    public class AssignableOrder
    {
        public AssignableOrder(OrderedTest orderedTest, TestComponent testComponent, List<SpecimenRequirement> specimenRequirements)
        {
            OrderedTest = orderedTest;
            TestComponent = testComponent;
            SpecimenRequirements = specimenRequirements;
        }

        public OrderedTest OrderedTest { get; private set; }

        public TestComponent TestComponent { get; private set; }

        public List<SpecimenRequirement> SpecimenRequirements { get; private set; }

        public bool IsAssigned { get; set; }

        /// <summary>
        /// The priority-1 requirements; without requirements of its own, those of the component,
        /// else of the ordered test's test.
        /// </summary>
        public List<SpecimenRequirement> PrimarySpecimenRequirements
        {
            get
            {
                var requirements = SpecimenRequirements ?? (TestComponent != null ? TestComponent.SpecimenRequirements : OrderedTest.Test.SpecimenRequirements);
                return (requirements ?? new List<SpecimenRequirement>()).Where(sr => sr.Priority == 1).ToList();
            }
        }

        /// <summary>
        /// True when every primary requirement allows a combined specimen.
        /// </summary>
        public bool AllowCombined
        {
            get
            {
                var requirements = PrimarySpecimenRequirements;
                return requirements.Count > 0 && requirements.All(sr => sr.AllowCombinedSpecimen);
            }
        }

        public string SpecimenGroup
        {
            get { return PrimarySpecimenRequirements.Select(sr => sr.SpecimenGroup).FirstOrDefault(g => !string.IsNullOrEmpty(g)); }
        }

        public int DepartmentSamplePriority
        {
            get { return TestComponent != null ? TestComponent.DepartmentSamplePriority : OrderedTest.Test.DepartmentSamplePriority; }
        }

        public AccessionType AccessionType
        {
            get { return OrderedTest.AccessionType; }
        }
    }
}
