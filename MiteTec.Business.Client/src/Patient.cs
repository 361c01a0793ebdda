using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using NLog;
using MiteTec.Model.Exceptions;
using MiteTec.Business.Service.Contracts;
using MiteTec.Model;
using MiteTec.Model.Enumerations;

namespace MiteTec.Business.Client
{
    /// <summary>
    /// Client-side patient operations; most calls go to the current user's service proxy, and the
    /// insurance helpers edit the patient object in memory only.
    /// </summary>
    public class Patients
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Retrieves a patient that matches the specified SSN if it exists.
        /// </summary>
        /// <param name="account">The account.</param>
        /// <param name="ssn">The SSN.</param>
        /// <returns>A fully populated Patient.</returns>
		/// <exception cref="System.ServiceModel.FaultException">Thrown when there is an exception on the server.</exception>
		/// <exception cref="System.ServiceModel.CommunicationException">Thrown when there is a problem communicating with the server.</exception>
		/// <exception cref="System.TimeoutException">Thrown when the communication times out.</exception>
		public Model.Patient GetPatientBySsn(ClientAccount account, string ssn)
        {
            // account must be non-null; its AccountNo is read before the call.
            Model.Patient result = UserAccess.CurrentUser.PathConnectWebServiceProxy.GetPatientBySsn(account.AccountNo, ssn);

            // AllowMinimalData comes from the client account rather than the service, so it is
            // reapplied on every fetch.
            if (result != null)
            {
                //Set whether minimal patient data is allowed for this patient's client account.
                result.AllowMinimalData = account.AllowMinimumPatientData;
            }
            return result;
        }

