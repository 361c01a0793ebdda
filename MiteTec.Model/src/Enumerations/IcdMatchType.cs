/*
 * Names how an ICD code was matched, from None to Complex.
 */
namespace MiteTec.Model.Enumerations
{
    public enum IcdMatchType
    {
        None,
        Exact,
        Approximate,
        List,
        Complex
    }
}
