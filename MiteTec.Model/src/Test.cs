/*
 * Serializable test definition carrying codes, accession settings, components, requirements and
 * dated charge options, and presenting itself as a flyout menu item through Id, Description and a
 * tooltip listing its components. Charge lookup runs from GetValidChargeCode into
 * GetValidChargeOption, which filters options by collection date and then picks a code type from
 * the billing arguments, falling back to CPT.
 */
using MiteTec.Model.TestRule;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;


namespace MiteTec.Model
{
	[DataContract(Namespace = "http://schemas.mitetec.com/pathconnect/2008/08")]
	public class Test : DomainObject, IFlyoutMenuItem
	{
		[DataMember]
		public string TestCode { get; set; }
		[DataMember]
		public string ExternalTestCode { get; set; }
		[DataMember]
		public string TestName { get; set; }
		[DataMember]
		public string Department { get; set; }
		[DataMember]
		public int DepartmentSamplePriority { get; set; }
		[DataMember]
		public string TestType { get; set; }
		[DataMember]
		public bool SingleTestTypePerAccession { get; set; }
		[DataMember]
		public bool MultiplesAllowed { get; set; }
		[DataMember]
		public bool Orderable { get; set; }
		[DataMember]
		public bool Chartable { get; set; }
		[DataMember]
		public Enumerations.AccessionType AccessionType { get; set; }
		[DataMember] 
		public String AutoAccessionable { get; set; } 
		[DataMember]
		public string AccessionSubtype { get; set; }
		[DataMember]
		public string AccessionTypeCategory { get; set; }
		[DataMember]
		public TestDirectoryEntry DirectoryEntry { get; set; }
		[DataMember]
		public List<TestAOEQuestion> AOEQuestions { get; set; }
		[DataMember]
		public List<TestIcdDefault> IcdDefaults { get; set; }
		[DataMember]
		public List<TestComponent> TestComponents { get; set; }
		[DataMember]
		public List<SpecimenRequirement> SpecimenRequirements { get; set; }
		[DataMember]
		public List<TestChargeOption> ChargeOptions { get; set; }
		/// <summary>
		/// TestRules has no DataMember attribute, so data contract serialization leaves it out.
		/// </summary>
		private List<TestRule.TestRule> _testRules;
		public List<TestRule.TestRule> TestRules { get { return _testRules; } set { _testRules = value; } }
		[DataMember]
		public bool EmphasizeLabel { get; set; }
		[DataMember]
		public bool IsFrequency { get; set; }
		[DataMember]
		public string LineSort { get; set; }

		/// <summary>
		/// Trim removes the joining space when either part is empty, e.g. code "CBC" with a null
		/// name gives "CBC".
		/// </summary>
		public override string ToString()
		{
			return String.Format("{0} {1}", TestCode, TestName).Trim();
		}
	

		/// <summary>
		/// Rebuilt on every TooltipText read: the test name line, then one line per component
		/// indented by its Level in spaces, e.g. "Hgb" at Level 2 becomes "  Hgb". TestComponents
		/// must be non-null.
		/// </summary>
		private string BuildTooltipString()
		{
			StringBuilder returnSb = new StringBuilder();

			returnSb.Append(TestName + Environment.NewLine);
			foreach (TestComponent t in this.TestComponents)
			{
				returnSb.Append(t.TestName.PadLeft(t.TestName.Length + t.Level) + Environment.NewLine);
			}

			return returnSb.ToString();
		}

		/// <summary>
		/// Id and Description map the menu item contract onto TestCode and TestName.
		/// </summary>
		public string Id
		{
			get { return TestCode; }
		}
		public string Description
		{
			get { return TestName; }
		}
		public string TooltipText
		{
			get { return BuildTooltipString(); }
		}

		/// <summary>
		/// Returns the empty string, not null, when no option qualifies.
		/// </summary>
		public string GetValidChargeCode(DateTime collectedDateTime, Enumerations.BillingType billingType, bool useHcpcs, bool isSelfPay)
		{
			string returnValue = string.Empty;

			TestChargeOption option = GetValidChargeOption(collectedDateTime, billingType, useHcpcs, isSelfPay);
            if (option != null)
			{
				returnValue = option.ChargeCode;
			}

			return returnValue;
		}

		public TestChargeOption GetValidChargeOption(DateTime collectedDateTime, Enumerations.BillingType billingType, bool useHcpcs, bool isSelfPay)
		{
			TestChargeOption returnValue = null;

            if (ChargeOptions != null)
            {
                // StartDate is inclusive and EndDate exclusive, so an option ending exactly at the
                // collection time does not qualify.
                List<TestChargeOption> validOptions = ChargeOptions.Where(co => collectedDateTime >= co.StartDate && collectedDateTime < co.EndDate).ToList();

                if (validOptions.Count > 0)
                {
                    Enumerations.ChargeCodeType preferredChargeCodeType = Enumerations.ChargeCodeType.Cpt;

                    // Order matters: client billing outranks HCPCS, which outranks self-pay; e.g.
                    // ClientBill with useHcpcs true prefers a ClientBill code.
                    if (billingType == Enumerations.BillingType.ClientBill)
                    {
                        preferredChargeCodeType = Enumerations.ChargeCodeType.ClientBill;
                    }
                    else if (useHcpcs)
                    {
                        preferredChargeCodeType = Enumerations.ChargeCodeType.Hcpcs;
                    }
                    else if (isSelfPay)
                    { 
                        preferredChargeCodeType = Enumerations.ChargeCodeType.SelfPay;
                    }

                    if (preferredChargeCodeType != Enumerations.ChargeCodeType.Cpt)
                    { 
                        returnValue = validOptions.FirstOrDefault(co => co.ChargeCodeType == preferredChargeCodeType);
                    }
 
                    // An unmatched preference falls back to the first CPT option, never to another
                    // preferred type; the result stays null if no option is CPT.
                    if (returnValue == null)
                    {
                        returnValue = validOptions.FirstOrDefault(co => co.ChargeCodeType == Enumerations.ChargeCodeType.Cpt);
                    }
                }
            }

            return returnValue;
        }
    }
}
