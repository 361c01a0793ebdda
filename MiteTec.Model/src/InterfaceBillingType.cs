/*
 * Pairs a billing type with a self-pay flag that counts only under patient billing.
 */
using System.Runtime.Serialization;

using MiteTec.Model.Enumerations;

namespace MiteTec.Model
{
    [DataContract(Namespace = "http://schemas.mitetec.example/pathconnect/2008/08")]
    public class InterfaceBillingType : DomainObject
    {
        private BillingType _billingType;
        private bool _isSelfPay;

        [DataMember]
        public BillingType BillingType
        {
            get { return _billingType; }
            set { _billingType = value; }
        }

        /// <summary>
        /// The setter stores false unless BillingType is already PatientBill, so BillingType must
        /// be set first. For example, setting true while the type is something else stores false,
        /// and switching to PatientBill later does not bring it back. Data-contract deserialization
        /// orders members alphabetically, which sets BillingType first. The getter also reports
        /// false under any other type but keeps the stored value.
        /// </summary>
        [DataMember]
        public bool IsSelfPay
        {
            get
            {
                bool isSelfPay = false;

                if (this._billingType == BillingType.PatientBill)
                {
                    isSelfPay = this._isSelfPay;
                }

                return isSelfPay;
            }
            set
            {
                bool isSelfPay = false;

                if (this._billingType == BillingType.PatientBill)
                {
                    isSelfPay = value;
                }

                this._isSelfPay = isSelfPay;
            }
        }
    }
}
