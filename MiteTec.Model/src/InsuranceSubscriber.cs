using System;
using System.Collections.Generic;
using MiteTec.Model.Enumerations;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

namespace MiteTec.Model
{
	/// <summary>
	/// The subscriber relation is nullable; a null relation breaks its own rule and also makes
	/// first and last names required.
	/// </summary>
	[DataContract(Namespace = "http://schemas.example/pathconnect/2008/08")]
	public class InsuranceSubscriber : Person
	{
		
		#region Public Properties

		/// <summary>
		/// Subscriber Date of Birth (up to day, month and year).  
		/// Only applicable when the payor requires the subscriber:
		/// </summary>
		[DataMember]
		public DateTime? Dob
		{
			get { return _dob; }
			set
			{
				if (value != _dob)
				{
					_dob = value;
					NotifyPropertyChanged(nameof(Dob));
				}
			}
		}

		/// <summary>
		/// Indicates the patient's relation, if any, to the primary subscriber of the
		/// primary insurance payor for a service.
		/// </summary>
		[DataMember]
		public PatientRelation? PatientRelationToSubscriber
		{
			get { return _patientRelationToSubscriber; }
			set
			{
				if (value != _patientRelationToSubscriber)
				{
					_patientRelationToSubscriber = value;
					NotifyPropertyChanged(nameof(PatientRelationToSubscriber));
				}
			}
		}

		#endregion


		#region Overridden Methods

		/// <summary>
		/// Override function to return the Patient's Subscriber Relation.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// A null relation gives an empty string here, since a null nullable returns "" from
			// ToString.
			return PatientRelationToSubscriber.ToString();
		}

		#endregion


		#region CSLA Methods

		/// <summary>
		/// This method validates the properties of the InsuranceSubscriber class
		/// relative to the other fields of this class.
		/// Any broken business rules will be found in the BrokenRulesCollection.
		/// </summary>
		protected override List<Rule> CreateRules()
		{
			// Establish the rules here.  Some of these rules are established by the 
			// custom order validations, but these reside outside this object's classes.
			// Only put the rules here that are common across the legacy and new
			// ordering/registration systems.
			return new List<Rule>
			{
				new SimpleRule(nameof(LastName), "Last Name cannot be empty when Subscriber is not SELF.",
					   () => { return (PatientRelationToSubscriber == PatientRelation.Self) || !string.IsNullOrEmpty(LastName); }),
				new SimpleRule(nameof(LastName), "Last Name must be International English text only.",
					   () => { return IsAscii(LastName); }),
				new SimpleRule(nameof(FirstName), "First Name cannot be empty when Subscriber is not SELF.",
					   () => { return (PatientRelationToSubscriber == PatientRelation.Self) || !string.IsNullOrEmpty(FirstName); }),
				new SimpleRule(nameof(FirstName), "First Name must be International English text only.",
					   () => { return IsAscii(FirstName); }),
                new SimpleRule(nameof(Address1), "Address 1 must be International English text only.",
					   () => { return IsAscii(Address1); }),
				new SimpleRule(nameof(Address2), "Address 2 must be International English text only.",
					   () => { return IsAscii(Address2); }),
				new SimpleRule(nameof(City), "City must be International English text only.",
					   () => { return IsAscii(City); }),
                new SimpleRule(nameof(State), "State must be International English text only.",
					   () => { return IsAscii(State); }),
				new SimpleRule(nameof(State), "The state abbreviation entered is invalid.",
					   () => { return ( (string.IsNullOrEmpty(ZipCode) && string.IsNullOrEmpty(State)) )|| StateValidation.IsStateAbbreviationValid(State); }),
                new SimpleRule(nameof(Ssn), "Social Security Number is not in the correct format.",
					   () => { return string.IsNullOrEmpty(Ssn) || Regex.IsMatch(Ssn, @"^[A-Z0-9]{3}-[A-Z0-9]{2}-[A-Z0-9]{4}$"); }),
                new SimpleRule(nameof(Dob), "Subscriber Date of Birth cannot be a future date.",
					   () => { return (!Dob.HasValue || Dob.Value.Date <= DateTime.Today); }),
                new SimpleRule(nameof(Dob), "Subscriber Date of Birth is invalid.",
					   () => { return (!Dob.HasValue || Dob.Value.Date >= DateTime.Today.AddYears(-115)) ; }),     
                new SimpleRule(nameof(PatientRelationToSubscriber), "Patient Relationship to Subscriber is invalid.",
					   () => { return PatientRelationToSubscriber.HasValue; }) 
			};
		}


		/// <summary>
		/// A null Dob skips both date rules; only a supplied date is checked.
		/// </summary>
		private DateTime? _dob;
		private PatientRelation? _patientRelationToSubscriber;

		/// <summary>
		/// Save edits.  Unfortunately there's no easy way to implement a deep copy without
		/// resorting to serialization or reflection.  We can hard-code the list of elements to copy,
		/// but that would break whenever we modified the object's contract.
		/// </summary>
		private InsuranceSubscriber _undoInsuranceSubscriber;
		public override void BeginEdit()
		{
			// Only the first BeginEdit takes a snapshot; nested calls keep the earliest state. The
			// fields are listed by hand, so new ones must be added here and in CancelEdit.
			if (_undoInsuranceSubscriber == null)
			{
				_undoInsuranceSubscriber = new InsuranceSubscriber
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
					PatientRelationToSubscriber = this.PatientRelationToSubscriber,
					Dob = this.Dob,
				};
			}
		}

		public override void CancelEdit()
		{
			// Does nothing unless a snapshot exists. Restoring goes through the setters, so each
			// reverted field raises its notification.
			if (_undoInsuranceSubscriber != null)
			{
				Ssn = _undoInsuranceSubscriber.Ssn;
				LastName = _undoInsuranceSubscriber.LastName;
				FirstName = _undoInsuranceSubscriber.FirstName;
				Address1 = _undoInsuranceSubscriber.Address1;
				Address2 = _undoInsuranceSubscriber.Address2;
				City = _undoInsuranceSubscriber.City;
				State = _undoInsuranceSubscriber.State;
				ZipCode = _undoInsuranceSubscriber.ZipCode;
				Phone1 = _undoInsuranceSubscriber.Phone1;
				PatientRelationToSubscriber = _undoInsuranceSubscriber.PatientRelationToSubscriber;
				Dob = _undoInsuranceSubscriber.Dob;
				_undoInsuranceSubscriber = null;
			}
		}

		/// <summary>
		/// Commits by dropping the snapshot; the current values stay as they are.
		/// </summary>
		public override void EndEdit()
		{
			_undoInsuranceSubscriber = null;
		}

		#endregion
	}
}
