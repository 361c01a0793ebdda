/*
 * Kinds of physician signature on an order, with explicit values 0–5 and None as 0.
 */
namespace MiteTec.Model.Enumerations
{
    public enum PhysicianSignatureType
    {
        None = 0,
        SignedPaperOrder = 1,
        InterfaceOrder = 2,
        PathConnectSelfOrdered = 3,
        PathConnectElectronic = 4,
        PathConnectPaperSigned = 5
    }
}
