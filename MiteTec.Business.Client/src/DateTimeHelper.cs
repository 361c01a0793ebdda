using MiteTec.Model.Enumerations;
using System;

namespace MiteTec.Business.Client
{
    /// <summary>
    /// Converts service times into the machine's local time zone for display.
    /// </summary>
    public class DateTimeHelper
    {
        /// <summary>
        /// Format a datetime value in the local timezone
        /// </summary>
        /// <param name="inputDateTime">datetime value to be formatted.</param>
        /// <param name="format">format format of the output</param>
        public static string FormatDateTimeValueWithTimeZone(DateTime inputDateTime, int format)
        {
            string currentUserTimeZoneValue;

            TimeZoneInfo inputDateTimeZone;

            // Utc and Local values convert from their own zones; an Unspecified value is taken as
            // US Central time.
            var inputDateTimeKind = inputDateTime.Kind;
            if (inputDateTimeKind == DateTimeKind.Utc)
            {
                inputDateTimeZone = TimeZoneInfo.Utc;
            }
            else if (inputDateTimeKind == DateTimeKind.Local)
            {
                inputDateTimeZone = TimeZoneInfo.Local;
            }
            else
            {
                inputDateTimeZone = TimeZoneInfo.FindSystemTimeZoneById("Central Standard Time");
            }

            var localTimeZone = TimeZoneInfo.Local;
            // ConvertTime throws if the Kind does not match the source zone, and the checks above
            // keep the two aligned.
            var userTimeZoneDateTime = TimeZoneInfo.ConvertTime(inputDateTime, inputDateTimeZone, localTimeZone);

            // The zone label follows whether daylight saving is in effect at the time shown. mono
            // names zones by abbreviation ("CDT"), which is then the label itself.
            if (localTimeZone.IsDaylightSavingTime(userTimeZoneDateTime))
            {
                currentUserTimeZoneValue = EnumUtil<TimeZoneDesignations>.GetEnumValueStringFromDescription(localTimeZone.DaylightName, true) ?? Designation(localTimeZone.DaylightName);
            }
            else
            {
                currentUserTimeZoneValue = EnumUtil<TimeZoneDesignations>.GetEnumValueStringFromDescription(localTimeZone.StandardName, true) ?? Designation(localTimeZone.StandardName);
            }

            string dateValue = userTimeZoneDateTime.ToShortDateString();
            string timeValueWithoutSec = userTimeZoneDateTime.ToShortTimeString();
            string timeValueWithSec = userTimeZoneDateTime.ToLongTimeString();

            // 0 gives the date and time with seconds, 1 the date and time without seconds, 2 the
            // time only; any other value returns an empty string.
            if (format == 0)
                return dateValue + " " + timeValueWithSec + "  " + currentUserTimeZoneValue;
            else if (format == 1)
                return dateValue + " " + timeValueWithoutSec + "  " + currentUserTimeZoneValue;
            else if (format == 2)
                return timeValueWithSec + "  " + currentUserTimeZoneValue;
            else
                return string.Empty;
}

        /// <summary>
        /// The zone name when it is itself a designation (an abbreviation such as "CDT"), else null.
        /// </summary>
        private static string Designation(string zoneName)
        {
            return Enum.IsDefined(typeof(TimeZoneDesignations), zoneName) ? zoneName : null;
        }

        /// <summary>
        /// Treats the input as Central time whatever its Kind, so a value already in Utc or Local
        /// would be converted wrongly.
        /// </summary>
        public static DateTime AdjustDateTimeValueForTimeZone(DateTime inputDateTime)
        {
            TimeZoneInfo centralZone = TimeZoneInfo.FindSystemTimeZoneById("Central Standard Time");
            TimeZoneInfo localZone = TimeZoneInfo.Local;
            return TimeZoneInfo.ConvertTime(inputDateTime, centralZone, localZone);
        }
    }
}
