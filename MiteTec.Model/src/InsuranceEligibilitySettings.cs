/*
 * Bundles what an eligibility check needs: endpoint Uri, credentials, method, receiver and sender
 * ids, protocol, format type, vendor id and a map of rejection reasons. There is no constructor,
 * so RejectionReasons starts null.
 */
using System;
using System.Collections.Generic;

using MiteTec.Model.Enumerations;

namespace MiteTec.Model
{
    public class InsuranceEligibilitySettings : DomainObject
    {
        public Uri Uri { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public EligibilityMethod Method { get; set; }
        public string ReceiverName { get; set; }
        public string ReceiverId { get; set; }
        public Dictionary<string, string> RejectionReasons { get; set; }

        public string SenderId { get; set; }
        public string Protocol { get; set;  }
		public string FormatType { get; set; }

        public string VendorID { get; set; }
    }
}
