/*
 * Names the two directions an interface runs: inbound or outbound.
 */
namespace MiteTec.Model.Enumerations
{
    public enum InterfaceDirection
    {
        In,
        Out
    }
}
