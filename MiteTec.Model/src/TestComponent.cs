/*
 * Describes one test or component in a test hierarchy, linked upward by ParentTestCode and placed
 * by Level, with ordering rules, department, sort key and specimen requirements.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MiteTec.Model
{
	[DataContract(Namespace = "http://schemas.mitetec.example/pathconnect/2008/08")]
	public class TestComponent : DomainObject
	{
		[DataMember]
		public string TestCode { get; set; }

		[DataMember]
		public string TestName { get; set; }

		[DataMember]
		public string ParentTestCode { get; set; }

		[DataMember]
		public int Level { get; set; }

		[DataMember]
		public string TestType { get; set; }

		[DataMember]
		public bool SingleTestTypePerAccession { get; set; }

		[DataMember]
		public bool MultiplesAllowed { get; set; }

		[DataMember]
		public bool Orderable { get; set; }

		[DataMember]
		public string AccessionType { get; set; }

		[DataMember]
		public string Department { get; set; }

		[DataMember]
		public int DepartmentSamplePriority { get; set; }

		/// <summary>
		/// Not created by this class, so it may be null until assigned or deserialized.
		/// </summary>
		[DataMember]
		public List<SpecimenRequirement> SpecimenRequirements { get; set; }

		[DataMember]
		public bool EmphasizeLabel { get; set; }

		[DataMember]
		public bool IsFrequency { get; set; }

		/// <summary>
		/// Shows the test name wherever the object is rendered as text, for example in list
		/// controls; returns null when TestName is unset.
		/// </summary>
		public override string ToString()
		{
			return this.TestName;
		}

		[DataMember]
		public string LineSort { get; set; }

	}
}
