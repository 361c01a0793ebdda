/*
 * Forwards test catalogue look-ups to the web service proxy of UserAccess.CurrentUser. Every call
 * needs AuthenticateUser to have succeeded first: before that, or after Dispose (when CurrentUser
 * is a new instance), the proxy is null and the call throws NullReferenceException.
 */
using System.Collections.Generic;
using MiteTec.Model;

namespace MiteTec.Business.Client
{
    /// <summary>
    /// Test catalogue look-ups over the service proxy for the current user.
    /// </summary>
    public class Tests
    {
        public List<Test> SearchTestsByTestCode(string accountNo, string testCode)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.SearchTestsByTestCode(accountNo, testCode);
        }

        public List<TestAOEQuestion> GetTestAOEQuestions(string testCode)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetTestAOEQuestions(testCode);
        }

        public List<TestIcdDefault> GetTestIcdDefaults(string testCode)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetTestIcdDefaults(testCode);
        }

        public List<Model.TestRule.TestRule> GetTestRules(string testCode)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetTestRules(testCode);
        }
    }
}
