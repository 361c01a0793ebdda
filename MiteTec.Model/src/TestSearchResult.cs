/*
 * One row of a test search as a data-contract object: the test's codes, name, department and
 * orderability, plus a TestComponents list that may be null because this class never creates it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MiteTec.Model
{
	[DataContract(Namespace = "http://schemas.mitetec.example/pathconnect/2008/08")]
	public class TestSearchResult
	{
		[DataMember]
		public string TestCode { get; set; }

		[DataMember]
		public string TestName { get; set; }

		[DataMember]
		public string CptCode { get; set; }

		[DataMember]
		public string AccessionType { get; set; }

		[DataMember]
		public string Department { get; set; }

		[DataMember]
		public bool Orderable { get; set; }

		[DataMember]
		public string ParentTestCode { get; set; }

		[DataMember]
		public List<TestComponent> TestComponents { get; set; }
	}
}
