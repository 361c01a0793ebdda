/*
 * Names the kinds of data an AOE entry can hold, from lists and ranges to dates and patterns.
 */
namespace MiteTec.Model.Enumerations
{
    public enum AOEDataType
    {
        List,
        IntegerRange,
        Date,
        Integer,
        RegEx,
        String,
        TestSource,
        System,
        MultiList,
        TripDetails
    }
}
