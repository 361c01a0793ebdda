/*
 * Holds reflex settings split at an age cutoff: one string dictionary applies below the cutoff and
 * another at or above it, and GetSettingsForAge picks between them. The constructor assigns two
 * empty dictionaries, so a newly constructed instance returns empty dictionaries rather than null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using MiteTec.Model.Enumerations;

namespace MiteTec.Model
{
	[DataContract(Namespace = "http://schemas.mitetec.example/pathconnect/2008/08")]
	public class TestReflexSetting : DomainObject
	{
		private int _ageCutoff;
		private Dictionary<string, string> _settingsBelowAge;
		private Dictionary<string, string> _settingsAboveAge;
		private TestReflexType _reflexType;

		[DataMember]
		public int AgeCutoff
		{
			get
			{
				return _ageCutoff;
			}

			set
			{
				// Negative cutoffs throw; zero is allowed and sends every valid age to
				// SettingsAboveAge.
				if (value < 0)
				{
					throw new ArgumentException("AgeCutoff must be >= 0)");
				}

				if (value != _ageCutoff)
				{
					_ageCutoff = value;
					NotifyPropertyChanged("AgeCutoff");
				}
			}
		}

		[DataMember]
		public Dictionary<string, string> SettingsBelowAge
		{
			get
			{
				return _settingsBelowAge;
			}

			set
			{
				// Compares references, so assigning a different dictionary with the same entries
				// still raises a notification.
				if (value != _settingsBelowAge)
				{
					_settingsBelowAge = value;
					NotifyPropertyChanged("SettingsBelowAge");
				}
			}
		}

		[DataMember]
		public Dictionary<string, string> SettingsAboveAge
		{
			get
			{
				return _settingsAboveAge;
			}

			set
			{
				if (value != _settingsAboveAge)
				{
					_settingsAboveAge = value;
					NotifyPropertyChanged("SettingsAboveAge");
				}
			}
		}

		[DataMember]
		public TestReflexType ReflexType
		{
			get { return _reflexType; }
			set
			{
				if (value != _reflexType)
				{
					_reflexType = value;
					NotifyPropertyChanged("ReflexType");
				}
			}
		}

		public TestReflexSetting()
		{
			this.SettingsBelowAge = new Dictionary<string, string>();
			this.SettingsAboveAge = new Dictionary<string, string>();
			this.AgeCutoff = 0;
			this.ReflexType = TestReflexType.AOE;
		}

		public Dictionary<string, string> GetSettingsForAge(int age)
		{
			if (age < 0)
			{
				throw new ArgumentException("Age must be >= 0)", "age");
			}

			Dictionary<string, string> settings;

			// The cutoff itself belongs to the upper band: with AgeCutoff 18, age 17 gets
			// SettingsBelowAge and age 18 gets SettingsAboveAge.
			if (age < this.AgeCutoff)
			{
				settings = this.SettingsBelowAge;
			}
			else
			{
				settings = this.SettingsAboveAge;
			}

			return settings;
		}
	}
}
