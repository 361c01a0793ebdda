/*
 * Looks up ICD-9 and ICD-10 diagnosis codes through the current user's web service proxy. Lookups
 * work by code, by description or by search text, and return inclusion and exclusion lists for a
 * CPT code. Every code, description and search lookup passes leafOnly on to the service.
 * GetIcd10CodeFromIcd9Code returns crosswalk matches, and GetCodingSystemDescription is the one
 * method computed locally.
 */
using MiteTec.Business.Service.Contracts;
using MiteTec.Model;
using System.Collections.Generic;
namespace MiteTec.Business.Client
{
    // NOTE: This class is tightly coupled to UserAccess singleton & to IPathConnectWebService auto-generated proxy code.
    //       It is bad practice to use a singleton but I do not see a way to avoid it otherwise.
    //       Cut and paste coding is also not a good practice but I can't find a way to create .NET 4.0.3 proxy code that
    //       will work with the existing .NET 4.5.2 client.
    public class IcdCodes
    {

        #region Public Methods
        /// <summary>
        /// Single-code lookups return one IcdCode, while the search methods below return a list.
        /// </summary>
        public MiteTec.Model.IcdCode GetIcd9CodeByCode(string icd9Code, bool leafOnly)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetIcd9CodeByCode(icd9Code, leafOnly);
        }

        public MiteTec.Model.IcdCode GetIcd10CodeByCode(string icd10Code, bool leafOnly)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetIcd10CodeByCode(icd10Code, leafOnly);
        }

        public List<MiteTec.Model.IcdCode> GetIcd9CodeBySearch(string match, bool leafOnly)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetIcd9CodeBySearch(match, leafOnly);
        }

        public List<MiteTec.Model.IcdCode> GetIcd10CodeBySearch(string match, bool leafOnly)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetIcd10CodeBySearch(match, leafOnly);
        }

        public MiteTec.Model.IcdCode GetIcd9CodeByDescription(string icd9Description, bool leafOnly)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetIcd9CodeByDescription(icd9Description, leafOnly);
        }

        public MiteTec.Model.IcdCode GetIcd10CodeByDescription(string icd10Description, bool leafOnly)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetIcd10CodeByDescription(icd10Description, leafOnly);
        }

        /// <summary>
        /// Inclusion and exclusion lists keyed by a CPT code, with one method per coding version
        /// and direction. None of these take leafOnly.
        /// </summary>
        public List<MiteTec.Model.IcdCode> GetLmrpInclusionsIcd9(string cptCode)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetLmrpInclusionsIcd9(cptCode);
        }

        public List<MiteTec.Model.IcdCode> GetLmrpExclusionsIcd9(string cptCode)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetLmrpExclusionsIcd9(cptCode);
        }

        public List<MiteTec.Model.IcdCode> GetLmrpInclusionsIcd10(string cptCode)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetLmrpInclusionsIcd10(cptCode);
        }

        public List<MiteTec.Model.IcdCode> GetLmrpExclusionsIcd10(string cptCode)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetLmrpExclusionsIcd10(cptCode);
        }

        /// <summary>
        /// One ICD-9 code can map to several crosswalk matches, hence a list.
        /// </summary>
        public List<IcdCrosswalkMatch> GetIcd10CodeFromIcd9Code(string icd9Code )
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetIcd10CodeFromIcd9Code(icd9Code);
        }

        /// <summary>
        /// Maps the short coding-system identifiers to display names: "I9" gives "ICD-9" and "I10"
        /// gives "ICD-10". Any other value, including null, is returned unchanged. Matching is
        /// case-sensitive, so "i9" stays "i9".
        /// </summary>
        public string GetCodingSystemDescription(string codingSystem)
        {
            string codingSystemDescription = codingSystem;
            switch (codingSystem)
            {
                case "I9":
                    codingSystemDescription = "ICD-9";
                    break;

                case "I10":
                    codingSystemDescription = "ICD-10";
                    break;
            }

            return codingSystemDescription;
        }
        #endregion
    }
}
