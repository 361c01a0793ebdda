/*
 * Describes a client account as a serializable Location with billing types, site codes, reflex
 * settings and delivery flags. Code outside the class builds it through the public constructor.
 * That constructor chains to the private one, which sets every address and contact string to "",
 * every flag to false and every billing type to None, and creates an empty SiteCodes map and a new
 * InterfaceSettings. Only then are AccountNo and Name assigned. Specialty, UtcOffset,
 * ReflexSettings and ReflexRules get no default and stay null until set.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using MiteTec.Model.Enumerations;
using MiteTec.Model.Reflex;

namespace MiteTec.Model
{
    [DataContract(Namespace="http://schemas.mitetec.com/pathconnect/2008/08")]
    public class ClientAccount : Location
    {
        /// <summary>
        /// This has been made private because we don't want anyone changing the account number.
        /// The reason is that the account number is also the key to find this object within the
        /// collection used by the AccountService.  To change the account number, create a new account
        /// object with the new account number and add it to the AccountService.
        /// </summary>
        [DataMember]
        public string AccountNo { get; private set; }

        [DataMember]
        public bool IsHospital { get; set; }

        [DataMember]
        public string ParentAccountNo { get; set; }

        [DataMember]
        public bool IsMultisite { get; set; }

        [DataMember]
        public string Phlebotomists { get; set; }

        [DataMember]
        public string Specialty { get; set; }

        [DataMember]
        public bool AllowMinimumPatientData { get; set; }

        [DataMember]
        public bool UsePathConnectReportDelivery { get; set; }

        [DataMember]
        public bool DeliverCopyTo { get; set; }

        [DataMember]
        public bool AllowResearch { get; set; }

        [DataMember]
        public bool DoInsurancePredetermination { get; set; }

        [DataMember]
        public InterfaceSettings InterfaceSettings { get; set; }

        [DataMember]
        public bool AdtQuerySettings { get; set; }

        [DataMember]
        public Dictionary<AccessionType, SiteCode> SiteCodes { get; set; }

        [DataMember]
        public BillingType PapBillType { get; set; }

        [DataMember]
        public BillingType SurgicalBillType { get; set; }

        [DataMember]
        public BillingType LabBillType { get; set; }

        [DataMember]
        public BillingType TCBillType { get; set; }

        [DataMember]
        public String UtcOffset { get; set; }

        [DataMember]
        public Dictionary<String, List<TestReflexSetting>> ReflexSettings { get; set; }

        [DataMember]
        public IEnumerable<ReflexRule> ReflexRules { get; set; }

        [DataMember]
        public bool HasDeliveryRule { get; set; }

        /// <summary>
        /// True when any of the pap, surgical or lab billing types is CabBill; TCBillType is not
        /// consulted, so an account whose only CabBill value is TCBillType reports false. Example:
        /// LabBillType CabBill with the other two None gives true.
        /// </summary>
        public bool IsCabClient
        {
            get { return PapBillType == BillingType.CabBill || SurgicalBillType == BillingType.CabBill || LabBillType == BillingType.CabBill; }
        }

        /// <summary>
        /// Runs the private constructor first, so AccountNo and Name overwrite the defaults rather
        /// than being overwritten by them.
        /// </summary>
        public ClientAccount(string accountNo, string name)
            : this()
        {
            AccountNo = accountNo;
            Name = name;
        }

        /// <summary>
        /// Private, so outside code cannot create an account without an AccountNo.
        /// DataContractSerializer does not run constructors when deserializing, so these defaults
        /// apply only to objects built in code.
        /// </summary>
        private ClientAccount()
        {
            Address1 = "";
            Address2 = "";
            City = "";
            State = "";
            ZipCode = "";
            Phone1 = "";
            Phone2 = "";
            Contact1 = "";
            FaxPhone = "";
            IsActive = false;
            IsHospital = false;
            StartDate = DateTime.MinValue;
            ParentAccountNo = "";
            IsMultisite = false;
            Phlebotomists = "";
            UsePathConnectReportDelivery = false;
            InterfaceSettings = new InterfaceSettings();
            AdtQuerySettings = false;
            SiteCodes = new Dictionary<AccessionType, SiteCode>();
            PapBillType = BillingType.None;
            SurgicalBillType = BillingType.None;
            LabBillType = BillingType.None;
            TCBillType = BillingType.None;
            HasDeliveryRule = false;
        }
    }
}
