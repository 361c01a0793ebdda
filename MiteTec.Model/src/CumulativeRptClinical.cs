/*
 * Carries chart settings for a cumulative clinical report: flags for using the test's low and high
 * normal bounds, and a fixed min/max chart range, together with its ClinicalResult entries.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MiteTec.Model
{
	[DataContract(Namespace = "http://schemas.mitetec.example/pathconnect/2008/08")]
	public class CumulativeRptClinical
	{
		[DataMember]
		public bool IsChartable { get; set; }

		[DataMember]
		public bool UseTestNormalLo { get; set; }

		[DataMember]
		public bool UseTestNormalHi { get; set; }

		[DataMember]
		public float ChartRangeMin { get; set; }

		[DataMember]
		public float ChartRangeMax { get; set; }

		/// <summary>
		/// No constructor sets this list, so it is null until assigned or deserialized.
		/// </summary>
		[DataMember]
		public List<ClinicalResult> ClinicalResult { get; set; }

	}
}
