/*
 * Serializes, as a data contract, the details of a fault raised on the receiving side: a required
 * message, an optional description, whether the user should contact an administrator, and an
 * ErrorType category. The shorter constructors pass to the four-argument one, filling in an empty
 * description and ErrorType.Unspecified.
 */
using System.Runtime.Serialization;
using MiteTec.Model.Enumerations;

namespace MiteTec.Model.Faults
{
    [DataContract(Namespace = "http://schemas.samples.example/samples/2006/06")]
    public class ReceiverFaultDetail
    {
        #region properties

        private string _message;
        private string _description;
        private bool _contactAdministrator;
        private ErrorType _faultType;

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

        [DataMember(Name = "ContactAdministrator", IsRequired = true, Order = 2)]
        public bool ContactAdministrator
        {
            get { return _contactAdministrator; }
            set { _contactAdministrator = value; }
        }

        /// <summary>
        /// ContactAdministrator also uses Order 2, and with equal Order values the serializer
        /// writes members alphabetically, so ContactAdministrator comes before FaultType.
        /// </summary>
        [DataMember(Name = "FaultType", IsRequired = true, Order = 2)]
        public ErrorType FaultType
        {
            get { return _faultType; }
            set { _faultType = value; }
        }

        #endregion

        #region constructors

        /// <summary>
        /// Example: new ReceiverFaultDetail("Timeout", true) gives an empty Description and
        /// FaultType Unspecified.
        /// </summary>
        public ReceiverFaultDetail(string message, bool contactAdmin)
            : this(message, "", contactAdmin)
        {
        }

        public ReceiverFaultDetail(string message, string description, bool contactAdmin)
            : this(message, description, contactAdmin, ErrorType.Unspecified)
        {
        }

        public ReceiverFaultDetail(string message, string description, bool contactAdmin, ErrorType faultType)
        {
            _message = message;
            _description = description;
            _contactAdministrator = contactAdmin;
            _faultType = faultType;
        }

        #endregion

    }

}
