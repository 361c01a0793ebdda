/*
 * Models a pre-authorization status as a code and description pair that serializes through a data
 * contract. The static constructor builds six fixed instances once and gathers them in Statuses.
 * Equality and hashing use only the status code, so a deserialized copy equals the matching shared
 * instance. GetStatus maps a code back to that shared instance.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MiteTec.Model
{
    [DataContract(Namespace = "http://schemas.mitetec.com/pathconnect/2008/08")]
	public class PreAuthorizationStatus
	{
		/// <summary>
		/// The private fields are the serialized members, so both values travel over the wire even
		/// though the properties have only getters.
		/// </summary>
		[DataMember(Name = "StatusCode")]
		private string _statusCode;
		[DataMember(Name = "Description")]
		private string _description;

		public static List<PreAuthorizationStatus> Statuses { get; private set; }

		public static PreAuthorizationStatus Approved { get; private set; }
		public static PreAuthorizationStatus Declined { get; private set; }
		public static PreAuthorizationStatus NotRequired { get; private set; }
		public static PreAuthorizationStatus PatientSelfPay { get; private set; }
		public static PreAuthorizationStatus Pending { get; private set; }
		public static PreAuthorizationStatus Waived { get; private set; }

		static PreAuthorizationStatus()
		{
			Approved = new PreAuthorizationStatus("V", "Approved");
			Declined = new PreAuthorizationStatus("D", "Declined");
			NotRequired = new PreAuthorizationStatus("N", "Not Required");
			PatientSelfPay = new PreAuthorizationStatus("S", "Patient Self-Pay");
			Pending = new PreAuthorizationStatus("P", "Pending");
			Waived = new PreAuthorizationStatus("W", "Waived");

			Statuses = new List<PreAuthorizationStatus> { Approved, Declined, NotRequired, PatientSelfPay, Pending, Waived };
		}

		/// <summary>
		/// 'V' for approved, 'D' for declined, 'N' for not required, 'S' for pt self-pay, 'P' for Pending, 'W' for waived
		/// </summary>
		public string StatusCode
		{
			get { return _statusCode; }
		}

		public string Description
		{
			get { return _description; }
		}

		/// <summary>
		/// Leaves both fields null; such an instance hashes to 0 and equals any other instance
		/// whose code is also null.
		/// </summary>
		public PreAuthorizationStatus()
		{

		}

		private PreAuthorizationStatus(string statusCode, string description)
		{
			_statusCode = statusCode;
			_description = description;
		}

		public override int GetHashCode()
		{
			return StatusCode == null ? 0 : StatusCode.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			PreAuthorizationStatus other = obj as PreAuthorizationStatus;
			return other != null && StatusCode == other.StatusCode;
		}

		/// <summary>
		/// Compares the given string with each instance's code in turn; null, an unknown code, or a
		/// differently cased code such as "v" returns null.
		/// </summary>
		public static PreAuthorizationStatus GetStatus(string statusCode)
		{
			if (statusCode == Approved.StatusCode)
				return Approved;
			else if (statusCode == Declined.StatusCode)
				return Declined;
			else if (statusCode == NotRequired.StatusCode)
				return NotRequired;
			else if (statusCode == PatientSelfPay.StatusCode)
				return PatientSelfPay;
			else if (statusCode == Pending.StatusCode)
				return Pending;
			else if (statusCode == Waived.StatusCode)
				return Waived;

			return null;
		}
	}
}
