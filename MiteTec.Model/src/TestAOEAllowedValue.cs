/*
 * One allowed answer for an AOE question: the stored value, its display text and a hidden flag. On
 * a real change, each setter passes all three property names to NotifyPropertyChanged, so
 * listeners hear about the whole row whichever member changed.
 */
using System.Runtime.Serialization;

namespace MiteTec.Model
{
	[DataContract(Namespace = "http://schemas.mitetec.example/pathconnect/2008/08")]
	public class TestAOEAllowedValue : DomainObject
	{
		private string _resultValue;
		private string _resultText;
		private bool _isHidden;

		[DataMember]
		public string ResultValue
		{
			get { return _resultValue; }
			set
			{
				if (value != _resultValue)
				{
					_resultValue = value;
					NotifyPropertyChanged("ResultValue", "ResultText", "IsHidden");
				}
			}
		}

		[DataMember]
		public string ResultText
		{
			get { return _resultText; }
			set
			{
				if (value != _resultText)
				{
					_resultText = value;
					NotifyPropertyChanged("ResultText", "ResultValue", "IsHidden");
				}
			}
		}

		[DataMember]
		public bool IsHidden
		{
			get { return _isHidden; }
			set
			{
				if (value != _isHidden)
				{
					_isHidden = value;
					NotifyPropertyChanged("ResultText", "ResultValue", "IsHidden");
				}
			}
		}
	}
}
