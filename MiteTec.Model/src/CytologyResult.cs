/*
 * Describes one cytology accession: its ids, the patient and referring physician, accession and
 * report types, the specimen test, the diagnosis text, and the dates taken and reported. It is
 * exchanged as a data contract.
 */
using System;
using System.Runtime.Serialization;

namespace MiteTec.Model
{
	[DataContract(Namespace = "http://schemas.mitetec.example/pathconnect/2008/08")]
	public class CytologyResult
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
		public string Accession_Type { get; set; }

		[DataMember]
		public DateTime DateTaken { get; set; }

		[DataMember]
		public DateTime DateReported { get; set; }

		[DataMember]
		public string DiagnosisResult { get; set; }

		[DataMember]
		public string Report_Type { get; set; }

		[DataMember]
        public string SpecimenTest { get; set; }

        public CytologyResult() 
        {
            // An Accession_Id of 0 and empty strings mark a result that has not been filled in.
            this.Accession_Id = 0;
            this.Accession_No = "";
            this.MRN = "";
            this.SSN = "";
            this.Patient_Name = "";
            this.ReferringPhys_Name = "";
            this.Accession_Type = "";
            this.Report_Type = "";
            this.SpecimenTest = "";
            this.DiagnosisResult = "";
            // Both dates start at DateTime.MinValue, which stands for "not known" because DateTime
            // cannot be null; callers should treat it as unset.
            this.DateTaken = DateTime.MinValue;
            this.DateReported = DateTime.MinValue;
        }
	}
}
