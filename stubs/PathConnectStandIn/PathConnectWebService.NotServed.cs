// Stand-in for the PathConnect web service and its SiteMinder sign-in page, which can't be had here.
// This file: the operations the stand-in does not serve (yet). Each throws NotSupportedException,
// which reaches the client as a fault naming the operation. To serve one, move it to
// PathConnectWebService.cs and make it work on the data.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ChargeLookup.Model;
using MiteTec.Model;
using MiteTec.Model.Enumerations;
using PathSys.AbnBuilder.Model;

namespace PathConnectStandIn
{
    public partial class PathConnectWebService
    {
        private static Exception NotServed([CallerMemberName] string operation = null)
        {
            return new NotSupportedException(operation + " is not served by the PathConnect stand-in.");
        }

        public string GetData(int value)
        {
            throw NotServed();
        }

        public string[] CheckClaims()
        {
            throw NotServed();
        }

        public bool ChangePassword(string username, string oldPassword, string newPassword)
        {
            throw NotServed();
        }

        public bool AcceptLicenseAgreement(DateTime agreementDateTime)
        {
            throw NotServed();
        }

        public bool IsClientValid(string accountNo)
        {
            throw NotServed();
        }

        public bool IsClientValidForReporting(string accountNo)
        {
            throw NotServed();
        }

        public bool IsPscValid(string pscCode)
        {
            throw NotServed();
        }

        public EligibilityResult CheckInsuranceEligibility(Patient patient, PatientInsurance ins)
        {
            throw NotServed();
        }

        public List<TestMenu> LoadTestMenus(string accountNo, bool loadTemplates)
        {
            throw NotServed();
        }

        public void SaveFavoriteTests(string accountNo, TestMenu favoritesMenu)
        {
            throw NotServed();
        }

        public List<Test> SearchTestsByExternalTestCode(string accountNo, string testCode)
        {
            throw NotServed();
        }

        public List<Test> SearchTestsByCptCode(string accountNo, string cptCode)
        {
            throw NotServed();
        }

        public List<Test> SearchTestsByDescription(string accountNo, string description)
        {
            throw NotServed();
        }

        public List<Test> SearchTestsByAccessionType(string accountNo, string accessionType)
        {
            throw NotServed();
        }

        public List<Test> SearchTestsByChartable(string accountNo, bool chartable)
        {
            throw NotServed();
        }
    }
}
