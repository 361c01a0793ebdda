/*
 * Wraps the current user's web service proxy for custom panel work: listing an account's panels,
 * creating and updating panels, and adding or removing single test codes on a panel. Every call
 * goes straight to UserAccess.CurrentUser's proxy with no local state.
 */
using System;
using MiteTec.Model;

namespace MiteTec.Business.Client
{
    public class CustomPanels
    {
        public CustomPanelList GetCustomPanelsByAccount(String account)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetCustomPanelsByAccount(account);
        }

        public int InsertCustomPanel(MiteTec.Model.CustomPanel newPanel)
        {
            // Inserts and updates are stamped with the user's PathSys initials, or with the user
            // name when those initials are null.
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.InsertCustomPanel(newPanel, UserAccess.CurrentUser.UserInfo.PathSysInits ?? UserAccess.CurrentUser.UserInfo.UserName);
        }

        public void UpdateCustomPanel(MiteTec.Model.CustomPanel customPanel, bool activeFlag)
        {
            // activeFlag is passed unchanged to the service along with the panel and the stamping
            // user.
            UserAccess.CurrentUser.PathConnectWebServiceProxy.UpdateCustomPanel(customPanel, UserAccess.CurrentUser.UserInfo.PathSysInits ?? UserAccess.CurrentUser.UserInfo.UserName, activeFlag);
        }

        public void InsertCustomPanelTest(MiteTec.Model.CustomPanel customPanel, string testCode)
        {
            UserAccess.CurrentUser.PathConnectWebServiceProxy.InsertCustomPanelTest(customPanel, testCode);
        }

        public void RemoveCustomPanelTest(MiteTec.Model.CustomPanel customPanel, string testCode)
        {
            UserAccess.CurrentUser.PathConnectWebServiceProxy.RemoveCustomPanelTest(customPanel, testCode);
        }
    }
}
