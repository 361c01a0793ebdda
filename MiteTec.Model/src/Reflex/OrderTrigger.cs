using System;
using System.Linq;
using System.Runtime.Serialization;

namespace MiteTec.Model.Reflex
{
	/// <summary>
	/// Order trigger for a reflex rule.
	/// </summary>
	[DataContract()]
	public class OrderTrigger : DomainObject, IReflexTrigger
	{
		/// <summary>
		/// Test code we are checking to see if it is ordered.
		/// </summary>
		[DataMember()]
		public string TestCode { get; private set; }

		/// <summary>
		/// Constructor for the order trigger.
		/// </summary>
		/// <param name="testCode">Test code for the test we will check to see if it is ordered.</param>
		public OrderTrigger(string testCode)
		{
			if (testCode == null)
			{
				throw new ArgumentNullException("testCode");
			}

			if (testCode.Length == 0)
			{
				throw new ArgumentException("Parameter Test Code cannot be blank.", "testCode");
			}

			// Upper-cased to match OrderInfo.TestCode, which is upper-cased the same way.
			TestCode = testCode.ToUpper();
		}

		/// <summary>
		/// Method to check if this trigger matches the requisition information.
		/// </summary>
		/// <param name="reqInfo">Requisition information.</param>
		/// <param name="lookupProvider">Lookup provider for resolving reflex setting references.</param>
		/// <returns>True if this trigger matches the information, false if it does not.</returns>
		public bool IsMatch(ReqInfo reqInfo, IReflexLookupProvider lookupProvider)
		{
			// True if any ordered test has this code. Duplicate orders make no difference to the
			// result.
			return reqInfo.OrderedTests.Where(o => o.TestCode == TestCode).Count() > 0;
		}
	}
}
