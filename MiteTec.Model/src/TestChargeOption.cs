/*
 * Serializable test charge option holding a charge code, its code type and a start and end date;
 * unset dates stay DateTime.MinValue.
 */
using System;
using System.Runtime.Serialization;
using MiteTec.Model.Enumerations;

namespace MiteTec.Model
{
    [DataContract(Namespace = "http://schemas.mitetec.com/pathconnect/2008/08")]
    public class TestChargeOption
    {

        [DataMember]
        public String ChargeCode { get; set; }

        [DataMember]
        public ChargeCodeType ChargeCodeType { get; set; }

        [DataMember]
        public DateTime StartDate { get; set; }

        [DataMember]
        public DateTime EndDate { get; set; }
    }
}
