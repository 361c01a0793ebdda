/*
 * Lists the kinds of compliance problem, with explicit values 0 to 7 that stay stable when stored
 * or serialized. Each has a Description attribute giving its display text.
 */
using System.ComponentModel;

namespace MiteTec.Model.Enumerations
{
    public enum ComplianceProblemType
    {
        [Description("Duplicate Test")]
        DupTest = 0,
        [Description("Duplicate CPT Code")]
        DupCPT = 1,
        [Description("CCI Edit")]
        CCI = 2,
        [Description("Medical Necessity")]
        MedNec = 3,
        [Description("Medical Necessity ICD Inclusion")]
        MedNecInc = 4,
        [Description("Medical Necessity ICD Exclusion")]
        MedNecExc = 5,
        [Description("All Never Covered ICD Codes")]
        NevCovIcd = 6,
        [Description("Always Requires ABN")]
        ReqAbn = 7
    }
}
