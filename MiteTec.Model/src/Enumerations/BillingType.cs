/*
 * Lists the billing types with explicit values. No member has value 1 or 2, and only the first
 * four carry a Description attribute for display.
 */
using System.ComponentModel;

namespace MiteTec.Model.Enumerations
{
    public enum BillingType
    {
        [Description("None")]
        None = 0,

        [Description("Client Bill")]
        ClientBill = 3,

        [Description("Patient / Insurance Bill")]
        PatientBill = 4,

        [Description("CAB Bill")]
        CabBill = 5,

        PatientSelfPay = 6,

        CustomerAccount = 7,

        InsuranceSelfPay = 8,

        Unknown = 9
    }
}
