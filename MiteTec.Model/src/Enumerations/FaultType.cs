/*
 * Categorizes faults with stable integer values, where 0 means Unspecified.
 */
namespace MiteTec.Model.Enumerations
{
    public enum FaultType
    {
        Unspecified = 0,
        UserAccess = 1,
        Database = 2,
        DataValidation = 3,
        FileAccess = 4,
        Network = 5
    }
}
