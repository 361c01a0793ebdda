/*
 * Models a lab requisition: the ordering account, doctor, patient, ordered tests, specimens, ICD
 * codes, report instructions and pre-authorization details, validated as a whole. Stored
 * properties raise change notifications only when their value actually changes. Several setters
 * also announce derived properties, or properties whose rules read the new value, so bound views
 * re-query those errors. Read-only properties such as AccountNo, Ssn, IsMedicare and CodingSystem
 * are recomputed on each read from Patient, ClientAccount, Doctor and Orders. CreateRules builds
 * delegate rules that read the current state when evaluated, and the duplicate checks they call
 * also set IsDuplicate and IsDuplicateType flags on the orders as a side effect.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization;
using MiteTec.Model.Enumerations;
using System.ComponentModel;
using System.Linq;

namespace MiteTec.Model
{
    /// <summary>
    /// Only properties marked DataMember take part in the data contract; computed ones such as
    /// AccountNo, Ssn, IsMedicare and CodingSystem are rebuilt on the receiving side from the
    /// objects they read. DataContractSerializer does not run constructors or field initializers
    /// when it deserializes, so a received requisition gets its lists, Version and AccessionType
    /// only from the serialized data, not from the defaults set here.
    /// </summary>
    [DataContract(Namespace = "http://schemas.mitetec.com/pathconnect/2008/08")]
    public class Requisition : DomainObject
    {
        /// <summary>
        /// Defaults the request, procedure and collected times to the current local time, truncated
        /// to the minute. For example, 10:42:37.5 becomes 10:42:00. Version 3 enables the
        /// per-specimen validation rule, which requires Version &gt; 2.
        /// </summary>
        public Requisition()
        {
            //system currently is set to local time.
            //Truncates time to the minute
            DateTime now = DateTime.Now;
            // Rebuilding the value from its parts with seconds set to 0 drops both the seconds and
            // the sub-second ticks, and marks the result Local to match DateTime.Now.
            now = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0, DateTimeKind.Local);
            // The chained assignment passes the same value through all three setters. Each field
            // starts at DateTime.MinValue, so each setter sees a change and raises its own
            // notification.
            ReqDateTime = ProcedureDateTime = CollectedDateTime = now;

            this.Version = 3;
            // The field initializer sets Undefined, but new requisitions report Mixed because this
            // line overwrites it.
            this.AccessionType = AccessionType.Mixed;
        }

        #region Fields


        /// <summary>
        /// The list fields start as empty BindingLists, so a new requisition has zero orders,
        /// specimens and CC doctors rather than null. Adding or removing items raises the list's
        /// own ListChanged event but never passes through the property setters, so no
        /// PropertyChanged is raised for those edits.
        /// </summary>
        private BindingList<string> _ccDoctors = new BindingList<string>();
        private BindingList<OrderedTest> _orders = new BindingList<OrderedTest>();
        private BindingList<Specimen> _specimens = new BindingList<Specimen>();
        private BindingList<SpecimenTest> _specimenTests = new BindingList<SpecimenTest>();
        private BindingList<string> _testCodesNeedingAbn = new BindingList<string>();
        private string _reqId = null;

        private string _manifestId = null;

        /// <summary>
        /// Unlike the other list fields, this one has no initializer, so AccessionNumbers stays
        /// null until it is assigned.
        /// </summary>
        private BindingList<string> _accessionNumbers;


        /// <summary>
        /// The three DateTime fields are filled in by the constructor; CodingSystem reads
        /// _collectedDateTime only when there are no orders.
        /// </summary>
        private DateTime _reqDateTime;

        private string _enteredBy = null;

        private string _enteredRole = null;

        private string _enteredLocation = null;

        private string _placerOrderId = null;

        private string _orderControl = null;

        private int _messageId;

        private DateTime _procedureDateTime;

        /// <summary>
        /// IcdCodes starts null. The ICD rule in CreateRules reads each order's own IcdCodes, not
        /// this requisition-level list.
        /// </summary>
        private BindingList<IcdCode> _icdCodes = null;

        private BillingType _payMethod;

        /// <summary>
        /// Overwritten with Mixed by the constructor on every requisition built with new.
        /// </summary>
        private AccessionType _accessionType = AccessionType.Undefined;

        private string _status = null;

        private SiteCode _siteCode = null;

        private string _patientLocation = null;

        private string _pscCode = null;

        private string _internalComment = null;

        private string _reportComment = null;

        private bool _fasting = false;

        private DateTime _collectedDateTime;

        /// <summary>
        /// Stays 0 until the constructor sets 3. In this class only the per-specimen validation
        /// rule reads it, and it runs for values above 2.
        /// </summary>
        private int _version;

        private bool _specialReportHandling;

        private string _alsoReportToFaxNo = null;

        private string _alsoReportToDescription = null;

        private bool _isResearchCase;

        private bool _overrideMrnRequired;

        private bool _overridePlacerOrderIdRequired;

        /// <summary>
        /// While this is null, the Mrn and PlacerOrderId "required" rules that depend on interface
        /// settings pass without checking anything.
        /// </summary>
        private InterfaceSettings _interfaceSettings;

        private Patient _patient = null;

        private ClientAccount _clientAccount = null;

        private Doctor _doctor = null;

        /// <summary>
        /// Held as a byte array, so the setter compares references: filling the same array in place
        /// raises no notification.
        /// </summary>
        private byte[] _attachments = null;

        private DateTimeOffset _clientOffset;

        private string _pviPatientLocation;

        private string _cancelledBy;

        private DateTime? _cancelledDate;

        private DateTime? _lastUpdated;

        /// <summary>
        /// The only reference field besides the lists that is created eagerly, so the
        /// pre-authorization rules have an object to read on a new requisition.
        /// </summary>
        private PreAuthorizationInfo _preAuthorizationInfo = new PreAuthorizationInfo();        
        #endregion

        #region Properties
        [DataMember]
        public string ReqId
        {
            get { return _reqId; }
            set
            {
                // Each setter first compares with the stored value and raises PropertyChanged only
                // on a real change. For strings, != compares contents. For lists and other
                // reference types it compares references, so assigning the same instance again
                // raises nothing.
                if (value != _reqId)
                {
                    _reqId = value;
                    NotifyPropertyChanged("ReqId");
                }
            }
        }

        [DataMember]
        public BindingList<string> TestCodesNeedingAbn
        {
            get { return _testCodesNeedingAbn; }
            set
            {
                if (value != _testCodesNeedingAbn)
                {
                    _testCodesNeedingAbn = value;
                    NotifyPropertyChanged("TestCodesNeedingAbn");
                }
            }
        }

        [DataMember]
        public string ManifestId
        {
            get { return _manifestId; }
            set 
            { 
                if (value != _manifestId)
                {
                    _manifestId = value;
                    NotifyPropertyChanged("ManifestId");
                }
            }
        }

        [DataMember]
        public BindingList<string> AccessionNumbers
        {
            get { return _accessionNumbers; }
            set 
            { 
                if (value != _accessionNumbers)
                {
                    _accessionNumbers = value;
                    NotifyPropertyChanged("AccessionNumbers");
                }
            }
        }


        public string AccountNo
        {
            get
            {
                string accountNo = "";

                // Returns an empty string rather than null when no account is set. The "account
                // must be specified" rule therefore treats a missing account and an account with
                // an empty or null number the same way.
                if(this.ClientAccount != null)
                {
                    accountNo = this.ClientAccount.AccountNo;
                }
                return accountNo;
            }
        }

        [DataMember]
        public DateTimeOffset ClientOffset
        {
            get { return _clientOffset; }
            set {
                // DateTimeOffset equality compares the UTC instants. A value naming the same
                // moment with a different offset counts as unchanged, is not stored, and raises no
                // notification.
                if (value != _clientOffset)
                {
                    _clientOffset = value;
                    NotifyPropertyChanged("ClientOffset");
                }
            }
        }

        [DataMember]
        public DateTime ReqDateTime
        {
            get { return _reqDateTime; }
            set { 
                // DateTime comparison looks only at ticks and ignores Kind. Assigning the same
                // time with a different Kind keeps the old value and its Kind.
                if ( value != _reqDateTime )
                {
                    _reqDateTime = value;
                    NotifyPropertyChanged("ReqDateTime");
                }
            }
        }

        [DataMember]
        public string EnteredBy
        {
            get { return _enteredBy; }
            set { 
                if ( value != _enteredBy )
                {
                    _enteredBy = value;
                    NotifyPropertyChanged("EnteredBy");
                }
            }
        }

        [DataMember]
        public string EnteredRole
        {
            get { return _enteredRole; }
            set { 
                if ( value != _enteredRole )
                {
                    _enteredRole = value;
                    NotifyPropertyChanged("EnteredRole");
                }
                }
        }

        [DataMember]
        public string EnteredLocation
        {
            get { return _enteredLocation; }
            set { 
                if ( value != _enteredLocation )
                {
                    _enteredLocation = value;
                    NotifyPropertyChanged("EnteredLocation");
                }
                }
        }

         [DataMember]
        public string PlacerOrderId
        {
            get { return _placerOrderId; }
            set { 
                if ( value != _placerOrderId )
                {
                    _placerOrderId = value;
                    NotifyPropertyChanged("PlacerOrderId");
                }
                }
        }

        [DataMember]
        public int MessageId
        {
            get { return _messageId; }
            set { 
                if ( value != _messageId )
                {
                    _messageId = value;
                    NotifyPropertyChanged("MessageId");
                }
                }
        }
 
        [DataMember]
        public string OrderControl
        {
            get { return _orderControl; }
            set {
                if (value != _orderControl)
                {
                    _orderControl = value;
                    // IsInterfaceOrder is derived from OrderControl, so its binding must be
                    // refreshed too.
                    NotifyPropertyChanged("OrderControl", "IsInterfaceOrder");
                }
            }
        }

        public string Ssn
        {
            get
            {
                string ssn = "";

                // A read-only view of the patient's Ssn; it is empty when no patient is set and
                // not serialized on its own.
                if(this.Patient != null)
                {
                    ssn = this.Patient.Ssn;
                }
                return ssn;
            }
        }

        public string VisitNo
        {
            get
            {
                string vid = "";

                // Same pass-through as Ssn, for the patient's VisitNo.
                if(this.Patient != null)
                {
                    vid = this.Patient.VisitNo;
                }
                return vid;
            }
        }

        [DataMember]
        public string Mrn
        {
            // Mrn is a data member, but the value always lives on Patient. The getter returns an
            // empty string when there is no patient, which the "Client Patient ID is required"
            // rule then treats as missing.
            get
            {
                string mrn = "";

                if(this.Patient != null)
                {
                    mrn = this.Patient.Mrn;
                }
                return mrn;

            }
            // When there is no patient, the value is dropped, but the notification is still
            // raised.
            set
            {
                if(this.Patient != null)
                {
                    this.Patient.Mrn = value;
                }
                NotifyPropertyChanged("Mrn");
            }
        }

        public bool IsMedicare
        {
            get
            {
                bool isMedicare = false;
                // Only the first insurance record decides, and later records are ignored. The
                // result is false when there is no patient, no record list, an empty list, or a
                // first record without a payor.
                if (this.Patient != null && this.Patient.PtInsuranceRecords != null && this.Patient.PtInsuranceRecords.Count > 0 && this.Patient.PtInsuranceRecords[0].Payor != null)
                {
                    isMedicare = this.Patient.PtInsuranceRecords[0].Payor.IsMedicare;
                }
                return isMedicare;
            }
        }

        /// <summary>
        /// The year-based default is I9 for collections before 2015-10-01 and I10 on or after it.
        /// When any orders exist, the earliest order collection time is used instead of the
        /// requisition's own CollectedDateTime.
        /// </summary>
        public string CodingSystem 
        {
            get
            {
                DateTime collectedDateTime = this.CollectedDateTime;
                
                // When orders exist, the requisition's own CollectedDateTime is ignored. The Count
                // check also keeps Min from running on an empty sequence, which would throw.
                if(Orders != null && Orders.Count > 0)
                {
                    // Takes the earliest order collection time. For example, with one order
                    // collected the day before the cutoff and another on the cutoff day, the
                    // earlier time wins and the default becomes I9.
                    collectedDateTime = Orders.Select(o => o.CollectedDateTime).Min();
                }

                string codingSystem = "I9";
                // The cutoff is midnight at the start of that day, so a collection at any time on
                // that day counts as on or after it. The comparison ignores DateTime Kind.
                DateTime codingSystemDate = new DateTime(2015, 10, 1);

                if (collectedDateTime >= codingSystemDate)
                {
                    codingSystem = "I10";
                }

                // A first-insurance payor with both CodingSystemNew and CodingSystemNewEffective
                // set overrides the date default. It uses the new system when the effective date
                // is on or before collection, and the old system otherwise. If either value is
                // null, the date default stands.
                if(this.Patient != null && this.Patient.PtInsuranceRecords != null && this.Patient.PtInsuranceRecords.Count > 0 && this.Patient.PtInsuranceRecords[0].Payor != null && this.Patient.PtInsuranceRecords[0].Payor.CodingSystemNew != null)
                {
                    if (this.Patient.PtInsuranceRecords[0].Payor.CodingSystemNewEffective != null)
                    {
                        // Both the payor's new system and its effective date must be present
                        // before this branch runs. For example, an effective date after the
                        // collection time makes the result the payor's CodingSystemOld, whatever
                        // the date default was.
                        if (this.Patient.PtInsuranceRecords[0].Payor.CodingSystemNewEffective <= collectedDateTime)
                        {
                            codingSystem = this.Patient.PtInsuranceRecords[0].Payor.CodingSystemNew;
                        }
                        else
                        {
                            codingSystem = this.Patient.PtInsuranceRecords[0].Payor.CodingSystemOld;
                        }
                    }
                }

                return codingSystem; 
            }
        }

        public bool IsNoInsuranceSelfPay
        {
            get
            {
                bool isNoInsuranceSelfPay = false;
                // Like IsMedicare, only the first insurance record's payor is read; a self-pay
                // payor on a later record does not make this true.
                if (this.Patient != null && this.Patient.PtInsuranceRecords != null && this.Patient.PtInsuranceRecords.Count > 0 && this.Patient.PtInsuranceRecords[0].Payor != null)
                {
                    isNoInsuranceSelfPay = this.Patient.PtInsuranceRecords[0].Payor.IsNoInsuranceSelfPay;
                }
                return isNoInsuranceSelfPay;
            }
        }

        [DataMember]
        public DateTime ProcedureDateTime
        {
            get { return _procedureDateTime; }
            set { 
                if ( value != _procedureDateTime )
                {
                    _procedureDateTime = value;
                    NotifyPropertyChanged("ProcedureDateTime");
                }
                }
        }

        [DataMember]
        public BindingList<IcdCode> IcdCodes
        {
            get { return _icdCodes; }
            set { 
                // A requisition-level list that the validation rules here do not read; the ICD
                // rule checks each order's own codes instead.
                if ( value != _icdCodes )
                {
                    _icdCodes = value;
                    NotifyPropertyChanged("IcdCodes");
                }
                }
        }

        [DataMember]
        public BillingType PayMethod
        {
            get { return _payMethod; }
            set { 
                // A requisition-level billing type; the ICD rule exempts orders by each order's
                // own PayMethod, not by this value.
                if ( value != _payMethod )
                {
                    _payMethod = value;
                    NotifyPropertyChanged("PayMethod");
                }
                }
        }

        [DataMember]
        public AccessionType AccessionType
        {
            get { return _accessionType; }
            set { 
                if ( value != _accessionType )
                {
                    _accessionType = value;
                    NotifyPropertyChanged("AccessionType");
                }
                }
        }

        [DataMember]
        public string Status
        {
            get { return _status; }
            set {
                if (value != _status)
                {
                    _status = value;
                    NotifyPropertyChanged("Status");
                }
                }
        }

        public string OrderingPhysician
        {
            get
            {
                // Null when no doctor is set. The Doctor rule tests with IsNullOrEmpty, so a
                // doctor whose code is empty fails the same way as having no doctor.
                string orderingPhysician = null;
                if (this.Doctor != null)
                {
                    orderingPhysician = this.Doctor.DoctorCode;
                }
                return orderingPhysician;
            }
        }

        [DataMember]
        public BindingList<string> CcDoctors
        {
            get { return _ccDoctors; }
            set 
            {
                if (value != _ccDoctors)
                {
                    _ccDoctors = value;
                    NotifyPropertyChanged("CcDoctors");
                }
            }
        }

        [DataMember]
        public SiteCode SiteCode
        {
            get { return _siteCode; }
            set {
                if (value != _siteCode)
                {
                    _siteCode = value;
                    NotifyPropertyChanged("SiteCode");
                }
            }
        }

        [DataMember]
        public string PatientLocation
        {
            get { return _patientLocation; }
            set {
                if (value != _patientLocation)
                {
                    _patientLocation = value;
                    NotifyPropertyChanged("PatientLocation");
                }
                }
        }

        [DataMember]
        public string PviPatientLocation
        {
            get { return _pviPatientLocation; }
            set
            {
                if (value != _pviPatientLocation)
                {
                    _pviPatientLocation = value;
                    NotifyPropertyChanged("PviPatientLocation");
                }
            }
        }

        [DataMember]
        public string PscCode
        {
            get { return _pscCode; }
            set {
                if (value != _pscCode)
                {
                    _pscCode = value;
                    NotifyPropertyChanged("PscCode");
                }
                }
        }

        [DataMember]
        public string InternalComment
        {
            get { return _internalComment; }
            set
            {
                // Input is normalised before comparison, so a value that differs only by line
                // breaks raises no change notification. "\n" is removed and "\r" becomes a space,
                // so "a\r\nb" becomes "a b".
                string strippedValue = StripNewlines(value);
                // Because the comparison uses the normalised text, re-assigning the current text
                // with line breaks added changes nothing and raises nothing.
                if (strippedValue != _internalComment)
                {
                    _internalComment = strippedValue;
                    NotifyPropertyChanged("InternalComment");
                }
            }
        }

        [DataMember]
        public string ReportComment
        {
            get { return _reportComment; }
            set
            {
                // Same normalisation as InternalComment: "\n" is removed and "\r" becomes a space
                // before the value is compared and stored.
                string strippedValue = StripNewlines(value);
                if (strippedValue != _reportComment)
                {
                    // StripNewlines is idempotent, so applying it a second time leaves the value
                    // unchanged.
                    _reportComment = StripNewlines(strippedValue);
                    NotifyPropertyChanged("ReportComment");
                }
            }
        }

        [DataMember]
        public bool Fasting
        {
            get { return _fasting; }
            set {
                if (value != _fasting)
                {
                    _fasting = value;
                    NotifyPropertyChanged("Fasting");
                }
                }
        }

        [DataMember]
        public DateTime CollectedDateTime
        {
            get { return _collectedDateTime; }
            set {
                // Read by CodingSystem only when the requisition has no orders; otherwise the
                // earliest order collection time is used.
                if (value != _collectedDateTime)
                {
                    _collectedDateTime = value;
                    NotifyPropertyChanged("CollectedDateTime");
                } 
             }
        }

        [DataMember]
        public int Version
        {
            get { return _version; }
            set {
                // Changing it does not re-announce Specimens, so a bound view keeps the old
                // specimen errors until it queries them again.
                if (value != _version)
                {
                    _version = value;
                    NotifyPropertyChanged("Version");
                }
                }
        }

        [DataMember]
        public Patient Patient
        {
            get { return _patient; }
            set { 
                if ( value != _patient )
                {
                    _patient = value;
                    // These computed properties read from Patient, so their bindings are refreshed
                    // along with it. CodingSystem and IsNoInsuranceSelfPay also read Patient but
                    // are not listed here.
                    NotifyPropertyChanged("Patient","Ssn","VisitNo","Mrn","IsMedicare");
                }
                }
        }

        [DataMember]
        public PreAuthorizationInfo PreAuthorizationInfo
        {
            get { return _preAuthorizationInfo; }
            set
            {
                // Edits made inside the current PreAuthorizationInfo object do not pass through
                // this setter; PreAuthorizationInfoUpdated raises the notification for that case.
                if (value != _preAuthorizationInfo)
                {
                    _preAuthorizationInfo = value;
                    NotifyPropertyChanged("PreAuthorizationInfo");
                }
            }
        }

        [DataMember]
        public BindingList<OrderedTest> Orders
        {
            get { return _orders; }
            set { 
                // Replacing the list announces only Orders. CodingSystem and the specimen rules
                // also depend on orders, but they are re-evaluated only when a caller asks for
                // them.
                if ( value != _orders )
                {
                    _orders = value;
                    NotifyPropertyChanged("Orders");
                }
                }
        }

        [DataMember]
        public BindingList<Specimen> Specimens
        {
            get { return _specimens; }
            set { 
                if ( value != _specimens )
                {
                    _specimens = value;
                    NotifyPropertyChanged("Specimens");
                }
                }
        }

        [DataMember]
        public BindingList<SpecimenTest> SpecimenTests
        {
            get { return _specimenTests; }
            set
            {
                if (value != _specimenTests)
                {
                    _specimenTests = value;
                    NotifyPropertyChanged("SpecimenTests");
                }
            }
        }

        [DataMember]
        public bool SpecialReportHandling
        {
            get { return _specialReportHandling; }
            set {
                if (value != _specialReportHandling)
                {
                    _specialReportHandling = value;
                    // InternalComment is announced as well because the special-handling rule is
                    // registered under InternalComment and reads this flag, so its error text
                    // changes when the flag flips.
                    NotifyPropertyChanged("SpecialReportHandling", "InternalComment");
                }
            }
        }

        [DataMember]
        public string AlsoReportToFaxNo
        {
            get { return _alsoReportToFaxNo; }
            set
            {
                if (value != _alsoReportToFaxNo)
                {
                    _alsoReportToFaxNo = value;
                    NotifyPropertyChanged("AlsoReportToFaxNo");
                }
            }
        }

        [DataMember]
        public string AlsoReportToDescription
        {
            get { return _alsoReportToDescription; }
            set
            {
                if (value != _alsoReportToDescription)
                {
                    _alsoReportToDescription = value;
                    NotifyPropertyChanged("AlsoReportToDescription");
                }
            }
        }

        [DataMember]
        public bool IsResearchCase
        {
            get { return _isResearchCase; }
            set {
                if (value != _isResearchCase)
                {
                    _isResearchCase = value;
                    NotifyPropertyChanged("IsResearchCase");
                }
                }
        }
       
        public bool IsInterfaceOrder
        {
            // An order counts as coming from an interface as soon as OrderControl holds any
            // non-empty text. This flag turns off the specimen rules and makes a placer order ID
            // required.
            get { return !string.IsNullOrEmpty(this.OrderControl); }
        }


        [DataMember]
        public bool OverrideMrnRequired
        {
            get { return _overrideMrnRequired; }
            set {
                if (value != _overrideMrnRequired)
                {
                    _overrideMrnRequired = value;
                    // Mrn is announced as well because the "Client Patient ID is required" rule
                    // reads this override.
                    NotifyPropertyChanged("OverrideMrnRequired", "Mrn");
                }
                }
        }

        [DataMember]
        public bool OverridePlacerOrderIdRequired
        {
            get { return _overridePlacerOrderIdRequired; }
            set {
                if (value != _overridePlacerOrderIdRequired)
                {
                    _overridePlacerOrderIdRequired = value;
                    // PlacerOrderId is announced because one of its two "required" rules reads
                    // this override.
                    NotifyPropertyChanged("OverridePlacerOrderIdRequired", "PlacerOrderId");
                }
            }
        }

        [DataMember]
        public InterfaceSettings InterfaceSettings
        {
            get { return _interfaceSettings; }
            set 
            { 
                if (value != _interfaceSettings)
                {
                    _interfaceSettings = value;
                    // Both PlacerOrderId and Mrn are announced, because their "required" rules
                    // read RequiresOrderId and RequiresPatientId from these settings.
                    NotifyPropertyChanged("InterfaceSettings", "PlacerOrderId", "Mrn");
                }
            }
        }

        [DataMember]
        public ClientAccount ClientAccount
        {
            get { return _clientAccount; }
            set { 
                if ( value != _clientAccount )
                {
                    _clientAccount = value;
                    // AccountNo and HasDeliveryRules are computed from the account, so their
                    // bindings are refreshed together with it.
                    NotifyPropertyChanged("ClientAccount","AccountNo","HasDeliveryRules");
                }
                }
        }

        [DataMember]
        public Doctor Doctor
        {
            get { return _doctor; }
            set { 
                if ( value != _doctor )
                {
                    _doctor = value;
                    // OrderingPhysician and HasDeliveryRules are computed from the doctor, so they
                    // are announced together with it.
                    NotifyPropertyChanged("Doctor","OrderingPhysician","HasDeliveryRules");
                }
                }
        }

        [DataMember]
        public byte[] Attachments
        {
            get { return _attachments; }
            set
            {
                // Comparison is by reference, so changing bytes inside the current array raises no
                // notification.
                if (value != _attachments)
                {
                    _attachments = value;
                    NotifyPropertyChanged("Attachments");
                }
            }
        }

        [DataMember]
        public string CancelledBy
        {
            get { return _cancelledBy; }
            set
            {
                if (value != _cancelledBy)
                {
                    _cancelledBy = value;
                    NotifyPropertyChanged("CancelledBy");
                }
            }
        }

        [DataMember]
        public DateTime? CancelledDate
        {
            get { return _cancelledDate; }
            set
            {
                if (value != _cancelledDate)
                {
                    _cancelledDate = value;
                    NotifyPropertyChanged("CancelledDate");
                }
            }
        }

        [DataMember]
        public DateTime? LastUpdated
        {
            get { return _lastUpdated; }
            set
            {
                if (value != _lastUpdated)
                {
                    _lastUpdated = value;
                    NotifyPropertyChanged("LastUpdated");
                }
            }
        }

        #endregion

        /// <summary>
        /// Builds a fresh rule list whose delegates close over this instance, so each rule reads
        /// the property values current at evaluation time. Several rules register under the same
        /// property name, for example InternalComment, Orders, Specimens, AlsoReportToFaxNo and
        /// PlacerOrderId. A DynamicDescriptionRule delegate returns a pair whose key is the pass
        /// flag and whose value is the message text built for that evaluation.
        /// </summary>
        protected override List<Rule> CreateRules()
        {
            return new List<Rule>
            {
                new SimpleRule("ClientAccount", "An account must be specified.", 
                               delegate()
                               {
                                    // Reads AccountNo, so both a null ClientAccount and an account
                                    // with an empty number fail this rule.
                                    return !string.IsNullOrEmpty(this.AccountNo);
                               }),

                new SimpleRule("Patient", "A patient must be specified.",
                               delegate()
                               {
                                   // Only a null patient fails here; the separate "Patient"
                                   // DynamicDescriptionRule reports errors inside a patient that
                                   // is present.
                                   return this.Patient != null;
                               }),

                new SimpleRule("Doctor", "An Ordering Physician must be specified.", 
                               delegate()
                               {
                                   // Fails both when no doctor is set and when the doctor's code
                                   // is empty.
                                   return !string.IsNullOrEmpty(this.OrderingPhysician);
                               }),

                new SimpleRule("InternalComment", "When Special Report Handling is indicated, additional instructions must be provided in the internal comment.",
                               delegate()
                               {
                                   // Special report handling requires a non-blank internal
                                   // comment, and whitespace alone fails.
                                   return (!this.SpecialReportHandling ? true : ( !string.IsNullOrEmpty(this.InternalComment) && this.InternalComment.Trim() != String.Empty));
                               }),
                new DynamicDescriptionRule("InternalComment", "When Pre-Authorization is Declined, Patient Self-Pay, Not Required, or Waived, additional information must be provided in the internal comment.",
                                delegate()
                                {
                                    bool isValid = true;
                                    StringBuilder error = new StringBuilder();

                                    // The four listed statuses require a comment; any other
                                    // status, or a ProcessRequired value of false, passes with
                                    // empty text.
                                    if (PreAuthorizationInfo.Status == PreAuthorizationStatus.Declined || PreAuthorizationInfo.Status == PreAuthorizationStatus.PatientSelfPay
                                        || PreAuthorizationInfo.Status == PreAuthorizationStatus.NotRequired || PreAuthorizationInfo.Status == PreAuthorizationStatus.Waived)
                                    {
                                        // A comment is demanded only when the pre-authorization
                                        // process applies and its status is one of the four
                                        // listed.
                                        if (PreAuthorizationInfo.ProcessRequired)
                                        {
                                            // IsNullOrEmpty runs first so Trim is never called on
                                            // null. A comment made only of spaces counts as empty.
                                            if (string.IsNullOrEmpty(InternalComment) || InternalComment.Trim() == String.Empty)
                                            {
                                                isValid = false;
                                                // The message names the current status through its
                                                // Description, so the text differs for each of the
                                                // four statuses.
                                                error.AppendFormat("When Pre-Authorization is {0}, additional information must be provided in the internal comment.", PreAuthorizationInfo.Status.Description);
                                            }
                                        }
                                    }

                                    return new KeyValuePair<bool, string>(isValid, error.ToString());
                                }),
                new SimpleRule("InternalComment", "Miscellaneous test details must be entered in the internal comment field.",
                               delegate()
                               {
                                   // Passes when no order has the MISC code. Otherwise it needs
                                   // non-blank comment text, with the same whitespace handling as
                                   // the special-handling rule.
                                   return (!this.HaveMiscTest() ? true : ( !string.IsNullOrEmpty(this.InternalComment) && this.InternalComment.Trim() != String.Empty));
                               }),

                new SimpleRule("PatientLocation", "Patient Location must be International English text only.",
                               delegate()
                               {
                                    // These text rules check characters only, not presence, so an
                                    // empty or null value is left to the other rules for the same
                                    // property.
                                    return IsAscii(this.PatientLocation);
                               }),

                new SimpleRule("InternalComment", "Internal Comment must be International English text only.",
                               delegate()
                               {
                                   return IsAscii(this.InternalComment);
                               }),

                new SimpleRule("ReportComment", "Report Comment must be International English text only.",
                               delegate()
                               {
                                    return IsAscii(this.ReportComment);
                               }),

                new SimpleRule("AlsoReportToDescription", "Also Fax To Description must be International English text only.",
                               delegate()
                               {
                                    return IsAscii(this.AlsoReportToDescription);
                               }),

                new SimpleRule("AlsoReportToFaxNo", "Also Fax To Number is missing.",
                               delegate()
                               {
                                   // Valid when no account and no doctor are set, or when the fax
                                   // number is present, or when the description is empty. Fails
                                   // only when a description is given without a number while an
                                   // account or doctor is set.
                                   bool isValid = false;
                                   // A requisition with neither account nor doctor passes no
                                   // matter what the fax fields hold.
                                   if(this.ClientAccount == null && this.Doctor == null)
                                   {
                                       isValid = true;
                                   }
                                   if (!string.IsNullOrEmpty(this.AlsoReportToFaxNo) || string.IsNullOrEmpty(this.AlsoReportToDescription))
                                   {
                                       isValid = true;
                                   }
                                   return isValid;
                               }),

                new RegexRule("AlsoReportToFaxNo", "Also Fax To Number is not in the correct format.","[0-9]{3}-[0-9]{3}-[0-9]{4}", true),
                                
                new SimpleRule("AlsoReportToDescription", "Also Fax To Description is missing.",
                               delegate()
                               {
                                   // Mirror of the fax-number rule: fails only when a number is
                                   // given without a description while an account or doctor is
                                   // set.
                                   bool isValid = false;
                                   if(this.ClientAccount == null && this.Doctor == null)
                                   {
                                       isValid = true;
                                   }
                                   if (string.IsNullOrEmpty(this.AlsoReportToFaxNo) || !string.IsNullOrEmpty(this.AlsoReportToDescription))
                                   {
                                       isValid = true;
                                   }
                                   return isValid;
                               }),

                new SimpleRule("PlacerOrderId", "Client Order ID is required.",
                               delegate()
                               {
                                   // An interface order, meaning one with an OrderControl value,
                                   // must carry a placer order ID.
                                   return !this.IsInterfaceOrder || !string.IsNullOrEmpty(this.PlacerOrderId);
                               }),

                new SimpleRule("Orders", "At least one Test Order is required.",
                               delegate()
                               {
                                   // A null list and an empty list both fail.
                                   return this.Orders != null && this.Orders.Count > 0;
                               }),                

                new DynamicDescriptionRule("Orders", "At least one Test Order or one of its components is a duplicate of another test.",
                                           delegate()
                                           {
                                               
                                               // CheckDuplicateTests first clears every order's
                                               // IsDuplicate flag and then sets it on the culprits.
                                               // Evaluating this rule therefore also refreshes
                                               // those flags for the UI.
                                               return this.CheckDuplicateTests();
                                           }),
                new DynamicDescriptionRule("Orders", "At least one Test Order or one of its components is a duplicate of another test.",
                                           delegate()
                                           {
                                               // The type check runs only after the code check
                                               // passes, so one duplicate is not reported twice. On
                                               // a code failure this rule returns its fixed text,
                                               // and the detailed text comes from the rule above.
                                               if(this.CheckDuplicateTests().Key) 
                                               {
                                                   // Reached only when the code check passed. The code
                                                   // check runs again here, repeating its flag updates
                                                   // with the same result, before the type check sets
                                                   // IsDuplicateType flags.
                                                   return this.CheckDuplicateTestTypes();
                                               }
                                               else
                                               {                                               
                                                    return new KeyValuePair<bool, string>(false, "At least one Test Order or one of its components is a duplicate of another test.");
                                               }
                                           }),
                new DynamicDescriptionRule("Orders", "At least one Test Order has invalid data.",
                                           delegate()
                                           {
                                               // Validate the ordered tests 
                                               bool isValid = true;
                                               // Each invalid order adds one block. For example, an
                                               // order with code ABC and error "x" adds "The Test
                                               // Order ABC has invalid data:", a newline, two
                                               // spaces, "x", and another newline.
                                               StringBuilder error = new StringBuilder();

                                               if (this.Orders != null)
                                               {
                                                   foreach (OrderedTest ot in Orders)
                                                   {
                                                       if (!ot.IsValid)
                                                       {
                                                           isValid = false;
                                                           // The format arguments are used out of order: {2} is
                                                           // the test code, {1} the error and {0} the newline.
                                                           error.AppendFormat("The Test Order {2} has invalid data:{0}  {1}{0}", Environment.NewLine, ot.Error, ot.TestCode);
                                                       }
                                                   }
                                               }

                                               return new KeyValuePair<bool, string>(isValid, error.ToString());
                                           }),

                new SimpleRule("Orders", "Cannot order multiple pap tests on a single requisition.",
                                           delegate()
                                            {
                                                int gynCount = 0;
                                                if (this.Orders != null)
                                                {
                                                    // Counts orders by their Test's accession type. At
                                                    // most one GynCytology order is allowed.
                                                    gynCount = Orders.Where(o => o.Test.AccessionType == AccessionType.GynCytology).Count();
                                                }
                                                // For example, one gyn order gives a count of 1 and
                                                // passes, and two give 2 and fail. A null Orders
                                                // list gives 0 and passes.
                                                return gynCount < 2;
                                            }),
                new DynamicDescriptionRule("Orders", "All Orders must have at least one ICD-10 code", 
                                           delegate()
                                            {
                                                KeyValuePair<bool, string> valid = new KeyValuePair<bool,string>(true, string.Empty);
                                                bool isValid = true;
                                                StringBuilder error = new StringBuilder();
                                                
                                                // CodingSystem is recomputed from the orders and
                                                // insurance on every read, including the switch
                                                // below and each comparison inside the order loop.
                                                string codingSystem = this.CodingSystem;
                                                // Maps the internal codes I9/I10 to display names
                                                // for the message. Any other payor-supplied value is
                                                // shown as is.
                                                switch(this.CodingSystem)
                                                {
                                                    case "I9":
                                                        codingSystem = "ICD-9";
                                                        break;
                                                    case "I10":
                                                        codingSystem = "ICD-10";
                                                        break;
                                                }


                                                if (this.Orders != null)
                                                {
                                                    foreach (OrderedTest ot in Orders)
                                                    {
                                                        //check for icd code requirements
                                                        if (ot.PayMethod != BillingType.ClientBill)
                                                        {
                                                            // Only these accession types need codes, and
                                                            // client-billed orders are exempt. For example, a
                                                            // ClinicalLab order billed any other way must carry
                                                            // at least one code in the current coding system,
                                                            // while a client-billed one needs none.
                                                            if (ot.AccessionType == AccessionType.ClinicalLab ||
                                                                ot.AccessionType == AccessionType.MicroBiology ||
                                                                ot.AccessionType == AccessionType.MDLARClinical ||
                                                                ot.AccessionType == AccessionType.MDLARDnaOnly ||
                                                                ot.AccessionType == AccessionType.MCCGClinical ||
                                                                ot.AccessionType == AccessionType.Undefined ||
                                                                ot.AccessionType == AccessionType.DnaOnly ||
                                                                ot.AccessionType == AccessionType.Molecular ||
                                                                ot.AccessionType == AccessionType.MolecularGenetics)
                                                            {
                                                                // All() is true on an empty list, so an order with
                                                                // no codes is invalid here.
                                                                if (ot.IcdCodes == null || ot.IcdCodes.All(i => i.CodingSystem != this.CodingSystem))
                                                                {
                                                                    // An order whose codes are all in the other system
                                                                    // also fails. For example, an order with only I9
                                                                    // codes fails when CodingSystem gives I10.
                                                                    isValid = false;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }

                                                if(!isValid)
                                                {
                                                    // A single message covers all failing orders and
                                                    // uses the display name, for example "At least one
                                                    // ICD-10 code must be entered for each test."
                                                    valid = new KeyValuePair<bool, string>(isValid, string.Format("At least one {0} code must be entered for each test.", codingSystem));
                                                }


                                                return valid;
                    }),
                new DynamicDescriptionRule("Patient", "Patient information is missing or invalid.",
                                           delegate()
                                           {
                                               KeyValuePair<bool, string> valid = new KeyValuePair<bool, string>(true, string.Empty);

                                               // A null patient passes here, since the "A patient
                                               // must be specified" rule already reports it. Only a
                                               // present but invalid patient adds its own error
                                               // text under a heading.
                                               if (this.Patient != null && !this.Patient.IsValid)
                                               {
                                                   string error = string.Format("Patient information is missing or invalid:{0}{1}", Environment.NewLine, this.Patient.Error);

                                                   valid = new KeyValuePair<bool, string>(false, error);
                                               }

                                               return valid;
                                           }),

                new DynamicDescriptionRule("PreAuthorizationInfo", "Pre-authorization information is missing or invalid.",
                                           delegate()
                                           {
                                               KeyValuePair<bool, string> valid = new KeyValuePair<bool, string>(true, string.Empty);

                                               // A null PreAuthorizationInfo passes here; only a
                                               // present but invalid object adds its error text.
                                               if (this.PreAuthorizationInfo != null && !this.PreAuthorizationInfo.IsValid)
                                               {
                                                   string error = string.Format("Pre-authorization information is missing or invalid:{0}{1}", Environment.NewLine, this.PreAuthorizationInfo.Error);

                                                   valid = new KeyValuePair<bool, string>(false, error);
                                               }

                                               return valid;
                                           }),

                new SimpleRule("Specimens", "At least one specimen is required for each order type",
                              delegate()
                              {
                                  bool valid = true;

                                  // Interface orders skip this check. Each distinct accession type
                                  // among orders requiring a specimen needs at least one specimen
                                  // of that type with ActualCount > 0. The loop stops changing the
                                  // result after the first failing type.
                                  if (this.Orders != null && !IsInterfaceOrder)
                                  {
                                      // Find out what accession types require specimens
                                      var types = Orders.Where(o => o.RequiresSpecimen)
                                                        .Select(o => o.AccessionType).Distinct();

                                      // The type set is built from orders that require a specimen.
                                      // For example, two ClinicalLab orders and one Molecular
                                      // order give two types, and each needs its own counted
                                      // specimen.
                                      foreach (AccessionType type in types)
                                      {
                                          if (valid)
                                          {
                                              // See if there are any specimens with this type regardless of count
                                              valid = Specimens.Where(s => s.AccessionType == type && s.ActualCount > 0).Count() > 0;
                                          }
                                      }                                      
                                  }

                                  return valid;
                              }),

                new SimpleRule("Specimens", "All specimens must be marked as collected.",
                              delegate()
                              {
                                   

                                  // Only specimens that are in use, meaning ActualCount > 0 and
                                  // assigned to at least one order, are considered. The rule fails
                                  // only on a mix: all collected (a placeholder container counts
                                  // as collected) or all uncollected both pass.
                                  bool valid = true;

                                  // The Orders null check gates the scan, but the scan itself
                                  // walks Specimens.
                                  if (this.Orders != null)
                                  {
                                      bool hasCollected = false;
                                      bool hasNonCollected = false;

                                      // Specimens with no count or no assigned orders are left
                                      // out, so an unused uncollected specimen cannot make the
                                      // rule fail.
                                      var usedSpecimens = this.Specimens.Where(s => s.ActualCount > 0 && s.AssignedOrders.Count > 0).ToList();
                                      for (int i = 0; i < usedSpecimens.Count(); i ++)
                                      {
                                          // Once both kinds have been seen, the outcome cannot
                                          // change, so the scan stops early.
                                          if (hasCollected && hasNonCollected)
                                          {
                                              break;
                                          }
                                          if (usedSpecimens[i].IsCollected || usedSpecimens[i].Container.IsPlaceholder)
                                          {
                                              hasCollected = true;
                                          }
                                          else
                                          {
                                              hasNonCollected = true;
                                          }
                                      }

                                      // For example, one collected specimen and one uncollected
                                      // specimen in use fail the rule; two uncollected specimens
                                      // pass.
                                      valid = !(hasCollected && hasNonCollected);
                                  }

                                  return valid;
                              }),
                new DynamicDescriptionRule("Specimens", "At least one Specimen has invalid data.",
                                           delegate()
                                           {
                                               // Validate the specimens
                                               bool isValid = true;
                                               StringBuilder error = new StringBuilder();

                                               // Per-specimen validation applies only to Version 3
                                               // and later, non-interface requisitions.
                                               if (this.Version > 2 && !IsInterfaceOrder)
                                               {
                                                   if (this.Orders != null)
                                                   {
                                                       foreach (Specimen spec in Specimens)
                                                       {
                                                           if (!spec.IsValid)
                                                           {
                                                               isValid = false;
                                                               // The specimen's string form names it in the
                                                               // message, followed by its own error text indented
                                                               // by two spaces.
                                                               error.AppendFormat("The specimen {2} has invalid data:{0}  {1}{0}", Environment.NewLine, spec.Error, spec);
                                                           }
                                                       }
                                                   }
                                               }

                                               return new KeyValuePair<bool, string>(isValid, error.ToString());
                                           }),
                new SimpleRule("Specimens", "Specimens cannot have an Unknown Transport Temperature",
                               delegate()
                               {
                                   // Validate the specimens
                                   bool isValid = true;

                                   if (this.Orders != null)
                                   {
                                       foreach (Specimen spec in Specimens)
                                       {
                                           // Unlike the collected rule, every specimen is checked
                                           // here, including those with no count or no assigned
                                           // order.
                                           if (spec.TransportZone == TransportZone.Unknown)
                                           {
                                               isValid = false;
                                           }
                                       }
                                   }

                                   return isValid;
                               }),
                new SimpleRule("Mrn", "Client Patient ID is required.",
                               delegate()
                               {
                                   // Required only when interface settings ask for a patient ID
                                   // and the requirement is not overridden.
                                   return this.InterfaceSettings == null || !this.InterfaceSettings.RequiresPatientId 
                                            || this.OverrideMrnRequired || !string.IsNullOrEmpty(this.Mrn);
                               }),

                new SimpleRule("PlacerOrderId", "Client Order ID is required.",
                               delegate()
                               {
                                   // Mirrors the Mrn rule: required only when the settings ask for
                                   // an order ID and the override is off. The IsInterfaceOrder
                                   // rule under the same name can still require it on its own.
                                   return this.InterfaceSettings == null || !this.InterfaceSettings.RequiresOrderId 
                                            || this.OverridePlacerOrderIdRequired|| !string.IsNullOrEmpty(this.PlacerOrderId);
                               }),

                new SimpleRule("PreAuthorizationInfo", "For Pre-Authorization, all ordered test collection dates must be within the Pre-Authorized date range.",
                           delegate()
                           {
                               bool valid = true;
                               if (this.PreAuthorizationInfo != null)
                               {
                                   // Every order's collection time must fall within
                                   // StartDate..EndDate inclusive. The check is skipped unless
                                   // both bounds are set.
                                   if (this.PreAuthorizationInfo.StartDate != null && this.PreAuthorizationInfo.EndDate != null)
                                   {
                                       foreach (OrderedTest ot in this.Orders)
                                       {
                                           // Both bounds are inclusive, so a collection exactly at
                                           // StartDate or EndDate passes. Times matter: if EndDate
                                           // holds midnight, a collection later that same day is
                                           // after it and fails.
                                           if (ot.CollectedDateTime < this.PreAuthorizationInfo.StartDate)
                                           {
                                               valid = false;
                                           }

                                           if (ot.CollectedDateTime > this.PreAuthorizationInfo.EndDate)
                                           {
                                               valid = false;
                                           }
                                       }
                                   }
                               }

                               return valid;
                           }),

                new DynamicDescriptionRule("Orders", "Only 1 Ordered Test allows for Auto-Accessionable Order.",                                                
                                                delegate()
                                                {                               
                                                    KeyValuePair<bool, string> valid = new KeyValuePair<bool,string>(true, string.Empty);
                                                    int testCount = 0;
                                                    string testCode = "";

                                                    if (this.Orders != null)
                                                    {
                                                        foreach (OrderedTest ot in this.Orders)
                                                        {
                                                            // A plain string compare on "Y"; any other value,
                                                            // including lowercase "y", counts as not
                                                            // auto-accessionable.
                                                            if (ot.Test.AutoAccessionable == "Y")
                                                            {
                                                                testCount++;
                                                                // Keeps only the first matching code, so later
                                                                // auto-accessionable orders add to the count but not
                                                                // to the message.
                                                                if(string.IsNullOrEmpty(testCode))
                                                                {
                                                                    testCode = ot.TestCode;
                                                                }
                                                            }
                                                        }
                                                    }

                                                    // When any order is auto-accessionable, it must be
                                                    // the only order on the requisition, and at most one
                                                    // specimen may be marked collected. Only the first
                                                    // auto-accessionable test code is named in the
                                                    // message.
                                                    if(testCount > 0)
                                                    {
                                                        // For example, one auto-accessionable order plus any
                                                        // other order gives Count 2 and fails, even if the
                                                        // other order is not auto-accessionable.
                                                        if (this.Orders.Count > 1)
                                                        {
                                                            string error = string.Format("Only 1 Ordered Test allowed for Auto-Accessionable Order:{0}{1}", Environment.NewLine, testCode);
                                                            valid = new KeyValuePair<bool, string>(false, error);
                                                        }
                                                        else
                                                        {
                                                            int collectedCount = 0;

                                                            // Counts every collected specimen, not only those in
                                                            // use, and a placeholder container does not count
                                                            // here, unlike in the collected-mix rule.
                                                            foreach (Specimen spec in this.Specimens)
                                                            {
                                                                if (spec.IsCollected)
                                                                {
                                                                    collectedCount++;
                                                                }
                                                            }

                                                            if (collectedCount > 1)
                                                            {
                                                                string error = string.Format("Only 1 Collected Specimen allowed for Auto-Accession Order:{0}{1}", Environment.NewLine, testCode);
                                                                valid = new KeyValuePair<bool, string>(false, error);
                                                            }                                                                                                    
                                                        }
                                                    }

                                                    return valid;
                                                }),
                new SimpleRule("AlsoReportToFaxNo", "Additional Reporting Information is required for this order.  Please provide a description and alternate fax number",
                    delegate()
                    {
                        // Passes when either additional-report field is filled in or a delivery
                        // rule exists on the account or doctor.
                        return (!string.IsNullOrEmpty(this.AlsoReportToDescription) || !string.IsNullOrEmpty(this.AlsoReportToFaxNo) || this.HasDeliveryRules);
                    }),
            };
        }

        public bool HaveMiscTest()
        {
            bool miscTest = false;
            // The loop keeps scanning after a match; the result is the same and only the cost
            // changes.
            if (this.Orders != null)
            {
                foreach (OrderedTest test in this.Orders)
                {
                    // Compares the order's own TestCode. An exact, case-sensitive match on "MISC"
                    // requires an internal comment.
                    if (test.TestCode == "MISC")
                    {
                        miscTest = true;
                    }
                }
            }

            return miscTest;
        }

        /// <summary>
        /// Orders must be non-null here. Unlike HaveMiscTest, there is no null guard.
        /// </summary>
        public bool HaveClinicalOrder()
        {
            // This type list is narrower than the one used by the ICD rule: it leaves out
            // Undefined, DNA-only and molecular types.
            bool clinicalOrder = false;
            foreach (OrderedTest test in this.Orders)
            {
                if(test.AccessionType == AccessionType.ClinicalLab || 
                    test.AccessionType == AccessionType.MicroBiology || 
                    test.AccessionType == AccessionType.MDLARClinical ||
                    test.AccessionType == AccessionType.MCCGClinical)
                {
                    clinicalOrder = true;
                }
            }

            return clinicalOrder;
        }

        /// <summary>
        /// True when either the account or the doctor has a delivery rule; the last "additional
        /// reporting" rule passes on this alone.
        /// </summary>
        public bool HasDeliveryRules
        {
            get
            {
                return (ClientAccount != null && ClientAccount.HasDeliveryRule) ||
                    (Doctor != null && Doctor.HasDeliveryRule);
            }
        }

        public bool HaveMolecularOrder()
        {
            // Matches the two molecular accession types only and, like HaveClinicalOrder, reads
            // Orders without a null check.
            bool molecOrder = false;
            foreach (OrderedTest test in this.Orders)
            {
                if (test.AccessionType == AccessionType.Molecular ||
                    test.AccessionType == AccessionType.MolecularGenetics)
                {
                    molecOrder = true;
                }
            }

            return molecOrder;
        }

        /// <summary>
        /// Two-pass duplicate check. The first pass collects, for every test code and component
        /// code, one MultiplesAllowed flag per occurrence. The second pass fails any code that
        /// occurs more than once when at least one occurrence disallows multiples. Example: test A
        /// has component X, test B also has component X, and B's X has MultiplesAllowed false. X
        /// then maps to [true, false], so the check fails and both A and B are flagged.
        /// </summary>
        public KeyValuePair<bool, string> CheckDuplicateTests()
        {
            // Validate the ordered tests 
            bool isValid = true;
            StringBuilder error = new StringBuilder();
            // Test codes and component codes share one key space, so a component with the same
            // code as another order's test collides with it. Dictionary uses its default
            // case-sensitive string comparison.
            Dictionary<string, List<bool>> codes = new Dictionary<string, List<bool>>();

            if (this.Orders != null)
            {
                // Iterate the ordered tests adding each test and component to the codes dictionary; with a list of multiple allowed true/false values
                foreach (OrderedTest ot in Orders)
                {
                    // start by setting the duplicate flag to false
                    ot.IsDuplicate = false;
                    // Every order must have a Test with a non-null TestCode, since the code is
                    // used as a dictionary key.
                    Test test = ot.Test;

                    #region Testcode

                    // add for test code
                    if (!codes.ContainsKey(test.TestCode))
                    {
                        codes.Add(test.TestCode, new List<bool>());
                    }
                    // One entry is added per occurrence, so the list count equals the number of
                    // times the code appears across all orders and their components.
                    codes[test.TestCode].Add(test.MultiplesAllowed);

                    #endregion

                    #region Test Component

                    // add for test components
                    if (test.TestComponents != null)
                    {
                        foreach (TestComponent comp in test.TestComponents)
                        {
                            if (!codes.ContainsKey(comp.TestCode))
                            {
                                codes.Add(comp.TestCode, new List<bool>());
                            }

                            // Components record their own MultiplesAllowed flag. In the type
                            // check, components take the parent test's flag instead.
                            codes[comp.TestCode].Add(comp.MultiplesAllowed);

                        }
                    }
                    #endregion

                }

                // Iterate our list of codes looking for test codes with multiple values assigned to them
                foreach (string testCode in codes.Keys)
                {
                    // if a test code has more than one list value associated, then this must be a duplicate
                    if (codes[testCode].Count > 1)
                    {
                        // Has multiple test codes
                        // iterate our list of multiple allowed values to see if this duplicate is allowed
                        foreach (bool multipleAllowed in codes[testCode])
                        {
                            // if any of the list values are false, then this ordered test fails duplicate check
                            if (!multipleAllowed)
                            {
                                // it's not allowed - invalidate the requisition
                                isValid = false;


                                // go back through the ordered tests looking for the culprit(s) so we can highlight them in the ui
                                StringBuilder duplicated = new StringBuilder();
                                // The culprit scan matches on ot.Test.TestCode but writes the
                                // order's own TestCode into the message.
                                foreach (OrderedTest ot in Orders)
                                {
                                    // is this our duplicate test code?
                                    if (ot.Test.TestCode == testCode)
                                    {
                                        // mark the test order as duplicate
                                        ot.IsDuplicate = true;
                                        duplicated.AppendFormat("{0}{1}", ot.TestCode, Environment.NewLine);
                                    }

                                    if (ot.Test.TestComponents != null)
                                    {
                                        foreach (TestComponent comp in ot.Test.TestComponents)
                                        {
                                            // is this our duplicate test component code?
                                            if (comp.TestCode == testCode)
                                            {
                                                //mark the parent test order as duplicate
                                                ot.IsDuplicate = true;
                                                // A component match marks its parent order, because
                                                // only orders are shown in the UI.
                                                duplicated.AppendFormat("{0} - {1}{2}", comp.ParentTestCode, comp.TestCode, Environment.NewLine);
                                            }
                                        }
                                    }

                                }

                                // For code X found in tests A and B, the block reads "More than
                                // one test or component has a test code of X:", a newline, then
                                // one line per culprit such as "A - X".
                                error.AppendFormat("More than one test or component has a test code of {0}: {1}{2}", testCode, Environment.NewLine, duplicated);
                                // Stop at the first disallowed flag for this code. Without the
                                // break, the orders would be re-marked and the same message
                                // appended once per false flag.
                                break;
                            }
                        }
                    }

                }

            }

            // With no duplicates the result is true with empty text. Otherwise the text holds one
            // block per failing code, in dictionary key order.
            return new KeyValuePair<bool, string>(isValid, error.ToString());


        }

        /// <summary>
        /// Same two-pass shape as CheckDuplicateTests, but keyed on TestType. A type seen more than
        /// once fails when any occurrence has SingleTestTypePerAccession true. Codes with a null or
        /// empty TestType are skipped entirely.
        /// </summary>
        public KeyValuePair<bool, string> CheckDuplicateTestTypes()
        {
            // Validate the ordered tests 
            bool isValid = true;
            StringBuilder error = new StringBuilder();
            // Keyed on TestType instead of code. An order whose test and one of whose components
            // share a type already counts twice.
            Dictionary<string, List<bool>> codes = new Dictionary<string, List<bool>>();

            if (this.Orders != null)
            {
                // Iterate the ordered tests adding each test type and component type to the codes dictionary; with a list of single-type-per-accession true/false values
                foreach (OrderedTest ot in Orders)
                {
                    // start by setting the duplicate type flag to false
                    ot.IsDuplicateType = false;
                    Test test = ot.Test;

                    #region Testcode

                    // add for test type
                    if (!String.IsNullOrEmpty(test.TestType))
                    {
                        if (!codes.ContainsKey(test.TestType))
                        {
                            codes.Add(test.TestType, new List<bool>());
                        }
                        // The test type is recorded only when present; an order with an empty type
                        // adds nothing and cannot be flagged.
                        codes[test.TestType].Add(test.SingleTestTypePerAccession);
                    }

                    #endregion

                    #region Test Component

                    // add for test components
                    if (test.TestComponents != null)
                    {
                        foreach (TestComponent comp in test.TestComponents)
                        {
                            if (!String.IsNullOrEmpty(comp.TestType))
                            {
                                if (!codes.ContainsKey(comp.TestType))
                                {
                                    codes.Add(comp.TestType, new List<bool>());
                                }

                                // Components are recorded with the parent test's
                                // SingleTestTypePerAccession flag, not a flag of their own.
                                codes[comp.TestType].Add(test.SingleTestTypePerAccession);
                            }

                        }
                    }
                    #endregion

                }

                // Iterate our list of test types looking for types with multiple values assigned to them
                foreach (string testType in codes.Keys)
                {
                    // if a test type has more than one list value associated, then this must be a duplicate
                    if (codes[testType].Count > 1)
                    {
                        // Has multiple test types
                        // iterate our list of single-type values to see if this duplicate is allowed
                        foreach (bool singleTypePerAccession in codes[testType])
                        {
                            // if any of the list values are true, then this ordered test fails duplicate type check
                            if (singleTypePerAccession)
                            {
                                // it's not allowed - invalidate the requisition
                                isValid = false;


                                // go back through the ordered tests looking for the culprit(s) so we can highlight them in the ui
                                StringBuilder duplicated = new StringBuilder();
                                foreach (OrderedTest ot in Orders)
                                {
                                    // is this our duplicate test type?
                                    if (ot.Test.TestType == testType)
                                    {
                                        // mark the test order as duplicate type
                                        ot.IsDuplicateType = true;
                                        duplicated.AppendFormat("{0}{1}", ot.TestCode, Environment.NewLine);
                                    }

                                    if (ot.Test.TestComponents != null)
                                    {
                                        foreach (TestComponent comp in ot.Test.TestComponents)
                                        {
                                            // is this our duplicate test component type?
                                            if (comp.TestType == testType)
                                            {
                                                //mark the parent test order as duplicate type
                                                ot.IsDuplicateType = true;
                                                duplicated.AppendFormat("{0} - {1}{2}", comp.ParentTestCode, comp.TestCode, Environment.NewLine);
                                            }
                                        }
                                    }

                                }

                                // Same message shape as the code check. The break stops after the
                                // first flag that is true, so each type is reported once.
                                error.AppendFormat("More than one test or component has a test type of {0}: {1}{2}", testType, Environment.NewLine, duplicated);
                                break;
                            }
                        }
                    }

                }

            }

            // Returns true with empty text when no type conflicts; callers in CreateRules run this
            // only after the code check has passed.
            return new KeyValuePair<bool, string>(isValid, error.ToString());


        }

        /// <summary>
        /// Null passes through as null. The order of the two replacements does not matter: doing
        /// "\r" first would yield the same result, because "\n" is only removed.
        /// </summary>
        private string StripNewlines(string input)
        {
            string ret = null;

            if (input != null)
            {
                ret = input.Replace("\n", "");
                // The char overload replaces each carriage return with one space. For example,
                // "a\nb" becomes "ab" and "a\rb" becomes "a b".
                ret = ret.Replace('\r', ' ');
            }

            return ret;
        }

        /// <summary>
        /// Notifies listeners that the pre-authorization information has changed.
        /// </summary>
        public void PreAuthorizationInfoUpdated()
        {
            // Call this after changing fields inside PreAuthorizationInfo, since those edits
            // bypass the property setter and would otherwise leave its bound errors stale.
            NotifyPropertyChanged("PreAuthorizationInfo");
        }
    }
}
