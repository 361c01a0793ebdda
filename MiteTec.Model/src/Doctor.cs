/*
 * Serializable doctor record with identifiers, report name, address, contact, an active flag, and
 * the same reflex settings, reflex rules and delivery-rule flag that ClientAccount carries. It has
 * no constructor of its own, so every string and collection stays null and every flag stays false
 * until assigned.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using MiteTec.Model.Reflex;

namespace MiteTec.Model
{
    [DataContract(Namespace="http://schemas.mitetec.com/pathconnect/mobile/2010/08")]
    public class Doctor : DomainObject
    {

        [DataMember]
        public string DoctorCode { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Upin { get; set; }

        [DataMember]
        public string Npi { get; set; }

        [DataMember]
        public string ReportName { get; set; }

        [DataMember]
        public string Address1 { get; set; }

        [DataMember]
        public string Address2 { get; set; }

        [DataMember]
        public string City { get; set; }

        [DataMember]
        public string State { get; set; }

        [DataMember]
        public string ZipCode { get; set; }

        [DataMember]
        public string Phone1 { get; set; }

        [DataMember]
        public string Phone2 { get; set; }

        [DataMember]
        public string Contact1 { get; set; }

        [DataMember]
        public bool IsActive { get; set; }

        /// <summary>
        /// Maps a string key to a list of TestReflexSetting entries; nothing here creates the
        /// dictionary, so readers must allow for null.
        /// </summary>
        [DataMember]
        public Dictionary<String, List<TestReflexSetting>> ReflexSettings { get; set; }

        [DataMember]
        public IEnumerable<ReflexRule> ReflexRules { get; set; }

        [DataMember]
        public bool HasDeliveryRule { get; set; }

    }
}
