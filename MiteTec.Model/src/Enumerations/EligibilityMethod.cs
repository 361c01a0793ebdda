/*
 * Names the ways to check eligibility; Core is currently the only member.
 */
namespace MiteTec.Model.Enumerations
{
    public enum EligibilityMethod
    {
        Core
    }
}
