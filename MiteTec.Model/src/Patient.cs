/*
 * Holds one patient's demographic, guarantor, insurance and release-signature data as a
 * data-contract object whose setters call NotifyPropertyChanged only when a value actually
 * changes. Validation is declared in CreateRules as a list of rules keyed by property name, often
 * several per property. The AllowMinimalData flag relaxes the address, guarantor and
 * insurance-presence rules, and its setter re-announces those properties so listeners see that
 * they may now validate differently. BeginEdit, CancelEdit and EndEdit form an undo cycle.
 * BeginEdit snapshots the scalar fields into a second Patient, CancelEdit copies them back, and
 * EndEdit discards them and stamps UpdateDate. Each of the three calls is passed on to the
 * guarantor, the release signature and every insurance record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using MiteTec.Model.Enumerations;

namespace MiteTec.Model
{
    /// <summary>
    ///     Patient Domain Object.
    /// </summary>
    [DataContract(Namespace = "http://schemas.mitetec.com/pathconnect/2008/08")]
    public class Patient : Person
    {
        /// <summary>
        /// Text fields start as empty strings rather than null, and LastReqId starts as "0".
        /// UpdateDate starts as the construction time. The guarantor, insurance list and release
        /// signature start as fresh objects, so a new Patient has a non-null guarantor and an
        /// empty, non-null insurance list.
        /// </summary>
        private int _patientId;
        private string _phone2 = "";
        private string _mrn = "";
        private string _sex = "";
        private DateTime? _dob;
        private string _visitNo = "";
        private string _lastReqId = "0";
        private DateTime _updateDate = DateTime.Now;
        private bool _allowMinimalData;
        private PatientSource _source;
        private Guarantor _ptGuarantor = new Guarantor();
        private List<PatientInsurance> _ptInsuranceRecords = new List<PatientInsurance>();
        private PatientReleaseFormSignature _releaseFormSignature = new PatientReleaseFormSignature();

        #region Properties

        /// <summary>
        ///     The ID of the record in the patient table; used to update insurance rows during a "Save" (for a search result).
        /// </summary>
        [DataMember]
        public int PatientId
        {
            get { return _patientId; }
            set
            {
                // Setters in this class share one pattern: they compare with the backing field and
                // notify only on a real change, so assigning the current value again raises
                // nothing.
                if (value != _patientId)
                {
                    _patientId = value;
                    NotifyPropertyChanged("PatientId");
                }
            }
        }

        /// <summary>
        ///     Second Phone
        /// </summary>
        [DataMember]
        public string Phone2
        {
            get { return _phone2; }
            set
            {
                // The comparison uses the raw input, not the normalised form. Assigning "(555)
                // 123-4567" while the field holds "555-123-4567" therefore passes this test,
                // stores the same value and still raises a notification.
                if (value != _phone2)
                {
                    if (value != null)
                    {
                        // Only dashes, parentheses and spaces are removed; any other character,
                        // such as a dot, stays in the string and counts toward the length below.
                        string phone2Stripped = value.Replace("-", "")
                            .Replace("(", "")
                            .Replace(")", "")
                            .Replace(" ", "");
                        // With ten or more characters, the first ten are regrouped 3-3-4 and
                        // anything past the tenth is dropped. "(555) 123 4567" becomes
                        // "5551234567" and then "555-123-4567", and "55512345678" also yields
                        // "555-123-4567". Shorter input is kept stripped but ungrouped: "555 1234"
                        // is stored as "5551234", which the Phone2 rule then rejects.
                        if (phone2Stripped.Length >= 10)
                        {
                            _phone2 = string.Format(@"{0}-{1}-{2}", phone2Stripped.Substring(0, 3),
                                phone2Stripped.Substring(3, 3), phone2Stripped.Substring(6, 4));
                        }
                        else
                        {
                            _phone2 = phone2Stripped;
                        }
                    }
                    else
                    {
                        // Null is stored as is; the Phone2 rule treats null and empty as
                        // acceptable.
                        _phone2 = value;
                    }

                    NotifyPropertyChanged("Phone2");
                }
            }
        }

        /// <summary>
        /// A rule requires this only when Ssn starts with a capital letter, which the SSN pattern
        /// allows in its first position, as in "A00-00-0000". A purely numeric SSN leaves it
        /// optional.
        /// </summary>
        [DataMember]
        public string Mrn
        {
            get { return _mrn; }
            set
            {
                if (value != _mrn)
                {
                    _mrn = value;
                    NotifyPropertyChanged("Mrn");
                }
            }
        }

        /// <summary>
        ///     Sex
        /// </summary>
        [DataMember]
        public string Sex
        {
            // Rules accept only exactly "M" or "F". An empty value fails both the emptiness rule
            // and the validity rule, and lowercase letters are rejected.
            get { return _sex; }
            set
            {
                if (value != _sex)
                {
                    _sex = value;
                    NotifyPropertyChanged("Sex");
                }
            }
        }

        /// <summary>
        ///     Date of Birth
        /// </summary>
        [DataMember]
        public DateTime? Dob
        {
            // Rules require a value no later than today and no earlier than 115 years before
            // today, both compared by date only.
            get { return _dob; }
            set
            {
                if (value != _dob)
                {
                    _dob = value;
                    NotifyPropertyChanged("Dob");
                }
            }
        }

        /// <summary>
        ///     Account Number
        /// </summary>
        [DataMember]
        public string VisitNo
        {
            get { return _visitNo; }
            set
            {
                if (value != _visitNo)
                {
                    _visitNo = value;
                    NotifyPropertyChanged("VisitNo");
                }
            }
        }

        /// <summary>
        ///     Current PF tech_order number for update purposes
        /// </summary>
        [DataMember]
        public string LastReqId
        {
            get { return _lastReqId; }
            set
            {
                if (value != _lastReqId)
                {
                    _lastReqId = value;
                    NotifyPropertyChanged("LastReqId");
                }
            }
        }

        /// <summary>
        ///     Flag to bypass address, guarantor and insurance validation; used only to "Hold in PathConnect"
        /// </summary>
        [DataMember]
        public bool AllowMinimalData
        {
            get { return _allowMinimalData; }
            set
            {
                if (value != _allowMinimalData)
                {
                    _allowMinimalData = value;
                    // Besides the flag itself, every property whose rules read AllowMinimalData is
                    // announced, so their validation state can be read again after the flag flips.
                    NotifyPropertyChanged("AllowMinimalData", "Address1", "City", "State", "ZipCode", "HasInsurance",
                        "PtGuarantor");
                }
            }
        }

        [DataMember]
        public DateTime UpdateDate
        {
            get { return _updateDate; }
            set
            {
                if (value != _updateDate)
                {
                    _updateDate = value;
                    NotifyPropertyChanged("UpdateDate");
                }
            }
        }

        /// <summary>
        ///     Indicates the source of the patient data.
        /// </summary>
        [DataMember]
        public PatientSource Source
        {
            get { return _source; }
            set
            {
                if (value != _source)
                {
                    _source = value;
                    NotifyPropertyChanged("Source");
                }
            }
        }

        /// <summary>
        ///     Patient's Guarantor (or null if none was submitted).
        /// </summary>
        [DataMember]
        public Guarantor PtGuarantor
        {
            get { return _ptGuarantor; }
            set
            {
                // Null may be assigned. The guarantor rules and the edit methods all check for it
                // before use.
                if (value != _ptGuarantor)
                {
                    _ptGuarantor = value;
                    NotifyPropertyChanged("PtGuarantor");
                }
            }
        }

        /// <summary>
        ///     Patient's Insurance Records.
        /// </summary>
        [DataMember]
        public List<PatientInsurance> PtInsuranceRecords
        {
            get { return _ptInsuranceRecords; }
            set
            {
                // HasInsurance is announced too because it is derived from this list. Adding or
                // removing items in the existing list does not pass through here;
                // UpdateInsuranceValidation raises the same two notifications for that case.
                if (value != _ptInsuranceRecords)
                {
                    _ptInsuranceRecords = value;
                    NotifyPropertyChanged("PtInsuranceRecords", "HasInsurance");
                }
            }
        }

        /// <summary>
        ///     Patient's Release Form Signature.
        /// </summary>
        [DataMember]
        public PatientReleaseFormSignature ReleaseFormSignature
        {
            get { return _releaseFormSignature; }
            set
            {
                if (value != _releaseFormSignature)
                {
                    _releaseFormSignature = value;
                    NotifyPropertyChanged("ReleaseFormSignature");
                }
            }
        }

        // Calculated, not marked with DataMember because this value can be calculated by the caller
        public bool HasInsurance
        {
            get
            {
                // False both for a null list and for an empty one.
                bool hasInsurance = false;
                if (_ptInsuranceRecords != null)
                {
                    hasInsurance = _ptInsuranceRecords.Count > 0;
                }

                return hasInsurance;
            }
        }

        /// <summary>
        ///     Builds a string composed of the errors associated with last name, first name, dob, sex.
        /// </summary>
        // Calculated, not marked with DataMember because this value can be calculated by the caller
        public string ErrorsForEligibility
        {
            get
            {
                // Concatenates, with no separator, what this[...] returns for last name, first
                // name, date of birth and sex. Address, SSN, guarantor and insurance results are
                // not part of this text.
                var errors = new StringBuilder();
                errors.Append(this["LastName"]);
                errors.Append(this["FirstName"]);
                errors.Append(this["Dob"]);
                errors.Append(this["Sex"]);
                return errors.ToString();
            }
        }

        #endregion

        /// <summary>
        ///     Returns the age computed from Dob in years.
        /// </summary>
        /// <returns></returns>
        public int GetAge()
        {
            DateTime birthDate;
            if (Dob != null)
            {
                birthDate = Dob.Value;
            }
            else
            {
                // With no Dob, the birth date is taken as today, so the method returns 0 rather
                // than throwing.
                birthDate = DateTime.Today; // ignored, so choose something
            }

            // Starts from the difference in calendar years and subtracts one if this year's
            // birthday is still ahead. For a birth on day 15 of a month, checked on day 14 of that
            // month ten years later, the difference is 10 and the result 9; checked on day 15 it
            // stays 10.
            int age = DateTime.Now.Year - birthDate.Year;
            if (DateTime.Now.Month < birthDate.Month || (DateTime.Now.Month == birthDate.Month && DateTime.Now.Day < birthDate.Day))
            {
                age--;
            }

            return age;
        }

        /// <summary>
        /// Raises the insurance-list and HasInsurance notifications without changing any data. Call
        /// it after adding, removing or editing items inside PtInsuranceRecords, since the setter
        /// reacts only to a new list reference.
        /// </summary>
        public void UpdateInsuranceValidation()
        {
            NotifyPropertyChanged("PtInsuranceRecords", "HasInsurance");
        }

        /// <summary>
        /// Most rules pair a property name and message with a delegate that returns true when the
        /// data is acceptable. The insurance-detail rule is different: it returns its own message
        /// together with the result.
        /// </summary>
        protected override List<Rule> CreateRules()
        {
            // Several rules pass outright when AllowMinimalData is set: the emptiness rules for
            // Address1, City and State, the whole ZipCode rule, both guarantor rules and the first
            // insurance rule. The ASCII, state-abbreviation, phone, SSN, sex, date-of-birth,
            // self-pay and insurance-detail rules still apply.
            return new List<Rule>
            {
                new SimpleRule("LastName", "Last Name cannot be empty.",
                    delegate { return !string.IsNullOrEmpty(LastName); }),
                new SimpleRule("LastName", "Last Name must be International English text only.",
                    delegate { return IsAscii(LastName); }),

                new SimpleRule("FirstName", "First Name cannot be empty.",
                    delegate { return !string.IsNullOrEmpty(FirstName); }),
                new SimpleRule("FirstName", "First Name must be International English text only.",
                    delegate { return IsAscii(FirstName); }),

                new SimpleRule("Address1", "Address 1 cannot be empty.",
                    delegate { return AllowMinimalData || !string.IsNullOrEmpty(Address1); }),
                new SimpleRule("Address1", "Address 1 must be International English text only.",
                    delegate { return IsAscii(Address1); }),

                new SimpleRule("Address2", "Address 2 must be International English text only.",
                    delegate { return IsAscii(Address2); }),

                new SimpleRule("City", "City cannot be empty.",
                    delegate { return AllowMinimalData || !string.IsNullOrEmpty(City); }),
                new SimpleRule("City", "City must be International English text only.",
                    delegate { return IsAscii(City); }),

                new SimpleRule("State", "State cannot be empty.",
                    delegate { return AllowMinimalData || !string.IsNullOrEmpty(State); }),
                new SimpleRule("State", "State must be International English text only.",
                    delegate { return (IsAscii(State)); }),
                new SimpleRule("State", "The state abbreviation entered is invalid.",
                    delegate
                    {
                        // && binds before ||, so this passes when ZipCode and State are both
                        // empty, or when State is a valid abbreviation. AllowMinimalData does not
                        // bypass it, so an empty State with a ZipCode filled in fails here even
                        // under minimal data.
                        return string.IsNullOrEmpty(ZipCode) && string.IsNullOrEmpty(State) ||
                               (StateValidation.IsStateAbbreviationValid(State));
                    }),

                new SimpleRule("ZipCode", "Zip Code must be five digits.",
                    delegate { return AllowMinimalData || Regex.IsMatch(ZipCode ?? "", "^[0-9]{5}$"); }),

                new SimpleRule("Phone1", "Phone 1 is not in the correct format.",
                    delegate
                    {
                        bool phoneValid = true;
                        if (!string.IsNullOrEmpty(Phone1))
                        {
                            // The pattern is anchored only at the end, so any value whose last
                            // twelve characters are digits grouped 3-3-4 with dashes is accepted.
                            // Null or empty passes.
                            phoneValid = Regex.IsMatch(Phone1, @"[0-9]{3}-[0-9]{3}-[0-9]{4}$");
                        }
                        return phoneValid;
                    }),
                new SimpleRule("Phone2", "Phone 2 is not in the correct format.",
                    delegate
                    {
                        bool phoneSecondaryValid = true;
                        if (!string.IsNullOrEmpty(Phone2))
                        {
                            // Same check as for Phone1. A short number left ungrouped by the
                            // Phone2 setter, such as "5551234", fails it.
                            phoneSecondaryValid = Regex.IsMatch(Phone2, @"[0-9]{3}-[0-9]{3}-[0-9]{4}$");
                        }
                        return phoneSecondaryValid;
                    }),

                new SimpleRule("Ssn", "Social Security Number cannot be empty.",
                    delegate { return !string.IsNullOrEmpty(Ssn); }),

                new RegexRule("Ssn", "Social Security Number is not in the correct format.",
                    @"^[A-Z0-9][0-9][0-9]-[0-9]{2}-[0-9]{4}$", true),
                new SimpleRule("Ssn", "Social Security Number is not valid.",
                    delegate
                    {
                        var regex = new Regex(@"^[A-Z0-9][0-9][0-9]-[0-9]{2}-[0-9]{4}$");
                        // Passes only for a non-empty SSN that either fails the format pattern or
                        // matches it and satisfies IsSsnValid. A format failure is left to the
                        // RegexRule above. An empty SSN therefore fails here as well as in the
                        // emptiness rule.
                        return (!string.IsNullOrEmpty(Ssn) && (!regex.IsMatch(Ssn) || IsSsnValid(Ssn)));
                    }),

                new SimpleRule("Mrn", "Patient ID / MRN is required when a temporary SSN is submitted.",
                    delegate { return (string.IsNullOrEmpty(Ssn) || !Regex.IsMatch(Ssn, @"^[A-Z]") || !string.IsNullOrEmpty(Mrn)); }),

                new SimpleRule("Sex", "Patient Sex cannot be empty.",
                    delegate { return !string.IsNullOrEmpty(Sex); }),
                new SimpleRule("Sex", "Patient Sex is invalid.",
                    delegate { return Sex == "M" || Sex == "F"; }),

                new SimpleRule("Dob", "Patient Date of Birth cannot be empty.",
                    delegate { return Dob != null; }),
                new SimpleRule("Dob", "Patient Date of Birth cannot be a future date.",
                    delegate { return Dob == null || Dob.Value.Date <= DateTime.Today; }),
                new SimpleRule("Dob", "Patient Date of Birth is invalid.",
                    delegate { return Dob == null || Dob.Value.Date >= DateTime.Today.AddYears(-115); }),

                new SimpleRule("PtGuarantor", "Guarantor information is missing or invalid.",
                    delegate { return AllowMinimalData || PtGuarantor != null; }),

                new SimpleRule("PtGuarantor", "Guarantor cannot be Self when the patient is under 18 years of age.",
                    delegate
                    {
                        // Fails only when all of these hold: minimal data is off, a guarantor and
                        // a Dob are present, the 18th birthday falls after today, and the patient
                        // is their own guarantor. On the 18th birthday itself, a Dob with no time
                        // part equals Today.AddYears(-18), so the rule passes.
                        return
                            AllowMinimalData || PtGuarantor == null 
                            || Dob == null || Dob.Value <= DateTime.Today.AddYears(-18) 
                            || PtGuarantor.PatientRelationToGuarantor != PatientRelation.Self;
                    }),

                new SimpleRule("HasInsurance", "Patient Insurance information is missing or invalid.",
                    delegate
                    {
                        // Requires at least one insurance record unless minimal data is allowed; a
                        // null list fails.
                        return AllowMinimalData || (PtInsuranceRecords != null && PtInsuranceRecords.Count > 0);
                    }),
                new SimpleRule("HasInsurance", "No Insurance Self Pay cannot be combined with another payor.",
                    delegate
                    {
                        bool noInsuranceSelfPayValid = true;
                        // This is checked only with two or more records, and then no record may
                        // have a no-insurance self-pay payor. A single self-pay record passes.
                        if (PtInsuranceRecords != null && PtInsuranceRecords.Count > 1)
                        {
                            noInsuranceSelfPayValid = PtInsuranceRecords.Count(f => f.Payor.IsNoInsuranceSelfPay) == 0;
                        }
                        return noInsuranceSelfPayValid;
                    }),
                new DynamicDescriptionRule("HasInsurance", "Patient Insurance information is invalid.",
                    delegate
                    {
                        // Every record is checked, not just up to the first failure. Each invalid
                        // record appends a block made of a newline, this heading,
                        // Environment.NewLine and that record's Error text, so two invalid records
                        // give two blocks in list order.
                        const string INVALID_INSURANCE_ERROR_FORMAT = "\nPatient Insurance information is invalid:{0}{1}";
                        bool isValid = true;
                        var errors = new StringBuilder();
                        if (PtInsuranceRecords != null)
                        {
                            foreach (PatientInsurance insuranceRecord in PtInsuranceRecords)
                            {
                                if (!insuranceRecord.IsValid)
                                {
                                    isValid = false;
                                    errors.AppendFormat(INVALID_INSURANCE_ERROR_FORMAT, Environment.NewLine,
                                        insuranceRecord.Error);
                                }
                            }
                        }
                        return new KeyValuePair<bool, string>(isValid, errors.ToString());
                    })
            };
        }

        /// <summary>
        /// Snapshot of the scalar properties taken by BeginEdit; null means no snapshot is held.
        /// </summary>
        private Patient _undoPatient;

        /// <summary>
        /// Start an edit operation on this domain object.
        /// </summary>
        public override void BeginEdit()
        {
            // A snapshot is taken only if none exists. A second BeginEdit before EndEdit or
            // CancelEdit keeps the first snapshot, so CancelEdit still returns to the state at the
            // first call.
            if (_undoPatient == null)
            {
                // Only scalar values are copied. Guarantor, release signature and insurance
                // records are not in the snapshot; they are asked to start their own edits below.
                // Copying goes through the setters, so Phone2 is normalised again on the copy.
                _undoPatient = new Patient
                {
                    Ssn = Ssn,
                    LastName = LastName,
                    FirstName = FirstName,
                    Address1 = Address1,
                    Address2 = Address2,
                    City = City,
                    State = State,
                    ZipCode = ZipCode,
                    Phone1 = Phone1,
                    Phone2 = Phone2,
                    Mrn = Mrn,
                    VisitNo = VisitNo,
                    Sex = Sex,
                    Dob = Dob,
                    Source = Source,
                    UpdateDate = UpdateDate,
                    LastReqId = LastReqId,
                    PatientId = PatientId,
                    AllowMinimalData = AllowMinimalData
                };
            }

            if (PtGuarantor != null)
            {
                PtGuarantor.BeginEdit();
            }
            if (ReleaseFormSignature != null)
            {
                ReleaseFormSignature.BeginEdit();
            }
            if (PtInsuranceRecords != null)
            {
                // Only records in the list at this moment start an edit. Records added later have
                // none, and the list's membership is not recorded for undo.
                foreach (var ptin in PtInsuranceRecords)
                {
                    ptin.BeginEdit();
                }
            }
        }

        /// <summary>
        /// Cancel an edit operation on this domain object.
        /// </summary>
        public override void CancelEdit()
        {
            if (_undoPatient != null)
            {
                // Values are restored through the setters, so each one that differs from the
                // current value raises its change notification.
                Ssn = _undoPatient.Ssn;
                LastName = _undoPatient.LastName;
                FirstName = _undoPatient.FirstName;
                Address1 = _undoPatient.Address1;
                Address2 = _undoPatient.Address2;
                City = _undoPatient.City;
                State = _undoPatient.State;
                ZipCode = _undoPatient.ZipCode;
                Phone1 = _undoPatient.Phone1;
                Phone2 = _undoPatient.Phone2;
                Mrn = _undoPatient.Mrn;
                VisitNo = _undoPatient.VisitNo;
                Sex = _undoPatient.Sex;
                Dob = _undoPatient.Dob;
                Source = _undoPatient.Source;
                UpdateDate = _undoPatient.UpdateDate;
                LastReqId = _undoPatient.LastReqId;
                PatientId = _undoPatient.PatientId;
                AllowMinimalData = _undoPatient.AllowMinimalData;
                // Clearing the snapshot lets the next BeginEdit take a fresh one.
                _undoPatient = null;
            }
            // Children are cancelled even if no snapshot existed. The insurance list itself is not
            // restored, so records added or removed during the edit stay as they are.
            if (PtGuarantor != null)
            {
                PtGuarantor.CancelEdit();
            }
            if (ReleaseFormSignature != null)
            {
                ReleaseFormSignature.CancelEdit();
            }
            if (PtInsuranceRecords != null)
            {
                foreach (var ptin in PtInsuranceRecords)
                {
                    ptin.CancelEdit();
                }
            }
        }

        /// <summary>
        /// End an edit operation on this domain object.
        /// </summary>
        public override void EndEdit()
        {
            // Writes the field directly, bypassing the UpdateDate setter, so this timestamp
            // refresh raises no UpdateDate notification.
            _updateDate = DateTime.Now;

            // Discards the snapshot. A later CancelEdit without a new BeginEdit then changes no
            // scalar values but still cancels the children.
            _undoPatient = null;
            if (PtGuarantor != null)
            {
                PtGuarantor.EndEdit();
            }
            if (ReleaseFormSignature != null)
            {
                ReleaseFormSignature.EndEdit();
            }
            if (PtInsuranceRecords != null)
            {
                foreach (var ptin in PtInsuranceRecords)
                {
                    ptin.EndEdit();
                }
            }
        }
    }
}
