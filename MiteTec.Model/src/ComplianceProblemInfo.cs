/*
 * Describes one compliance problem as a value that cannot change after construction. Three
 * constructors set the problem type and message, and optionally two test codes and allowed
 * modifiers. The private setters keep those values fixed afterwards. Two computed properties
 * derive a display string and an ABN flag from the problem type; they are not DataMembers, so only
 * the stored fields are serialized.
 */
using System.Runtime.Serialization;

using MiteTec.Model.Enumerations;

namespace MiteTec.Model
{
	[DataContract(Namespace = "http://schemas.mitetec.example/pathconnect/2008/08")]
	public class ComplianceProblemInfo
	{
		[DataMember]
        public ComplianceProblemType ProblemType { get; private set; }

		[DataMember]
        public string ErrorMessage { get; private set; }

		[DataMember]
        public string TestCode1 { get; private set; }

		[DataMember]
        public string TestCode2 { get; private set; }

		[DataMember]
        public string AllowedModifiers { get; private set; }

		public string ProblemTypeForDisplay
		{
            // Delegates to EnumUtil, so the text shown comes from whatever mapping that helper
            // applies to the enum value.
            get { return EnumUtil<ComplianceProblemType>.GetEnumAsString(ProblemType); }
		}

		public bool AllowMedicareABN
		{
			get
			{
				// True only for ReqAbn, MedNec, MedNecExc and MedNecInc; every other problem type
				// yields false.
				if (ProblemType == ComplianceProblemType.ReqAbn
					|| ProblemType == ComplianceProblemType.MedNec
					|| ProblemType == ComplianceProblemType.MedNecExc
					|| ProblemType == ComplianceProblemType.MedNecInc)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

        public ComplianceProblemInfo(ComplianceProblemType problemType, string errorMessage)
		{
			this.ProblemType = problemType;
            this.ErrorMessage = errorMessage;
            // Unused codes default to empty strings rather than null, so callers can read
            // TestCode1, TestCode2 and AllowedModifiers without null checks.
            this.TestCode1 = "";
            this.TestCode2 = "";
            this.AllowedModifiers = "";
		}

        /// <summary>
        /// Single-test-code form; TestCode2 and AllowedModifiers stay empty.
        /// </summary>
        public ComplianceProblemInfo(ComplianceProblemType problemType, string errorMessage, string testCode1)
        {
            this.ProblemType = problemType;
            this.ErrorMessage = errorMessage;
            this.TestCode1 = testCode1;
            this.TestCode2 = "";
            this.AllowedModifiers = "";
        }
        public ComplianceProblemInfo(ComplianceProblemType problemType, string errorMessage, string testCode1, string testCode2, string allowedModifiers)
        {
            this.ProblemType = problemType;
            this.ErrorMessage = errorMessage;
            this.TestCode1 = testCode1;
            this.TestCode2 = testCode2;
            this.AllowedModifiers = allowedModifiers;
        }
    }
}
