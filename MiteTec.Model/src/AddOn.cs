/*
 * Plain data record for an add-on test. It pairs the test's status, code and name with its
 * collection date and requisition id, plus the patient's name, SSN, client patient id and date of
 * birth.
 */
using System;
using System.Runtime.Serialization;

namespace MiteTec.Model
{
    public class AddOn : DomainObject
    {
        [DataMember]
        public string status { get; set; }

        [DataMember]
        public string test_code { get; set; }

        [DataMember]
        public string test_name { get; set; }

        [DataMember]
        public DateTime collected_date { get; set; }

        [DataMember]
        public string req_id { get; set; }

        [DataMember]
        public string last_name { get; set; }

        [DataMember]
        public string first_name { get; set; }

        [DataMember]
        public string ssn { get; set; }

        [DataMember]
        public string clnt_pt_id { get; set; }

        [DataMember]
        public DateTime dob { get; set; }
    }
}
