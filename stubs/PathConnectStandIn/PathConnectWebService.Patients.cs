// Stand-in for the PathConnect web service and its SiteMinder sign-in page, which can't be had here.
// This file: the patient operations, over the patients of the signed-in user's accounts. The
// insurance eligibility check stands in for a clearinghouse: it answers from the data.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using MiteTec.Model;
using MiteTec.Model.Enumerations;
using MiteTec.Model.Exceptions;

namespace PathConnectStandIn
{
    public partial class PathConnectWebService
    {
        /// <summary>
        /// The account's patient with this SSN; null when there is none.
        /// </summary>
        public Patient GetPatientBySsn(string accountNo, string ssn)
        {
            RequireAccount(accountNo);
            lock (_data)
            {
                return PatientsOf(accountNo).FirstOrDefault(p => p.Ssn == ssn);
            }
        }

        /// <summary>
        /// The account's patients that match every criterion given (names: their leading part, in
        /// any case), ordered by name.
        /// </summary>
        public List<PatientSearchResult> SearchPatients(ClientAccount account, string ssn, string lastName, string firstName, DateTime? dob, string sex, string mrn, string visitNo)
        {
            RequireAccount(account.AccountNo);
            lock (_data)
            {
                return PatientsOf(account.AccountNo)
                    .Where(p => Given(ssn, p.Ssn) && Given(sex, p.Sex) && Given(mrn, p.Mrn) && Given(visitNo, p.VisitNo)
                        && (dob == null || p.Dob != null && p.Dob.Value.Date == dob.Value.Date)
                        && (p.LastName ?? "").StartsWith(lastName ?? "", StringComparison.OrdinalIgnoreCase)
                        && (p.FirstName ?? "").StartsWith(firstName ?? "", StringComparison.OrdinalIgnoreCase))
                    .OrderBy(p => p.LastName, StringComparer.OrdinalIgnoreCase).ThenBy(p => p.FirstName, StringComparer.OrdinalIgnoreCase)
                    .Select(SearchResult).ToList();
            }
        }

        /// <summary>
        /// The account's patient of a search result (the SSN is unique within an account); null when
        /// there is none.
        /// </summary>
        public Patient GetPatient(string accountNo, PatientSearchResult patientSearchResult)
        {
            return GetPatientBySsn(accountNo, patientSearchResult.Ssn);
        }

        /// <summary>
        /// Deletes the patient of a search result from the account, or, when the account number is
        /// null, from whichever of the user's accounts holds it. A fault when there is none.
        /// </summary>
        public void DeletePatient(string accountNo, PatientSearchResult patientSearchResult)
        {
            var accounts = accountNo == null ? CurrentUser().AccountNos : new List<string> { accountNo };
            if (accountNo != null)
            {
                RequireAccount(accountNo);
            }
            lock (_data)
            {
                var r = patientSearchResult;
                if (_data.Patients.RemoveAll(p => accounts.Contains(p.AccountNo) && p.Patient.Ssn == r.Ssn && p.Patient.LastName == r.LastName
                    && p.Patient.FirstName == r.FirstName && p.Patient.Dob == r.Dob) == 0)
                {
                    throw new FaultException(string.Format("No patient {0} with SSN {1}.", r.FullName, r.Ssn));
                }
            }
        }

        /// <summary>
        /// Saves a patient of the account: a new one (PatientId 0) gets the next id, an existing one
        /// replaces its record. The model's rules run again here; an SSN that another patient of the
        /// account holds is refused too. Both answer with a DataValidationException fault.
        /// </summary>
        public Patient SavePatient(ClientAccount account, Patient patient)
        {
            RequireAccount(account.AccountNo);
            if (!patient.IsValid)
            {
                throw Invalid(patient.Error);
            }
            lock (_data)
            {
                if (_data.Patients.Any(p => p.AccountNo == account.AccountNo && p.Patient.Ssn == patient.Ssn && p.Patient.PatientId != patient.PatientId))
                {
                    throw Invalid(string.Format("Social Security Number {0} belongs to another patient of account {1}.", patient.Ssn, account.AccountNo));
                }
                if (patient.PatientId == 0)
                {
                    patient.PatientId = _data.Patients.Select(p => p.Patient.PatientId).DefaultIfEmpty().Max() + 1;
                    _data.Patients.Add(new StandInPatient { AccountNo = account.AccountNo, Patient = patient });
                }
                else
                {
                    var stored = _data.Patients.FirstOrDefault(p => p.AccountNo == account.AccountNo && p.Patient.PatientId == patient.PatientId);
                    if (stored == null)
                    {
                        throw new FaultException(string.Format("Account {0} has no patient {1}.", account.AccountNo, patient.PatientId));
                    }
                    stored.Patient = patient;
                }
                patient.UpdateDate = DateTime.Now;
                return patient;
            }
        }

