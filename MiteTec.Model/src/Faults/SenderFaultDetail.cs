/*
 * Serializes, as a data contract, the details of a fault caused by the caller: a required message,
 * an optional description and the names of the failed body elements. The FailedBodyElements list
 * starts empty, and the constructors replace it only when given a non-null list. So the
 * one-argument constructor and a null argument both leave an empty list rather than null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MiteTec.Model.Faults
{
    [DataContract(Namespace = "http://schemas.samples.example/samples/2006/06")]
    public class SenderFaultDetail
    {
        #region fields

        private string _message;
        private string _description;
        /// <summary>
        /// Starts as an empty list so constructor-built instances never hold null; the public
        /// setter can still assign null.
        /// </summary>
        private List<string> _failedBodyElements = new List<string>();

        #endregion

        #region properties

        [DataMember(Name = "Message", IsRequired = true, Order = 0)]
        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }

        [DataMember(Name = "Description", IsRequired = false, Order = 1)]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        [DataMember(Name = "FailedBodyElements", IsRequired = true, Order = 2)]
        public List<string> FailedBodyElements
        {
            get { return _failedBodyElements; }
            set { _failedBodyElements = value; }
        }

        #endregion

        #region constructors

        public SenderFaultDetail(string message,
                                 List<string> bodyElements)
            : this(message, "", bodyElements)
        {

        }

        public SenderFaultDetail(string message)
            : this(message, "", null)
        {
        }

        public SenderFaultDetail(string message, string description, List<string> bodyElements)
        {
            _message = message;
            _description = description;
            if (bodyElements != null)
            {
                // Stores the caller's list by reference, so later changes the caller makes to it
                // show up in this fault detail.
                _failedBodyElements = bodyElements;
            }
        }

        #endregion

    }
}
