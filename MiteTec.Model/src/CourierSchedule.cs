/*
 * Holds one courier stop for an account or PSC. It records the route, stop time, pickup and cutoff
 * times, the weekdays served and lockbox details, and is serialized as a data contract. The
 * constructor puts every member into a known state, so a new schedule has no null strings except
 * the two times.
 */
using System;
using System.Runtime.Serialization;

namespace MiteTec.Model
{
  [DataContract(Namespace = "http://schemas.mitetec.example/pathconnect/2008/08")]
    public class CourierSchedule
    {
        [DataMember]
        public string Account_Code { get; set; }

        [DataMember]
        public string PSC_Code { get; set; }

        [DataMember]
        public string Route_No { get; set; }        

        [DataMember]
        public DateTime Stop_DateTime { get; set; }

        /// <summary>
        /// Pickup and cutoff times are strings, not DateTime, so their format is whatever the
        /// producer supplies.
        /// </summary>
        [DataMember]
        public string Pickup_Time { get; set; }

        [DataMember]
        public string Cutoff_Time { get; set; }

        [DataMember]
        public bool Will_Call { get; set; }

        [DataMember]
        public bool Supply_Run { get; set; }

        /// <summary>
        /// One flag per weekday; a schedule with all seven false names no pickup day.
        /// </summary>
        [DataMember]
        public bool Pickup_Monday { get; set; }

        [DataMember]
        public bool Pickup_Tuesday { get; set; }

        [DataMember]
        public bool Pickup_Wednesday { get; set; }

        [DataMember]
        public bool Pickup_Thursday { get; set; }

        [DataMember]
        public bool Pickup_Friday { get; set; }

        [DataMember]
        public bool Pickup_Saturday { get; set; }

        [DataMember]
        public bool Pickup_Sunday { get; set; }

        /// <summary>
        /// LockBox and Lockbox_Location are independent members; nothing here ties the location to
        /// the flag.
        /// </summary>
        [DataMember]
        public bool LockBox { get; set; }

        [DataMember]
        public string Lockbox_Location { get; set; }

        [DataMember]
        public string Special_Instructions { get; set; }

        [DataMember]
        public string Comment { get; set; }

        public CourierSchedule()        
        {
            this.Account_Code = "";
            this.PSC_Code = "";
            this.Route_No = "";
            // DateTime cannot be null, so DateTime.MinValue marks a stop time that has not been
            // set.
            this.Stop_DateTime = DateTime.MinValue;
            // Unlike the other strings, which start empty, the two times start as null, so readers
            // must handle null here.
            this.Pickup_Time = null;
            this.Cutoff_Time = null;
            this.Will_Call = false;
            this.Supply_Run = false;
            this.Pickup_Monday = false;
            this.Pickup_Tuesday = false;
            this.Pickup_Wednesday = false;
            this.Pickup_Thursday = false;
            this.Pickup_Friday = false;
            this.Pickup_Saturday = false;
            this.Pickup_Sunday = false;
            this.LockBox = false;
            this.Lockbox_Location = "";
            this.Special_Instructions = "";
            this.Comment = "";
        }

        
    }
}
