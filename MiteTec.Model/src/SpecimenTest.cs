/*
 * Serializable link between a specimen and an ordered test or component, shown by the ordered
 * test's code and name.
 */
using System;
using System.Runtime.Serialization;


namespace MiteTec.Model
{
	[DataContract(Namespace = "http://schemas.mitetec.com/pathconnect/2008/08")]
	public class SpecimenTest : DomainObject
	{
		[DataMember]
		public Specimen Specimen { get; set; }
		[DataMember]
		public OrderedTest OrderedTest { get; set; }
		[DataMember]
		public TestComponent TestComponent { get; set; }
		/// <summary>
		/// Needs OrderedTest set; Trim drops the joining space when code or name is empty.
		/// </summary>
		public override string ToString()
		{
			return String.Format("{0} {1}", OrderedTest.TestCode, OrderedTest.TestName).Trim();
		}

	}
}
