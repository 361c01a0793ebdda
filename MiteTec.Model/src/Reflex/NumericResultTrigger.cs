using System;
using System.Linq;
using System.Runtime.Serialization;

namespace MiteTec.Model.Reflex
{
	/// <summary>
	/// Numeric result trigger for a reflex rule.
	/// </summary>
	[DataContract()]
	public class NumericResultTrigger : DomainObject, IReflexTrigger
	{
		/// <summary>
		/// The result code we will check in the order list.
		/// </summary>
		[DataMember()]
		public string ResultCode { get; private set; }

		/// <summary>
		/// The minimum result value for the result code.
		/// </summary>
		[DataMember()]
		public double MinResultValue { get; private set; }

		/// <summary>
		/// The maximum result value for the result code if we are giving range.
		/// </summary>
		[DataMember()]
		public double MaxResultValue { get; private set; }

		/// <summary>
		/// Constructor for a result trigger with exact result value.
		/// </summary>
		/// <param name="resultCode">The result code we will check in the order list.</param>
		/// <param name="exactResultValue">The exact value the result code must be for this trigger to trigger.</param>
		public NumericResultTrigger(string resultCode, double exactResultValue)
		{
			if (resultCode == null)
			{
				throw new ArgumentNullException("resultCode");
			}

			if (resultCode.Length == 0)
			{
				throw new ArgumentException("ResultCode cannot be empty.", "resultCode");
			}

			ResultCode = resultCode.ToUpper();
			MinResultValue = exactResultValue;
			MaxResultValue = exactResultValue;
		}

		/// <summary>
		/// Constructor for a result trigger with result range.
		/// </summary>
		/// <param name="resultCode">The result code we will check in the order list.</param>
		/// <param name="minResultValue">The minimum value to tirgger this trigger.</param>
		/// <param name="maxResultValue">The maximum value to trigger this trigger.
		/// Value can be the same as the minimum result value (for an exact value).  Cannot be less than the minimum result value.</param>
		public NumericResultTrigger(string resultCode, double minResultValue, double maxResultValue)
		{
			if (resultCode == null)
			{
				throw new ArgumentNullException("resultCode");
			}

			if (resultCode.Length == 0)
			{
				throw new ArgumentException("ResultCode cannot be empty.", "resultCode");
			}

			// Equal bounds are allowed and behave as an exact match in IsMatch.
			if (minResultValue > maxResultValue)
			{
				throw new ArgumentOutOfRangeException("maxResultValue");
			}

			ResultCode = resultCode.ToUpper();
			MinResultValue = minResultValue;
			MaxResultValue = maxResultValue;
		}

		/// <summary>
		/// Method to check if this trigger matches the requisition information.
		/// </summary>
		/// <param name="reqInfo">Requisition information.</param>
		/// <param name="lookupProvider">Lookup provider for resolving reflex setting references.</param>
		/// <returns>True if this trigger matches the information, false if it does not.</returns>
		public bool IsMatch(ReqInfo reqInfo, IReflexLookupProvider lookupProvider)
		{
			// Matches if any answer with this code, on any ordered test, falls in range. Values
			// that do not parse as numbers are skipped.
			bool isMatch = false;
			foreach (OrderInfo order in reqInfo.OrderedTests)
			{
				foreach (ResultInfo result in order.Results)
				{
					double resultVal;
					// The code comparison is case-sensitive against the upper-cased ResultCode, so
					// answers must carry upper-case codes. TryParse uses the current culture.
					if (result.ResultCode == ResultCode && Double.TryParse(result.ResultValue, out resultVal))
					{
						// Equal bounds match only that exact value. Otherwise the range is
						// half-open: with 5 to 10, the value 5 matches but 10 does not.
						if( MinResultValue == MaxResultValue && resultVal == MinResultValue )
						{
							isMatch = true;
						}
						else if (resultVal >= MinResultValue && resultVal < MaxResultValue)
						{
							isMatch = true;
						}
					}
				}
			}
			return isMatch;
		}

	}
}
