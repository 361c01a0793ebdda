using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace MiteTec.Model
{
	/// <summary>
	/// Encapsulates all insurance payor information.
	/// </summary>
	[DataContract(Namespace = "http://schemas.example/pathconnect/2008/08")]
	public class InsurancePayor : DomainObject
	{
		/// <summary>
		/// Payor Name.
		/// </summary>
		[DataMember]
		public string Name
		{
			get { return _name; }
			set
			{
				if (value != _name)
				{
					_name = value;
					NotifyPropertyChanged(nameof(Name));
				}
			}
		}


		/// <summary>
		/// Address.
		/// </summary>
		[DataMember]
		public string Address1
		{
			get { return _address1; }
			set
			{
				if (value != _address1)
				{
					_address1 = value;
					NotifyPropertyChanged(nameof(Address1));
				}
			}
		}


		/// <summary>
		/// Address Line 2.
		/// </summary>
		[DataMember]
		public string Address2
		{
			get { return _address2; }
			set
			{
				if (value != _address2)
				{
					_address2 = value;
					NotifyPropertyChanged(nameof(Address2));
				}
			}
		}

		/// <summary>
		/// City.
		/// </summary>
		[DataMember]
		public string City
		{
			get { return _city; }
			set
			{
				if (value != _city)
				{
					_city = value;
					NotifyPropertyChanged(nameof(City));
				}
			}
		}

		/// <summary>
		/// State.
		/// </summary>
		[DataMember]
		public string State
		{
			get { return _state; }
			set
			{
				if (value != _state)
				{
					_state = value;
					NotifyPropertyChanged(nameof(State));
				}
			}
		}

		/// <summary>
		/// Zip Code.
		/// </summary>
		[DataMember]
		public string ZipCode
		{
			get { return _zipCode; }
			set
			{
				if (value != _zipCode)
				{
					_zipCode = value;
					NotifyPropertyChanged(nameof(ZipCode));
				}
			}
		}


		/// <summary>
		/// Phone number.
		/// </summary>
		[DataMember]
		public string Phone
		{
			get { return _phone; }
			set
			{
				if (value != _phone)
				{
					_phone = value;
					NotifyPropertyChanged(nameof(Phone));
				}
			}
		}

		/// <summary>
		/// PathSys code for this insurance payor; critical for this payor to appear on claims.
		/// </summary>
		[DataMember]
		public string PathSysCode
		{
			get { return _pathSysCode; }
			set
			{
				if (value != _pathSysCode)
				{
					_pathSysCode = value;
					// InsuranceIdRequired and IsAdHoc are computed from PathSysCode, so bound
					// views are told that they changed as well.
					NotifyPropertyChanged(nameof(PathSysCode), nameof(InsuranceIdRequired), nameof(IsAdHoc));
				}
			}
		}

		/// <summary>
		/// Client code as input to create the PathSysCode for this insurance payor.
		/// </summary>
		[DataMember]
		public string ClientCode
		{
			get { return _clientCode; }
			set
			{
				if (value != _clientCode)
				{
					_clientCode = value;
					NotifyPropertyChanged(nameof(ClientCode));
				}
			}
		}

		/// <summary>
		/// Category for this insurance payor (e.g., BC, MC, VA, etc.)
		/// </summary>
		[DataMember]
		public string Category
		{
			get { return _category; }
			set
			{
				if (value != _category)
				{
					_category = value;
					// IsMedicare is computed from Category, so its change is announced too.
					NotifyPropertyChanged(nameof(Category), nameof(IsMedicare));
				}
			}
		}

		/// <summary>
		/// Old coding system (i.e., ICD-9).
		/// </summary>
		[DataMember]
		public string CodingSystemOld
		{
			get { return _codingSystemOld; }
			set
			{
				if (value != _codingSystemOld)
				{
					_codingSystemOld = value;
					NotifyPropertyChanged(nameof(CodingSystemOld));
				}
			}
		}

		/// <summary>
		/// New coding system (i.e., ICD-10).
		/// </summary>
		[DataMember]
		public string CodingSystemNew
		{
			get { return _codingSystemNew; }
			set
			{
				if (value != _codingSystemNew)
				{
					_codingSystemNew = value;
					NotifyPropertyChanged(nameof(CodingSystemNew));
				}
			}
		}

		/// <summary>
		/// New coding system (i.e., ICD-10) effective date.
		/// </summary>
		[DataMember]
		public DateTime? CodingSystemNewEffective
		{
			get { return _codingSystemNewEffective; }
			set
			{
				if (value != _codingSystemNewEffective)
				{
					_codingSystemNewEffective = value;
					NotifyPropertyChanged(nameof(CodingSystemNewEffective));
				}
			}
		}

		/// <summary>
		/// Payer Supports eligibility checking
		/// </summary>
		[DataMember]
		public bool SupportsEligibilityChecking
		{
			get { return _supportsEligibilityChecking; }
			set
			{
				if (value != _supportsEligibilityChecking)
				{
					_supportsEligibilityChecking = value;
					NotifyPropertyChanged(nameof(SupportsEligibilityChecking));
				}
			}
		}

        /// <summary>
        /// List of valid insurance ID formats.
        /// </summary>
        [DataMember]
		public List<String> InsuranceIdFormats
		{
			get { return _insuranceIdFormats; }
			set
			{
				// This compares references only, so changing items inside the same list raises no
				// notification.
				if (value != _insuranceIdFormats)
				{
					_insuranceIdFormats = value;
					NotifyPropertyChanged(nameof(InsuranceIdFormats));
				}
			}
		}

        /// <summary>
        /// Indicates whether the payor requires an insurance ID at the time of service registration.
        /// Note that this is a rule that conveys to the view layer that the insurance ID should be
        /// consider required, usually indicated with an asterisk next to the payor's selection control.
        /// </summary>
        public bool InsuranceIdRequired { get { return PathSysCode != "NISP"; } }

		/// <summary>
		/// Indicates whether this payor is the no-insurance / self-pay payor.
		/// </summary>
		public bool IsNoInsuranceSelfPay { get { return PathSysCode == "NISP"; } }

		/// <summary>
		/// Indicates whether this insurance payor is Medicare.
		/// </summary>
		public bool IsMedicare
		{
			get
			{
				// The getter reads the field directly; only the exact value "MC" counts as
				// Medicare.
				return _category == "MC" ? true : false;
			}
			set
			{
				if (value)
				{
					Category = "MC";
				}
				else
				{
					// If this insurance was specified as "Medicare", set it back to empty.
					// Else, if it category was left empty, leave it empty.  
					// Otherwise, leave it alone.
					if (string.IsNullOrEmpty(Category) || Category == "MC")
					{
						// Clearing Medicare empties Category only if it was "MC" or already empty;
						// any other category stays. A null Category becomes "".
						Category = "";
					}
				}
			}
		}

		/// <summary>
		/// Indicates whether this is an "ad-hoc" insurance payor, meaning that the practice 
		/// needs to supply all necessary information from scratch for this insurance entry.
		/// </summary>
		public bool IsAdHoc
		{
			get
			{
				// Ad-hoc means no carrier code, or "NONE", together with a typed name. With both
				// code and name empty the payor is not ad-hoc, and the first rule reports it
				// instead.
				return ((string.IsNullOrEmpty(PathSysCode) || PathSysCode == "NONE") && !string.IsNullOrEmpty(Name));
			}
		}

		/// <summary>
		/// The option for Checks or Cash Only.
		/// </summary>
		public bool IsCheckIns
	    {
            get
            {
                bool retVal = false;
                // Guards ToUpper against null; this is the only code check here that ignores case.
                if (PathSysCode != null)
                {
                    retVal = (PathSysCode.ToUpper() == "CINS");
                }
                return retVal;
            }
	    }
        
		public override string ToString()
		{
			// May return an empty string, since Name defaults to "".
			return Name;
		}

		/// <summary>
		/// This method validates the properties of the InsurancePayor class
		/// relative to the other fields of this class.
		/// Any broken business rules will be found in the BrokenRulesCollection.
		/// </summary>
		protected override List<Rule> CreateRules()
		{
			// The first rule needs a carrier code or an ad-hoc name. The second flags "NONE" even
			// when a name makes the payor ad-hoc, so the user has to confirm the selection.
			// Address rules apply only to ad-hoc payors, and the state abbreviation must be valid
			// for them even when empty.
			return new List<Rule>
			{
                new SimpleRule(nameof(PathSysCode), "Must select a valid insurance carrier or enter an ad-hoc carrier.",
					   () => { return (!string.IsNullOrEmpty(PathSysCode)) || !string.IsNullOrEmpty(Name); }),
				new SimpleRule(nameof(PathSysCode), "Please verify the insurance carrier that is selected.",
					   () => { return string.IsNullOrEmpty(PathSysCode) || PathSysCode != "NONE"; }),
				new SimpleRule(nameof(Name), "Name must be International English text only.",
					   () => { return IsAscii(Name); }),
				new SimpleRule(nameof(Address1), "Address 1 cannot be empty for ad-hoc insurance entry.",
					   () => { return (!IsAdHoc || !string.IsNullOrEmpty(Address1)); }),
				new SimpleRule(nameof(Address1), "Address 1 must be International English text only.",
					   () => { return IsAscii(Address1); }),
				new SimpleRule(nameof(Address2), "Address 2 must be International English text only.",
					   () => { return IsAscii(Address2); }),
				new SimpleRule(nameof(City), "City cannot be empty for ad-hoc insurance entry.",
					   () => { return (!IsAdHoc || !string.IsNullOrEmpty(City)); }),
				new SimpleRule(nameof(City), "City must be International English text only.",
					   () => { return IsAscii(City); }),
				new SimpleRule(nameof(State), "State cannot be empty for ad-hoc insurance entry.",
					   () => { return (!IsAdHoc || !string.IsNullOrEmpty(State)); }),
				new SimpleRule(nameof(State), "State must be International English text only.",
					   () => { return IsAscii(State); }),
				new SimpleRule(nameof(State), "The state abbreviation entered is invalid.",
					   () => { return (!IsAdHoc || StateValidation.IsStateAbbreviationValid(State)); }),
				new SimpleRule(nameof(ZipCode), "Zip Code cannot be empty for ad-hoc insurance entry.",
					   () => { return (!IsAdHoc || !string.IsNullOrEmpty(ZipCode)); })
			};
		}


        /// <summary>
        /// The string fields start as "" instead of null, so a new payor begins empty and not
        /// ad-hoc.
        /// </summary>
        private string _name = "";
		private string _address1 = "";
		private string _address2 = "";
		private string _city = "";
		private string _state = "";
		private string _zipCode = "";
		private string _phone = "";
		private string _pathSysCode = "";
		private string _clientCode = "";
		private string _category = "";
		private string _codingSystemOld = "";
		private string _codingSystemNew = "";
		private DateTime? _codingSystemNewEffective = null;
		private bool _supportsEligibilityChecking = false;
		private List<String> _insuranceIdFormats = new List<String>();

		/// <summary>
		/// Save edits.  Unfortunately there's no easy way to implement a deep copy without
		/// resorting to serialization or reflection.  We can hard-code the list of elements to copy,
		/// but that would break whenever we modified the object's contract.
		/// </summary>
		private InsurancePayor _undoInsurancePayor;

		public override void BeginEdit()
		{
			if (_undoInsurancePayor == null)
			{
				// SupportsEligibilityChecking is not snapshotted, so CancelEdit does not restore
				// it.
				_undoInsurancePayor = new InsurancePayor
				{
					PathSysCode = this.PathSysCode,
					ClientCode = this.ClientCode,
					Name = this.Name,
					Address1 = this.Address1,
					Address2 = this.Address2,
					City = this.City,
					State = this.State,
					ZipCode = this.ZipCode,
					Phone = this.Phone,
					Category = this.Category,
					InsuranceIdFormats = this.InsuranceIdFormats,
					CodingSystemOld = this.CodingSystemOld,
					CodingSystemNew = this.CodingSystemNew,
					CodingSystemNewEffective = this.CodingSystemNewEffective,
				};
			}
		}

		public override void CancelEdit()
		{
			if (_undoInsurancePayor != null)
			{
				PathSysCode = _undoInsurancePayor.PathSysCode;
				ClientCode = _undoInsurancePayor.ClientCode;
				Name = _undoInsurancePayor.Name;
				Address1 = _undoInsurancePayor.Address1;
				Address2 = _undoInsurancePayor.Address2;
				City = _undoInsurancePayor.City;
				State = _undoInsurancePayor.State;
				ZipCode = _undoInsurancePayor.ZipCode;
				Phone = _undoInsurancePayor.Phone;
				Category = _undoInsurancePayor.Category;
				InsuranceIdFormats = _undoInsurancePayor.InsuranceIdFormats;
				CodingSystemOld = _undoInsurancePayor.CodingSystemOld;
				CodingSystemNew = _undoInsurancePayor.CodingSystemNew;
				CodingSystemNewEffective = _undoInsurancePayor.CodingSystemNewEffective;
				_undoInsurancePayor = null;
			}
		}

		public override void EndEdit()
		{
			_undoInsurancePayor = null;
		}
	}
}
