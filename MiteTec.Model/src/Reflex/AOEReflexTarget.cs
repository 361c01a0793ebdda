using System;
using System.Security;
using System.Runtime.Serialization;

namespace MiteTec.Model.Reflex
{
	/// <summary>
	/// Class for handling AOE reflex targets.  We can set the value of an AOE question.
	/// </summary>
	[DataContract()]
	public class AOEReflexTarget : DomainObject, IReflexTarget
	{
		/// <summary>
		/// The test code of the test for this AOE question.
		/// </summary>
		[DataMember()]
		public string OrderedTestCode { get; private set; }

		/// <summary>
		/// The result code of this AOE question.
		/// </summary>
		[DataMember()]
		public string ResultCode { get; private set; }

		/// <summary>
		/// The result value of this AOE question.
		/// </summary>
		[DataMember()]
		public string ResultValue { get; private set; }

		/// <summary>
		/// Key for this reflex target.
		/// </summary>
		public string Key { get { return string.Format("{0}.{1}", OrderedTestCode, ResultCode); } }

		/// <summary>
		/// Constructor for an AOE reflex target.
		/// </summary>
		/// <param name="orderedTestCode">OrderedTestCode for the test for this AOE question.</param>
		/// <param name="resultCode">Result code for this AOE queston.</param>
		/// <param name="resultValue">Value to set result code to</param>
		public AOEReflexTarget(string orderedTestCode, string resultCode, string resultValue)
		{
			// OrderedTestCode may be empty but not null. Key then starts with the dot, for example
			// ".RC1".
			if (orderedTestCode == null)
			{
				throw new ArgumentNullException("orderedTestCode");
			}

			if (resultCode == null)
			{
				throw new ArgumentNullException("resultCode");
			}

			if (resultCode.Length == 0)
			{
				throw new ArgumentException("ResultCode cannot be empty", "resultCode");
			}

			if (resultValue == null)
			{
				throw new ArgumentNullException("resultValue");
			}

			if (resultValue.Length == 0)
			{
				throw new ArgumentException("ResultValue cannot be empty", "resultValue");
			}

			// The codes are upper-cased so that Key and comparisons ignore input case. ResultValue
			// is kept as given.
			OrderedTestCode = orderedTestCode.ToUpper();
			ResultCode = resultCode.ToUpper();
			ResultValue = resultValue;
		}
	}
}
