/*
 * Carries a summary of one surgical report for an accession as a plain data-contract object with
 * no change notification.
 */
using System;
using System.Runtime.Serialization;
namespace MiteTec.Model
{
	[DataContract(Namespace = "http://schemas.mitetec.example/pathconnect/2008/08")]
	public class SurgicalResult
	{
		[DataMember]
		public int Accession_Id { get; set; }
		[DataMember]
		public string Accession_No { get; set; }
		[DataMember]
		public string MRN { get; set; }
		[DataMember]
		public string SSN { get; set; }
		[DataMember]
		public string Patient_Name { get; set; }
		[DataMember]
		public string ReferringPhys_Name { get; set; }
		[DataMember]
		public string Report_Type { get; set; }
		[DataMember]
		public string ReportCode_Type { get; set; }
		[DataMember]
		public string Procedure_Name { get; set; }
		[DataMember]
		public DateTime Procedure_Date { get; set; }

		/// <summary>
		/// Starts every string at empty rather than null and the procedure date at
		/// DateTime.MinValue, so a newly constructed instance has no null members until a caller
		/// assigns one.
		/// </summary>
		public SurgicalResult()
		{
			Accession_Id = 0;
			Accession_No = "";
			MRN = "";
			SSN = "";
			Patient_Name = "";
			ReferringPhys_Name = "";
			Report_Type = "";
			ReportCode_Type = "";
			Procedure_Name = "";
			Procedure_Date = DateTime.MinValue;
		}
	}
}
