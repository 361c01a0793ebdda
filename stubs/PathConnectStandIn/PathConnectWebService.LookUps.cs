// Stand-in for the PathConnect web service and its SiteMinder sign-in page, which can't be had here.
// This file: the look-ups area's operations (doctors), over the loaded data.
using System.Linq;
using MiteTec.Model;

namespace PathConnectStandIn
{
    public partial class PathConnectWebService
    {
        /// <summary>
        /// The doctor with this code; null when there is none.
        /// </summary>
        public Doctor GetDoctorByDoctorCode(string doctorCode)
        {
            CurrentSession();
            lock (_data)
            {
                return _data.Doctors.FirstOrDefault(d => d.DoctorCode == doctorCode);
            }
        }
    }
}
