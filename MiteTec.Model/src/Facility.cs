/*
 * Serializable facility location that adds a code, a lab name and a facility name to the inherited
 * Location fields.
 */
using System;
using System.Runtime.Serialization;

namespace MiteTec.Model
{
    [DataContract(Namespace = "http://schemas.mitetec.com/pathconnect/2008/08")]
    public class Facility : Location
    {
        private string _labName;
        private string _code;
        private string _facilityName;

        [DataMember]
        public string Code
        {
            get { return _code; }
            set { _code = value; }
        }

        [DataMember]
        public string LabName
        {
            get { return _labName; }
            set { _labName = value; }
        }

        [DataMember]
        public String FacilityName
        {
            get { return _facilityName; }
            set { _facilityName = value; }
        }

        /// <summary>
        /// Sets the code, names, address and phone strings to empty text so they are not null;
        /// FacilityName is not set here and stays null.
        /// </summary>
        public Facility()
        {
            Code = "";
            Name = "";
            LabName = "";
            Address1 = "";
            Address2 = "";
            City = "";
            State = "";
            ZipCode = "";
            Phone1 = "";
            Phone2 = "";
        }
    }
}
