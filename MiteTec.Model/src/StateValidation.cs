/*
 * Validates two-letter state or province abbreviations against a fixed list.
 */
using System;
using System.Collections.Generic;

namespace MiteTec.Model
{
    public static class StateValidation
    {
        /// <summary>
        /// Holds 72 upper-case codes; matching is exact, so entries must stay upper case to match
        /// the uppercased input.
        /// </summary>
        private static List<String> ValidStates { get; } =
            new List<String>{"AA", "AB", "AE", "AK", "AL", "AP", "AR",
                                "AS", "AZ", "BC", "CA", "CO", "CT", "DC",
                                "DE", "FL", "FM", "GA", "GU", "HI", "IA",
                                "ID", "IL", "IN", "KS", "KY", "LA", "MA",
                                "MB", "MD", "ME", "MH", "MI", "MN", "MO",
                                "MP", "MS", "MT", "NB", "NC", "ND", "NE",
                                "NH", "NJ", "NL", "NM", "NS", "NV", "NY",
                                "OH", "OK", "ON", "OR", "PA", "PE", "PR",
                                "PW", "QC", "RI", "SC", "SD", "SK", "TN",
                                "TX", "UT", "VA", "VI", "VT", "WA", "WI",
                                "WV", "WY"};

        /// <summary>
        /// Extension method on string: null gives false and case is ignored by uppercasing the
        /// input, so tx passes, but spaces are not trimmed, so " TX" fails.
        /// </summary>
        public static bool IsStateAbbreviationValid(this string state)
        {
            return state != null && ValidStates.Exists(s => s == state.ToUpper());
        }
    }
}
