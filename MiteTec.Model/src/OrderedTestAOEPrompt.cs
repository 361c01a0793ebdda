/*
 * Holds one ordered test's answer to an AOE question. The constructors copy the question's
 * settings, and the AOEResult and AOEResultValue setters send incoming answers through
 * SetAOEResultValue. That method rewrites dates to MM/dd/yyyy and list entries to their allowed
 * codes, then writes them onto the result object. The validation rules on AOEResultValue then
 * check that an answer is present, that it fits its DataType and that it is ASCII text, and
 * GetAOEResultValueForDisplay turns a stored code back into its allowed text. AOEResult must be
 * assigned before AOEResultValue is set, because the value is kept on that object. CompareTo
 * orders prompts by result sequence, then by prompt sequence.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using MiteTec.Model.Enumerations;

namespace MiteTec.Model
{
    /// <summary>
    /// A response to a AOE question.
    /// </summary>
    [DataContract(Namespace = "http://schemas.lab.example/connect/2008/08")]
    public class OrderedTestAOEPrompt : DomainObject, IComparable<OrderedTestAOEPrompt>
    {
        private string _resultCode;
        private string _resultText;
        private int _resultSequence;
        private AOEDataType _dataType;
        private string _units;
        private bool _isRequired;
        private bool _isVisible;
        private string _defaultValue;
        private string _aoeErrorMessage;
        private string _inputMask;
        private int _minValue;
        private int _maxValue;
        private int _promptSequence;
        private List<TestAOEAllowedValue> _allowedValues;
        /// <summary>
        /// The answer object that SetAOEResultValue writes to; neither constructor sets it, so it
        /// stays null until AOEResult is assigned.
        /// </summary>
        private OrderedTestAOEResult _aoeResult;

        #region Properties

        [DataMember]
        public string ResultCode
        {
            get { return _resultCode; }
            set
            {
                // Like every setter here, this stores and notifies only when the value differs, so
                // assigning the same value again raises nothing.
                if (value != _resultCode)
                {
                    _resultCode = value;
                    NotifyPropertyChanged("ResultCode");
                }
            }
        }

        [DataMember]
        public string ResultText
        {
            // The stored text is used as a format string with the result sequence as {0}: a stored
            // "Sample {0}" with ResultSequence 2 reads back as "Sample 2", and text without a
            // placeholder comes back unchanged. The setter compares against the raw stored text,
            // not the formatted one.
            get { return string.Format(_resultText, _resultSequence);}
            set
            {
                if (value != _resultText)
                {
                    _resultText = value;
                    NotifyPropertyChanged("ResultText");
                }
            }
        }

        [DataMember]
        public int ResultSequence
        {
            get { return _resultSequence; }
            set
            {
                if (value != _resultSequence)
                {
                    _resultSequence = value;
                    NotifyPropertyChanged("ResultSequence");
                }
            }
        }

        [DataMember]
        public AOEDataType DataType
        {
            get { return _dataType; }
            set
            {
                if (value != _dataType)
                {
                    _dataType = value;
                    NotifyPropertyChanged("DataType");
                }
            }
        }

        [DataMember]
        public string Units
        {
            get { return _units; }
            set
            {
                if (value != _units)
                {
                    _units = value;
                    NotifyPropertyChanged("Units");
                }
            }
        }

        [DataMember]
        public bool IsRequired
        {
            get { return _isRequired; }
            set
            {
                if (value != _isRequired)
                {
                    _isRequired = value;
                    // Also announces AOEResult and AOEResultValue, because the required-response
                    // rule on AOEResultValue reads IsRequired.
                    NotifyPropertyChanged("IsRequired", "AOEResult", "AOEResultValue");
                }
            }
        }

        [DataMember]
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (value != _isVisible)
                {
                    _isVisible = value;
                    NotifyPropertyChanged("IsVisible");
                }
            }
        }

        [DataMember]
        public string DefaultValue
        {
            get { return _defaultValue; }
            set
            {
                if (value != _defaultValue)
                {
                    _defaultValue = value;
                    NotifyPropertyChanged("DefaultValue");
                }
            }
        }

        [DataMember]
        public string AOEErrorMessage
        {
            get { return _aoeErrorMessage; }
            set
            {
                if (value != _aoeErrorMessage)
                {
                    _aoeErrorMessage = value;
                    NotifyPropertyChanged("AOEErrorMessage");
                }
            }
        }

        [DataMember]
        public string InputMask
        {
            get { return _inputMask; }
            set
            {
                if (value != _inputMask)
                {
                    _inputMask = value;
                    NotifyPropertyChanged("InputMask");
                }
            }
        }

        [DataMember]
        public int MinValue
        {
            get { return _minValue; }
            set
            {
                if (value != _minValue)
                {
                    _minValue = value;
                    NotifyPropertyChanged("MinValue");
                }
            }
        }

        [DataMember]
        public int MaxValue
        {
            get { return _maxValue; }
            set
            {
                if (value != _maxValue)
                {
                    _maxValue = value;
                    NotifyPropertyChanged("MaxValue");
                }
            }
        }
        
        [DataMember]
        public int PromptSequence
        {
            get { return _promptSequence; }
            set
            {
                if (value != _promptSequence)
                {
                    _promptSequence = value;
                    NotifyPropertyChanged("PromptSequence");
                }
            }
        }

        [DataMember]
        public List<TestAOEAllowedValue> AllowedValues
        {
            get { return _allowedValues; }
            set
            {
                // Compared by reference, so a different list holding the same items still counts
                // as a change.
                if (value != _allowedValues)
                {
                    _allowedValues = value;
                    NotifyPropertyChanged("AllowedValues");
                }
            }
        }

        [DataMember]
        public OrderedTestAOEResult AOEResult
        {
            get { return _aoeResult; }
            set
            {
                if (value != _aoeResult) {
                    _aoeResult = value;

                    // A non-null result has its ResultValue normalized at once, so an answer that
                    // arrives with the object gets the same date and list-code rewriting as one
                    // typed in.
                    if (value != null)
                        SetAOEResultValue(value.ResultValue);

                    NotifyPropertyChanged("AOEResult", "AOEResultValue");
                }
            }
        }

        public string AOEResultValue
        {
            get
            {
                // Reads through to the result object and gives null when none is assigned; the
                // required rule treats null as no response.
                string results = null;

                if (_aoeResult != null)
                    results = _aoeResult.ResultValue;

                return results;
            }
            set
            {
                // Compares the raw input with the stored, already normalized value; both the
                // comparison and the write go through the result object.
                if (value != _aoeResult.ResultValue)
                {
                    SetAOEResultValue(value);
                    NotifyPropertyChanged("AOEResult", "AOEResultValue");
                }
            }
        }

        /// <summary>
        /// Writes a normalized form of value to the result according to DataType. hit records
        /// whether a normalized form was produced; when none was, the input is stored as given, so
        /// the validation rules can still reject it.
        /// </summary>
        private void SetAOEResultValue(string value) {
            bool hit = false;

            if (DataType == AOEDataType.Date) {
                // A null or empty date clears the answer to an empty string rather than leaving
                // null.
                if (string.IsNullOrEmpty(value))
                {
                    _aoeResult.ResultValue = string.Empty;
                    hit = true;
                }
                else
                {
                    DateTime resultDate;
                    // Tries general en-US parsing first and the compact yyyyMMdd form second.
                    // Either result is written back as MM/dd/yyyy, which the Date check in
                    // CheckAOEResultValue parses with the same culture.
                    if (DateTime.TryParse(value, _provider, DateTimeStyles.AssumeLocal, out resultDate))
                    {
                        _aoeResult.ResultValue = resultDate.ToString("MM/dd/yyyy", _provider);
                        hit = true;
                    }
                    else if (DateTime.TryParseExact(value, "yyyyMMdd", _provider, DateTimeStyles.AssumeLocal, out resultDate))
                    {
                        _aoeResult.ResultValue = resultDate.ToString("MM/dd/yyyy", _provider);
                        hit = true;
                    }
                }

            } else if (DataType == AOEDataType.List || DataType == AOEDataType.TestSource) {
                // A single-choice answer may be given as an allowed code or as its text; a match
                // is stored as the code, and anything else falls through to the raw store below.
                string resultValue = GetMatchedAoeResultValue(value);

                if (resultValue != null) {
                    _aoeResult.ResultValue = resultValue;
                    hit = true;
                }

            } else if (DataType == AOEDataType.MultiList &&
                       !string.IsNullOrEmpty(value)) {

                List<string> resultValues = new List<string>();

                // Multi-select answers are separated by periods. Empty pieces are dropped, and
                // each remaining piece is mapped to its code, with unmatched pieces left out. With
                // allowed entries A/Alpha and B/Blue, the input "alpha.Blue.x" becomes "A.B".
                foreach (string s in value.Split(new[] {"."},
                                                 StringSplitOptions.RemoveEmptyEntries)) {
                    string resultValue = GetMatchedAoeResultValue(s);

                    if (resultValue != null)
                        resultValues.Add(resultValue);
                }

                // The joined codes are stored only if at least one piece matched; otherwise the
                // fallback below keeps the raw input.
                if (resultValues.Count > 0) {
                    _aoeResult.ResultValue = string.Join(".", resultValues.ToArray());
                    hit = true;
                }
            }

            // Other data types, and a null or empty MultiList answer, also arrive here and are
            // stored unchanged.
            if (!hit)
                _aoeResult.ResultValue = value;
        }

        /// <summary>
        /// Case-insensitive match against either an allowed value's code or its text; returns the
        /// code, or null when nothing matches or AllowedValues or the value is null.
        /// </summary>
        private string GetMatchedAoeResultValue(string value) {
            string retVal =
                 null;

            if (AllowedValues != null && value != null)
            {
                // The first allowed entry, in list order, whose code or text matches wins, so a
                // duplicated text resolves to the earlier code.
                var aoeMatch = AllowedValues.Where(
                    v => v.ResultValue.ToUpper() == value.ToUpper() || 
                        (!string.IsNullOrEmpty(v.ResultText) && v.ResultText.ToUpper() == value.ToUpper())).FirstOrDefault();

                if (aoeMatch != null)
                    retVal = aoeMatch.ResultValue;
            }

            return retVal;
        }

        /// <summary>
        /// Check if the passed in value is one of the allowed values for this test AOE.  Only makes sense for List types.  Otherwise it will return true.
        /// </summary>
        /// <param name="value">Value to check for in the allowed values.</param>
        /// <returns>True if value is allowed for the AOE question or the question is not a list type that requires a particular response.</returns>
        public bool HasAllowedValue(string value)
        {
            bool retVal;

            if (DataType == AOEDataType.List || DataType == AOEDataType.TestSource)
            {
                // Uses the same case-insensitive code-or-text comparison as
                // GetMatchedAoeResultValue, so a text answer counts as allowed before it is
                // rewritten to its code.
                var aoeMatch = AllowedValues.Where(
                    v => v.ResultValue.ToUpper() == value.ToUpper()
                        || (!string.IsNullOrEmpty(v.ResultText) && v.ResultText.ToUpper() == value.ToUpper())).FirstOrDefault();

                retVal = aoeMatch != null;
            }
            else
            {
                //not a list type so there's no static response that the value must match up to
                retVal = true;
            }

            return retVal;
        }

        public string GetAOEResultValueForDisplay()
        {
            return GetAOEResultValueForDisplay(true);
        }

        public string GetAOEResultValueForDisplay(bool showTextAndCode)
        {
            string retVal = null;

            if (AOEResult != null)
            {
                if (AllowedValues != null)
                {
                    // Looks up the stored value with an exact, case-sensitive comparison, which
                    // suits values that SetAOEResultValue has already turned into codes.
                    var aoeMatch = AllowedValues.Where(v => v.ResultValue == AOEResult.ResultValue).FirstOrDefault();

                    // Text is shown only when it differs from the code, ignoring case. With code B
                    // and text Blue the result is "Blue (B)", or just "Blue" when showTextAndCode
                    // is false. An entry whose text equals its code, and any unmatched answer,
                    // fall back to the stored value.
                    if (aoeMatch != null && !string.IsNullOrEmpty(aoeMatch.ResultText) && aoeMatch.ResultText.ToUpper() != AOEResult.ResultValue.ToUpper())
                    {
                        if (showTextAndCode)
                        {
                            retVal = string.Format("{0} ({1})", aoeMatch.ResultText, AOEResult.ResultValue);
                        }
                        else
                        {
                            retVal = string.Format("{0}", aoeMatch.ResultText);
                        }
                    }
                }

                if (retVal == null)
                    retVal = _aoeResult.ResultValue;
            }

            // An absent result or a null value displays as an empty string, never as null.
            return retVal ?? "";
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// Chains with result sequence 0, so a {0} placeholder in ResultText reads back as 0.
        /// </summary>
        public OrderedTestAOEPrompt(TestAOEQuestion aoeQuestion) : this(aoeQuestion, 0)
        {
        }

        #endregion

        /// <summary>
        /// Dates are parsed and formatted with fixed en-US rules, so stored answers do not depend
        /// on the machine's current culture.
        /// </summary>
        private readonly IFormatProvider _provider = CultureInfo.CreateSpecificCulture("en-US");

        /// <summary>
        /// Copies the question's settings through the public setters, so each one raises its change
        /// notice; the answer itself is left unset. resultSequence feeds both ResultText formatting
        /// and CompareTo.
        /// </summary>
        public OrderedTestAOEPrompt(TestAOEQuestion aoeQuestion, int resultSequence)
        {
            // A question without its own error message gets a generic one, which then becomes the
            // message of the format rule in CreateRules.
            if (string.IsNullOrEmpty(aoeQuestion.AOEErrorMessage))
            {
                _aoeErrorMessage = "The response to this question is not valid.";
            }
            else
            {
                _aoeErrorMessage = aoeQuestion.AOEErrorMessage;
            }
            ResultCode = aoeQuestion.ResultCode;
            ResultText = aoeQuestion.ResultText;
            ResultSequence = resultSequence;
            DataType = aoeQuestion.DataType;
            Units = aoeQuestion.Units;
            IsRequired = aoeQuestion.IsRequired;
            IsVisible = aoeQuestion.IsVisible;
            DefaultValue = aoeQuestion.DefaultValue;
            InputMask = aoeQuestion.InputMask;
            MinValue = aoeQuestion.MinValue;
            MaxValue = aoeQuestion.MaxValue;
            PromptSequence = aoeQuestion.Sequence;
            AllowedValues = aoeQuestion.AllowedValues;
        }

        #region Validation

        /// <summary>
        /// All three rules report on AOEResultValue. A response is required only when the prompt is
        /// both required and visible. The DataType check runs only on a non-empty answer, and its
        /// message is AOEErrorMessage as read when this list is built. The third rule passes the
        /// answer to IsAscii.
        /// </summary>
        protected override List<Rule> CreateRules()
        {
            return new List<Rule>
                       {
                           new SimpleRule("AOEResultValue",
                                          "A response is required to this question.", () =>
                                          !(IsRequired && IsVisible) ||
                                          !string.IsNullOrEmpty(AOEResultValue)),
                           new SimpleRule("AOEResultValue",
                                          AOEErrorMessage, () =>
                                          string.IsNullOrEmpty(AOEResultValue) ||
                                          CheckAOEResultValue()),
                           new SimpleRule("AOEResultValue",
                                          "This response must be International English text only.", () =>
                                          IsAscii(AOEResultValue))
                       };
        }

        /// <summary>
        /// Returns false when there is no answer; otherwise retVal holds the verdict of the branch
        /// chosen by DataType.
        /// </summary>
        private bool CheckAOEResultValue()
        {
            bool retVal = false;

            if (AOEResult != null && AOEResultValue != null)
            {
                switch (DataType)
                {
                    // Passes when any allowed value, read as a regular expression, matches
                    // somewhere in the answer. Regex.IsMatch is not anchored, so only patterns
                    // with ^ and $ constrain the whole answer. With an empty list the check fails.
                    case AOEDataType.RegEx:

                        foreach (var v in AllowedValues)
                        {
                            retVal = retVal || Regex.IsMatch(AOEResultValue, v.ResultValue);
                        }
                        break;

                    case AOEDataType.Integer:

                        int AOEResultValueIntHolder;
                        // The range is applied only when MinValue is below MaxValue. With 1 and
                        // 10, "12" fails and "7" passes; with both at 0, any integer passes.
                        retVal = int.TryParse(AOEResultValue, out AOEResultValueIntHolder);

                        if (retVal)
                        {
                            if (MinValue < MaxValue)
                            {
                                retVal = AOEResultValueIntHolder >= MinValue && AOEResultValueIntHolder <= MaxValue;
                            }
                        }

                        break;

                    case AOEDataType.Date:

                        DateTime dt;
                        // Answers that SetAOEResultValue could parse were already rewritten to
                        // MM/dd/yyyy, so this fails mainly on input that was stored raw.
                        retVal = DateTime.TryParse(AOEResultValue, _provider, DateTimeStyles.AssumeLocal, out dt);

                        break;

                    // Exact, case-sensitive code comparison. List and TestSource answers typed as
                    // text were already turned into codes, but IntegerRange answers are not
                    // rewritten and must equal a code exactly.
                    case AOEDataType.List:
                    case AOEDataType.TestSource:
                    case AOEDataType.IntegerRange:

                        foreach (var v in AllowedValues)
                        {
                            retVal = retVal || v.ResultValue == AOEResultValue;
                        }

                        break;
                    case AOEDataType.MultiList:
                        
                        // Starts valid and turns false on an empty piece, as in "A..B" or with a
                        // trailing period, and on any piece that matches no allowed code or text,
                        // ignoring case. Once false, it stays false.
                        retVal = true;
                        var values = AOEResultValue.Split('.');

                        foreach (string value in values) {
                            if(string.IsNullOrEmpty(value)) {
                                retVal = false;
                            }
                            else if (value == "NONE")
                            {
                                // The case-sensitive NONE passes only as the only piece, and even
                                // then it must itself be an allowed entry.
                                retVal = values.Count() == 1;
                            }

                            if (retVal) {
                                retVal = AllowedValues.Any(
                                    v => v.ResultValue.ToUpper() == value.ToUpper() || 
                                        (!string.IsNullOrEmpty(v.ResultText) && v.ResultText.ToUpper() == value.ToUpper()));
                            }
                        }

                        break;

                    default:

                        // Other types check only the length: with MaxValue 20 a 21-character
                        // answer fails, and a MaxValue of 0 or less means no limit.
                        if (MaxValue > 0)
                        {
                            retVal = AOEResultValue.Length <= MaxValue;
                        }
                        else
                        {
                            retVal = true;
                        }
                        
                        break;
                }
            }

            return retVal;
        }

        #endregion

        #region IComparable<OrderedTestAOEPrompt> Members

        /// <summary>
        /// A null other compares as equal rather than as lower.
        /// </summary>
        public int CompareTo(OrderedTestAOEPrompt other)
        {
            int retVal = 0;

            if (other != null)
            {
                retVal = ResultSequence.CompareTo(other.ResultSequence);

                if (retVal == 0)
                {
                    retVal = PromptSequence.CompareTo(other.PromptSequence);
                }
            }

            return retVal;
        }

        #endregion
    }
}
