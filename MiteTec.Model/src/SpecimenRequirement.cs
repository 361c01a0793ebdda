/*
 * Describes one specimen requirement for a test: container, required and preferred volumes,
 * transport zone, labeling and grouping. It has no base class, so its setters raise no change
 * notifications.
 */
using System;
using System.Runtime.Serialization;
using MiteTec.Model.Enumerations;

namespace MiteTec.Model
{
	[DataContract(Namespace = "http://schemas.mitetec.example/pathconnect/2008/08")]
	public class SpecimenRequirement
	{
		[DataMember]
		public SpecimenContainer Container { get; set; }
		[DataMember]
		public double RequiredVolume { get; set; }
		[DataMember]
		public double PreferredVolume { get; set; }
		[DataMember]
		public TransportZone TransportZone { get; set; }
		[DataMember]
		public bool AllowCombinedSpecimen { get; set; }
		[DataMember]
		public bool RequiresSource { get; set; }
		[DataMember]
		public string Comment { get; set; }
		[DataMember]
		public int Priority { get; set; }
		[DataMember]
		public string SpecimenGroup { get; set; }
		[DataMember]
		public int LabelCount { get; set; }

		/// <summary>
		/// Returns the container's Name, or an empty string when no container is set; a container
		/// whose Name is null still yields null.
		/// </summary>
		public string ContainerDescription
		{
			get
			{
				string desc = "";

				if (Container != null)
				{
					desc = Container.Name;
				}

				return desc;
			}
		}

		/// <summary>
		/// Same pattern as ContainerDescription, reading the container's Type.
		/// </summary>
		public string SpecimenType
		{
			get
			{
				string type = "";

				if (Container != null)
				{
					type = Container.Type;
				}

				return type;
			}
		}
	}
}
