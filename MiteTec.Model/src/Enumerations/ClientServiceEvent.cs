/*
 * Names the kinds of event a client service request can record.
 */
namespace MiteTec.Model.Enumerations
{
    public enum ClientServiceEvent
    {
        ClientServices,
        CourierPickup,
        ITHelp,
        AddOnRequest
    }
}
