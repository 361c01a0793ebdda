/*
 * Carries one requisition search row as a WCF data contract: the serialized members hold
 * identifiers, dates, patient and ordering details and cancellation data. The get-only properties
 * at the end derive display strings from those members on each read. TransportZoneText and
 * AccessionTypeText format enum values through EnumUtil, and FullName combines the two name
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Text;
using MiteTec.Model.Enumerations;

namespace MiteTec.Model
{
    /// <summary>
    /// Search row for requisitions; the *Text and FullName properties are not data members, so they
    /// are recomputed on the client.
    /// </summary>
    [DataContract(Namespace = "http://schemas.lab.example/connect/2008/08")]
    [SuppressMessage("Microsoft.Maintainability", "CA1506", Justification = "Only auto-generated (Partial) properties")]
    public class RequisitionSearchResult : DomainObject
    {
        [DataMember]
        public string AccountNo { get; set; }

        [DataMember]
        public TransportZone TransportZone { get; set; }

        [DataMember]
        public string ReqId { get; set; }

        /// <summary>
        /// Non-nullable, so a row that never had this set holds DateTime.MinValue rather than no
        /// value; the same applies to CollectedDateTime.
        /// </summary>
        [DataMember]
        public DateTime ReqDateTime { get; set; }

        [DataMember]
        public DateTime CollectedDateTime { get; set; }

        [DataMember]
        public string Status { get; set; }

        [DataMember]
        public string ManifestId { get; set; }

        [DataMember]
        public AccessionType AccessionType { get; set; }

        [DataMember]
        public string Ssn { get; set; }

        [DataMember]
        public string Mrn { get; set; }

        [DataMember]
        public string LastName { get; set; }

        [DataMember]
        public string FirstName { get; set; }

        [DataMember]
        public string DoctorName { get; set; }

        /// <summary>
        /// Test codes and test names come as flat strings for display; FullOrderedTests carries the
        /// full objects.
        /// </summary>
        [DataMember]
        public string OrderedTests { get; set; }

        [DataMember]
        public string OrderedTestNames { get; set; }

        [DataMember]
        public string PlacerOrderID { get; set; }

        [DataMember]
        public string EnteredBy { get; set; }

        [DataMember]
        public string PscCode { get; set; }

        [DataMember]
        public bool HasError { get; set; }

        [DataMember]
        public string PviPatientLocation { get; set; }

        [DataMember]
        public List<OrderedTest> FullOrderedTests { get; set; }

        [DataMember]
        public string CancelledBy { get; set; }

        /// <summary>
        /// Nullable, unlike the other two dates, so a missing cancellation date can be carried as
        /// null instead of a default DateTime.
        /// </summary>
        [DataMember]
        public DateTime? CancelledDate { get; set; }

        /// <summary>
        /// Ambient and Refrigerated yield identical text, so this label cannot tell them apart;
        /// code that needs the exact zone must read TransportZone.
        /// </summary>
        public string TransportZoneText
        {
            get
            {
                string description;
                // Ambient and Refrigerated are shown together as one combined
                // "Ambient/Refrigerated" style label.
                if(TransportZone == TransportZone.Ambient || TransportZone == TransportZone.Refrigerated)
                {
                    description = string.Format("{0}/{1}", EnumUtil<TransportZone>.GetEnumAsString(TransportZone.Ambient), EnumUtil<TransportZone>.GetEnumAsString(TransportZone.Refrigerated));
                }
                else
                {
                    // Every other zone is shown by its own EnumUtil string, so adding a zone needs
                    // no change here.
                    description = EnumUtil<TransportZone>.GetEnumAsString(TransportZone);
                }
                return description;
            }
        }

        public string AccessionTypeText
        {
            get { return EnumUtil<AccessionType>.GetEnumAsString(AccessionType); }
        }

        /// <summary>
        /// Builds "Last, First", for example "Smith" and "Ann" give "Smith, Ann"; with only
        /// FirstName "Ann" the result is ", Ann", because the leading comma is not trimmed.
        /// </summary>
        public string FullName
        {
            get
            {
                StringBuilder name = new StringBuilder();
                
                // With no names this gives ","; Trim removes only the outer spaces, so "Smith, "
                // becomes "Smith,".
                name.AppendFormat("{0}, {1}", LastName, FirstName);

                return name.ToString().Trim();
            }
        }
    }
}
