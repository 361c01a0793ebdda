/*
 * Serializable site record pairing a code with a facility; identity, equality and hashing rest on
 * the code alone.
 */
using System.Runtime.Serialization;

namespace MiteTec.Model
{
	[DataContract(Namespace = "http://schemas.mitetec.com/pathconnect/2008/08")]
	public class SiteCode
	{
		private string _code;
		[DataMember]
		public string Code { get { return _code; } set { _code = value; } }
		private string _facility;
		[DataMember]
		public string Facility { get { return _facility; } set { _facility = value; } }
		public override string ToString()
		{
			return Code;
		}

		/// <summary>
		/// Compares string forms, so any object whose ToString equals Code counts as equal, even a
		/// plain string; Facility is ignored.
		/// </summary>
		public override bool Equals(object obj)
		{
			return obj != null && ToString() == obj.ToString();
		}

		public override int GetHashCode()
		{
			return Code == null ? 0 : Code.GetHashCode();
		}
	}
}
