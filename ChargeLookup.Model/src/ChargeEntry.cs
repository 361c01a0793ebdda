/*
 * Data for one billable charge; TestChargeInfo treats a test holding one as a leaf.
 */
namespace ChargeLookup.Model
{
    public class ChargeEntry : ObjectBase
    {
        public string ChargeCode { get; set; }
        public ChargeCodeType ChargeCodeType { get; set; }
        public bool RequiresPreAuthorization { get; set; }
        public int Units { get; set; }
    }
}
