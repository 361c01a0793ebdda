using System.Runtime.Serialization;
using MiteTec.Model;
using NLog;

namespace MiteTec.Model
{
    /// <summary>
    /// Encapsulates an assignment of an ordered test requesting a lab component, and the
    /// assignment of a specimen that is to be tested on this lab component (analyzer).
    /// </summary>
	[DataContract(Namespace = "http://schemas.example/pathconnect/2008/08", IsReference = true)]
    public class OrderedTestSpecimenAssignment : DomainObject
    {
        /// <summary>
        /// The specimen being assigned for testing.
        /// </summary>
		[DataMember]
		public Specimen Specimen { get; set; }

        /// <summary>
        /// The lab component/analyzer that will test this specimen.
        /// </summary>
		[DataMember]
		public TestComponent TestComponent { get; set; }
    }
}
