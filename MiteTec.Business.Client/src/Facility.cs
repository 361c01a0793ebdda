/*
 * Looks up one facility by its code through the current user's web service proxy.
 */
using MiteTec.Model;
namespace MiteTec.Business.Client
{
    public class Facilities
    {
        public MiteTec.Model.Facility GetFacilityByCode(string FacilityCode)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetFacilityByCode(FacilityCode);
        }
    }
}
