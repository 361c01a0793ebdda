/*
 * Groups flyout menu items; the KnownType attributes let the serializer handle Test and
 * CustomPanel instances stored behind the IFlyoutMenuItem interface.
 */
using System.Runtime.Serialization;
using System.ComponentModel;

namespace MiteTec.Model
{
	[DataContract(Namespace = "http://schemas.mitetec.example/pathconnect/2008/08")]
	[KnownType(typeof(Test))]
	[KnownType(typeof(CustomPanel))]
	public class TestMenuGroup
	{
		[DataMember]
		public string GroupName { get; set; }

		[DataMember]
		public int GroupId { get; set; }

		[DataMember]
		public BindingList<IFlyoutMenuItem> FlyoutMenuItems { get; set; }
	}
}
