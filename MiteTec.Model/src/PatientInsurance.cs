/*
 * Holds one insurance entry of a patient, pairing a payor and a subscriber with the insurance ID,
 * group, plan and row number. Its rules also pull in the payor's and subscriber's own errors. The
 * insurance ID is checked against the payor's list of ID masks unless AllowInvalidInsuranceId is
 * set, and it is required when the payor says so. Patient forwards its BeginEdit, CancelEdit and
 * EndEdit calls to each record. Each record keeps its own snapshot of four text fields and
 * forwards the calls to its payor and subscriber.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using MiteTec.Model.Enumerations;

namespace MiteTec.Model
{
    /// <summary>
    ///     Patient Insurance Domain Object.
    /// </summary>
    [DataContract(Namespace = "http://schemas.mitetec.com/pathconnect/2008/08")]
    public class PatientInsurance : DomainObject
    {
        /// <summary>
        /// Text fields start as empty strings, and payor and subscriber as new objects, so a new
        /// record has both present.
        /// </summary>
        private string _insNum = "";
        private string _patientInsuranceId = "";
        private string _group = "";
        private string _plan = "";
        private bool _allowInvalidInsuranceId;
        private InsuranceSubscriber _subscriber = new InsuranceSubscriber();
        private InsurancePayor _payor = new InsurancePayor();

        #region Properties

        /// <summary>
        ///     Ordinal number of the insurance row.
        /// </summary>
        [DataMember]
        public string InsNum
        {
            get { return _insNum; }
            set
            {
                if (value != _insNum)
                {
                    _insNum = value;
                    NotifyPropertyChanged("InsNum");
                }
            }
        }

        /// <summary>
        ///     Insurance ID for this patient
        /// </summary>
        [DataMember]
        public string PatientInsuranceId
        {
            get { return _patientInsuranceId; }
            set
            {
                if (value != _patientInsuranceId)
                {
                    _patientInsuranceId = value;
                    NotifyPropertyChanged("PatientInsuranceId");
                }
            }
        }

        /// <summary>
        ///     Insurance Group number
        /// </summary>
        [DataMember]
        public string Group
        {
            get { return _group; }
            set
            {
                if (value != _group)
                {
                    _group = value;
                    NotifyPropertyChanged("Group");
                }
            }
        }

        /// <summary>
        ///     Insurance Plan number
        /// </summary>
        [DataMember]
        public string Plan
        {
            get { return _plan; }
            set
            {
                if (value != _plan)
                {
                    _plan = value;
                    NotifyPropertyChanged("Plan");
                }
            }
        }

        /// <summary>
        ///     Flag used to ignore Insurance ID format validation
        /// </summary>
        [DataMember]
        public bool AllowInvalidInsuranceId
        {
            get { return _allowInvalidInsuranceId; }
            set
            {
                if (value != _allowInvalidInsuranceId)
                {
                    _allowInvalidInsuranceId = value;
                    // PatientInsuranceId is announced too, because its format rule reads this
                    // flag.
                    NotifyPropertyChanged("AllowInvalidInsuranceId", "PatientInsuranceId");
                }
            }
        }

        /// <summary>
        ///     Subscriber for this Patient Insurance.
        /// </summary>
        [DataMember]
        public InsuranceSubscriber Subscriber
        {
            get { return _subscriber; }
            set
            {
                if (value != _subscriber)
                {
                    _subscriber = value;
                    NotifyPropertyChanged("Subscriber");
                }
            }
        }

        /// <summary>
        ///     Payor for this Patient Insurance.
        /// </summary>
        [DataMember]
        public InsurancePayor Payor
        {
            get { return _payor; }
            set
            {
                if (value != _payor)
                {
                    _payor = value;
                    NotifyPropertyChanged("Payor");
                }
            }
        }

        #endregion

        /// <summary>
        /// Payor and subscriber validity is folded in through DynamicDescriptionRule delegates.
        /// Each returns a pair of (valid, message), where the message is a heading, a line break
        /// and the nested object's Error text.
        /// </summary>
        protected override List<Rule> CreateRules()
        {
            return new List<Rule>
            {
                new SimpleRule("Subscriber", "Subscriber information is missing.", delegate { return Subscriber != null; }),
                new SimpleRule("Payor", "Payor information is missing.", delegate { return Payor != null; }),
                new DynamicDescriptionRule("Payor", "Payor information is invalid.", delegate
                {
                    var result = new KeyValuePair<bool, string>(true, string.Empty);

                    // A null payor is left to the Payor-missing rule; this rule reports only on a
                    // payor that exists and is invalid.
                    if (Payor != null && !Payor.IsValid)
                    {
                        string errorMessage = string.Format("Payor information is invalid:{0}{1}", Environment.NewLine, Payor.Error);
                        result = new KeyValuePair<bool, string>(false, errorMessage);
                    }

                    return result;
                }),
               new SimpleRule("PatientInsuranceId", "The insurance ID is invalid.", delegate { return Payor == null || AllowInvalidInsuranceId || ValidatePatientInsuranceIdFormat(); }),
                new SimpleRule("PatientInsuranceId", "The insurance ID required.", delegate { return Payor == null || !Payor.InsuranceIdRequired || !string.IsNullOrEmpty(PatientInsuranceId); }),
                new DynamicDescriptionRule("Subscriber", "Subscriber information is invalid.", delegate
                {
                    var result = new KeyValuePair<bool, string>(true, string.Empty);

                    if (Subscriber != null && !Subscriber.IsValid)
                    {
                        string errorMessage = string.Format("Subscriber information is invalid:{0}{1}", Environment.NewLine, Subscriber.Error);
                        result = new KeyValuePair<bool, string>(false, errorMessage);
                    }

                    return result;
                }),
                new SimpleRule("Subscriber", "Subscriber relation must be Self for Medicare insurance.", delegate
                {
                    // Only a Medicare payor constrains the relation. With either object missing,
                    // this rule passes and the missing-object rules report instead.
                    if (Payor != null && Subscriber != null && Payor.IsMedicare && Subscriber.PatientRelationToSubscriber != PatientRelation.Self)
                    {
                        return false;
                    }
                    return true;
                })
            };
        }

        /// <summary>
        /// Called only from the insurance-ID rule, which has already passed for a null Payor, so
        /// Payor is non-null here. A payor with a null or empty format list accepts any ID, even an
        /// empty one. Otherwise the ID must fully complete at least one format.
        /// </summary>
        private bool ValidatePatientInsuranceIdFormat()
        {
            bool isValid = false;
            if (Payor.InsuranceIdFormats == null || Payor.InsuranceIdFormats.Count == 0)
            {
                isValid = true;
            }
            else
            {
                foreach (string format in Payor.InsuranceIdFormats)
                {
                    // Stored formats use '#' for a digit and '&' for a letter; these become
                    // MaskedTextProvider's required-digit '0' and required-letter 'L', and true
                    // restricts input to ASCII. For example, "&##" becomes "L00". Then "A12" is
                    // accepted and completes the mask, "A1" is accepted but leaves it incomplete,
                    // and "112" is rejected at its first character.
                    try
                    {
                        // EgamPf format uses # and the API uses & (because MS forbids using # in a format)
                        var maskedTextProvider =
                            new MaskedTextProvider(format.Replace('#', '0').Replace('&', 'L'), true);
                        // Set fails when a character does not fit its position or the text is too
                        // long. isValid then keeps its previous value, which is false because the
                        // loop stops at the first success.
                        if (maskedTextProvider.Set(PatientInsuranceId))
                        {
                            isValid = maskedTextProvider.MaskCompleted;
                        }

                        // The first format the ID completes ends the search; later formats are not
                        // tried.
                        if (isValid)
                        {
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception from one format is logged and the loop moves on to the next
                        // format, leaving isValid unchanged.
                        _logger.Error(ex, "Caught exception checking Insurance ID Format:");
                    }
                }
            }

            return isValid;
        }

        private PatientInsurance _undoPatientInsurance;

        /// <summary>
        /// Start an edit operation on this domain object.
        /// </summary>
        public override void BeginEdit()
        {
            // As in Patient, only the first BeginEdit takes a snapshot. It holds InsNum, Group,
            // PatientInsuranceId and Plan. AllowInvalidInsuranceId and the payor and subscriber
            // references are not saved; payor and subscriber run their own edit cycles instead.
            if(_undoPatientInsurance == null)
            {
                _undoPatientInsurance = new PatientInsurance
                {
                    InsNum = InsNum,
                    Group = Group,
                    PatientInsuranceId = PatientInsuranceId,
                    Plan = Plan
                };
                
            }
            if (Payor != null)
            {
                Payor.BeginEdit();
            }
            if (Subscriber != null)
            {
                Subscriber.BeginEdit();
            }
        }

        /// <summary>
        /// Cancel an edit operation on this domain object.
        /// </summary>
        public override void CancelEdit()
        {

            if (_undoPatientInsurance != null)
            {
                InsNum = _undoPatientInsurance.InsNum;
                Group = _undoPatientInsurance.Group;
                PatientInsuranceId = _undoPatientInsurance.PatientInsuranceId;
                Plan = _undoPatientInsurance.Plan;
            }
            // The snapshot is cleared whether or not one existed, and payor and subscriber are
            // cancelled even when no snapshot was taken.
            _undoPatientInsurance = null;
            if (Payor != null)
            {
                Payor.CancelEdit();
            }
            if (Subscriber != null)
            {
                Subscriber.CancelEdit();
            }
        }

        /// <summary>
        /// End an edit operation on this domain object.
        /// </summary>
        public override void EndEdit()
        {
            // Commits by discarding the snapshot; unlike Patient.EndEdit, no timestamp is touched.
            _undoPatientInsurance = null;
            if (Payor != null)
            {
                Payor.EndEdit();
            }
            if (Subscriber != null)
            {
                Subscriber.EndEdit();
            }
        }
    }
}
