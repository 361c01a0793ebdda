/*
 * Links an ordered test, or one of its components, to specimen requirements and derives a sample
 * priority from them.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MiteTec.Model
{
	[DataContract(Namespace = "http://schemas.mitetec.com/pathconnect/2008/08", IsReference = true)]
	public class SpecimenOrderedTestAssignment : DomainObject
	{
		[DataMember]
		public OrderedTest OrderedTest { get; set; }
		[DataMember]
		public TestComponent TestComponent { get; set; }
		[DataMember]
		public List<SpecimenRequirement> SpecimenRequirements { get; set; }

		/// <summary>
		/// Component priority wins; otherwise the ordered test's Test supplies it, so OrderedTest
		/// and its Test must then be set.
		/// </summary>
		public int DepartmentSamplePriority
		{
			get
			{
				if (TestComponent != null)
				{
					return TestComponent.DepartmentSamplePriority;
				}
				else
				{
					return OrderedTest.Test.DepartmentSamplePriority;
				}
			}
		}
	}
}