        /// <summary>
        /// Searches the patients based on the specified criteria.
        /// </summary>
        /// <param name="account">The account.</param>
        /// <param name="ssn">The SSN.</param>
        /// <param name="lastName">Last Name</param>
        /// <param name="firstName">First Name</param>
        /// <param name="dob">The date of birth.</param>
        /// <param name="sex">The sex.</param>
        /// <param name="mrn">The MRN number associated to the patient.</param>
        /// <param name="visitNo">The visit number associated to the patient.</param>
        /// <returns>A list of patients that match the specified criteria.</returns>
		/// <exception cref="System.ServiceModel.FaultException">Thrown when there is an exception on the server.</exception>
		/// <exception cref="System.ServiceModel.CommunicationException">Thrown when there is a problem communicating with the server.</exception>
		/// <exception cref="System.TimeoutException">Thrown when the communication times out.</exception>
		public List<PatientSearchResult> SearchPatients(ClientAccount account, string ssn, string lastName, string firstName, DateTime? dob, string sex, string mrn, string visitNo)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.SearchPatients(account, ssn, lastName, firstName, dob, sex, mrn, visitNo);
        }

        /// <summary>
        /// Retrieves a patient based on the specified PatientSearchResult.
        /// </summary>
        /// <param name="account">The account.</param>
        /// <param name="patientSearchResult">The PatientSearchResult.</param>
        /// <returns>A fully populated Patient.</returns>
		/// <exception cref="System.ServiceModel.FaultException">Thrown when there is an exception on the server.</exception>
		/// <exception cref="System.ServiceModel.CommunicationException">Thrown when there is a problem communicating with the server.</exception>
		/// <exception cref="System.TimeoutException">Thrown when the communication times out.</exception>
		public Model.Patient GetPatient(ClientAccount account, PatientSearchResult patientSearchResult)
        {
            // Same as GetPatientBySsn: the account flag overrides whatever the returned patient
            // carries.
            Model.Patient result = UserAccess.CurrentUser.PathConnectWebServiceProxy.GetPatient(account.AccountNo, patientSearchResult);

            if (result != null)
            {
                //Set whether minimal patient data is allowed for this patient's client account.
                result.AllowMinimalData = account.AllowMinimumPatientData;
            }

            return result;
        }

		/// <summary>
		/// Deletes the specified patient from the system.
		/// </summary>
		/// <exception cref="System.ServiceModel.FaultException">Thrown when there is an exception on the server.</exception>
		/// <exception cref="System.ServiceModel.CommunicationException">Thrown when there is a problem communicating with the server.</exception>
		/// <exception cref="System.TimeoutException">Thrown when the communication times out.</exception>
		/// <param name="accountNo">The account number. Null if the account number is unknown.</param>
		/// <param name="patientSearchResult">The patient result from the patient search screen.</param>
		public void DeletePatient(string accountNo, PatientSearchResult patientSearchResult)
        {
            UserAccess.CurrentUser.PathConnectWebServiceProxy.DeletePatient(accountNo, patientSearchResult);
        }

        /// <summary>
        /// Saves the specified patient
        /// </summary>
        /// <param name="account">The patient's account object</param>
        /// <param name="patient">The patient</param>
        /// <returns>The patient that was saved</returns>
        public Model.Patient SavePatient(ClientAccount account, Model.Patient patient)
        {            
            // Validation runs locally first, so an invalid patient never reaches the service; the
            // empty indexer key appears to collect the object-level validation errors.
            if (!patient.IsValid)
            {
                throw new DataValidationException{ValidationErrors = patient[""]};
            }
            try
            {
                return UserAccess.CurrentUser.PathConnectWebServiceProxy.SavePatient(account, patient);                
            }
            catch (FaultException<DataValidationException> e)
            {
                // Unwraps the server-side validation exception so callers catch the same
                // DataValidationException type for both local and remote failures. Other faults
                // propagate unchanged.
                throw e.Detail;                
            }
        }

        public void MergePatientRecords(string account, string firstname, string lastname, DateTime dob, string sex, string zipcode,
            string userid)
        {
            try
            {
                UserAccess.CurrentUser.PathConnectWebServiceProxy.MergePatientRecords(account, firstname, lastname, dob, sex, zipcode, userid);
            }
            catch (FaultException<DataValidationException> e)
            {
                throw e.Detail;
            }
        }

        public List<PatientSearchResult> GetMatchingPatients(string account, string firstname, string lastname, DateTime dob,
    string sex, string zipcode)
        {
            // The empty list is replaced by the service result, which may itself be null.
            var result = new List<PatientSearchResult>();
            try
            {
                result = UserAccess.CurrentUser.PathConnectWebServiceProxy.GetMatchingPatients(account, firstname, lastname, dob, sex, zipcode);
            }
            catch (FaultException<DataValidationException> e)
            {
                throw e.Detail;
            }
            return result;
        }

        #region Patient Insurance Helpers

        /// <summary>
        /// Moves currentInsurance to newIndex; list position sets the order of insurance priority.
        /// An out-of-range index or a record that is not in the list leaves the list unchanged,
        /// because IndexOf returns -1 and differs from any valid newIndex only when the record is
        /// absent.
        /// </summary>
        private void SetInsuranceRecordIndex(List<PatientInsurance> ptInsuranceRecords, PatientInsurance currentInsurance, int newIndex)
        {
            if (ptInsuranceRecords != null && currentInsurance != null)
            {
                int currentIndex = ptInsuranceRecords.IndexOf(currentInsurance);
                if (newIndex >= 0 && currentIndex != newIndex && ptInsuranceRecords.Count > newIndex)
                {
                    // Remove comes before Insert, so newIndex is measured on the list after
                    // removal. Moving from 0 to 1 in [A,B,C] gives [B,A,C].
                    ptInsuranceRecords.Remove(currentInsurance);
                    ptInsuranceRecords.Insert(newIndex, currentInsurance);
                }

            }
        }

        public void PromoteInsuranceRecordPriority(List<PatientInsurance> ptInsuranceRecords, PatientInsurance currentInsurance)
        {
            if (ptInsuranceRecords != null && currentInsurance != null)
            {
                int currentIndex = ptInsuranceRecords.IndexOf(currentInsurance);
                // A record at index 0 is already the highest priority. A missing record (index -1)
                // also fails this test.
                if (currentIndex > 0)
                {
                    SetInsuranceRecordIndex(ptInsuranceRecords, currentInsurance, currentIndex - 1);
                }
            }
        }

        public void DemoteInsuranceRecordPriority(List<PatientInsurance> ptInsuranceRecords, PatientInsurance currentInsurance)
        {
            if (ptInsuranceRecords != null && currentInsurance != null)
            {
                int currentIndex = ptInsuranceRecords.IndexOf(currentInsurance);
                // The last record is already the lowest priority; a missing record (index -1) is left out.
                if (currentIndex >= 0 && currentIndex < ptInsuranceRecords.Count - 1)
                {
                    SetInsuranceRecordIndex(ptInsuranceRecords, currentInsurance, currentIndex + 1);
                }
            }
        }

        /// <summary>
        /// patient.PtGuarantor must be non-null. Dob is not copied to the guarantor, unlike the
        /// subscriber copy.
        /// </summary>
        public void CopyPatientToGuarantor(Model.Patient patient)
        {
            Guarantor patientGuarantor = patient.PtGuarantor;
            patient.PtGuarantor.PatientRelationToGuarantor = PatientRelation.Self;
            patientGuarantor.Ssn = patient.Ssn;
            patientGuarantor.LastName = patient.LastName;
            patientGuarantor.FirstName = patient.FirstName;
            patientGuarantor.Phone1 = patient.Phone1;
            CopyPatientAddressToGuarantor(patient);
        }

        public void CopyPatientAddressToGuarantor(Model.Patient patient)
        {
            Guarantor patientGuarantor = patient.PtGuarantor;
            patientGuarantor.Address1 = patient.Address1;
            patientGuarantor.Address2 = patient.Address2;
            patientGuarantor.City = patient.City;
            patientGuarantor.State = patient.State;
            patientGuarantor.ZipCode = patient.ZipCode;
        }

        public void CopyPatientToInsuranceSubscriber(Model.Patient patient, InsuranceSubscriber subscriber)
        {
            subscriber.PatientRelationToSubscriber = PatientRelation.Self;
            subscriber.Ssn = patient.Ssn;
            subscriber.LastName = patient.LastName;
            subscriber.FirstName = patient.FirstName;
            subscriber.Phone1 = patient.Phone1;
            subscriber.Dob = patient.Dob;
            CopyPatientAddressToInsuranceSubscriber(patient, subscriber);
        }

        public void CopyPatientAddressToInsuranceSubscriber(Model.Patient patient, InsuranceSubscriber subscriber)
        {
            subscriber.Address1 = patient.Address1;
            subscriber.Address2 = patient.Address2;
            subscriber.City = patient.City;
            subscriber.State = patient.State;
            subscriber.ZipCode = patient.ZipCode;
        }

        /// <summary>
        /// Fields are cleared to empty strings rather than null, and the relation is set to the
        /// given value instead of being reset.
        /// </summary>
        public void ClearGuarantor(Model.Patient patient, PatientRelation guarantorRelation)
        {
            Guarantor patientGuarantor = patient.PtGuarantor;
            patient.PtGuarantor.PatientRelationToGuarantor = guarantorRelation;
            patientGuarantor.Ssn = "";
            patientGuarantor.LastName = "";
            patientGuarantor.FirstName = "";
            patientGuarantor.Phone1 = "";
            patientGuarantor.Address1 = "";
            patientGuarantor.Address2 = "";
            patientGuarantor.City = "";
            patientGuarantor.State = "";
            patientGuarantor.ZipCode = "";
        }

        public void ClearInsuranceSubscriber(InsuranceSubscriber subscriber, PatientRelation subscriberRelation)
        {
            subscriber.PatientRelationToSubscriber = subscriberRelation;
            subscriber.Ssn = "";
            subscriber.LastName = "";
            subscriber.FirstName = "";
            subscriber.Phone1 = "";
            subscriber.Dob = null;
            subscriber.Address1 = "";
            subscriber.Address2 = "";
            subscriber.City = "";
            subscriber.State = "";
            subscriber.ZipCode = "";
        }

        /// <summary>
        /// Returns null if the payor lookup faults. Only FaultException is caught, so communication
        /// errors and timeouts still propagate.
        /// </summary>
        public PatientInsurance GetNISP()
        {
            PatientInsurance patientInsurance = null;
            IPathConnectWebService webServiceProxy = UserAccess.CurrentUser.PathConnectWebServiceProxy;
            try
            {
                var payor = webServiceProxy.GetInsurancePayorByMiteTecCode("NISP");
                patientInsurance = new PatientInsurance();
                patientInsurance.Subscriber = new InsuranceSubscriber {PatientRelationToSubscriber = PatientRelation.Self};
                patientInsurance.Payor = payor;
            }
            catch (FaultException e)
            {
                _logger.Error(e, "Could not get insurance payor for NISP.");
            }
            return patientInsurance;
        }

        public void SetNISP(Model.Patient patient, bool setNISP)
        {
            if (setNISP)
            {
                // All existing insurance is replaced by the NISP record, leaving it as the only
                // record. When the payor lookup fails, the insurance stays as it is.
                PatientInsurance patientInsurance = GetNISP();
                if (patientInsurance != null)
                {
                    DeletePatientInsurance(patient);
                    patient.PtInsuranceRecords.Add(patientInsurance);
                }
            }
            else
            {
                // ToList takes a snapshot so the records can be removed while iterating.
                var noInsuranceRecords = patient.PtInsuranceRecords
                                          .Where(pi => pi.Payor.IsNoInsuranceSelfPay).ToList();
                
                foreach (PatientInsurance patientInsurance in noInsuranceRecords)
                {
                    DeletePatientInsuranceRecord(patient, patientInsurance);
                }
            }
            patient.UpdateInsuranceValidation();
        }

        public bool HaveNISP(Model.Patient patient)
        {
            bool result = false;
            if (patient.PtInsuranceRecords != null)
            {
                // Every record's Payor must be non-null.
                result = patient.PtInsuranceRecords.Count(f => f.Payor.IsNoInsuranceSelfPay) > 0;
            }
            return result;
        }

        public void DeletePatientInsurance(Model.Patient patient)
        {
            patient.PtInsuranceRecords.Clear();
            patient.UpdateInsuranceValidation();
        }

        public void DeletePatientInsuranceRecord(Model.Patient patient, PatientInsurance insuranceRecord)
        {
            // Both helpers revalidate only when the list actually changed; duplicates are never
            // added.
            if (patient.PtInsuranceRecords.Contains(insuranceRecord))
            {
                patient.PtInsuranceRecords.Remove(insuranceRecord);
                patient.UpdateInsuranceValidation();
            }
        }

        public void AddPatientInsuranceRecord(Model.Patient patient, PatientInsurance insuranceRecord)
        {
            if (!patient.PtInsuranceRecords.Contains(insuranceRecord))
            {
                patient.PtInsuranceRecords.Add(insuranceRecord);
                patient.UpdateInsuranceValidation();
            }
        }

        #endregion //Patient Insurance Helpers

		/// <summary>
		/// Gets the auto generated SSN.
		/// </summary>
		/// <returns>The SSN.</returns>
		public String GetAutoGeneratedSsn()
		{
			return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetAutoGeneratedSsn();
		}

		/// <summary>
		/// Checks the insurance eligibility details.
		/// </summary>
		/// <param name="patient">The patient Object</param>
		/// <param name="ins">The insurance being checked.</param>
		/// <returns>The eligibility response for the insurance.</returns>
		public InsuranceEligibilityResponse CheckInsuranceEligibilityDetails(Model.Patient patient, PatientInsurance ins)
		{
			return UserAccess.CurrentUser.PathConnectWebServiceProxy.CheckInsuranceEligibilityDetails(patient, ins);
		}

		/// <summary>
		/// If a "Self" subscriber's SSN or DOB no longer matches the patient, the subscriber is
		/// switched to Other and its copied details are cleared. Names are kept.
		/// </summary>
		public void UpdatePatientForSubscriberChange(Model.Patient patient, PatientInsurance insurance)
        {
            if (insurance.Subscriber.PatientRelationToSubscriber == PatientRelation.Self && 
                (patient.Ssn != insurance.Subscriber.Ssn ||
                patient.Dob != insurance.Subscriber.Dob))
            {
                insurance.Subscriber.PatientRelationToSubscriber = PatientRelation.Other;
                // A chained assignment sets all seven fields to the same empty string.
                insurance.Subscriber.Ssn =
                    insurance.Subscriber.Phone1 = insurance.Subscriber.Address1 = insurance.Subscriber.Address2 =
                    insurance.Subscriber.City = insurance.Subscriber.State = insurance.Subscriber.ZipCode = "";
                insurance.Subscriber.Dob = null;
            }
        }        
    }
}
