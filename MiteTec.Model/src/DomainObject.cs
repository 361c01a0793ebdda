/*
 * Gives domain objects rule-based validation and change notification for data binding. Subclasses
 * supply their rules through CreateRules, which GetBrokenRules builds once per instance and then
 * runs against the object on every request. The error indexer and Error join the descriptions of
 * broken rules, and IsValid reduces that to a yes or no. Setters in subclasses are expected to
 * call NotifyPropertyChanged, which also raises IsValid so bound views re-read validity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Text;
using System.ComponentModel;
using System.Runtime.Serialization;
using NLog;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Security.Principal;

namespace MiteTec.Model
{
	/// <summary>
	/// Base class used to model domain objects.  It has 100% support for data binding.
	/// Domain objects typically inherit from this class in order to have a reduct and uniform
	/// way of managing properties.
	/// </summary>
	[DataContract(Namespace = "http://schemas.mitetec.com/pathconnect/2008/08", IsReference = true)]
	public abstract class DomainObject : INotifyPropertyChanged, IDataErrorInfo, IEditableObject
	{
	    #region Public

        /// <summary>
        /// Each read re-runs every rule through Error, so this is true only when no rule at all is
        /// broken.
        /// </summary>
        public virtual bool IsValid
        {
            get { return this.Error == null; }
        }

        public virtual string Error
        {
            get
            {
                // An empty property name makes the indexer report the broken rules of every
                // property.
                string error = this[string.Empty];

                if (error != null && error.Trim().Length == 0)
                {
                    error = null;
                }

                return error;
            }
        }        

        /// <summary>
        /// Returns the descriptions of the broken rules for one property, or for all when the name
        /// is empty or null, one per line. For example, broken rules "Code required" and
        /// "Description too long" give those two texts on separate lines, and no broken rule gives
        /// null.
        /// </summary>
        public virtual string this[string propertyName]
        {
            get
            {
                string error = string.Empty;

                // Null or padded names are normalised, so " Code " matches rules for "Code".
                propertyName = CleanString(propertyName);

                foreach (Rule rule in GetBrokenRules(propertyName))
                {
                    if (propertyName == string.Empty
                        || rule.PropertyName == propertyName)
                    {
                        error += rule.Description;
                        error += Environment.NewLine;
                    }
                }

                //Remove the last line break
                error = error.Trim();
                // Null rather than an empty string, so callers see no error at all.
                if (error.Length == 0)
                {
                    error = null;
                }

                return error;
            }
        }

        public virtual ReadOnlyCollection<Rule> GetBrokenRules()
        {
            return this.GetBrokenRules(string.Empty);
        }

        /// <summary>
        /// A rule counts as broken when its ValidateRule returns false for this object. Rules are
        /// kept only when their PropertyName equals the trimmed name, or all rules are kept when
        /// that name is empty.
        /// </summary>
        public virtual ReadOnlyCollection<Rule> GetBrokenRules(string property)
        {
            property = CleanString(property);

            // Rules are created on first use and then reused for the life of the instance, so
            // CreateRules runs at most once per object.
            if (_rules == null)
            {
                _rules = new List<Rule>();
                _rules.AddRange(CreateRules());
            }

            List<Rule> brokenRules = new List<Rule>();

            foreach (Rule rule in _rules)
            {
                if (rule.PropertyName == property || property == string.Empty)
                {
                    if (!rule.ValidateRule(this))
                    {
                        brokenRules.Add(rule);
                    }
                }
            }

            return brokenRules.AsReadOnly();
        }
        #endregion

        #region Derived implemetation

        public event PropertyChangedEventHandler PropertyChanged;

		#region Protected

        /// <summary>
        /// Static, so one logger is shared by every subclass.
        /// </summary>
        protected static Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Subclasses override this to return their rules; with no override nothing is ever broken.
        /// </summary>
        protected virtual List<Rule> CreateRules()
		{
			return new List<Rule>();
		}

		protected virtual void NotifyPropertyChanged(params string[] propertyNames)
		{
			foreach (string propertyName in propertyNames)
			{
				OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
			}

			// Raised after every notification because any property change may change rule
			// outcomes.
			OnPropertyChanged(new PropertyChangedEventArgs("IsValid"));
		}

		protected string CleanString(string s)
		{
			return (s ?? string.Empty).Trim();
		}

		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			// The event is null when nothing has subscribed.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, e);
			}
		}
		#endregion

        #region Private

        private List<Rule> _rules;
        #endregion

        #endregion

        #region Implementation of IEditableObject

        /// <summary>
        /// The edit hooks do nothing here; subclasses may override them.
        /// </summary>
        public virtual void BeginEdit()
		{

		}

		public virtual void CancelEdit()
		{

		}

		public virtual void EndEdit()
		{

		}

		#endregion
			     
		/// <summary>
		/// Given a value being added to the object, return 
		/// <c>true</c> if this is an ascii value; otherwise <c>false</c>. 
		/// </summary>
		/// <param name="value">Value to test</param>
		/// <returns><c>True</c> if passed value is an ascii value</returns>
		public bool IsAscii(string value)
		{
			// no value is valid ascii
			if (string.IsNullOrEmpty(value))
				return true;

			// Every char below 128 encodes to one UTF-8 byte and any other to more, so the counts
			// match only for pure ASCII; "café" has 4 chars but 5 bytes.
			return UTF8Encoding.UTF8.GetByteCount(value) == value.Length;
		}
	}
}
