/*
 * Tracks whether a pre-authorization is needed, along with its status, authorization number and
 * validity window, and reports whether it counts as complete. ProcessRequired drives Status:
 * turning it on moves NotRequired to Pending, and turning it off forces NotRequired. StatusCode
 * exposes the same status as a code string. The date setters normalize values to whole-day bounds.
 * CreateRules supplies rules whose checks read the current property values whenever they are run.
 */
using System;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace MiteTec.Model
{
    [DataContract(Namespace = NameSpace.ModelNameSpace)]
    public class PreAuthorizationInfo : DomainObject
    {
        #region Instance Variables

        string _authorizationNo;
        bool _processRequired;
        PreAuthorizationStatus _status;
        DateTime? _startDate;
        DateTime? _endDate;
        string _lastModifiedUser;
        DateTime _lastModifiedDate;

        #endregion

        #region Properties

        [DataMember]
        public bool ProcessRequired
        {
            get { return _processRequired; }
            // Status is updated before ProcessRequired's own notification, so listeners see Status
            // change first; a status other than NotRequired, such as Approved, survives turning
            // the flag on.
            set
            {
                if (value != _processRequired)
                {
                    _processRequired = value;
                    if (value)
                    {
                        if (Status == PreAuthorizationStatus.NotRequired)
                            Status = PreAuthorizationStatus.Pending;
                    }
                    else
                    {
                        Status = PreAuthorizationStatus.NotRequired;
                    }
                    NotifyPropertyChanged("ProcessRequired");
                }
            }
        }

        [DataMember]
        public string AuthorizationNo
        {
            get { return _authorizationNo; }
            set
            {
                if (value != _authorizationNo)
                {
                    _authorizationNo = value;
                    NotifyPropertyChanged("AuthorizationNo");
                }
            }
        }

        [DataMember]
        public PreAuthorizationStatus Status
        {
            get { return _status; }
            set
            {
                if (value != _status)
                {
                    _status = value;
                    NotifyPropertyChanged("Status");
                }
            }
        }

        [DataMember]
        public string StatusCode
        {
            get { return Status.StatusCode; }
            // Setting a code replaces Status with the instance GetStatus returns for it, which
            // raises the Status notification, not StatusCode.
            set { Status = PreAuthorizationStatus.GetStatus(value); }
        }

        [DataMember]
        public DateTime? StartDate
        {
            get { return _startDate; }
            // DateTime.MinValue is treated as no date, and the time part is dropped so the range
            // starts at midnight; there is no change check, so every assignment notifies.
            set
            {
                if (value == DateTime.MinValue)
                    value = null;
                if (value != null)
                    value = value.Value.Date;
                _startDate = value;
                // Both names are raised because the end-before-start rule reads both dates.
                NotifyPropertyChanged("StartDate", "EndDate");
            }
        }

        [DataMember]
        public DateTime? EndDate
        {
            get { return _endDate; }
            set
            {
                if (value == DateTime.MinValue)
                    value = null;
                // The end is pushed to 23:59:59 of its day, so a value at 08:00 covers the whole
                // day, and a start and end on the same day still satisfy StartDate <= EndDate.
                if (value != null)
                    value = value.Value.Date.Add(new TimeSpan(23, 59, 59));
                _endDate = value;
                NotifyPropertyChanged("StartDate", "EndDate");
            }
        }

        /// <summary>
        /// The audit values are plain fields with no change notification.
        /// </summary>
        [DataMember]
        public string LastModifiedUser
        {
            get { return _lastModifiedUser; }
            set { _lastModifiedUser = value; }
        }

        [DataMember]
        public DateTime LastModifiedDate
        {
            get { return _lastModifiedDate; }
            set { _lastModifiedDate = value; }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// _processRequired already defaults to false, so the first assignment changes nothing and
        /// Status has to be set to NotRequired explicitly; AuthorizationNo starts as "", which the
        /// rules treat as missing.
        /// </summary>
        public PreAuthorizationInfo()
        {
            ProcessRequired = false;
            AuthorizationNo = "";
            Status = PreAuthorizationStatus.NotRequired;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Approved counts only with a non-empty authorization number, while PatientSelfPay and
        /// Waived count without one; any other status, including NotRequired and a null Status,
        /// returns false.
        /// </summary>
        public bool PreAuthorizationComplete()
        {
            bool complete = false;

            if (Status == null)
                return complete;

            if (Status == PreAuthorizationStatus.Approved && !String.IsNullOrEmpty(AuthorizationNo))
            {
                complete = true;
            }
            else if (Status == PreAuthorizationStatus.PatientSelfPay || Status == PreAuthorizationStatus.Waived)
            {
                complete = true;
            }

            return complete;
        }
        #endregion

        #region Validation Rules

        /// <summary>
        /// Each lambda returns true when its rule passes and reads the current values when it is
        /// evaluated, not when the list is built. The status-dependent rules pass for non-Approved
        /// statuses. The last two apply only while ProcessRequired is true, and they compare status
        /// codes rather than status instances.
        /// </summary>
        protected override List<Rule> CreateRules()
        {
            return new List<Rule>
            {
                    new SimpleRule("AuthorizationNo", "An authorization number is required when pre-authorization status is Approved.", () => Status != PreAuthorizationStatus.Approved || !String.IsNullOrEmpty(AuthorizationNo)),
                    new SimpleRule("AuthorizationNo", "The authorization number must be 30 characters or less.", () => String.IsNullOrEmpty(AuthorizationNo) || AuthorizationNo.Length <= 30),
                    new SimpleRule("StartDate", "An authorization start date is required when pre-authorization status is Approved.", () => Status != PreAuthorizationStatus.Approved || StartDate.HasValue),
                    new SimpleRule("EndDate", "An authorization end date is required when pre-authorization status is Approved.", () => Status != PreAuthorizationStatus.Approved || EndDate.HasValue),
                    new SimpleRule("EndDate", "The End Date cannot be earlier than the Start Date.", () => { if (StartDate != null && EndDate != null) return StartDate <= EndDate; return true; }),
                    new SimpleRule("StatusCode", "Requisition cannot be completed until Pre-Authorization is complete.", () => !ProcessRequired || StatusCode != PreAuthorizationStatus.Pending.StatusCode),
                    new SimpleRule("StatusCode", "Requisition cannot be completed if Pre-Authorization is declined.", () => !ProcessRequired || StatusCode != PreAuthorizationStatus.Declined.StatusCode),
                };
        }
        #endregion
    }
}
