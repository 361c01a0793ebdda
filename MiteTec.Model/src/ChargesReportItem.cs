/*
 * Serializable row of a charges report. It combines patient identifiers, the ordered procedure
 * with its CPT code and modifier, ICD codes, payors, requesting physician, dates and units. Two
 * read-only properties build display text from the stored parts: the patient's full name and the
 * CPT code joined to its modifier. Comment has no DataMember attribute, so the data contract
 * serializer leaves it out, as it does the two computed properties.
 */
using System;
using System.Runtime.Serialization;

namespace MiteTec.Model
{
    [DataContract(Namespace = "http://schemas.example/pathconnect/2008/08")]
    public class ChargesReportItem : DomainObject
    {
        [DataMember]
        public string Mrn { get; set; }

        [DataMember]
        public string Ssn { get; set; }

        [DataMember]
        public string LastName { get; set; }

        [DataMember]
        public string FirstName { get; set; }
        
        [DataMember]
        public DateTime Dob { get; set; }

        [DataMember]
        public string PlacerOrderId { get; set; }

        [DataMember]
        public DateTime ProcedureDate { get; set; }

        [DataMember]
        public string CptCode { get; set; }

        [DataMember]
        public string Modifier { get; set; }

        [DataMember]
        public string TestName { get; set; }

        [DataMember]
        public DateTime BillDate { get; set; }

        [DataMember]
        public string IcdCodes { get; set; }

        [DataMember]
        public string PayorName { get; set; }

        [DataMember]
        public string SecondaryPayorName { get; set; }

        [DataMember]
        public string RequestingPhysician { get; set; }

        [DataMember]
        public DateTime ReportStatusDate { get; set; }

        [DataMember]
        public int Units { get; set; }

        [DataMember]
        public string PtVisitNo { get; set; }

        /// <summary>
        /// Full Name of patient
        /// </summary>
        public string FullName
        {
            get
            {
                // Starts empty and appends only the parts that are present, so the result is never
                // null. For example, FirstName Ann with an empty LastName gives "Ann " with a
                // trailing space, and both empty give an empty string.
                string name = "";
                //add each part of the full name if it's not empty
                if (!String.IsNullOrEmpty(FirstName))
                {
                    name = name + FirstName + " ";
                }
                if (!String.IsNullOrEmpty(LastName))
                {
                    name = name + LastName;
                }
                return name; 
            }
        }

        public string CptCodeWithModifier
        {
            get
            {
                // Example: CptCode 88305 with Modifier 26 gives 88305-26. With no modifier the
                // CptCode comes back unchanged, even when it is null. A null CptCode with Modifier
                // 26 gives -26.
                string result = CptCode;
                if (!String.IsNullOrEmpty(Modifier))
                {
                    result = result + "-" + Modifier; 
                }
                return result;
            }
        }

        /// <summary>
        /// Carries no DataMember attribute, so it is set and read locally and does not travel
        /// through serialization.
        /// </summary>
        public string Comment { get; set; }
    }
}
