/*
 * A test's priority: Routine is the default zero value, Stat is 1.
 */
namespace MiteTec.Model.Enumerations
{
    public enum TestPriority
    {
        Routine,
        Stat
    }
}
