/*
 * Defines an AOE question as a data-contract object: result code, prompt text, data type, units,
 * integer bounds, display sequence, required and visible flags, default value, error message and
 * input mask.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MiteTec.Model.Enumerations;

namespace MiteTec.Model
{
	[DataContract(Namespace = "http://schemas.mitetec.example/pathconnect/2008/08")]
	public class TestAOEQuestion : DomainObject
	{
		[DataMember]
		public string ResultCode { get; set; }

		[DataMember]
		public string ResultText { get; set; }

		[DataMember]
		public AOEDataType DataType { get; set; }

		[DataMember]
		public string Units { get; set; }

		[DataMember]
		public int MinValue { get; set; }

		[DataMember]
		public int MaxValue { get; set; }

		[DataMember]
		public int Sequence { get; set; }

		[DataMember]
		public bool IsRequired { get; set; }

		[DataMember]
		public bool IsVisible { get; set; }

		[DataMember]
		public string DefaultValue { get; set; }

		[DataMember]
		public string AOEErrorMessage { get; set; }


		[DataMember]
		public string InputMask { get; set; }


		/// <summary>
		/// Not initialized in this class; it stays null until a caller or the serializer sets it.
		/// </summary>
		[DataMember]
		public List<TestAOEAllowedValue> AllowedValues { get; set; }

		/// <summary>
		/// Each entry pairs an answer value with a child result code; also null until set.
		/// </summary>
		[DataMember]
		public List<TestAOEQuestionTrigger> Triggers { get; set; }
	}

}
