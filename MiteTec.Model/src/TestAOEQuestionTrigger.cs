/*
 * Links an answer value of an AOE question to a child result code, with a trigger type and a
 * ChildIsRequired flag.
 */
using System.Runtime.Serialization;
using MiteTec.Model.Enumerations;

namespace MiteTec.Model
{
	[DataContract(Namespace = "http://schemas.mitetec.example/pathconnect/2008/08")]
	public class TestAOEQuestionTrigger : DomainObject
	{
		[DataMember]
		public string ResultValue { get; set; }

		[DataMember]
		public AOETriggerType TriggerType { get; set; }

		[DataMember]
		public string ChildResultCode { get; set; }

		[DataMember]
		public bool ChildIsRequired { get; set; }
	}
}
