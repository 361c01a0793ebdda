/*
 * Tests a request against a condition, with a provider for looking up past order dates.
 */
namespace MiteTec.Model.Reflex
{
    public interface IReflexTrigger
    {
        bool IsMatch(ReqInfo reqInfo, IReflexLookupProvider lookupProvider);
    }
}
