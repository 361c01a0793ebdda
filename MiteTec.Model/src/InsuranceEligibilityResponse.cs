/*
 * Holds the raw request and response text of an insurance eligibility check, along with the
 * interpreted result.
 */
using System;
using MiteTec.Model.Enumerations;

namespace MiteTec.Model
{
    public class InsuranceEligibilityResponse
    {
        public String RawResponseText { get; set; }
        public EligibilityResult EligibilityResult { get; set; }
        public String EligibilityResultDetails { get; set; }
        public DateTime Timestamp { get; set; }
        public String RawRequest { get; set; }
        /// <summary>
        /// Every constructor ends here, stamping local time and starting the result as Inconclusive
        /// with empty details; the shorter ones pass empty request and response text.
        /// </summary>
        public InsuranceEligibilityResponse(string message, String responseText)
        {
            Timestamp = DateTime.Now;
            RawRequest = message;
            RawResponseText = responseText;
            EligibilityResult = EligibilityResult.Inconclusive;
            EligibilityResultDetails = "";
        }
        public InsuranceEligibilityResponse(String responseText)
            : this("", responseText)
        {
        }
        public InsuranceEligibilityResponse()
            : this("")
        {
        }
    }
}
