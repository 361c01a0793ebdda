/*
 * Models a person who guarantees a patient's bill. It holds the patient's relationship to that
 * person alongside the inherited name, address, phone and SSN fields. The rules built in
 * CreateRules require name, address, city, state and zip only when the relationship is not Self;
 * text fields must pass an ASCII check, and the SSN must match a dashed pattern. BeginEdit,
 * CancelEdit and EndEdit form an undo cycle that shares one snapshot field: BeginEdit copies the
 * current values, CancelEdit writes them back, and either CancelEdit or EndEdit drops the
 * snapshot.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MiteTec.Model.Enumerations;

namespace MiteTec.Model
{
    [DataContract(Namespace = "http://schemas.example/pathconnect/2008/08")]
    public class Guarantor : Person
    {
        /// <summary>
        /// Indicates the patient's relation, if any, to this guarantor.
        /// </summary>
        [DataMember]
        public PatientRelation PatientRelationToGuarantor
        {
            get { return _patientRelationToGuarantor; }
            set
            {
                // Skipping equal values keeps listeners from hearing a change when CancelEdit or a
                // binding writes back the same relationship.
                if (value != _patientRelationToGuarantor)
                {
                    _patientRelationToGuarantor = value;
                    NotifyPropertyChanged(nameof(PatientRelationToGuarantor));
                }
            }
        }

        /// <summary>
        /// Override function to return the Patient's Guarantor Relation.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns the relation rather than the person's name, so a list of guarantors displays
            // as relationship names.
            return this.PatientRelationToGuarantor.ToString();
        }

        /// <summary>
        /// This method validates the properties of the Guarantor class
        /// relative to the other fields of this class.
        /// Any broken business rules will be found in the BrokenRulesCollection.
        /// </summary>
        protected override List<Rule> CreateRules()
        {
            // Each presence rule passes outright when the relation is Self. The state abbreviation
            // check is waived only when both ZipCode and State are empty, so entering a zip alone
            // still sends the empty State to the abbreviation check. The SSN must be empty, or
            // three, two and four uppercase letters or digits joined by dashes: "123-45-6789"
            // passes, while "123456789" or any lowercase letter fails.
            return new List<Rule> {
                new SimpleRule(nameof(LastName), "Last Name cannot be empty when Guarantor is not SELF.",
                    () => { return PatientRelationToGuarantor == PatientRelation.Self || !string.IsNullOrEmpty(LastName); }),
                new SimpleRule(nameof(LastName), "Last Name must be International English text only.",
                    () => { return IsAscii(LastName); }),
                new SimpleRule(nameof(FirstName), "First Name cannot be empty when Guarantor is not SELF.",
                    () => { return PatientRelationToGuarantor == PatientRelation.Self || !string.IsNullOrEmpty(FirstName); }),
                new SimpleRule(nameof(FirstName), "First Name must be International English text only.",
                    () => { return IsAscii(FirstName); }),
                new SimpleRule(nameof(Address1), "Address 1 cannot be empty when Guarantor is not SELF.",
                    () => { return PatientRelationToGuarantor == PatientRelation.Self || !string.IsNullOrEmpty(Address1); }),
                new SimpleRule(nameof(Address1), "Address 1 must be International English text only.",
                    () => { return IsAscii(Address1); }), 
                new SimpleRule(nameof(Address2), "Address 2 must be International English text only.",
                    () => { return IsAscii(Address2); }),
                new SimpleRule(nameof(City), "City cannot be empty when Guarantor is not SELF.",
                    () => { return PatientRelationToGuarantor == PatientRelation.Self || !string.IsNullOrEmpty(City); }),
                new SimpleRule(nameof(City), "City must be International English text only.",
                    () => { return IsAscii(City); }),
                new SimpleRule(nameof(State), "State cannot be empty when Guarantor is not SELF.",
                    () => { return PatientRelationToGuarantor == PatientRelation.Self || !string.IsNullOrEmpty(State); }),
                new SimpleRule(nameof(State), "State must be International English text only.",
                    () => { return IsAscii(State); }),
                new SimpleRule(nameof(State), "The state abbreviation entered is invalid.",
                    () => { return (string.IsNullOrEmpty(ZipCode) && string.IsNullOrEmpty(State)) || StateValidation.IsStateAbbreviationValid(State); }),
                new SimpleRule(nameof(ZipCode), "Zip Code cannot be empty when Guarantor is not SELF.",
                    () => { return PatientRelationToGuarantor == PatientRelation.Self || !string.IsNullOrEmpty(ZipCode); }),
                new SimpleRule(nameof(Ssn), "Social Security Number is not in the correct format.",
                    () => { return string.IsNullOrEmpty(this.Ssn) || System.Text.RegularExpressions.Regex.IsMatch(this.Ssn, @"^[A-Z0-9]{3}-[A-Z0-9]{2}-[A-Z0-9]{4}$"); }),
            };
        }


        private PatientRelation _patientRelationToGuarantor;
        /// <summary>
        /// Non-null only between BeginEdit and the matching CancelEdit or EndEdit.
        /// </summary>
        private Guarantor _undoGuarantor;

        /// <summary>
        /// Save edits.  Unfortunately there's no easy way to implement a deep copy without
        /// resorting to serialization or reflection.  We can hard-code the list of elements to copy,
        /// but that would break whenever we modified the object's contract.
        /// </summary>
        public override void BeginEdit()
        {
            // A nested BeginEdit keeps the first snapshot, so CancelEdit returns to the state
            // before the outermost edit began.
            if (_undoGuarantor == null)
            {
                // The snapshot holds only the fields listed here; any field left out would not be
                // restored by CancelEdit.
                _undoGuarantor = new Guarantor
                {
                    Ssn = this.Ssn,
                    LastName = this.LastName,
                    FirstName = this.FirstName,
                    Address1 = this.Address1,
                    Address2 = this.Address2,
                    City = this.City,
                    State = this.State,
                    ZipCode = this.ZipCode,
                    Phone1 = this.Phone1,
                    PatientRelationToGuarantor = this.PatientRelationToGuarantor,
                };
            }
        }

        public override void CancelEdit()
        {
            if (_undoGuarantor != null)
            {
                // Writing back through the setters lets setter logic run, such as the change
                // notification in PatientRelationToGuarantor.
                Ssn = _undoGuarantor.Ssn;
                LastName = _undoGuarantor.LastName;
                FirstName = _undoGuarantor.FirstName;
                Address1 = _undoGuarantor.Address1;
                Address2 = _undoGuarantor.Address2;
                City = _undoGuarantor.City;
                State = _undoGuarantor.State;
                ZipCode = _undoGuarantor.ZipCode;
                Phone1 = _undoGuarantor.Phone1;
                PatientRelationToGuarantor = _undoGuarantor.PatientRelationToGuarantor;
                // Clearing the snapshot makes a repeated CancelEdit do nothing and lets the next
                // BeginEdit take a fresh one.
                _undoGuarantor = null;
            }
        }

        public override void EndEdit()
        {
            // Keeps the edited values and drops the snapshot, so a later CancelEdit cannot roll
            // them back.
            _undoGuarantor = null;
        }


    }
}
