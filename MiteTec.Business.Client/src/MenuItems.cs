/*
 * Fetches a named menu's items through the current user's web service proxy, returning the
 * service's list unchanged.
 */
using System.Collections.Generic;
using MiteTec.Business.Service.Contracts;

namespace MiteTec.Business.Client
{
    public class MenuItems
    {
        public List<Model.MenuItem> GetMenuItems(string menuName)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetMenuItems(menuName);
        }
    }
}
