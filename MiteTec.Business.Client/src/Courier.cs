/*
 * Gives courier location and schedule lookups through the current user's web service proxy. Three
 * methods hand back the service result directly. GetCourierSchedule also rewrites the display
 * times of each fetched entry in place and returns that same list. UpdateCourierTimes formats
 * Stop_DateTime with DateTimeHelper format 2, which gives the time with seconds plus a zone label.
 * It writes the result into either Cutoff_Time or Pickup_Time, depending on Will_Call.
 */
using System;
using System.Collections.Generic;
using MiteTec.Business.Service.Contracts;
using MiteTec.Model;
using MiteTec.Model.Enumerations;

namespace MiteTec.Business.Client
{
    public class Courier
    {
        #region Public Methods
        public bool IsCourierCallInLocation(string locationCode, string locationType)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.IsCourierCallInLocation(locationCode, locationType);
        }

        public DateTime? GetCourierCutoffTime(string locationCode, string locationType)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetCourierCutoffTime(locationCode, locationType);
        }

        public DateTime? GetCourierNextPickupTime(string locationCode, string locationType)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetCourierNextPickupTime(locationCode, locationType);
        }

        public List<CourierSchedule> GetCourierSchedule(bool isCallInLocation, string locationCode, string locationType, string timeZoneLocal, string timeDesignationLocal)
        {
            List<CourierSchedule> courierSchedule = UserAccess.CurrentUser.PathConnectWebServiceProxy.GetCourierSchedule(isCallInLocation, locationCode, locationType);
            UpdateCourierTimes(courierSchedule);
            return courierSchedule;
        }        
        #endregion

        #region Private Methods
        /// <summary>
        /// Mutates the entries of the list it is given. A null list is skipped, so the caller still
        /// receives null.
        /// </summary>
        private void UpdateCourierTimes(List<CourierSchedule> courierSchedule)
        {
            if (courierSchedule != null)
            {
                foreach (CourierSchedule scheduleEntry in courierSchedule)
                {
                    // Entries whose Route_No is "95" keep whatever Cutoff_Time and Pickup_Time the
                    // service returned.
                    if (scheduleEntry.Route_No != "95")
                    {
                        // Will-call entries show the stop time as a cutoff and clear the pickup
                        // time. Other entries show it as a pickup and clear the cutoff, so at most
                        // one of the two is non-empty.
                        if (scheduleEntry.Will_Call)
                        {
                            scheduleEntry.Cutoff_Time = DateTimeHelper.FormatDateTimeValueWithTimeZone(scheduleEntry.Stop_DateTime, 2);
                            scheduleEntry.Pickup_Time = "";
                        }
                        else
                        {
                            scheduleEntry.Pickup_Time = DateTimeHelper.FormatDateTimeValueWithTimeZone(scheduleEntry.Stop_DateTime, 2);
                            scheduleEntry.Cutoff_Time = "";
                        }
                    }
                }
            }

        }
        #endregion
    }
}
