/*
 * Plain data object pairing an integer group number with a description.
 */
namespace ChargeLookup.Model
{
    public class BillingGroup : ObjectBase
    {
        public int GroupNumber { get; set; }
        public string Description { get; set; }
    }
}
