/*
 * Holds one answer to an ordered test's AOE question as a data-contract object: a result code, its
 * value and a sequence number. Each setter calls the inherited NotifyPropertyChanged with its own
 * property name, and only when the new value differs from the stored one.
 */
using System.Runtime.Serialization;

namespace MiteTec.Model
{
	[DataContract(Namespace = "http://schemas.mitetec.example/pathconnect/2008/08")]
	public class OrderedTestAOEResult : DomainObject
	{

		private string _resultCode;
		private string _resultValue;
		private int _resultCodeSequence;

		[DataMember]
		public string ResultCode
		{
			get { return _resultCode; }
			set
			{
				if (value != _resultCode)
				{
					_resultCode = value;
					NotifyPropertyChanged("ResultCode");
				}
			}
		}

		[DataMember]
		public string ResultValue
		{
			get { return _resultValue; }
			set
			{
				if (value != _resultValue)
				{
					_resultValue = value;
					NotifyPropertyChanged("ResultValue");
				}
			}
		}

		[DataMember]
		public int ResultCodeSequence
		{
			get { return _resultCodeSequence; }
			set
			{
				if (value != _resultCodeSequence)
				{
					_resultCodeSequence = value;
					NotifyPropertyChanged("ResultCodeSequence");
				}
			}
		}
	}
}