        /// <summary>
        /// Merges the account's records of one person (see GetMatchingPatients) into the most
        /// recently updated one, which gains the others' insurance policies; the others are deleted.
        /// A DataValidationException fault when there are not two records to merge.
        /// </summary>
        public void MergePatientRecords(string account, string firstname, string lastname, DateTime dob, string sex, string zipcode, string userid)
        {
            RequireAccount(account);
            lock (_data)
            {
                var records = Matching(account, firstname, lastname, dob, sex, zipcode).OrderByDescending(p => p.Patient.UpdateDate).ToList();
                if (records.Count < 2)
                {
                    throw Invalid(string.Format("Account {0} has no duplicate records of {1} {2} to merge.", account, firstname, lastname));
                }
                var kept = records[0];
                kept.Patient.PtInsuranceRecords = kept.Patient.PtInsuranceRecords ?? new List<PatientInsurance>();
                foreach (var duplicate in records.Skip(1))
                {
                    foreach (var insurance in duplicate.Patient.PtInsuranceRecords ?? new List<PatientInsurance>())
                    {
                        if (!kept.Patient.PtInsuranceRecords.Any(i => SamePolicy(i, insurance)))
                        {
                            kept.Patient.PtInsuranceRecords.Add(insurance);
                            kept.Policies.AddRange(duplicate.Policies.Where(d => d.PatientInsuranceId == insurance.PatientInsuranceId));
                        }
                    }
                    _data.Patients.Remove(duplicate);
                }
                kept.Patient.UpdateDate = DateTime.Now;
            }
        }

        /// <summary>
        /// The account's records of one person: same first and last name (in any case) and date of
        /// birth, and the same sex and ZIP code where they are given. A DataValidationException
        /// fault when a name is missing.
        /// </summary>
        public List<PatientSearchResult> GetMatchingPatients(string account, string firstname, string lastname, DateTime dob, string sex, string zipcode)
        {
            RequireAccount(account);
            lock (_data)
            {
                return Matching(account, firstname, lastname, dob, sex, zipcode).Select(p => SearchResult(p.Patient)).ToList();
            }
        }

        /// <summary>
        /// A temporary SSN (a letter, then digits: A00-00-0001, A00-00-0002, ...), the first that no
        /// patient of the data holds.
        /// </summary>
        public string GetAutoGeneratedSsn()
        {
            CurrentUser();
            lock (_data)
            {
                var held = new HashSet<string>(_data.Patients.Select(p => p.Patient.Ssn));
                for (var n = 1; ; n++)
                {
                    var digits = n.ToString("D8");
                    var ssn = string.Format("A{0}-{1}-{2}", digits.Substring(0, 2), digits.Substring(2, 2), digits.Substring(4));
                    if (!held.Contains(ssn))
                    {
                        return ssn;
                    }
                }
            }
        }

