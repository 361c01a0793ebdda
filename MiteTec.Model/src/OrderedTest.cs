/*
 * Models one test placed on a requisition, holding its billing, collection, ICD code, transport,
 * specimen and Ask At Order Entry data, and checks them through a set of validation rules. Each
 * setter stores a value only when it differs from the current one and then raises change
 * notifications through the inherited NotifyPropertyChanged. Some setters also name computed
 * properties that depend on the value, such as CptCode. The constructor requires the owning
 * Requisition, which CptCode, IcdDefaultsForDisplay and many rules read for coding system,
 * self-pay, Medicare, version and client time offset. RequiresSpecimen, GetDefaultTransportZone
 * and the specimen rule all find specimen requirements through GetFirstSpecimenRequirement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MiteTec.Model.Enumerations;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace MiteTec.Model
{
	/// <summary>
    /// Class to represent a single test in an order.
	/// </summary>
    [DataContract(Namespace = "http://schemas.example/pathconnect/2008/08", IsReference = true)]
    public class OrderedTest : DomainObject
	{
		#region Backing Fields

		/// <summary>
		/// The wrapped test. TestCode, TestName, CptCode, the specimen lookups and several rules
		/// all read through it.
		/// </summary>
		private Test _test;
        private DateTime _collectedDateTime;
		private TestPriority _priority;
		private string _modifier;
		private BillingType _payMethod;
		private AccessionType _accessionType;
		private TransportZone _transportZone;
		/// <summary>
		/// Starts null. The ICD rules check for null before counting or indexing codes.
		/// </summary>
		private BindingList<IcdCode> _icdCodes;
		private string _accessionNumber;
		private string _status;
		private SiteCode _siteCode;
		private bool _isDuplicate;
        private bool _isDuplicateType;
		private bool _isAddOn;
        private bool _useHCPCS;
        private string _placerOrderId;
        private IcdDiagnosisType _diagnosisType;
        /// <summary>
        /// Both AOE lists start null, and the AOE rules treat a null list as having no failing
        /// prompts.
        /// </summary>
        private BindingList<OrderedTestAOEResult> _aoeResults;
        private BindingList<OrderedTestAOEPrompt> _aoePrompts;

        /// <summary>
        /// Set once by the constructor and serialized with the test as a private data member.
        /// CptCode, IcdDefaultsForDisplay and most rules read it.
        /// </summary>
        [DataMember]
        private Requisition _requisition;

		/// <summary>
		/// The only list created up front, as an empty list, so the specimen rule can call Any and
		/// All on it for a test built through the constructor.
		/// </summary>
		private BindingList<OrderedTestSpecimenAssignment> _assignedSpecimens = new BindingList<OrderedTestSpecimenAssignment>();

		#endregion

		#region Properties

		/// <summary>
		/// Wrapped Test for this OrderedTest
		/// </summary>
		[DataMember]
		public Test Test
		{
			get { return _test; }
			set
			{
				// Every setter in the class follows this compare, store, notify pattern, so
				// assigning an equal value raises no event.
				if (value != _test)
				{
					_test = value;
					// IcdDefaultsForDisplay is computed from Test.IcdDefaults, so bindings must
					// re-read it when the test changes.
					NotifyPropertyChanged(new[] { "Test", "IcdDefaultsForDisplay" });
				}
			}
		}

        /// <summary>
        /// Date/Time this OrderedTest was collected (client-local time)
        /// </summary>
        [DataMember]
        public DateTime CollectedDateTime
        {
            get
            {
                DateTime.SpecifyKind(_collectedDateTime, DateTimeKind.Local);
                // Returns the stored value, which the setter has already stamped with Local kind.
                return _collectedDateTime;
            }
            set
            {
                // DateTime equality compares ticks only, so a value with the same clock time but a
                // different Kind counts as unchanged.
                if (value != _collectedDateTime)
                {
                    // SpecifyKind relabels without converting: a 14:00 value marked Utc is stored
                    // as 14:00 Local. CptCode is also notified because the charge code is chosen
                    // by collection date.
                    _collectedDateTime = DateTime.SpecifyKind(value, DateTimeKind.Local);
                    NotifyPropertyChanged(new[] { "CollectedDateTime", "CptCode" });
                }
            }
        }

		/// <summary>
		/// Priority of this OrderedTest
		/// </summary>
		[DataMember]
		public TestPriority Priority
		{
            get { return _priority; }
            set
            {
                if (value != _priority)
                {
                    _priority = value;
                    NotifyPropertyChanged(new[] { "Priority" });
                }
            }
		}

		/// <summary>
		/// Modifier (if any) for this OrderedTest's CPT Code
		/// </summary>
		[DataMember]
		public string Modifier
		{
			get { return _modifier; }
            set
            {
                if (value != _modifier)
                {
                    _modifier = value;
                    NotifyPropertyChanged(new [] { "Modifier" });
                }
            }
		}

        [DataMember]
        public BillingType PayMethod
		{
            get { return _payMethod; }
            set
            {
                if (value != _payMethod)
                {
                    _payMethod = value;
                    // The pay method is an input to the charge code lookup, so CptCode is notified
                    // too.
                    NotifyPropertyChanged(new[] { "PayMethod", "CptCode" });
                }
            }
		}

        /// <summary>
        /// Decides which ICD, transport zone and specimen rules apply. Several rules test it
        /// against fixed sets of values.
        /// </summary>
        [DataMember]
        public AccessionType AccessionType
		{
			get { return _accessionType; }
            set
            {
                if (value != _accessionType)
                {
                    _accessionType = value;
                    NotifyPropertyChanged(new[] { "AccessionType" });
                }
            }
		}

        /// <summary>
        /// The rules reject Unknown. GetDefaultTransportZone proposes a value derived from specimen
        /// requirements.
        /// </summary>
        [DataMember]
        public TransportZone TransportZone
		{
            get { return _transportZone; }
            set
            {
                if (value != _transportZone)
                {
                    _transportZone = value;
                    NotifyPropertyChanged(new[] { "TransportZone" });
                }
            }
		}

        /// <summary>
        /// List of ICD Codes associated with this order.
        /// </summary>
        [DataMember]
        public BindingList<IcdCode> IcdCodes
        {
            get { return _icdCodes; }
            set
            {
                // Compares list references only. Edits inside the current list raise no
                // notification from this setter.
                if (value != _icdCodes)
                {
                    _icdCodes = value;
                    NotifyPropertyChanged(new[] { "IcdCodes" });
                }
            }
        }

        /// <summary>
        /// Specimen accession number.  May hold different meaning depending
        /// on the accession type.
        /// </summary>
        [DataMember]
        public string AccessionNumber
        {
            get { return _accessionNumber; }
            set
            {
                if (value != _accessionNumber)
                {
                    _accessionNumber = value;
                    NotifyPropertyChanged(new[] { "AccessionNumber" });
                }
            }
        }

        /// <summary>
        /// A value of A exempts the order from the seven-day collected-date rule.
        /// </summary>
        [DataMember]
        public string Status
        {
            get { return _status; }
            set
            {
                if (value != _status)
                {
                    _status = value;
                    NotifyPropertyChanged(new[] { "Status" });
                }
            }
		}

        [DataMember]
        public SiteCode SiteCode
		{
            get { return _siteCode; }
            set
            {
                if (value != _siteCode)
                {
                    _siteCode = value;
                    NotifyPropertyChanged(new[] { "SiteCode" });
                }
            }
		}

        [DataMember]
        public bool IsDuplicate
		{
            get { return _isDuplicate; }
            set
            {
                if (value != _isDuplicate)
                {
                    _isDuplicate = value;
                    NotifyPropertyChanged(new[] { "IsDuplicate" });
                }
            }
		}

        [DataMember]
        public bool IsDuplicateType
        {
            get { return _isDuplicateType; }
            set
            {
                if (value != _isDuplicateType)
                {
                    _isDuplicateType = value;
                    NotifyPropertyChanged(new[] { "IsDuplicateType" });
                }
            }
        }

        /// <summary>
        /// Add-ons skip both the seven-day collected-date rule and the specimen assignment rule.
        /// </summary>
        [DataMember]
        public bool IsAddOn
		{
            get { return _isAddOn; }
            set
            {
                if (value != _isAddOn)
                {
                    _isAddOn = value;
                    NotifyPropertyChanged(new[] { "IsAddOn" });
                }
            }
		}

        /// <summary>
        /// Read by three rules: it must be non-null, it is limited to Medicare patients when
        /// MCNonCovered on 0TP and 0CP, and it triggers the Routine code check on Diagnostic 0TP.
        /// </summary>
        [DataMember]
        public IcdDiagnosisType DiagnosisType
        {
            get { return _diagnosisType; }
            set
            {
                if (value != _diagnosisType)
                {
                    _diagnosisType = value;
                    NotifyPropertyChanged(new[] { "DiagnosisType" });
                }
            }
        }

        [DataMember]
        public bool UseHCPCS
		{
            get { return _useHCPCS; }
            set
            {
                if (value != _useHCPCS)
                {
                    _useHCPCS = value;
                    // UseHCPCS also feeds the charge code lookup, hence the CptCode notification.
                    NotifyPropertyChanged(new[] { "UseHCPCS", "CptCode" });
                }
            }
		}

        [DataMember]
        public string PlacerOrderID
		{
            get { return _placerOrderId; }
            set
            {
                if (value != _placerOrderId)
                {
                    _placerOrderId = value;
                    NotifyPropertyChanged(new[] { "PlacerOrderID" });
                }
            }
		}

        [DataMember]
        public BindingList<OrderedTestAOEResult> AOEResults
        {
            get { return _aoeResults; }
            set
            {
                if (value != _aoeResults)
                {
                    _aoeResults = value;
                    NotifyPropertyChanged(new[] { "AOEResults" });
                }
            }
        }

        [DataMember]
        public BindingList<OrderedTestAOEPrompt> AOEPrompts
        {
            get { return _aoePrompts; }
            set
            {
                if (value != _aoePrompts)
                {
                    _aoePrompts = value;
                    NotifyPropertyChanged(new[] { "AOEPrompts" });
                }
            }
        }

		/// <summary>
		/// Replacing the list raises AssignedSpecimens, and the specimen rule reads whichever list
		/// is current when it runs.
		/// </summary>
		[DataMember]
		public BindingList<OrderedTestSpecimenAssignment> AssignedSpecimens
		{
			get { return _assignedSpecimens; }
			set
			{
				if (value != _assignedSpecimens)
				{
					_assignedSpecimens = value;
					NotifyPropertyChanged(new[] { "AssignedSpecimens" });
				}
			}
		}

		#endregion

		#region Shortcut Properties

        public string TestCode
		{
			get
			{
                // Falls back to an empty string when no test is set, so rules comparing against
                // literal test codes simply find no match.
                var testCode = "";

                if (Test != null)
                {
                    testCode = Test.TestCode;
                }

                return testCode;
			}
		}

        public string TestName
		{
			get
			{
                // Empty when no test is set. ToString returns this, so a test-less order displays
                // as empty text.
                var testName = "";

				if (Test != null)
				{
                    testName = Test.TestName;
				}

                return testName;
			}
		}

		public string CptCode
		{
            get
            {
                // Passes collection date, pay method, HCPCS flag and the requisition's self-pay
                // flag to the test's charge-code lookup. Unlike TestCode, there is no null check
                // here, so Test must be set before this is read.
                return Test.GetValidChargeCode(CollectedDateTime, PayMethod, UseHCPCS, _requisition.IsNoInsuranceSelfPay);
            }
		}

		/// <summary>
		/// Indicates whether the test requires a specimen to process.
		/// </summary>
		public bool RequiresSpecimen
		{
			// True when the test has any specimen requirement of its own or, if it has none, when
			// any of its components has one.
			get { return GetFirstSpecimenRequirement() != null; }
		}

		/// <summary>
		/// Gets the ICD9 defaults for this test that match the ICD9CM usability value of the client.
		/// This is a computed property only, for display use only.
		/// </summary>
		public List<TestIcdDefault> IcdDefaultsForDisplay
		{
			get
			{
				// Stays null rather than empty when there is no test or the test has no defaults
				// list.
				List<TestIcdDefault> icdDefaults = null;

				if (Test != null && Test.IcdDefaults != null)
				{
					// Keeps defaults with no coding system plus those matching the requisition's.
					// For example, with requisition system X, defaults tagged null, X and Y yield
					// the first two.
					icdDefaults = (from idef in Test.IcdDefaults
                                   where string.IsNullOrEmpty(idef.CodingSystem) ||
                                       idef.CodingSystem == _requisition.CodingSystem
						           select idef).ToList();
				}

				// Every read raises a DiagnosisType change notification, so anything bound to
				// DiagnosisType refreshes whenever this list is read.
				NotifyPropertyChanged(new[] { "DiagnosisType" });
				return icdDefaults;
			}
		}

		#endregion

		#region Constructors

		public OrderedTest(Requisition requisition)
		{
			if (requisition == null)
			{
                // The requisition is required up front because CptCode, the display list and most
                // rules dereference it without null checks.
                throw new ArgumentNullException("requisition", "OrderedTest cannot be created for a null requisition.");
			}

			_requisition = requisition;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Chooses a zone in three steps. First, the first priority-1 specimen requirement's zone
		/// replaces the current value. Next, Frozen is swapped for a non-frozen, non-unknown
		/// priority-1 zone if one exists. Last, Unknown becomes Ambient unless the accession type
		/// is one of the five listed.
		/// </summary>
		public TransportZone GetDefaultTransportZone()
		{
			var result = TransportZone;

			// Only the first priority-1 match counts: if it is Refrigerated and a later one is
			// Frozen, the result is Refrigerated.
			var primarySpecimen = GetFirstSpecimenRequirement(sr => sr.Priority == 1);

            if (primarySpecimen != null)
            {
                result = primarySpecimen.TransportZone;
            }

			// Example: priority-1 requirements Frozen then Refrigerated give Frozen above and
			// Refrigerated below. With Frozen alone the second search finds nothing and Frozen
			// stays. If there is no priority-1 requirement, a Frozen current value also stays.
			if (result == TransportZone.Frozen)
			{
				// Lookup for first non frozen primary if the only primary is frozen
				// NOTE: UNKNOWN is a DB default value very similar to Ambient.
                var nonFrozenPrimarySpecimen = GetFirstSpecimenRequirement(sr => sr.Priority == 1 && sr.TransportZone != TransportZone.Frozen && sr.TransportZone != TransportZone.Unknown);
				if (nonFrozenPrimarySpecimen != null)
				{
					result = nonFrozenPrimarySpecimen.TransportZone;
				}
			}

            // New logic so manually set order only set Ambient when it's NOT a Beaker test.
            if (result == TransportZone.Unknown &&
                AccessionType != AccessionType.ClinicalLab &&
                AccessionType != AccessionType.MicroBiology &&
                AccessionType != AccessionType.MDLARClinical &&
                AccessionType != AccessionType.MDLARDnaOnly &&
                AccessionType != AccessionType.MCCGClinical)
            {
                // For the five listed accession types an Unknown result is returned as is, and the
                // TransportZone rule rejects it if stored.
                result = TransportZone.Ambient;
            }
         
			return result;
		}

        private SpecimenRequirement GetFirstSpecimenRequirement()
        {
            // The predicate is always true, so this returns the first requirement found at all,
            // using the same test-then-component search order.
            return GetFirstSpecimenRequirement(sr => true);
        }

		/// <summary>
		/// Searches the test's own requirements when it has any. Only when that list is null or
		/// empty does it walk the components in order. A test with its own requirements but no
		/// match returns null even if a component would match, and a null Test also gives null.
		/// </summary>
		private SpecimenRequirement GetFirstSpecimenRequirement(Func<SpecimenRequirement, bool> predicate)
		{
            SpecimenRequirement result = null;
			
			if (Test != null && Test.SpecimenRequirements != null && Test.SpecimenRequirements.Count > 0)
			{
				result = Test.SpecimenRequirements.FirstOrDefault(predicate);
			} 
			else if (Test != null && Test.TestComponents != null)
			{
				// The result == null condition stops the walk at the first component that yields a
				// match. Components with null lists are skipped.
				for (int i = 0; result == null && i < Test.TestComponents.Count; i++)
				{
					if (Test.TestComponents[i].SpecimenRequirements != null)
						result = Test.TestComponents[i].SpecimenRequirements.FirstOrDefault(predicate);
				}
			}

			return result;
		}

		#endregion

		#region Rules

		/// <summary>
		/// Builds a fresh list on each call, and each rule's closure reads the object's state when
		/// the rule is evaluated, not when it is created. Several rules share a property name, so
		/// one property can carry more than one message.
		/// </summary>
		protected override List<Rule> CreateRules()
		{
            return new List<Rule>
                       {
                           new SimpleRule("Test", "A test must be specified for each order.",
                                          () => Test != null),
                           new SimpleRule("CollectedDateTime",
                                          "The collected date must be within the past seven days.",
                                          () =>
                                              {
                                                  // Add-ons and status A skip the age check.
                                                  // CollectedDateTime is stamped Local, so both sides
                                                  // go through the same UTC conversion and this means
                                                  // collected on or after midnight seven days before
                                                  // today. For example, with today the 10th, the 3rd
                                                  // at 00:00 passes and the 2nd at 23:59 fails.
                                                  return IsAddOn || Status == "A" || CollectedDateTime.ToUniversalTime() >= DateTime.Today.ToUniversalTime().AddDays(-7);
                                              }),
                            new SimpleRule("CollectedDateTime",
                                          "The collected date cannot be a future date.",
                                          () =>
                                      {
                                          bool isValid = false;

                                          // The server's current time together with its own UTC
                                          // offset.
                                          DateTimeOffset apiServerDateTimeOffset = DateTimeOffset.Now;

                                          // The last second of the server's today, used only when
                                          // client and server offsets match.
                                          DateTime maxAllowableDateTime = DateTime.Today.AddDays(1).AddSeconds(-1);

                                          // Otherwise the client offset's Hours and Minutes parts
                                          // are added, and both are negative for negative offsets.
                                          // Example: server at UTC-5, client at UTC-8, collected
                                          // 22:00 on the 10th. ToUniversalTime gives 03:00 on the
                                          // 11th, and adding -8 hours gives 19:00 on the 10th,
                                          // which passes when the client's current date is the
                                          // 10th.
                                          if (_requisition.ClientOffset.Offset == apiServerDateTimeOffset.Offset)
                                          {//CollectedDateTime is the client's local time and apiServerDateTim is in is the same timezone
                                              // Strict less-than, so a collection time of exactly
                                              // 23:59:59 today is rejected along with any later
                                              // time.
                                              isValid = CollectedDateTime < maxAllowableDateTime;
                                          }
                                          else
                                          {
                                              //convert CollectedDateTime to the client's local datetime
                                              DateTime clientInLocalDT = CollectedDateTime.ToUniversalTime().AddHours(_requisition.ClientOffset.Offset.Hours).AddMinutes(_requisition.ClientOffset.Offset.Minutes);
                                              // The client's wall-clock time is compared with the
                                              // last second of the client's own today.
                                              isValid = clientInLocalDT < apiServerDateTimeOffset.ToOffset(_requisition.ClientOffset.Offset).Date.AddDays(1).AddSeconds(-1);
                                          }

                                          return isValid;
                                      }),
                           new SimpleRule("PayMethod", 
                                          "The payment method has not been specified.", 
                                          () => PayMethod != BillingType.Unknown),
                            new SimpleRule("IcdCodes", 
                                          "At least one ICD Code must be entered for this test.", 
                                          () =>
                                              {
                                                  //Invalid for 'Client Bill'(‘Bill Client Rec Business Unit’) tests. 
                                                  bool isValid = true;

                                                  // ClientBill orders are exempt. For the nine
                                                  // accession types listed, including Unknown, a null
                                                  // or empty ICD list fails, while other accession
                                                  // types pass with no codes.
                                                  if (PayMethod != BillingType.ClientBill &&
                                                      (AccessionType == AccessionType.ClinicalLab ||
                                                      AccessionType == AccessionType.MicroBiology ||
                                                      AccessionType == AccessionType.MDLARClinical ||
                                                      AccessionType == AccessionType.MDLARDnaOnly ||
                                                      AccessionType == AccessionType.MCCGClinical ||
                                                      AccessionType == AccessionType.Unknown ||
                                                      AccessionType == AccessionType.DnaOnly ||
                                                      AccessionType == AccessionType.Molecular ||
                                                      AccessionType == AccessionType.MolecularGenetics))
                                                  {
                                                      if (this.IcdCodes == null || this.IcdCodes.Count < 1)
                                                          isValid = false;
                                                  }
                                                  
                                                  return isValid;
                                              }),

                            new SimpleRule("IcdCodes", 
                                "There must be at least one ICD Code that is not Z3A.", () =>
                                    {
                                        bool isValid = true;
                                        // Uses the same nine accession types as the rule above,
                                        // but here ClientBill is not exempt and self-pay
                                        // requisitions are.
                                        if( (AccessionType == AccessionType.ClinicalLab ||
                                                      AccessionType == AccessionType.MicroBiology ||
                                                      AccessionType == AccessionType.MDLARClinical ||
                                                      AccessionType == AccessionType.MDLARDnaOnly ||
                                                      AccessionType == AccessionType.MCCGClinical ||
                                                      AccessionType == AccessionType.Unknown ||
                                                      AccessionType == AccessionType.DnaOnly ||
                                                      AccessionType == AccessionType.Molecular ||
                                                      AccessionType == AccessionType.MolecularGenetics))
                                        {
                                            if(!_requisition.IsNoInsuranceSelfPay)
                                            {
    										    // The Count check matters because All is true on an
    										    // empty list, so without it an empty list would also
    										    // fail here. Example: a list of only Z3A codes
    										    // fails, while Z3A codes plus any other code pass.
    										    if(IcdCodes != null && IcdCodes.Count > 0 && IcdCodes.All(x => x.Code.StartsWith("Z3A")))
                                                    isValid = false;
                                            }
                                        }
                                        return isValid;
                                    }),

                            new SimpleRule("IcdCodes", 
                                "V72.31 cannot be the first ICD9 code entered for Gyn Cytology tests.", 
                                () =>
                                {
                                    bool isValid = true;
                                    // Checks only the first position, and only for Unknown
                                    // accession type with an Icd9Code instance; the same code
                                    // later in the list passes.
                                    if (AccessionType == AccessionType.Unknown &&
                                        IcdCodes != null && IcdCodes.Count > 0 &&
                                        IcdCodes[0] is Icd9Code &&
                                        IcdCodes[0].Code == "V72.31")
                                        isValid = false;
                                    return isValid;
                                }),
                                
                            new SimpleRule("IcdCodes",
                                "An ICD9 Code beginning with \"E\" cannot be the first ICD9 code entered.",
                                () =>
                                    {
                                        bool isValid = true;
                                        // Applies to every accession type. Because of the type
                                        // test, a first code starting with E that is not an
                                        // Icd9Code passes.
                                        if (IcdCodes != null && IcdCodes.Count > 0 &&
                                        IcdCodes[0] is Icd9Code &&
                                        IcdCodes[0].Code.StartsWith("E"))
                                            isValid = false;
                                        return isValid;
                                    }),


                            new SimpleRule("DiagnosisType", 
                                "A Medicare Diagnosis Type cannot be used with non-Medicare patient.", 
                                () =>
								{
									bool isValid = true;
									// Only test codes 0TP and 0CP are checked, and the empty
									// TestCode of a test-less order skips the rule.
									if (TestCode == "0TP" || TestCode == "0CP")
									{
										if (DiagnosisType != null && DiagnosisType.Equals(IcdDiagnosisType.MCNonCovered))
										{
											// MCNonCovered passes only when the requisition's
											// IsMedicare is true; any other value fails.
											if( _requisition.IsMedicare == true )
												isValid = true;
											else
												isValid = false;
										}
									}
									return isValid;
								}),

							new SimpleRule("DiagnosisType", 
                                "Diagnosis Type must be specified for this test.", 
                                () => DiagnosisType != null),

                            //if the testname is Pap Test Diagnostic - check if they entered a Routine ICD code. if so, prevent save
                            new SimpleRule("DiagnosisType",
                                "A Routine ICD code cannot be submitted for a Diagnostic pap.",
                                () =>
                                {
                                    bool isValid = true;
                                    // Limited to test code 0TP with Diagnostic type, and a null
                                    // ICD list passes.
                                    if (this.TestCode == "0TP")
                                    {
                                        if (this.DiagnosisType == IcdDiagnosisType.Diagnostic && IcdCodes != null)
                                        {
                                            List<string> invalidIcds = new List<string>(new string[] { "V76.2", "Z01.411", "Z01.419", "Z12.4", "Z12.72" });
                                            // The match uses Contains, so any code containing one
                                            // of these strings as a substring is rejected.
                                            foreach (IcdCode icdCode in IcdCodes)
                                            {
                                                // The &= keeps the result false once any code
                                                // matches one of the five entries.
                                                isValid &= !(invalidIcds.Any(s => icdCode.Code.Contains(s)));
                                            }
                                        }
                                    }
                                    return isValid;
                                }),

                            new SimpleRule("TransportZone", 
                                "Transport zone must be specified for this test.", 
                                () => TransportZone != TransportZone.Unknown),

                            new SimpleRule("AOEPrompts",
                                "At least one Ask At Order Entry question has a missing or invalid response.",
                                () =>
                                    {
                                        // A null or empty prompt list passes, and a single invalid
                                        // prompt fails the rule.
                                        var isValid = true;
                                        if( AOEPrompts != null )
                                        {
                                            foreach( var prompt in AOEPrompts )
                                            {
                                                isValid &= prompt.IsValid;
                                            }
                                        }
                                        return isValid;
                                    }),

                            new DynamicDescriptionRule("AOEPrompts",
                                                "At least one Ask At Order Entry question has a missing or invalid response.",
                                                () =>
                                                    {
                                                        bool isValid = true;
                                                        // Repeats the previous check but also collects text
                                                        // for each failing prompt.
                                                        StringBuilder badResponsesMessage = new StringBuilder();
                                                        if (AOEPrompts != null)
                                                        {
                                                            foreach (var prompt in AOEPrompts)
                                                            {
                                                                if (!prompt.IsValid)
                                                                {
                                                                    isValid = false;
                                                                    // In the format, {2} is the prompt's ResultText
                                                                    // shown as the question, {0} a newline and {1} its
                                                                    // error message. For example, ResultText Fasting?
                                                                    // with error Required gives the question line naming
                                                                    // Fasting?, a newline, then Required.
                                                                    badResponsesMessage.AppendFormat("The Ask At Order Entry question '{2}' has a missing or invalid response:{0}{1}",
                                                                                                    Environment.NewLine, prompt.AOEErrorMessage, prompt.ResultText);
                                                                }
                                                            }
                                                        }
                                                        // The pair carries validity and the gathered text,
                                                        // and the text is empty when every prompt is valid.
                                                        return new KeyValuePair<bool, string>(isValid, badResponsesMessage.ToString());
                                                    }),
                          new DynamicDescriptionRule("AssignedSpecimens",
                                                   "Specimen Requirements are not fulfilled.",
                                                   () =>
                                                   {
                                                       bool isValid = true;
                                                       StringBuilder message = new StringBuilder();
                                                       // Requisitions of version 2 or lower skip the
                                                       // specimen check entirely.
                                                       if (_requisition.Version > 2)
                                                       {
                                                           if (//Invalid for Beaker Order Services since they don’t provide specimen containers. 
                                                               AccessionType == AccessionType.ClinicalLab ||
                                                               AccessionType == AccessionType.MicroBiology ||
                                                               AccessionType == AccessionType.MDLARClinical ||
                                                               AccessionType == AccessionType.MCCGClinical ||
                                                               AccessionType == AccessionType.MDLARDnaOnly)
                                                           {
                                                               // Add-ons and tests with no specimen requirement
                                                               // pass.
                                                               if (RequiresSpecimen && !_isAddOn)
                                                               {
                                                                   // Test-level requirements take precedence over
                                                                   // component requirements, as in
                                                                   // GetFirstSpecimenRequirement.
                                                                   if (Test.SpecimenRequirements != null && Test.SpecimenRequirements.Count > 0)
                                                                   {
                                                                       // A whole-test assignment is one with no
                                                                       // TestComponent, and any one of them satisfies the
                                                                       // check.
                                                                       isValid = AssignedSpecimens.Any(a => a.TestComponent == null);
                                                                       // This text is added whether or not the check
                                                                       // passed; only isValid carries the outcome.
                                                                       message.AppendFormat("A specimen must be assigned to this order.{0}", Environment.NewLine);
                                                                   }
                                                                   else
                                                                   {
                                                                       // Reaching this branch with RequiresSpecimen true
                                                                       // means a component requirement was found, so
                                                                       // TestComponents is not null here.
                                                                       foreach (var component in Test.TestComponents)
                                                                       {
                                                                           if (component.SpecimenRequirements != null && component.SpecimenRequirements.Count > 0)
                                                                           {
                                                                               // Each component with requirements needs at least
                                                                               // one assignment pointing at it. Each missing
                                                                               // component adds its own line, formatted through the
                                                                               // component's ToString.
                                                                               if (AssignedSpecimens.All(a => a.TestComponent != component))
                                                                               {
                                                                                   isValid = false;
                                                                                   message.AppendFormat("A specimen must be assigned to a component of this order ({1}).{0}", Environment.NewLine, component);
                                                                               }
                                                                           }
                                                                       }
                                                                   }
                                                               }
                                                           }
                                                       }
                                                       return new KeyValuePair<bool, string>(isValid, message.ToString());
                                                   })
                       };
		}

		#endregion

		/// <summary>
		/// String-ified version of this OrderedTest.
		/// </summary>
		public override string ToString()
		{
            // Returns TestName, which is empty when no test is set.
            return TestName;
		}
	}
}
