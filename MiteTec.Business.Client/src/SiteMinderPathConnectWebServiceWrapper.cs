/*
 * Forwards each service operation to one wrapped proxy and refreshes the session when a call fails
 * at the protocol level. Each service method wraps its arguments in a lambda and hands it to the
 * matching TryCall overload. TryCall runs the lambda, and on a ProtocolException it writes a new
 * token from GetSessionToken into the shared CurrentUser.SessionId before running the same lambda
 * once more. The constructor must run first and needs a non-null proxy that also implements
 * ICommunicationObject. Open, Close, Abort and State go straight to that proxy without the retry
 * path, and the five lifecycle events cannot be subscribed.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using MiteTec.Business.Service.Contracts;
using MiteTec.Model;
using MiteTec.Model.Enumerations;
using PathSys.AbnBuilder.Model;
using ChargeLookup.Model;
using static MiteTec.Business.Client.UserAccess;

namespace MiteTec.Business.Client
{
    /// <summary>
    /// Wraps a WCF proxy for the lab web service. Every service call goes through TryCall, which
    /// retries once with a fresh single-sign-on session token. The open and close members are
    /// forwarded to the same proxy.
    /// </summary>
    public class SiteMinderPathConnectWebServiceWrapper : IPathConnectWebService, ICommunicationObject
    {
        /// <summary>
        /// Assigned only in the constructor, so it is never null. The constructor also checks that
        /// it is an ICommunicationObject.
        /// </summary>
        IPathConnectWebService _originalProxy;

        /// <summary>
        /// The "as" cast never yields null here, because the constructor rejects any proxy that is
        /// not an ICommunicationObject.
        /// </summary>
        ICommunicationObject CommunicationObject { get { return _originalProxy as ICommunicationObject; } }

        /// <summary>
        /// Takes the proxy that every method forwards to. Any IPathConnectWebService implementation
        /// is accepted, as long as the same object also implements ICommunicationObject, so the
        /// wrapper can stand in wherever either interface is expected.
        /// </summary>
        public SiteMinderPathConnectWebServiceWrapper(IPathConnectWebService originalProxy)
        {
            // Both checks run before assignment, so a wrapper never exists with an unusable proxy.
            if(originalProxy == null)
            {
                // The name given here matches the constructor's parameter, so the exception's
                // ParamName points callers to the argument they supplied.
                throw new ArgumentNullException("originalProxy");
            }
            // The ICommunicationObject members below depend on this check. Without it they would
            // throw a NullReferenceException instead of failing here at construction.
            if(!(originalProxy is ICommunicationObject))
            {
                // An object that implements only the service interface is rejected here. A wrapper
                // around it could not forward Open, Close, Abort or State.
                throw new ArgumentException("The original proxy must be a WCF ICommunicationObject", "originalProxy");
            }
            // This is the only assignment to the field in the class. Every forwarding method and
            // the CommunicationObject property therefore reach the same proxy instance for the
            // wrapper's whole lifetime.
            _originalProxy = originalProxy;
        }

        /// <summary>
        /// Runs the call. On a ProtocolException it stores a new session token in
        /// CurrentUser.SessionId and runs the same delegate a second time. There is at most one
        /// retry: if the second attempt throws, including another ProtocolException, the exception
        /// goes to the caller. Any other exception type is never caught and is not retried.
        /// </summary>
        public Tresult TryCall<Tresult>(Func<Tresult> serviceCall)
        {
            // This overload is chosen for every lambda that returns a value, and the compiler
            // infers Tresult from that lambda: string for GetData, int for
            // GetRequisitionCountByManifestId, DateTime? for GetRequisitionLastUpdated.
            try
            {
                // First attempt. Its result, null included, is returned exactly as the proxy
                // produced it. Nothing in the wrapper inspects or converts it.
                return serviceCall();
            }
            catch(ProtocolException)
            {
                // The token has to be stored before the retry so that the second attempt runs
                // under the refreshed session. If GetSessionToken throws, that exception replaces
                // the original ProtocolException and no retry happens.
                CurrentUser.SessionId = SiteMinderAuthenticationHelper.GetSessionToken();
                // The delegate captures the caller's arguments, so the retry sends exactly the
                // same values as the first attempt.
                return serviceCall();
            }
        }

        /// <summary>
        /// The void counterpart of TryCall&lt;Tresult&gt;. It follows the same rules: only a
        /// ProtocolException triggers the retry, there is exactly one retry, and a failure on the
        /// second attempt propagates.
        /// </summary>
        public void TryCall(Action serviceCall)
        {
            // Overload resolution picks this version when the lambda body returns nothing, as in
            // the void forwarding methods such as AcceptCharges, UpdateStatus or
            // CancelRequisition.
            try
            {
                // If this completes without throwing, the method ends here and
                // CurrentUser.SessionId is left untouched.
                serviceCall();
            }
            catch(ProtocolException)
            {
                // The refreshed token must be in place before the second attempt.
                CurrentUser.SessionId = SiteMinderAuthenticationHelper.GetSessionToken();
                
                // No try block surrounds this call. If it throws, that exception leaves TryCall on
                // its own and the first ProtocolException is dropped, not attached as an inner
                // exception.
                serviceCall();
            }
        }

        /// <summary>
        /// Worked example: GetData(5) runs _originalProxy.GetData(5). On a ProtocolException,
        /// SessionId is replaced and GetData(5) runs again, and the string from the attempt that
        /// succeeds is returned.
        /// </summary>
        public string GetData(int value)
        {
            return TryCall(() => { return _originalProxy.GetData(value); });
        }

        /// <summary>
        /// There are no arguments, so the lambda captures only this wrapper to reach
        /// _originalProxy. A retry is an identical parameterless call.
        /// </summary>
        public string[] CheckClaims() 
        {
            return TryCall(() => { return _originalProxy.CheckClaims(); });
        }

        /// <summary>
        /// The user object comes straight from the proxy. The wrapper does not cache it or write it
        /// anywhere, and TryCall changes only CurrentUser.SessionId.
        /// </summary>
        public PathConnectUserInfo GetCurrentUser() 
        {
            return TryCall(() => { return _originalProxy.GetCurrentUser(); });
        }

        /// <summary>
        /// The closure captures all three strings. After a ProtocolException the same username and
        /// both passwords are sent a second time under the refreshed token.
        /// </summary>
        public bool ChangePassword(string username, string oldPassword, string newPassword)
        {
            return TryCall(() => { return _originalProxy.ChangePassword(username, oldPassword, newPassword); });
        }

        /// <summary>
        /// The DateTime is a value type held in the closure, so the retry sends the caller's
        /// original agreement time, not a newly read clock value.
        /// </summary>
        public bool AcceptLicenseAgreement(DateTime agreementDateTime)
        {
            return TryCall(() => { return _originalProxy.AcceptLicenseAgreement(agreementDateTime); });
        }

        /// <summary>
        /// The same PathConnectUserInfo reference goes to both attempts. Whatever list the proxy
        /// returns, empty or null included, is handed back unchanged.
        /// </summary>
        public List<ClientAccount> GetUserClients(PathConnectUserInfo user)
        {
            return TryCall(() => { return _originalProxy.GetUserClients(user); });
        }
        /// <summary>
        /// Same shape as GetUserClients: one user reference in, the proxy's list out, and no local
        /// filtering.
        /// </summary>
        public List<Psc> GetUserPscs(PathConnectUserInfo user)
        {
            return TryCall(() => { return _originalProxy.GetUserPscs(user); });
        }

        /// <summary>
        /// A false result is an ordinary return and is not retried. Only a ProtocolException leads
        /// to the second call.
        /// </summary>
        public bool IsClientValid(string accountNo)
        {
            return TryCall(() => { return _originalProxy.IsClientValid(accountNo); });
        }

        public bool IsClientValidForReporting(string accountNo)
        {
            return TryCall(() => { return _originalProxy.IsClientValidForReporting(accountNo); });
        }

        public bool IsPscValid(string pscCode)
        {
            return TryCall(() => { return _originalProxy.IsPscValid(pscCode); });
        }

        /// <summary>
        /// The wrapper checks no arguments. Null or empty accountNo and ssn reach the proxy as
        /// given, and the proxy alone decides the outcome.
        /// </summary>
        public Patient GetPatientBySsn(string accountNo, string ssn)
        {
            return TryCall(() => { return _originalProxy.GetPatientBySsn(accountNo, ssn); });
        }

        /// <summary>
        /// The nullable dob is forwarded as is, so a null date of birth reaches the proxy
        /// unchanged. The wrapper adds no defaults to any of the eight search arguments.
        /// </summary>
        public List<PatientSearchResult> SearchPatients(ClientAccount account, string ssn, string lastName, string firstName, DateTime? dob, string sex, string mrn, string visitNo)
        {
            return TryCall(() => { return _originalProxy.SearchPatients(account, ssn, lastName, firstName, dob, sex, mrn, visitNo); });
        }

        public Patient GetPatient(string accountNo, PatientSearchResult patientSearchResult)
        {
            return TryCall(() => { return _originalProxy.GetPatient(accountNo, patientSearchResult); });
        }

        public void DeletePatient(string accountNo, PatientSearchResult patientSearchResult)
        {
            // Void operations use the Action overload of TryCall. A ProtocolException on the first
            // attempt therefore causes the delete to be sent a second time.
            TryCall(() => { _originalProxy.DeletePatient(accountNo, patientSearchResult); });
        }

        /// <summary>
        /// The generic overload is used because the proxy returns a Patient. The caller receives
        /// that returned object, not the patient argument it passed in.
        /// </summary>
        public Patient SavePatient(ClientAccount account, Patient patient)
        {
            return TryCall(() => { return _originalProxy.SavePatient(account, patient); });
        }

        /// <summary>
        /// A void operation, so it goes through the Action overload. A ProtocolException on the
        /// first attempt causes the merge to be sent again with the same seven values.
        /// </summary>
        public void MergePatientRecords(string account, string firstname, string lastname, DateTime dob, string sex, string zipcode, string userid)
        {
            TryCall(() => { _originalProxy.MergePatientRecords(account, firstname, lastname, dob, sex, zipcode, userid); });
        }

        public List<PatientSearchResult> GetMatchingPatients(string account, string firstname, string lastname, DateTime dob, string sex, string zipcode)
        {
            return TryCall(() => { return _originalProxy.GetMatchingPatients(account, firstname, lastname, dob, sex, zipcode); });
        }

        public InsurancePayor GetInsurancePayorByMiteTecCode(string miteTecCode)
        {
            return TryCall(() => { return _originalProxy.GetInsurancePayorByMiteTecCode(miteTecCode); });
        }

        /// <summary>
        /// All seven search strings pass through untouched. The wrapper neither trims them nor
        /// turns empty strings into null.
        /// </summary>
        public List<InsurancePayor> GetInsurancePayorBySearch(string miteTecCode, string name, string address1, string address2, string city, string state, string zipCode)
        {
            return TryCall(() => { return _originalProxy.GetInsurancePayorBySearch(miteTecCode, name, address1, address2, city, state, zipCode); });
        }

        public InsurancePayor GetClientInsurancePayorByMiteTecCode(string accountNo, string miteTecCode)
        {
            return TryCall(() => { return _originalProxy.GetClientInsurancePayorByMiteTecCode(accountNo, miteTecCode); });
        }

        public InsurancePayor GetClientInsurancePayorByClientCode(string accountNo, string clientInsuranceCode)
        {
            return TryCall(() => { return _originalProxy.GetClientInsurancePayorByClientCode(accountNo, clientInsuranceCode); });
        }

        /// <summary>
        /// Like the unscoped payor search, but with accountNo first, eight arguments in all. The
        /// lambda passes them in declared order, so this order must match the interface's
        /// signature.
        /// </summary>
        public List<InsurancePayor> GetClientInsurancePayorBySearch(string accountNo, string miteTecCode, string name, string address1, string address2, string city, string state, string zipCode)
        {
            return TryCall(() => { return _originalProxy.GetClientInsurancePayorBySearch(accountNo, miteTecCode, name, address1, address2, city, state, zipCode); });
        }

        /// <summary>
        /// The retry after a ProtocolException is a separate request to the proxy. The caller
        /// receives the value from the attempt that succeeds, and the failed first attempt yields
        /// nothing.
        /// </summary>
        public string GetAutoGeneratedSsn()
        {
            return TryCall(() => { return _originalProxy.GetAutoGeneratedSsn(); });
        }

        public Locality GetLocalityFromZipCode(string zipCode)
        {
            return TryCall(() => { return _originalProxy.GetLocalityFromZipCode(zipCode); });
        }

        /// <summary>
        /// This method and CheckInsuranceEligibilityDetails take the same two arguments but call
        /// different proxy operations. The wrapper treats them identically, so any difference in
        /// their results comes from the proxy.
        /// </summary>
        public EligibilityResult CheckInsuranceEligibility(Patient patient, PatientInsurance ins)
        {
            return TryCall(() => { return _originalProxy.CheckInsuranceEligibility(patient, ins); });
        }

        public InsuranceEligibilityResponse CheckInsuranceEligibilityDetails(Patient patient, PatientInsurance ins)
        {
            return TryCall(() => { return _originalProxy.CheckInsuranceEligibilityDetails(patient, ins); });
        }

        /// <summary>
        /// Explicit implementations take precedence for calls made through an
        /// IPathConnectWebService reference. The public methods of the same name handle calls made
        /// through the wrapper's own type. Both paths forward to the same proxy method, so the
        /// behaviour is identical either way.
        /// </summary>
        IcdCode IPathConnectWebService.GetIcd9CodeByCode(string icd9Code, bool leafOnly)
        {
            return TryCall(() => { return _originalProxy.GetIcd9CodeByCode(icd9Code, leafOnly); });
        }

        /// <summary>
        /// Explicit interface implementation, used when the caller holds an IPathConnectWebService.
        /// It mirrors the public GetIcd10CodeByCode.
        /// </summary>
        IcdCode IPathConnectWebService.GetIcd10CodeByCode(string icd10Code, bool leafOnly)
        {
            return TryCall(() => { return _originalProxy.GetIcd10CodeByCode(icd10Code, leafOnly); });
        }

        /// <summary>
        /// Explicit interface implementation. It mirrors the public GetIcd9CodeBySearch.
        /// </summary>
        List<IcdCode> IPathConnectWebService.GetIcd9CodeBySearch(string match, bool leafOnly)
        {
            return TryCall(() => { return _originalProxy.GetIcd9CodeBySearch(match, leafOnly); });
        }

        /// <summary>
        /// Explicit interface implementation. It mirrors the public GetIcd10CodeBySearch.
        /// </summary>
        List<IcdCode> IPathConnectWebService.GetIcd10CodeBySearch(string match, bool leafOnly)
        {
            return TryCall(() => { return _originalProxy.GetIcd10CodeBySearch(match, leafOnly); });
        }

        public IcdCode GetIcd9CodeByDescription(string icd9Code, bool leafOnly)
        {
            return TryCall(() => { return _originalProxy.GetIcd9CodeByDescription(icd9Code, leafOnly); });
        }

        public IcdCode GetIcd10CodeByDescription(string icd10Code, bool leafOnly)
        {
            return TryCall(() => { return _originalProxy.GetIcd10CodeByDescription(icd10Code, leafOnly); });
        }

        /// <summary>
        /// The four LMRP lookups share one shape: a single cptCode string in and a list out, with
        /// nothing filtered or merged locally.
        /// </summary>
        public List<IcdCode> GetLmrpInclusionsIcd9(string cptCode)
        {
            return TryCall(() => { return _originalProxy.GetLmrpInclusionsIcd9(cptCode); });
        }

        /// <summary>
        /// The crosswalk list comes back as received. An empty list and null are both passed
        /// through unchanged.
        /// </summary>
        public List<IcdCrosswalkMatch> GetIcd10CodeFromIcd9Code(string icd9Code)
        {
            return TryCall(() => { return _originalProxy.GetIcd10CodeFromIcd9Code(icd9Code); });
        }

        public List<IcdCode> GetLmrpExclusionsIcd9(string cptCode)
        {
            return TryCall(() => { return _originalProxy.GetLmrpExclusionsIcd9(cptCode); });
        }

        public List<IcdCode> GetLmrpInclusionsIcd10(string cptCode)
        {
            return TryCall(() => { return _originalProxy.GetLmrpInclusionsIcd10(cptCode); });
        }

        public List<IcdCode> GetLmrpExclusionsIcd10(string cptCode)
        {
            return TryCall(() => { return _originalProxy.GetLmrpExclusionsIcd10(cptCode); });
        }

        /// <summary>
        /// The public twin of the explicit IPathConnectWebService.GetIcd9CodeByCode. Keep the two
        /// in step when either one changes.
        /// </summary>
        public IcdCode GetIcd9CodeByCode(string icd9Code, bool leafOnly)
        {
            return TryCall(() => { return _originalProxy.GetIcd9CodeByCode(icd9Code, leafOnly); });
        }

        /// <summary>
        /// The public counterpart of the explicit IPathConnectWebService.GetIcd10CodeByCode. Both
        /// call the same proxy method through TryCall, so a change to one needs the same change in
        /// the other.
        /// </summary>
        public IcdCode GetIcd10CodeByCode(string icd10Code, bool leafOnly)
        {
            return TryCall(() => { return _originalProxy.GetIcd10CodeByCode(icd10Code, leafOnly); });
        }

        public List<IcdCode> GetIcd9CodeBySearch(string match, bool leafOnly)
        {
            return TryCall(() => { return _originalProxy.GetIcd9CodeBySearch(match, leafOnly); });
        }

        public List<IcdCode> GetIcd10CodeBySearch(string match, bool leafOnly)
        {
            return TryCall(() => { return _originalProxy.GetIcd10CodeBySearch(match, leafOnly); });
        }

        /// <summary>
        /// Each doctor lookup takes one string key and returns whatever the proxy returns for it,
        /// including null if the proxy gives null.
        /// </summary>
        public Doctor GetDoctorByDoctorCode(string doctorCode)
        {
            return TryCall(() => { return _originalProxy.GetDoctorByDoctorCode(doctorCode); });
        }

        public List<Doctor> GetDoctorsByName(string name)
        {
            return TryCall(() => { return _originalProxy.GetDoctorsByName(name); });
        }

        public Doctor GetDoctorByUpin(string upin)
        {
            return TryCall(() => { return _originalProxy.GetDoctorByUpin(upin); });
        }

        public Doctor GetDoctorByNpi(string npi)
        {
            return TryCall(() => { return _originalProxy.GetDoctorByNpi(npi); });
        }

        public List<Doctor> GetDoctorByAccountNo(string accountNo)
        {
            return TryCall(() => { return _originalProxy.GetDoctorByAccountNo(accountNo); });
        }

        /// <summary>
        /// loadTemplates is a plain bool held in the closure, so both attempts use the caller's
        /// value.
        /// </summary>
        public List<TestMenu> LoadTestMenus(string accountNo, bool loadTemplates)
        {
            return TryCall(() => { return _originalProxy.LoadTestMenus(accountNo, loadTemplates); });
        }

        /// <summary>
        /// A void write. After a ProtocolException the same favoritesMenu object is submitted again
        /// on the retry.
        /// </summary>
        public void SaveFavoriteTests(string accountNo, TestMenu favoritesMenu)
        {
            TryCall(() => { _originalProxy.SaveFavoriteTests(accountNo, favoritesMenu); });
        }

        /// <summary>
        /// The three clinical cumulative reports differ only in their last key: SSN, Phys_Code or
        /// none. The date range is forwarded without checking that ResultDateFrom comes before
        /// ResultDateTo.
        /// </summary>
        public CumulativeRptClinical GetCumulativeRptClinicalByPatient(string Test_Code, DateTime ResultDateFrom, DateTime ResultDateTo, string Account_No, string SSN)
        {
            return TryCall(() => { return _originalProxy.GetCumulativeRptClinicalByPatient(Test_Code, ResultDateFrom, ResultDateTo, Account_No, SSN); });
        }

        public CumulativeRptClinical GetCumulativeRptClinicalByPhys(string Test_Code, DateTime ResultDateFrom, DateTime ResultDateTo, string Account_No, string Phys_Code)
        {
            return TryCall(() => { return _originalProxy.GetCumulativeRptClinicalByPhys(Test_Code, ResultDateFrom, ResultDateTo, Account_No, Phys_Code); });
        }

        public CumulativeRptClinical GetCumulativeRptClinicalByAccount(string Test_Code, DateTime ResultDateFrom, DateTime ResultDateTo, string Account_No)
        {
            return TryCall(() => { return _originalProxy.GetCumulativeRptClinicalByAccount(Test_Code, ResultDateFrom, ResultDateTo, Account_No); });
        }

        /// <summary>
        /// The argument order differs between variants. The patient version takes SSN before
        /// Account_No, and the physician version takes Account_No before Phys_Code. Each lambda
        /// passes them in its own declared order.
        /// </summary>
        public List<SurgicalResult> GetCumulativeRptSurgicalByPatient(string Procedure_Name, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string SSN, string Account_No)
        {
            return TryCall(() => { return _originalProxy.GetCumulativeRptSurgicalByPatient(Procedure_Name, ProcedureDateFrom, ProcedureDateTo, SSN, Account_No); });
        }

        public List<SurgicalResult> GetCumulativeRptSurgicalByPhys(string Procedure_Name, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string Account_No, string Phys_Code)
        {
            return TryCall(() => { return _originalProxy.GetCumulativeRptSurgicalByPhys(Procedure_Name, ProcedureDateFrom, ProcedureDateTo, Account_No, Phys_Code); });
        }

        public List<SurgicalResult> GetCumulativeRptSurgicalByAccount(string Procedure_Name, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string Account_No)
        {
            return TryCall(() => { return _originalProxy.GetCumulativeRptSurgicalByAccount(Procedure_Name, ProcedureDateFrom, ProcedureDateTo, Account_No); });
        }

        /// <summary>
        /// Mirrors the surgical patient report, with a Diagnosis string in place of Procedure_Name.
        /// SSN again comes before Account_No.
        /// </summary>
        public List<CytologyResult> GetCumulativeRptCytoPapByPatient(string Diagnosis, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string SSN, string Account_No)
        {
            return TryCall(() => { return _originalProxy.GetCumulativeRptCytoPapByPatient(Diagnosis, ProcedureDateFrom, ProcedureDateTo, SSN, Account_No); });
        }

        public List<CytologyResult> GetCumulativeRptCytoPapByPhys(string Diagnosis, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string Account_No, string Phys_Code)
        {
            return TryCall(() => { return _originalProxy.GetCumulativeRptCytoPapByPhys(Diagnosis, ProcedureDateFrom, ProcedureDateTo, Account_No, Phys_Code); });
        }

        public List<CytologyResult> GetCumulativeRptCytoPapByAccount(string Diagnosis, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string Account_No)
        {
            return TryCall(() => { return _originalProxy.GetCumulativeRptCytoPapByAccount(Diagnosis, ProcedureDateFrom, ProcedureDateTo, Account_No); });
        }

        /// <summary>
        /// The totals variants return CytologyPapTotals, not CytologyResult. TotByAccount and
        /// TotByAll have identical parameters, and the wrapper tells them apart only by the proxy
        /// method it calls.
        /// </summary>
        public List<CytologyPapTotals> GetCumulativeRptCytoPapTotByAccount(string Diagnosis, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string Account_No)
        {
            return TryCall(() => { return _originalProxy.GetCumulativeRptCytoPapTotByAccount(Diagnosis, ProcedureDateFrom, ProcedureDateTo, Account_No); });
        }

        public List<CytologyPapTotals> GetCumulativeRptCytoPapTotByAll(string Diagnosis, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string Account_No)
        {
            return TryCall(() => { return _originalProxy.GetCumulativeRptCytoPapTotByAll(Diagnosis, ProcedureDateFrom, ProcedureDateTo, Account_No); });
        }

        /// <summary>
        /// Nine bool flags, then Test_Result, the date range and the two keys: fourteen arguments,
        /// captured and forwarded in order. Swapping two adjacent flags here would still compile
        /// and would send a different selection.
        /// </summary>
        public List<CytologyResult> GetCumulativeRptCytoDNAByPatient(bool Test_HPV, bool Test_HPV16, bool Test_HPV18, bool Test_HPVO, bool Test_HSV, bool Test_Gonorrhoeae, bool Test_Chlamydia, bool Test_DTEX, bool Test_CERF, string Test_Result, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string SSN, string Account_No)
        {
            return TryCall(() => { return _originalProxy.GetCumulativeRptCytoDNAByPatient(Test_HPV, Test_HPV16, Test_HPV18, Test_HPVO, Test_HSV, Test_Gonorrhoeae, Test_Chlamydia, Test_DTEX, Test_CERF, Test_Result, ProcedureDateFrom, ProcedureDateTo, SSN, Account_No); });
        }

        public List<CytologyResult> GetCumulativeRptCytoDNAByPhys(bool Test_HPV, bool Test_HPV16, bool Test_HPV18, bool Test_HPVO, bool Test_HSV, bool Test_Gonorrhoeae, bool Test_Chlamydia, bool Test_DTEX, bool Test_CERF, string Test_Result, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string Account_No, string Phys_Code)
        {
            return TryCall(() => { return _originalProxy.GetCumulativeRptCytoDNAByPhys(Test_HPV, Test_HPV16, Test_HPV18, Test_HPVO, Test_HSV, Test_Gonorrhoeae, Test_Chlamydia, Test_DTEX, Test_CERF, Test_Result, ProcedureDateFrom, ProcedureDateTo, Account_No, Phys_Code); });
        }

        /// <summary>
        /// The same nine flags and Test_Result as the patient variant, but only Account_No at the
        /// end, thirteen arguments in all.
        /// </summary>
        public List<CytologyResult> GetCumulativeRptCytoDNAByAccount(bool Test_HPV, bool Test_HPV16, bool Test_HPV18, bool Test_HPVO, bool Test_HSV, bool Test_Gonorrhoeae, bool Test_Chlamydia, bool Test_DTEX, bool Test_CERF, string Test_Result, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string Account_No)
        {
            return TryCall(() => { return _originalProxy.GetCumulativeRptCytoDNAByAccount(Test_HPV, Test_HPV16, Test_HPV18, Test_HPVO, Test_HSV, Test_Gonorrhoeae, Test_Chlamydia, Test_DTEX, Test_CERF, Test_Result, ProcedureDateFrom, ProcedureDateTo, Account_No); });
        }

        /// <summary>
        /// The DNA totals variants take the same thirteen arguments as
        /// GetCumulativeRptCytoDNAByAccount but return CytologyDNATotals lists.
        /// </summary>
        public List<CytologyDNATotals> GetCumulativeRptCytoDNATotByAccount(bool Test_HPV, bool Test_HPV16, bool Test_HPV18, bool Test_HPVO, bool Test_HSV, bool Test_Gonorrhoeae, bool Test_Chlamydia, bool Test_DTEX, bool Test_CERF, string Test_Result, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string Account_No)
        {
            return TryCall(() => { return _originalProxy.GetCumulativeRptCytoDNATotByAccount(Test_HPV, Test_HPV16, Test_HPV18, Test_HPVO, Test_HSV, Test_Gonorrhoeae, Test_Chlamydia, Test_DTEX, Test_CERF, Test_Result, ProcedureDateFrom, ProcedureDateTo, Account_No); });
        }

        public List<CytologyDNATotals> GetCumulativeRptCytoDNATotByAll(bool Test_HPV, bool Test_HPV16, bool Test_HPV18, bool Test_HPVO, bool Test_HSV, bool Test_Gonorrhoeae, bool Test_Chlamydia, bool Test_DTEX, bool Test_CERF, string Test_Result, DateTime ProcedureDateFrom, DateTime ProcedureDateTo, string Account_No)
        {
            return TryCall(() => { return _originalProxy.GetCumulativeRptCytoDNATotByAll(Test_HPV, Test_HPV16, Test_HPV18, Test_HPVO, Test_HSV, Test_Gonorrhoeae, Test_Chlamydia, Test_DTEX, Test_CERF, Test_Result, ProcedureDateFrom, ProcedureDateTo, Account_No); });
        }

        /// <summary>
        /// Each test search below takes accountNo and one criterion and returns the proxy's list
        /// unchanged. None of them combines or deduplicates results.
        /// </summary>
        public List<Test> SearchTestsByTestCode(string accountNo, string testCode)
        {
            return TryCall(() => { return _originalProxy.SearchTestsByTestCode(accountNo, testCode); });
        }

        public List<Test> SearchTestsByExternalTestCode(string accountNo, string testCode)
        {
            return TryCall(() => { return _originalProxy.SearchTestsByExternalTestCode(accountNo, testCode); });
        }

        public List<Test> SearchTestsByCptCode(string accountNo, string cptCode)
        {
            return TryCall(() => { return _originalProxy.SearchTestsByCptCode(accountNo, cptCode); });
        }

        public List<Test> SearchTestsByDescription(string accountNo, string description)
        {
            return TryCall(() => { return _originalProxy.SearchTestsByDescription(accountNo, description); });
        }

        public List<Test> SearchTestsByAccessionType(string accountNo, string accessionType)
        {
            return TryCall(() => { return _originalProxy.SearchTestsByAccessionType(accountNo, accessionType); });
        }

        public List<Test> SearchTestsByChartable(string accountNo, bool chartable)
        {
            return TryCall(() => { return _originalProxy.SearchTestsByChartable(accountNo, chartable); });
        }

        public List<TestAOEQuestion> GetTestAOEQuestions(string testCode)
        {
            return TryCall(() => { return _originalProxy.GetTestAOEQuestions(testCode); });
        }

        public List<TestIcdDefault> GetTestIcdDefaults(string testCode)
        {
            return TryCall(() => { return _originalProxy.GetTestIcdDefaults(testCode); });
        }

        /// <summary>
        /// No arguments, so the retry repeats an identical request. The container list is the one
        /// the proxy returned.
        /// </summary>
        public List<SpecimenContainer> GetSpecimenContainers()
        {
            return TryCall(() => { return _originalProxy.GetSpecimenContainers(); });
        }

        public List<SpecimenRequirement> GetSpecimenRequirementsByTestCode(string testCode)
        {
            return TryCall(() => { return _originalProxy.GetSpecimenRequirementsByTestCode(testCode); });
        }

        public Requisition GetRequisitionByReqId(string accountNo, string reqId)
        {
            return TryCall(() => { return _originalProxy.GetRequisitionByReqId(accountNo, reqId); });
        }

        /// <summary>
        /// Tresult is inferred as DateTime?, so a null from the proxy reaches the caller as null,
        /// not as a default date.
        /// </summary>
        public DateTime? GetRequisitionLastUpdated(string accountNo, string reqId)
        {
            return TryCall(() => { return _originalProxy.GetRequisitionLastUpdated(accountNo, reqId); });
        }

        public Requisition GetRequisitionByAccountNoAndPlacerOrderId(string accountNo, string placerOrderId)
        {
            return TryCall(() => { return _originalProxy.GetRequisitionByAccountNoAndPlacerOrderId(accountNo, placerOrderId); });
        }

        /// <summary>
        /// Retried as a whole after a ProtocolException, with the same requisition and
        /// saveInvalidReq values.
        /// </summary>
        public Requisition SaveRequisition(Requisition requisition, bool saveInvalidReq)
        {
            return TryCall(() => { return _originalProxy.SaveRequisition(requisition, saveInvalidReq); });
        }

        /// <summary>
        /// A void operation, so it uses the Action overload. If the first attempt throws a
        /// ProtocolException, the cancel is sent again with the same accountNo, reqId and UserName.
        /// </summary>
        public void CancelRequisition(string accountNo, string reqId, string UserName)
        {
            TryCall(() => { _originalProxy.CancelRequisition(accountNo, reqId,UserName); });
        }

        /// <summary>
        /// SearchReports and SearchPendingReports share one parameter list. Both nullable dates are
        /// forwarded as they are, with no local range check.
        /// </summary>
        public List<ReportSearchResults> SearchReports(string accountNo, string ssn, string doctorCode, DateTime? startDate, DateTime? endDate)
        {
            return TryCall(() => { return _originalProxy.SearchReports(accountNo, ssn, doctorCode, startDate, endDate); });
        }

        public List<ReportSearchResults> SearchPendingReports(string accountNo, string ssn, string doctorCode, DateTime? startDate, DateTime? endDate)
        {
            return TryCall(() => { return _originalProxy.SearchPendingReports(accountNo, ssn, doctorCode, startDate, endDate); });
        }

        /// <summary>
        /// accessionID is an int held in the closure. The report list comes back as the proxy
        /// produced it.
        /// </summary>
        public List<Report> GetReport(string accountNo, int accessionID, string reportType)
        {
            return TryCall(() => { return _originalProxy.GetReport(accountNo, accessionID, reportType); });
        }        
        
        /// <summary>
        /// Ten arguments, including nullable AccessionType and TransportZone values. A null enum
        /// passes through as null, so every filtering decision stays with the proxy.
        /// </summary>
        public List<RequisitionSearchResult> SearchRequisitionsByQuery(string accountNo, string pscCode, string status, DateTime? fromReqDate, DateTime? toReqDate, AccessionType? accessionType, TransportZone? transportZone, string ssn, string mrn, bool showSubReqs)
        {
            return TryCall(() => { return _originalProxy.SearchRequisitionsByQuery(accountNo, pscCode, status, fromReqDate, toReqDate, accessionType, transportZone, ssn, mrn, showSubReqs); });
        }

        public List<RequisitionSearchResult> SearchRequisitionsByManifestId(string accountNo, string pscCode, string manifestId, bool showSubReqs)
        {
            return TryCall(() => { return _originalProxy.SearchRequisitionsByManifestId(accountNo, pscCode, manifestId, showSubReqs); });
        }

        /// <summary>
        /// Tresult is inferred as int and the count is returned unchanged. A failure shows up as an
        /// exception, never as a substitute count.
        /// </summary>
        public int GetRequisitionCountByManifestId(string accountNo, string pscCode, string manifestId)
        {
            return TryCall(() => { return _originalProxy.GetRequisitionCountByManifestId(accountNo, pscCode, manifestId); });
        }

        public List<RequisitionSearchResult> SearchRequisitionsForDate(string accountNo, string pscCode, DateTime orderDate, bool showSubReqs)
        {
            return TryCall(() => { return _originalProxy.SearchRequisitionsForDate(accountNo, pscCode, orderDate, showSubReqs); });
        }

        /// <summary>
        /// Sixteen values are captured and forwarded in order. After a ProtocolException the whole
        /// insert is sent again, and the caller receives the string from that second attempt.
        /// </summary>
        public string InsertClientService(string EventType, DateTime EventDate, string EventTitle, string Requestor, string RequestorPhone, string AccountNo, string PatientName, string AccessionNo, string AccountName, string SSN, string DoctorCode, string DoctorName, string Phlebotomists, string Comment, string PSC_Code, string MessageBody)
        {
            return TryCall(() => { return _originalProxy.InsertClientService(EventType, EventDate, EventTitle, Requestor, RequestorPhone, AccountNo, PatientName, AccessionNo, AccountName, SSN, DoctorCode, DoctorName, Phlebotomists, Comment, PSC_Code, MessageBody); });
        }

        public List<ReportSearchResults> GetReportDeliveryQueue(string accountNo)
        {
            return TryCall(() => { return _originalProxy.GetReportDeliveryQueue(accountNo); });
        }

        /// <summary>
        /// reportJobID and the result are both nullable ints, so Tresult is int?. A null
        /// reportJobID is forwarded as null, and a null result is returned as null.
        /// </summary>
        public int? ReportQueueRelease(int reportQueueID, int? reportJobID, string deliveryID, string user_inits)
        {
            return TryCall(() => { return _originalProxy.ReportQueueRelease(reportQueueID, reportJobID, deliveryID, user_inits); });
        }

        public ClientAccount GetClientAccountByAccountNo(string accountNo)
        {
            return TryCall(() => { return _originalProxy.GetClientAccountByAccountNo(accountNo); });
        }

        public List<ClientAccount> GetClientAccountsByName(string accountName)
        {
            return TryCall(() => { return _originalProxy.GetClientAccountsByName(accountName); });
        }

        /// <summary>
        /// The caller's List&lt;string&gt; reference goes to both attempts as is. The wrapper makes
        /// no copy of it.
        /// </summary>
        public ClientAccount GetClientAccountByListenerIdAndServicingFacilityCandidates(string listenerId, List<string> servicingFacilityCandidates)
        {
            return TryCall(() => { return _originalProxy.GetClientAccountByListenerIdAndServicingFacilityCandidates(listenerId, servicingFacilityCandidates); });
        }

        /// <summary>
        /// billMethod is an enum value held in the closure, so both attempts use the same billing
        /// type.
        /// </summary>
        public List<ChargesReportItem> GetNewChargesByAccount(string accountNo, BillingType billMethod)
        {
            return TryCall(() => { return _originalProxy.GetNewChargesByAccount(accountNo, billMethod); });
        }
        public List<ChargesReportItem> GetChargesByAccountByDate(string accountNo, BillingType billMethod, DateTime fromDate, DateTime toDate, bool byProcedureDate)
        {
            return TryCall(() => { return _originalProxy.GetChargesByAccountByDate(accountNo, billMethod, fromDate, toDate, byProcedureDate); });
        }

        /// <summary>
        /// A void write with no result to check. A ProtocolException on the first attempt leads to
        /// a second AcceptCharges call with the same account and billing type.
        /// </summary>
        public void AcceptCharges(string accountNo, BillingType billMethod)
        {
            TryCall(() => { _originalProxy.AcceptCharges(accountNo, billMethod); });
        }

        public List<GridLayoutItem> GetGridLayoutItems(string accountNo, string gridName)
        {
            return TryCall(() => { return _originalProxy.GetGridLayoutItems(accountNo, gridName); });
        }

        public List<MenuItem> GetMenuItems(string menuName)
        {
            return TryCall(() => { return _originalProxy.GetMenuItems(menuName); });
        }

        public bool IsCourierCallInLocation(string LocationCode, string LocationType)
        {
            return TryCall(() => { return _originalProxy.IsCourierCallInLocation(LocationCode, LocationType); });
        }

        /// <summary>
        /// Tresult is DateTime? here and in GetCourierNextPickupTime, so a null time from the proxy
        /// reaches the caller as null.
        /// </summary>
        public DateTime? GetCourierCutoffTime(string LocationCode, string LocationType)
        {
            return TryCall(() => { return _originalProxy.GetCourierCutoffTime(LocationCode, LocationType); });
        }

        public DateTime? GetCourierNextPickupTime(string LocationCode, string LocationType)
        {
            return TryCall(() => { return _originalProxy.GetCourierNextPickupTime(LocationCode, LocationType); });
        }

        
        /// <summary>
        /// The int result is passed back unchanged. The wrapper gives no meaning to any particular
        /// value.
        /// </summary>
        public int CheckClientServiceByCourierAccount(string AccountNo, string PSC)
        {
            return TryCall(() => { return _originalProxy.CheckClientServiceByCourierAccount(AccountNo, PSC); });
        }

        public List<CourierSchedule> GetCourierSchedule(bool IsCallInLocation, string LocationCode, string LocationType)
        {
            return TryCall(() => { return _originalProxy.GetCourierSchedule(IsCallInLocation, LocationCode, LocationType); });
        }
        
        /// <summary>
        /// The optional default of overrideModifiers is written on this class's signature. It
        /// applies only when the call is made through the wrapper's own type.
        /// </summary>
        public List<ComplianceProblemInfo> ValidateClinicalTestsForRequisition(Requisition Requisition, bool overrideModifiers = false)
        {
            return TryCall(() => { return _originalProxy.ValidateClinicalTestsForRequisition(Requisition, overrideModifiers); });
        }

        /// <summary>
        /// Both IList references are passed to both attempts. codingSystem is forwarded as given
        /// and is not checked against any set of values.
        /// </summary>
        public List<ComplianceProblemInfo> ValidateClinicalTests(IList<Test> tests, IList<IcdCode> icdCodes, string codingSystem)
        {
            return TryCall(() => { return _originalProxy.ValidateClinicalTests(tests, icdCodes, codingSystem); });
        }

        /// <summary>
        /// openOnly and the nullable filters are forwarded unchanged, and the manifest list is
        /// returned as received.
        /// </summary>
        public List<Manifest> GetManifestsBySearch(string accountNo, string pscCode, AccessionType? accessionType, DateTime? fromDate, DateTime? toDate, bool openOnly)
        {
            return TryCall(() => { return _originalProxy.GetManifestsBySearch(accountNo, pscCode, accessionType, fromDate, toDate, openOnly); });
        }

        public Manifest GetManifestByManifestId(string accountNo, string pscCode, string manifestId)
        {
            return TryCall(() => { return _originalProxy.GetManifestByManifestId(accountNo, pscCode, manifestId); });
        }

        /// <summary>
        /// Unlike GetManifestsBySearch, this takes a non-nullable AccessionType, so a value is
        /// always supplied.
        /// </summary>
        public Manifest GetOpenManifest(string accountNo, string pscCode, AccessionType accessionType)
        {
            return TryCall(() => { return _originalProxy.GetOpenManifest(accountNo, pscCode, accessionType); });
        }

        /// <summary>
        /// A void status change through the Action overload. After a ProtocolException it is sent a
        /// second time with the same four strings.
        /// </summary>
        public void UpdateManifestStatus(string accountNo, string pscCode, string manifestId, string status)
        {
            TryCall(() => { _originalProxy.UpdateManifestStatus(accountNo, pscCode, manifestId, status); });
        }

        public List<ReportDeliveryCounts> GetReportDeliveryQueueCounts(string accountNo)
        {
            return TryCall(() => { return _originalProxy.GetReportDeliveryQueueCounts(accountNo); });
        }

        public List<AddOn> SearchAddOn(string accountNo, string status, DateTime? startDate, DateTime? endDate)
        {
            return TryCall(() => { return _originalProxy.SearchAddOn(accountNo, status, startDate, endDate); });
        }

        /// <summary>
        /// A void operation. A ProtocolException on the first attempt causes a second
        /// SendToInterface call with the same accessionID, user_inits and reportType.
        /// </summary>
        public void SendToInterface(int accessionID, string user_inits, string reportType)
        {
            TryCall(() => { _originalProxy.SendToInterface(accessionID, user_inits, reportType); });
        }

        /// <summary>
        /// processCount is forwarded as given. Zero or negative counts are not rejected here.
        /// </summary>
        public List<Accession> GetAccessions(int processCount)
        {
            return TryCall(() => { return _originalProxy.GetAccessions(processCount); });
        }

        public void UpdateStatus(string accessionNo)
        {
            TryCall(() => { _originalProxy.UpdateStatus(accessionNo); });
        }

        public List<HL7Message> GetHL7Messages(string listenerId, InterfaceDirection direction, string messageType)
        {
            return TryCall(() => { return _originalProxy.GetHL7Messages(listenerId, direction, messageType); });
        }

        public List<HL7Message> GetHl7MessagesByCount(int count, InterfaceDirection direction, string messageType)
        {
            return TryCall(() => { return _originalProxy.GetHl7MessagesByCount(count, direction, messageType); });
        }

        /// <summary>
        /// processedElapsedTimeMs is a double passed straight through. On a retry the same message
        /// reference and elapsed value are sent again.
        /// </summary>
        public void DeleteHL7Message(HL7Message hl7Message, double processedElapsedTimeMs)
        {
            TryCall(() => { _originalProxy.DeleteHL7Message(hl7Message, processedElapsedTimeMs); });
        }

        public void UpdateHL7MessageType(HL7Message hl7Message, string messageType)
        {
            TryCall(() => { _originalProxy.UpdateHL7MessageType(hl7Message, messageType); });
        }

        public PatientRelation GetPatientRelationForInterface(string listenerId, string intfRelation, string relationshipType)
        {
            return TryCall(() => { return _originalProxy.GetPatientRelationForInterface(listenerId, intfRelation, relationshipType); });
        }

        public InterfaceBillingType GetBillingTypeForInterface(string listenerId, string intfBillType)
        {
            return TryCall(() => { return _originalProxy.GetBillingTypeForInterface(listenerId, intfBillType); });
        }

        /// <summary>
        /// The same UserLoginAuditInfo reference is used for both attempts, and the bool result
        /// goes straight back to the caller.
        /// </summary>
        public bool SetCurrentClient(UserLoginAuditInfo userInfo)
        {
            return TryCall(() => { return _originalProxy.SetCurrentClient(userInfo); });
        }

        public bool SetCurrentPsc(UserLoginAuditInfo userInfo)
        {
            return TryCall(() => { return _originalProxy.SetCurrentPsc(userInfo); });
        }

        /// <summary>
        /// Adding and removing a requisition both return nothing, so both use the Action overload
        /// and may be sent twice after a ProtocolException.
        /// </summary>
        public void RemoveRequisitionFromManifest(RequisitionSearchResult requisition)
        {
            TryCall(() => { _originalProxy.RemoveRequisitionFromManifest(requisition); });
        }

        public void AddRequisitionToManifest(RequisitionSearchResult requisition)
        {
            TryCall(() => { _originalProxy.AddRequisitionToManifest(requisition); });
        }

        public DateTime? GetLastOrderDate(string accountNo, string ssn, string orderedTestCode)
        {
            return TryCall(() => { return _originalProxy.GetLastOrderDate(accountNo, ssn, orderedTestCode); });
        }

        public DateTime? GetLastOrderDateForResult(string accountNo, string ssn, string resultCode, string resultValue)
        {
            return TryCall(() => { return _originalProxy.GetLastOrderDateForResult(accountNo, ssn, resultCode, resultValue); });
        }

        /// <summary>
        /// The widest of the three last-order-date lookups, with five string keys. Like the other
        /// two, it returns DateTime?, and null passes through unchanged.
        /// </summary>
        public DateTime? GetLastOrderDateForOrderAndResult(string accountNo, string ssn, string orderedTestCode, string resultCode, string resultValue)
        {
            return TryCall(() => { return _originalProxy.GetLastOrderDateForOrderAndResult(accountNo, ssn, orderedTestCode, resultCode, resultValue); });
        }

        /// <summary>
        /// AuditAction and Guid are value types held in the closure. A retried audit sends the same
        /// action, report Guid and username again.
        /// </summary>
        public void AuditUserAction(AuditAction action, Guid reportGuid, string username)
        {
            TryCall(() => { _originalProxy.AuditUserAction(action, reportGuid, username); });
        }

        public TestChargeInfo GetTestCharges(ChargeCodeSearchInfo searchInfo)
        {
            return TryCall(() => { return _originalProxy.GetTestCharges(searchInfo); });
        }

        public IList<TestChargeInfo> GetTestChargesForRequisition(Requisition requisition)
        {
            return TryCall(() => { return _originalProxy.GetTestChargesForRequisition(requisition); });
        }

        public CustomPanelList GetCustomPanelsByAccount(string account)
        {
            return TryCall(() => { return _originalProxy.GetCustomPanelsByAccount(account); });
        }

        /// <summary>
        /// If the first attempt throws a ProtocolException, the caller receives the int returned by
        /// the second attempt.
        /// </summary>
        public int InsertCustomPanel(CustomPanel newPanel, string currentUser)
        {
            return TryCall(() => { return _originalProxy.InsertCustomPanel(newPanel, currentUser); });
        }

        public bool PostRequisitionAutoAccession(Requisition requisition)
        {
            return TryCall(() => { return _originalProxy.PostRequisitionAutoAccession(requisition); });
        }

        /// <summary>
        /// The byte array from the proxy is returned as is, with no copy and no length check.
        /// </summary>
        public byte[] GetAbnDocument(Abn abn)
        {
            return TryCall(() => { return _originalProxy.GetAbnDocument(abn); });
        }

        /// <summary>
        /// Like the other custom panel writes below, this is void. After a ProtocolException it is
        /// sent again with the same panel reference and arguments.
        /// </summary>
        public void UpdateCustomPanel(CustomPanel customPanel, string currentUser, bool activeFlag)
        {
            TryCall(() => { _originalProxy.UpdateCustomPanel(customPanel, currentUser, activeFlag); });
        }

        public void InsertCustomPanelTest(CustomPanel customPanel, string testCode)
        {
            TryCall(() => { _originalProxy.InsertCustomPanelTest(customPanel, testCode); });
        }

        public void RemoveCustomPanelTest(CustomPanel customPanel, string testCode)
        {
            TryCall(() => { _originalProxy.RemoveCustomPanelTest(customPanel, testCode); });
        }

        public List<MiteTec.Model.TestRule.TestRule> GetTestRules(string testName)
        {
            return TryCall(() => { return _originalProxy.GetTestRules(testName); });
        }

        public Facility GetFacilityByCode(string FacilityCode)
        {
            return TryCall(() => { return _originalProxy.GetFacilityByCode(FacilityCode); });
        }

        public List<ManifestTestComponentsTz> GetManifestTestComponentsTz(string manifestId, string testCode, string transportZone)
        {
            return TryCall(() => { return _originalProxy.GetManifestTestComponentsTz(manifestId, testCode, transportZone); });
        }

        #region ICommunicationObject Members

        /// <summary>
        /// The ICommunicationObject members bypass TryCall. A ProtocolException from them reaches
        /// the caller unchanged, and no token refresh happens.
        /// </summary>
        public void Abort()
        {
            // Nothing is caught here, so any exception from the proxy's Abort reaches the caller
            // directly.
            CommunicationObject.Abort();
        }

        public void Close()
        {
            // The service methods do not check the channel state. After Close they still call the
            // proxy through TryCall, and that call does not reopen the channel.
            CommunicationObject.Close();
        }

        public void Close(TimeSpan timeout)
        {
            // The timeout goes to the proxy as given. The wrapper adds no time of its own.
            CommunicationObject.Close(timeout);
        }

        public IAsyncResult BeginClose(AsyncCallback callback, object state)
        {
            return CommunicationObject.BeginClose(callback, state);
        }

        public IAsyncResult BeginClose(TimeSpan timeout, AsyncCallback callback, object state)
        {
            return CommunicationObject.BeginClose(timeout, callback, state);
        }

        /// <summary>
        /// The IAsyncResult came from the proxy's BeginClose, and it is handed back to that same
        /// proxy unchanged, so the begin and end calls pair correctly.
        /// </summary>
        public void EndClose(IAsyncResult result)
        {
            CommunicationObject.EndClose(result);
        }

        /// <summary>
        /// None of the wrapper's service methods calls Open itself. Opening happens only when a
        /// caller invokes this member or acts on the proxy directly.
        /// </summary>
        public void Open()
        {
            CommunicationObject.Open();
        }

        public void Open(TimeSpan timeout)
        {
            CommunicationObject.Open(timeout);
        }

        public IAsyncResult BeginOpen(AsyncCallback callback, object state)
        {
            return CommunicationObject.BeginOpen(callback, state);
        }

        /// <summary>
        /// The callback and state objects pass through untouched. The IAsyncResult returned here is
        /// the proxy's own and must be given back through EndOpen.
        /// </summary>
        public IAsyncResult BeginOpen(TimeSpan timeout, AsyncCallback callback, object state)
        {
            return CommunicationObject.BeginOpen(timeout, callback, state);
        }

        public void EndOpen(IAsyncResult result)
        {
            CommunicationObject.EndOpen(result);
        }

        /// <summary>
        /// Always reports the wrapped proxy's state. The wrapper has no state of its own.
        /// </summary>
        public CommunicationState State
        {
            // Read on every access with no caching, so successive reads can differ as the proxy's
            // channel moves between states.
            get { return CommunicationObject.State; }
        }

        /// <summary>
        /// Subscribing to any of these events always throws NotSupportedException, and
        /// unsubscribing does nothing. Handlers are never attached to the wrapped proxy's events.
        /// Callers that need state changes must poll State instead.
        /// </summary>
        public event EventHandler Closed
        {
            // Throwing on add makes a subscription fail at the point of registration. Otherwise it
            // would seem to succeed and never fire.
            add { throw new NotSupportedException(); }
            // An empty remove lets unsubscribe calls complete without error, even though no
            // handler can ever have been added.
            remove { }
        }

        public event EventHandler Closing
        {
            add { throw new NotSupportedException(); }
            remove { }
        }

        public event EventHandler Faulted
        {
            add { throw new NotSupportedException(); }
            remove { }
        }

        public event EventHandler Opened
        {
            add { throw new NotSupportedException(); }
            remove { }
        }

        public event EventHandler Opening
        {
            // All five events share the same add and remove bodies, so a change to how one is
            // handled has to be repeated in each of them.
            add { throw new NotSupportedException(); }
            remove { }
        }

        #endregion
    }
}
