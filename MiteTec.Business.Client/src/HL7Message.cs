/*
 * Passes HL7 message operations and interface code lookups through the current user's web service
 * proxy. It fetches messages by listener or by count, updates a message's type or deletes it, and
 * maps a listener's relation and billing codes to model values.
 */
using MiteTec.Model;
using MiteTec.Model.Enumerations;
using System.Collections.Generic;
namespace MiteTec.Business.Client
{
    public class HL7Messages
    {
        #region public Methods
        public List<MiteTec.Model.HL7Message> GetHL7Messages(string listenerId, InterfaceDirection direction, string messageType)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetHL7Messages(listenerId, direction, messageType);
        }

        /// <summary>
        /// count is forwarded unchecked, so zero or negative values reach the service as given.
        /// </summary>
        public List<MiteTec.Model.HL7Message> GetHl7MessagesByCount(int count, InterfaceDirection direction, string messageType)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetHl7MessagesByCount(count, direction, messageType);
        }

        /// <summary>
        /// The elapsed processing time in milliseconds travels with the delete call, so it must be
        /// measured before the message is removed.
        /// </summary>
        public void DeleteHL7Message(MiteTec.Model.HL7Message hl7Message, double processedElapsedTimeMs)
        {
            UserAccess.CurrentUser.PathConnectWebServiceProxy.DeleteHL7Message(hl7Message, processedElapsedTimeMs);
        }

        public void UpdateHL7MessageType(MiteTec.Model.HL7Message hl7Message, string messageType)
        {
            UserAccess.CurrentUser.PathConnectWebServiceProxy.UpdateHL7MessageType(hl7Message, messageType);
        }

        /// <summary>
        /// Translates a listener's interface-specific relation code for the given relationship type
        /// into a PatientRelation.
        /// </summary>
        public PatientRelation GetPatientRelationForInterface(string listenerId, string intfRelation, string relationshipType)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetPatientRelationForInterface(listenerId, intfRelation, relationshipType);
        }

        /// <summary>
        /// Translates a listener's interface billing code into an InterfaceBillingType.
        /// </summary>
        public InterfaceBillingType GetBillingTypeForInterface(string listenerId, string intfBillType)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetBillingTypeForInterface(listenerId, intfBillType);
        }
        #endregion
    }
}
