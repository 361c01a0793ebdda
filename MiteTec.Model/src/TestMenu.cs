/*
 * A named test menu with an id, a type and a list of groups; a plain data-contract type with no
 * change notification.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MiteTec.Model
{
	[DataContract(Namespace = "http://schemas.mitetec.example/pathconnect/2008/08")]
	public class TestMenu
	{
		[DataMember]
		public string MenuName { get; set; }

		[DataMember]
		public int MenuId { get; set; }

		[DataMember]
		public string Type { get; set; }

		[DataMember]
		public List<TestMenuGroup> Groups { get; set; }
	}
}
