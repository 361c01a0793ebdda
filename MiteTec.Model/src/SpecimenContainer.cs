/*
 * Describes a specimen container as a data-contract object; IsPlaceholder is computed rather than
 * serialized, and is true only when SpecimenCode equals "NOSPN" exactly, including case.
 */
using System;
using System.Runtime.Serialization;

namespace MiteTec.Model
{
	[DataContract(Namespace = "http://schemas.mitetec.example/pathconnect/2008/08")]
	public class SpecimenContainer : DomainObject
	{
		[DataMember]
		public string SpecimenCode { get; set; }
		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public string Type { get; set; }
		[DataMember]
		public double MaxVolume { get; set; }
		[DataMember]
		public string ShortName { get; set; }
		[DataMember]
		public string ExtraTestCode { get; set; }

		public bool IsPlaceholder
		{
			get
			{
				return SpecimenCode == "NOSPN";
			}
		}
	}
}
