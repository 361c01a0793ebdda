/*
 * Reflex kinds: AOE is explicitly 0, and OrderTest follows as 1.
 */
namespace MiteTec.Model.Enumerations
{
    public enum TestReflexType
    {
        AOE = 0,
        OrderTest
    }
}