        /// <summary>
        /// Stands in for a clearinghouse's eligibility answer, computed from the data: the payor
        /// (known, and answering eligibility requests), the policy with this payor and insurance ID
        /// held by a patient of the user's accounts, its subscriber (last and first name, date of
        /// birth; the patient's own when the relation is Self) and the policy's coverage dates
        /// against today.
        /// </summary>
        public InsuranceEligibilityResponse CheckInsuranceEligibilityDetails(Patient patient, PatientInsurance ins)
        {
            var user = CurrentUser();
            var response = new InsuranceEligibilityResponse(string.Format("Eligibility of {0} {1} born {2:yyyy-MM-dd}: payor {3}, insurance ID {4}, subscriber {5}",
                patient.FirstName, patient.LastName, patient.Dob, ins.Payor == null ? null : ins.Payor.PathSysCode, ins.PatientInsuranceId, Subscriber(patient, ins)), null);
            var errors = patient.ErrorsForEligibility + ins.Error;
            lock (_data)
            {
                var payor = ins.Payor == null ? null : _data.InsurancePayors.FirstOrDefault(p => p.PathSysCode == ins.Payor.PathSysCode);
                var holder = _data.Patients.FirstOrDefault(p => user.AccountNos.Contains(p.AccountNo)
                    && (p.Patient.PtInsuranceRecords ?? new List<PatientInsurance>()).Any(i => SamePolicy(i, ins)));
                var policy = holder == null ? null : holder.Policies.FirstOrDefault(p => p.PatientInsuranceId == ins.PatientInsuranceId);
                if (errors.Length > 0)
                {
                    Answer(response, EligibilityResult.Error, errors);
                }
                else if (payor == null)
                {
                    Answer(response, EligibilityResult.Error, string.Format("Payor {0} is unknown.", ins.Payor.PathSysCode));
                }
                else if (!payor.SupportsEligibilityChecking)
                {
                    Answer(response, EligibilityResult.Inconclusive, string.Format("{0} does not answer eligibility requests.", payor.Name));
                }
                else if (holder == null)
                {
                    Answer(response, EligibilityResult.NotEligible, string.Format("{0} has no policy {1}.", payor.Name, ins.PatientInsuranceId));
                }
                else if (Subscriber(holder.Patient, holder.Patient.PtInsuranceRecords.First(i => SamePolicy(i, ins))) != Subscriber(patient, ins))
                {
                    Answer(response, EligibilityResult.NotEligible, string.Format("The subscriber of {0} policy {1} is not {2}.", payor.Name, ins.PatientInsuranceId, Subscriber(patient, ins)));
                }
                else if (policy == null)
                {
                    Answer(response, EligibilityResult.Inconclusive, string.Format("{0} policy {1} has no coverage dates.", payor.Name, ins.PatientInsuranceId));
                }
                else if (policy.EffectiveDate.Date > DateTime.Today)
                {
                    Answer(response, EligibilityResult.NotEligible, string.Format("{0} policy {1}: coverage begins on {2:yyyy-MM-dd}.", payor.Name, ins.PatientInsuranceId, policy.EffectiveDate));
                }
                else if (policy.TerminationDate != null && policy.TerminationDate.Value.Date < DateTime.Today)
                {
                    Answer(response, EligibilityResult.NotEligible, string.Format("{0} policy {1}: coverage ended on {2:yyyy-MM-dd}.", payor.Name, ins.PatientInsuranceId, policy.TerminationDate));
                }
                else
                {
                    Answer(response, EligibilityResult.Eligible, string.Format("{0} policy {1}: covered since {2:yyyy-MM-dd}.", payor.Name, ins.PatientInsuranceId, policy.EffectiveDate));
                }
            }
            return response;
        }

        private IEnumerable<Patient> PatientsOf(string accountNo)
        {
            return _data.Patients.Where(p => p.AccountNo == accountNo).Select(p => p.Patient);
        }

        private IEnumerable<StandInPatient> Matching(string account, string firstname, string lastname, DateTime dob, string sex, string zipcode)
        {
            if (string.IsNullOrEmpty(firstname) || string.IsNullOrEmpty(lastname))
            {
                throw Invalid("First and last name are needed to match patient records.");
            }
            return _data.Patients.Where(p => p.AccountNo == account
                && string.Equals(p.Patient.FirstName, firstname, StringComparison.OrdinalIgnoreCase)
                && string.Equals(p.Patient.LastName, lastname, StringComparison.OrdinalIgnoreCase)
                && p.Patient.Dob != null && p.Patient.Dob.Value.Date == dob.Date
                && Given(sex, p.Patient.Sex) && Given(zipcode, p.Patient.ZipCode)).ToList();
        }

        /// <summary>
        /// True when the criterion is not given or the value is the same.
        /// </summary>
        private static bool Given(string criterion, string value)
        {
            return string.IsNullOrEmpty(criterion) || criterion == value;
        }

        private static bool SamePolicy(PatientInsurance a, PatientInsurance b)
        {
            return a.Payor != null && b.Payor != null && a.Payor.PathSysCode == b.Payor.PathSysCode && a.PatientInsuranceId == b.PatientInsuranceId;
        }

        /// <summary>
        /// The subscriber's last and first name and date of birth (the patient's own when the
        /// relation is Self), in capitals.
        /// </summary>
        private static string Subscriber(Patient patient, PatientInsurance ins)
        {
            var self = ins.Subscriber == null || ins.Subscriber.PatientRelationToSubscriber == PatientRelation.Self;
            return string.Format("{0}, {1} {2:yyyy-MM-dd}", self ? patient.LastName : ins.Subscriber.LastName,
                self ? patient.FirstName : ins.Subscriber.FirstName, self ? patient.Dob : ins.Subscriber.Dob).ToUpperInvariant();
        }

        private static void Answer(InsuranceEligibilityResponse response, EligibilityResult result, string details)
        {
            response.EligibilityResult = result;
            response.EligibilityResultDetails = response.RawResponseText = details;
        }

        private static PatientSearchResult SearchResult(Patient p)
        {
            return new PatientSearchResult
            {
                LastName = p.LastName, FirstName = p.FirstName, Ssn = p.Ssn, Mrn = p.Mrn, Sex = p.Sex, Dob = p.Dob,
                VisitNo = p.VisitNo, UpdateDate = p.UpdateDate, Source = p.Source
            };
        }

        private static FaultException<DataValidationException> Invalid(string errors)
        {
            return new FaultException<DataValidationException>(new DataValidationException { ValidationErrors = errors }, errors);
        }
    }
}
