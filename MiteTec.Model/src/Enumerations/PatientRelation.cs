/*
 * A patient's relationship kind, numbered implicitly from Self as 0.
 */
namespace MiteTec.Model.Enumerations
{
    public enum PatientRelation
    {
        Self,
        Spouse,
        Child,
        Other
    }
}
