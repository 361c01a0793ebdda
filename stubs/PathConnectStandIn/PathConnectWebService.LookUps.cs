// Stand-in for the PathConnect web service and its SiteMinder sign-in page, which can't be had here.
// This file: the look-up operations (doctors, client accounts, facilities, localities, insurance
// payors, ICD codes), over the loaded data.
using System.Linq;
using MiteTec.Model;

namespace PathConnectStandIn
{
    public partial class PathConnectWebService
    {
        /// <summary>
        /// The insurance payor whose code (PathSysCode) is the given one; null when there is none.
        /// </summary>
        public InsurancePayor GetInsurancePayorByMiteTecCode(string miteTecCode)
        {
            CurrentUser();
            lock (_data)
            {
                return _data.InsurancePayors.FirstOrDefault(p => p.PathSysCode == miteTecCode);
            }
        }
    }
}
