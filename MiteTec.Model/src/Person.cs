/*
 * Holds the name, postal address, phone and SSN shared by person entities, and normalizes phone
 * and SSN text as it is assigned. Each setter skips unchanged values, stores the new one and
 * raises change notifications. When a field that FullName or FullAddress is built from changes,
 * the setter names that property too, so bound views refresh the derived text. FullName and
 * FullAddress are computed on every read from the current fields. IsSsnValid checks a supplied
 * string against format and blocklist patterns without touching the stored Ssn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

namespace MiteTec.Model
{
    [DataContract(Namespace = NameSpace.ModelNameSpace)]
    public abstract class Person : DomainObject
    {
        #region Field Declarations

        /// <summary>
        /// Fields start as empty strings, so getters and the computed properties see "" rather than
        /// null until a value is assigned; setters can still store null.
        /// </summary>
        private string _lastName = "";
        private string _firstName = "";
        private string _address1 = "";
        private string _address2 = "";
        private string _city = "";
        private string _state = "";
        private string _zipCode = "";
        private string _phone1 = "";
        private string _ssn = "";

        #endregion

        #region Properties

        [DataMember]
        public string Ssn
        {
            get { return _ssn; }
            // The change check compares the raw input with the stored, possibly reformatted value,
            // so assigning "123456789" when "123-45-6789" is stored still runs and notifies. Null
            // skips every branch but the last and is stored as null.
            set
            {
                if (value != _ssn)
                {
                    // A nine-character string with no hyphen is split 3-2-4, e.g. "123456789"
                    // becomes "123-45-6789"; the characters are not checked to be digits here, and
                    // that check is left to IsSsnValid.
                    if (value != null && value.Length == 9 && !value.Contains('-'))
                    {
                        _ssn = String.Format("{0}-{1}-{2}", value.Substring(0, 3), value.Substring(3, 2), value.Substring(5, 4));
                    }
                    else if (value == "-  -")
                    {
                        _ssn = ""; // user did not enter a number - this only happens if the ssn mask is displayed and the user does not enter data
                    }
                    else 
                    {
                        // Anything else, including null or already-hyphenated text, is stored
                        // unchanged apart from the upper-casing below.
                        _ssn = value;
                    }

                    if (!String.IsNullOrEmpty(_ssn))
                    {
                        _ssn = _ssn.ToUpper(); // for special ssns like PT or FT
                    }
                    NotifyPropertyChanged("Ssn");
                }
            }
        }

        [DataMember]
        public string LastName
        {
            get { return _lastName; }
            set
            {
                if (value != _lastName)
                {
                    _lastName = value;
                    NotifyPropertyChanged("LastName", "FullName");
                }
            }
        }

        [DataMember]
        public string FirstName
        {
            get { return _firstName; }
            set
            {
                if (value != _firstName)
                {
                    _firstName = value;
                    NotifyPropertyChanged("FirstName", "FullName");
                }
            }
        }

        [DataMember]
        public string Address1
        {
            get { return _address1; }
            set
            {
                if (value != _address1)
                {
                    _address1 = value;
                    NotifyPropertyChanged("Address1", "FullAddress");
                }
            }
        }

        [DataMember]
        public string Address2
        {
            get { return _address2; }
            set
            {
                if (value != _address2)
                {
                    _address2 = value;
                    NotifyPropertyChanged("Address2", "FullAddress");
                }
            }
        }

        [DataMember]
        public string City
        {
            get { return _city; }
            set
            {
                if (value != _city)
                {
                    _city = value;
                    NotifyPropertyChanged("City", "FullAddress");
                }
            }
        }

        [DataMember]
        public string State
        {
            get { return _state; }
            set
            {
                if (value != _state)
                {
                    _state = value;
                    NotifyPropertyChanged("State", "FullAddress");
                }
            }
        }

        [DataMember]
        public string ZipCode
        {
            get { return _zipCode; }
            set
            {
                if (value != _zipCode)
                {
                    _zipCode = value;
                    NotifyPropertyChanged("ZipCode", "FullAddress");
                }
            }
        }

        [DataMember]
        public string Phone1
        {
            get { return _phone1; }
            set
            {
                if (value != _phone1)
                {
                    if (value != null)
                    {
                        // Separators (hyphen, parentheses, space) are stripped first. With ten or
                        // more remaining characters only the first ten are kept, as 3-3-4: "(555)
                        // 123-4567 x9" becomes "5551234567x9" and then "555-123-4567", and the
                        // rest is dropped.
                        String phone = value.Replace("-", "").Replace("(", "").Replace(")", "").Replace(" ", "");
                        if (phone.Length >= 10)
                        {
                            _phone1 = String.Format("{0}-{1}-{2}", phone.Substring(0, 3), phone.Substring(3, 3), phone.Substring(6, 4));
                        }
                        else
                        {
                            // Shorter input is stored with separators removed but not formatted,
                            // e.g. "123-45" becomes "12345".
                            _phone1 = phone;
                        }
                    }
                    else
                    {
                        _phone1 = value;
                    }
                    NotifyPropertyChanged("Phone1");
                }
            }
        }

        /// <summary>
        /// Builds up to three lines. Each address line longer than 26 characters is cut to 24 plus
        /// "..", so it stays 26 wide, and City, State and ZipCode share the last line. A missing
        /// part is skipped together with its separator, e.g. City "Springfield", empty State and
        /// ZipCode "12345" give "Springfield, 12345".
        /// </summary>
        public string FullAddress
        {
            get
            {
                string result = "";

                if (!String.IsNullOrEmpty(Address1))
                {
                    if (Address1.Length <= 26)
                    {
                        result = result + Address1 + Environment.NewLine;
                    }
                    else
                    {
                        result = result + Address1.Substring(0, 24) + ".." + Environment.NewLine;
                    }
                }

                if (!String.IsNullOrEmpty(Address2))
                {
                    if (Address2.Length <= 26)
                    {
                        result = result + Address2 + Environment.NewLine;
                    }
                    else
                    {
                        result = result + Address2.Substring(0, 24) + ".." + Environment.NewLine;
                    }
                }

                if (!String.IsNullOrEmpty(City))
                {
                    result = result + City + ", ";
                }

                if (!String.IsNullOrEmpty(State))
                {
                    result = result + State + " ";
                }

                if (!String.IsNullOrEmpty(ZipCode))
                {
                    result = result + ZipCode;
                }

                return result;
            }
        }

        /// <summary>
        /// A first name alone keeps its trailing space ("Ann "), a last name alone has no leading
        /// space, and both empty give "".
        /// </summary>
        public string FullName
        {
            get
            {
                string name = "";
                if (!String.IsNullOrEmpty(FirstName))
                    name += FirstName + " ";
                if (!String.IsNullOrEmpty(LastName))
                    name += LastName;

                return name;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Validates the argument, not the stored Ssn, and expects the hyphenated form the setter
        /// produces: an unformatted "123456789" matches neither pattern and returns false, as do
        /// null and empty. Letter-prefixed numbers are accepted after the format check alone, while
        /// all-digit numbers must also escape every pattern in the blocklist below.
        /// </summary>
        public virtual bool IsSsnValid(string ssn)
        {
            bool valid = false;

            if (!String.IsNullOrEmpty(ssn))
            {
                // check if PT or FT number, format is xnn-nn-nnnn where x is any letter, n is any digit - just check to see if the first digit is not a digit
                if (Regex.Match(ssn, @"^[a-zA-Z][0-9]{2}-[0-9]{2}-[0-9]{4}$").Success)
                {
                    valid = true;
                }
                else if (Regex.Match(ssn, @"^[0-9]{3}-[0-9]{2}-[0-9]{4}$").Success)
                {
                    valid = true;
                    // The first matching pattern rejects the number and stops the loop. The
                    // repeated-digit pattern needs two digits a and b laid out as aba-ba-baba, so
                    // it catches "121-21-2121" and, when a equals b, "111-11-1111".
                    List<String> illegalRegExPatterns = new List<String>();
                    illegalRegExPatterns.Add(@"(\d)(\d)(\1-\2\1-\2\1\2\1)"); // repeated digits
                    illegalRegExPatterns.Add(@"^000-"); // first three numbers cannot be zeros
                    illegalRegExPatterns.Add(@"^666-"); // first three numbers cannot be 666
                    illegalRegExPatterns.Add(@"-00-"); // second set of numbers cannot be zeros
                    illegalRegExPatterns.Add(@"-0000"); // last set of numbers cannot be zeros
                    illegalRegExPatterns.Add(@"^123-45-6789"); // sequential
                    illegalRegExPatterns.Add(@"^987-65-4321"); // reverse sequential
                    illegalRegExPatterns.Add(@"^078-05-1120"); // Woolworth's wallet specimen
                    illegalRegExPatterns.Add(@"^219-09-9999"); // went viral on internet in 2011 - issued in NH
                    foreach (String pattern in illegalRegExPatterns)
                    {
                        if (Regex.Match(ssn, pattern).Success)
                        {
                            valid = false;
                            break;
                        }
                    }
                }
            }

            return valid;
        }

        #endregion
    }
}
