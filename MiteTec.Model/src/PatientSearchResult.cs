/*
 * Carries a flat, serializable summary of a patient returned by a search. It uses plain
 * auto-properties that call no change notification, plus a FullName built from the two name parts.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using MiteTec.Model.Enumerations;

namespace MiteTec.Model
{
    [DataContract(Namespace = "http://schemas.mitetec.com/pathconnect/2008/08")]
    public class PatientSearchResult : DomainObject
    {
        [DataMember] public string LastName { get; set; }
        [DataMember] public string FirstName { get; set; }
        [DataMember] public string Ssn { get; set; }
        [DataMember] public string Mrn { get; set; }
        [DataMember] public string Sex { get; set; }
        [DataMember] public DateTime? Dob { get; set; }
        [DataMember] public string VisitNo { get; set; }
        [DataMember] public DateTime UpdateDate { get; set; }
        [DataMember] public PatientSource Source { get; set; }


        /// <summary>
        ///     Gets the user's full name
        /// </summary>
        public string FullName
        {
            get
            {
                // Joins first and last name with a space and skips a missing part. A first name
                // with no last name keeps its trailing space, so "Ann" alone gives "Ann ", and two
                // empty names give an empty string.
                var sb = new StringBuilder();
                if (!string.IsNullOrEmpty(FirstName))
                {
                    sb.Append(FirstName).Append(" ");
                }
                if (!string.IsNullOrEmpty(LastName))
                {
                    sb.Append(LastName);
                }
                return sb.ToString();
            }
        }
    }
}
