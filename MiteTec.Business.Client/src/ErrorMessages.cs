/*
 * Holds fixed user-facing error texts keyed by ErrorType, plus two contact footers. The static
 * constructor fills them once, before any static member is first read.
 */
using MiteTec.Model.Enumerations;
using System.Collections.Generic;

namespace MiteTec.Business.Client
{
    public class ErrorMessages
    {
        #region Constructors
        /// <summary>
        /// Entries are added with Dictionary.Add, so each ErrorType may appear only once. A
        /// duplicate key would throw during type initialization and leave the whole class unusable.
        /// </summary>
        static ErrorMessages()
        {
            ErrorMessages.Messages.Add(ErrorType.NetworkConnection, "The connection to the web services has been disrupted, please try again later.");
            ErrorMessages.Messages.Add(ErrorType.DoctorLookupError, "The application has encountered an error while trying to look up the doctors.");
            ErrorMessages.Messages.Add(ErrorType.ReportLookupError, "The application has encountered an error while trying to look up the report(s).");
            ErrorMessages.Messages.Add(ErrorType.PatientLookupError, "The application has encountered an error while trying to look up the patient.");
            ErrorMessages.Messages.Add(ErrorType.ClientServiceInsertError, "Invalid Event Code returned from Client Service Event insert.");
            ErrorMessages.Messages.Add(ErrorType.Unspecified, "The application has encountered an unspecified error, please try again.");
            ErrorMessages.Messages.Add(ErrorType.DataAccess, "The application has encountered an error while trying to access data.");

            ErrorMessages.ITSupportFooter = "If you have received this message multiple times, please contact MiteTec IS Support at 555-555-0100.";
            ErrorMessages.ClientServicesFooter = "If you have received this message multiple times, please contact Client Services at 555-555-0199.";
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The property initializer runs before the static constructor body, so the dictionary
        /// exists when Add is called. Only seven ErrorType values are filled, and reading any other
        /// through the indexer throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<ErrorType, string> Messages { get; private set; } = new Dictionary<ErrorType, string>();
        public static string ITSupportFooter { get; private set; }
        public static string ClientServicesFooter { get; private set; }
        #endregion


    }
}
