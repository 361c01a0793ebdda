/*
 * Categorizes errors with stable integer values; ReceiverFaultDetail.FaultType carries this type,
 * with 0 as Unspecified.
 */
namespace MiteTec.Model.Enumerations
{
    public enum ErrorType : int
    {
        Unspecified = 0,
        NetworkConnection = 1,
        Footer = 2,
        DoctorLookupError = 3,
        ReportLookupError = 4,
        PatientLookupError = 5,
        ClientServiceInsertError = 6,
        DataAccess = 7
    }
}
