/*
 * Lists the kinds of charge code, each with a Description attribute giving its display name.
 */
using System.ComponentModel;

namespace MiteTec.Model.Enumerations
{
    public enum ChargeCodeType
    {
        [Description("CPT Code")]
        Cpt,
        [Description("HCPCS Code")]
        Hcpcs,
        [Description("Self-Pay Code")]
        SelfPay,
        [Description("Client Bill Code")]
        ClientBill
    }
}
