/*
 * Bundles the inputs of a charge code search; its service date is nullable and may be left unset.
 */
using System;

namespace ChargeLookup.Model
{
    public class ChargeCodeSearchInfo : ObjectBase
    {
        public string TestCode { get; set; }
        public string PayorCode { get; set; }
        public string PayorGroupNo { get; set; }
        public int BillMethod { get; set; }
        public DateTime? DateOfService { get; set; }
    }
}
