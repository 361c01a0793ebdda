/*
 * Where a patient record came from; NewPatient is 0, later members count upward.
 */
namespace MiteTec.Model.Enumerations
{
    public enum PatientSource
    {
        NewPatient = 0,
        PathConnect,
        PathSys,
        AdtQuery,
        InsLoad,
        Unknown
    }
}
