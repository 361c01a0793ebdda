/*
 * Names the six kinds of event that can trigger an AOE entry.
 */
namespace MiteTec.Model.Enumerations
{
    public enum AOETriggerType
    {
        SingleChild,
        MultiChild,
        Specimen,
        SpecimenSource,
        AddContainer,
        SpecimenIncrement
    }
}
