/*
 * Holds the four outcomes an eligibility check can report.
 */
namespace MiteTec.Model.Enumerations
{
    public enum EligibilityResult
    {
        Inconclusive,
        NotEligible,
        Eligible,
        Error
    }
}
