using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace MiteTec.Model.Reflex
{
	/// <summary>
	/// Class to hold test order information for reflex rules.
	/// Each instance is information on one test.
	/// </summary>
    [DataContract()]
	public class OrderInfo : DomainObject
	{
		/// <summary>
		/// Test code for the ordered test.
		/// </summary>
        [DataMember()]
		public string TestCode { get; private set; }
		
		/// <summary>
		/// Results for the ordered test.  Results are AOEs and are codes and valued only.
		/// </summary>
        [DataMember()]
		public IEnumerable<ResultInfo> Results { get; private set; }

		/// <summary>
		/// Constructor for test order information.
		/// </summary>
		/// <param name="testCode">Test code of the ordrered test.</param>
		/// <param name="results">Results of the ordered test.</param>
		public OrderInfo(string testCode, IEnumerable<ResultInfo> results)
		{
			// The test code is required and upper-cased so that OrderTrigger comparisons ignore
			// case. Results may be empty but not null.
			if (testCode == null)
			{
				throw new ArgumentNullException("testCode");
			}

			if (testCode.Length == 0)
			{
				throw new ArgumentException("Parameter Test Code cannot be blank.", "testCode");
			}

			if (results == null)
			{
				throw new ArgumentNullException("results");
			}

            TestCode = testCode.ToUpper();
			Results = results;
		}
	}
}
