using System;
using System.Runtime.Serialization;

namespace MiteTec.Model
{
    [DataContract(Namespace = "http://schemas.example/pathconnect/2008/08")]
    public class ClinicalResult
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public ClinicalResult()
        {
            // Strings start empty and numbers start at zero so that consumers never see null.
            // IsValid defaults to true, which means a result counts as valid until it is marked
            // otherwise.
            Accession_Id = 0;
            Accession_No = String.Empty;
            MRN = String.Empty;
            SSN = String.Empty;
            Patient_Name = String.Empty;
            ReferringPhys_Name = String.Empty;
            IsValid = true;
            IsAbnormal = false;
            IsMedian = false;
            Test_Code = String.Empty;
            Test_Name = String.Empty;
            Ordered_Test = String.Empty;
            TestResultText = String.Empty;
            TestResultValue = 0f;
            TestUnits = String.Empty;
            TestNormalText = String.Empty;
            // Both bounds start at 0, so an unset normal range cannot be told apart from an actual
            // 0 to 0 range.
            TestNormalLoValue = 0f;
            TestNormalHiValue = 0f;
            // MinValue marks a result time that has not been set.
            ResultDateTime = DateTime.MinValue;
        }

        /// <summary>
        /// Accession Id
        /// </summary>
        [DataMember]
        public int Accession_Id { get; set; }

        /// <summary>
        /// Accession Number
        /// </summary>
        [DataMember]
        public string Accession_No { get; set; }

        /// <summary>
        /// MRN of the patient or subject
        /// </summary>
        [DataMember]
        public string MRN { get; set; }

        /// <summary>
        /// SSN of the patient or subject
        /// </summary>
        [DataMember]
        public string SSN { get;set;}

        /// <summary>
        /// Patient Name of the patient or subject
        /// </summary>
        [DataMember]
        public string Patient_Name { get; set; }

        /// <summary>
        /// Referring Physician Name of the patient or subject
        /// </summary>
        [DataMember]
        public string ReferringPhys_Name { get; set; }

        /// <summary>
        /// Valid status of clinical result
        /// </summary>
        [DataMember]
        public Boolean IsValid { get; set; }

        /// <summary>
        /// Abnormal status of clinical result
        /// </summary>
        [DataMember]
        public Boolean IsAbnormal { get; set; }

        /// <summary>
        /// Median status of clinical result
        /// </summary>
        [DataMember]
        public Boolean IsMedian { get; set; }

        /// <summary>
        /// Test Code of clinical result
        /// </summary>
        [DataMember]
        public String Test_Code { get; set; }

        /// <summary>
        /// Test Name of clinical result
        /// </summary>
        [DataMember]
        public String Test_Name { get; set; }

        /// <summary>
        /// Order Test of clinical result
        /// </summary>
        [DataMember]
        public String Ordered_Test { get; set; }

        /// <summary>
        /// Test Result Text of clinical result
        /// </summary>
        [DataMember]
        public String TestResultText { get; set; }

        /// <summary>
        /// Test Result Value of clinical result
        /// </summary>
        [DataMember]
        public float TestResultValue { get; set; }

        /// <summary>
        /// Test Lab Unit of clinical result
        /// </summary>
        [DataMember]
        public String TestUnits { get; set; }

        /// <summary>
        /// Test Normal Text of clinical result
        /// </summary>
        [DataMember]
        public String TestNormalText { get; set; }

        /// <summary>
        /// Test Normal Lo Value of clinical result
        /// </summary>
        [DataMember]
        public float TestNormalLoValue { get; set; }

        /// <summary>
        /// Test Normal Hi Value of clinical result
        /// </summary>
        [DataMember]
        public float TestNormalHiValue { get; set; }
        /// <summary>
        /// Result datetime.
        /// </summary>
        [DataMember]
        public DateTime ResultDateTime {get; set;}

        
    }
}
