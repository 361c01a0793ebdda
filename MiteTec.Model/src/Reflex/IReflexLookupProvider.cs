/*
 * Contract for finding a patient's last order date by SSN, narrowed by ordered test code, by
 * result code and value, or by both.
 */
using System;

namespace MiteTec.Model.Reflex
{
    public interface IReflexLookupProvider
    {
        DateTime? GetLastOrderDate(string ssn, string orderedTestCode);

        DateTime? GetLastOrderDateForResult(string ssn, string resultCode, string resultValue);

        DateTime? GetLastOrderDateForOrderAndResult(string ssn, string orderedTestCode, string resultCode, string resultValue);
    }
}
