// Stand-in for the PathConnect web service and its SiteMinder sign-in page, which can't be had here.
// This file: the look-ups (doctors, client accounts, facilities, localities, insurance payors, ICD
// codes, the ICD-9 to ICD-10 crosswalk and LMRP lists) over the loaded data. A look-up by key answers
// null when nothing has the key; a search matches a part of the field, ignoring case.
using System;
using System.Collections.Generic;
using System.Linq;
using MiteTec.Model;
using MiteTec.Model.Enumerations;

namespace PathConnectStandIn
{
    public partial class PathConnectWebService
    {
        public Doctor GetDoctorByDoctorCode(string doctorCode)
        {
            return FindDoctor(d => d.DoctorCode == doctorCode);
        }

        /// <summary>
        /// The doctors whose name contains the given part, in name order.
        /// </summary>
        public List<Doctor> GetDoctorsByName(string name)
        {
            CurrentSession();
            lock (_data)
            {
                return _data.Doctors.Where(d => MatchesPart(d.Name, name)).OrderBy(d => d.Name).ToList();
            }
        }

        public Doctor GetDoctorByUpin(string upin)
        {
            return FindDoctor(d => d.Upin == upin);
        }

        public Doctor GetDoctorByNpi(string npi)
        {
            return FindDoctor(d => d.Npi == npi);
        }

        /// <summary>
        /// The doctors who order for one of the user's accounts, in name order.
        /// </summary>
        public List<Doctor> GetDoctorByAccountNo(string accountNo)
        {
            RequireAccount(accountNo);
            lock (_data)
            {
                var codes = _data.AccountDoctors.Where(a => a.AccountNo == accountNo).Select(a => a.DoctorCode).ToList();
                return _data.Doctors.Where(d => codes.Contains(d.DoctorCode)).OrderBy(d => d.Name).ToList();
            }
        }

        public ClientAccount GetClientAccountByAccountNo(string accountNo)
        {
            CurrentSession();
            lock (_data)
            {
                return _data.ClientAccounts.FirstOrDefault(c => c.AccountNo == accountNo);
            }
        }

        /// <summary>
        /// The accounts whose name contains the given part, in name order.
        /// </summary>
        public List<ClientAccount> GetClientAccountsByName(string accountName)
        {
            CurrentSession();
            lock (_data)
            {
                return _data.ClientAccounts.Where(c => MatchesPart(c.Name, accountName)).OrderBy(c => c.Name).ToList();
            }
        }

        /// <summary>
        /// The account that the interface listener's messages from a servicing facility belong to:
        /// the candidates are tried in their order, the first with an account wins.
        /// </summary>
        public ClientAccount GetClientAccountByListenerIdAndServicingFacilityCandidates(string listenerId, List<string> servicingFacilityCandidates)
        {
            CurrentSession();
            lock (_data)
            {
                var link = (servicingFacilityCandidates ?? new List<string>())
                    .Select(f => _data.ListenerAccounts.FirstOrDefault(l => l.ListenerId == listenerId && l.ServicingFacility == f))
                    .FirstOrDefault(l => l != null);
                return link == null ? null : _data.ClientAccounts.FirstOrDefault(c => c.AccountNo == link.AccountNo);
            }
        }

        public Facility GetFacilityByCode(string FacilityCode)
        {
            CurrentSession();
            lock (_data)
            {
                return _data.Facilities.FirstOrDefault(f => f.Code == FacilityCode);
            }
        }

        /// <summary>
        /// The city and state of a five-digit ZIP code.
        /// </summary>
        public Locality GetLocalityFromZipCode(string zipCode)
        {
            CurrentSession();
            lock (_data)
            {
                return _data.Localities.FirstOrDefault(l => l.ZipCode == zipCode);
            }
        }

        /// <summary>
        /// The payor whose MiteTec code (PathSysCode) this is.
        /// </summary>
        public InsurancePayor GetInsurancePayorByMiteTecCode(string miteTecCode)
        {
            CurrentSession();
            lock (_data)
            {
                return _data.InsurancePayors.FirstOrDefault(p => p.PathSysCode == miteTecCode);
            }
        }

        /// <summary>
        /// The payors that match every criterion given (a blank one matches all), in name order.
        /// </summary>
        public List<InsurancePayor> GetInsurancePayorBySearch(string miteTecCode, string name, string address1, string address2, string city, string state, string zipCode)
        {
            CurrentSession();
            lock (_data)
            {
                return SearchPayors(_data.InsurancePayors, miteTecCode, name, address1, address2, city, state, zipCode);
            }
        }

        /// <summary>
        /// The payor with this MiteTec code (PathSysCode) as one of the user's accounts knows it.
        /// </summary>
        public InsurancePayor GetClientInsurancePayorByMiteTecCode(string accountNo, string miteTecCode)
        {
            return ClientPayors(accountNo).FirstOrDefault(p => p.PathSysCode == miteTecCode);
        }

        /// <summary>
        /// The payor that one of the user's accounts knows under its own code (ClientCode).
        /// </summary>
        public InsurancePayor GetClientInsurancePayorByClientCode(string accountNo, string clientInsuranceCode)
        {
            return ClientPayors(accountNo).FirstOrDefault(p => p.ClientCode == clientInsuranceCode);
        }

        /// <summary>
        /// As GetInsurancePayorBySearch, over the payors of one of the user's accounts.
        /// </summary>
        public List<InsurancePayor> GetClientInsurancePayorBySearch(string accountNo, string miteTecCode, string name, string address1, string address2, string city, string state, string zipCode)
        {
            return SearchPayors(ClientPayors(accountNo), miteTecCode, name, address1, address2, city, state, zipCode);
        }

        /// <summary>
        /// The ICD-9 code; with leafOnly, null for a code that has codes below it (a node).
        /// </summary>
        public IcdCode GetIcd9CodeByCode(string icd9Code, bool leafOnly)
        {
            return IcdCodes(_data.Icd9Codes, leafOnly).FirstOrDefault(c => c.Code == icd9Code);
        }

        public IcdCode GetIcd10CodeByCode(string icd10Code, bool leafOnly)
        {
            return IcdCodes(_data.Icd10Codes, leafOnly).FirstOrDefault(c => c.Code == icd10Code);
        }

        /// <summary>
        /// The ICD-9 codes whose code or description contains the match, in code order; with
        /// leafOnly, leaves only.
        /// </summary>
        public List<IcdCode> GetIcd9CodeBySearch(string match, bool leafOnly)
        {
            return IcdCodes(_data.Icd9Codes, leafOnly).Where(c => MatchesPart(c.Code, match) || MatchesPart(c.Description, match)).OrderBy(c => c).ToList();
        }

        public List<IcdCode> GetIcd10CodeBySearch(string match, bool leafOnly)
        {
            return IcdCodes(_data.Icd10Codes, leafOnly).Where(c => MatchesPart(c.Code, match) || MatchesPart(c.Description, match)).OrderBy(c => c).ToList();
        }

        /// <summary>
        /// The ICD-9 code with this description (ignoring case).
        /// </summary>
        public IcdCode GetIcd9CodeByDescription(string icd9Code, bool leafOnly)
        {
            return IcdCodes(_data.Icd9Codes, leafOnly).FirstOrDefault(c => string.Equals(c.Description, icd9Code, StringComparison.OrdinalIgnoreCase));
        }

        public IcdCode GetIcd10CodeByDescription(string icd10Code, bool leafOnly)
        {
            return IcdCodes(_data.Icd10Codes, leafOnly).FirstOrDefault(c => string.Equals(c.Description, icd10Code, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The ICD-10 codes that the crosswalk maps the ICD-9 code to, each with how well it matches.
        /// </summary>
        public List<IcdCrosswalkMatch> GetIcd10CodeFromIcd9Code(string icd9Code)
        {
            var icd10Codes = IcdCodes(_data.Icd10Codes, false);
            lock (_data)
            {
                return _data.IcdCrosswalk.Where(x => x.Icd9Code == icd9Code)
                    .Select(x => new IcdCrosswalkMatch { IcdCode = icd10Codes.FirstOrDefault(c => c.Code == x.Icd10Code), Match = x.Match })
                    .Where(m => m.IcdCode != null).ToList();
            }
        }

        /// <summary>
        /// The ICD-9 codes of the CPT code's LMRP inclusions, in code order.
        /// </summary>
        public List<IcdCode> GetLmrpInclusionsIcd9(string cptCode)
        {
            return Lmrp(_data.LmrpInclusions, cptCode, _data.Icd9Codes);
        }

        public List<IcdCode> GetLmrpExclusionsIcd9(string cptCode)
        {
            return Lmrp(_data.LmrpExclusions, cptCode, _data.Icd9Codes);
        }

        public List<IcdCode> GetLmrpInclusionsIcd10(string cptCode)
        {
            return Lmrp(_data.LmrpInclusions, cptCode, _data.Icd10Codes);
        }

        public List<IcdCode> GetLmrpExclusionsIcd10(string cptCode)
        {
            return Lmrp(_data.LmrpExclusions, cptCode, _data.Icd10Codes);
        }

        private Doctor FindDoctor(Func<Doctor, bool> match)
        {
            CurrentSession();
            lock (_data)
            {
                return _data.Doctors.FirstOrDefault(match);
            }
        }

        /// <summary>
        /// The payors of one of the user's accounts.
        /// </summary>
        private List<InsurancePayor> ClientPayors(string accountNo)
        {
            RequireAccount(accountNo);
            lock (_data)
            {
                return _data.ClientInsurancePayors.Where(c => c.AccountNo == accountNo).Select(c => c.Payor).ToList();
            }
        }

        private static List<InsurancePayor> SearchPayors(IEnumerable<InsurancePayor> payors, string miteTecCode, string name, string address1, string address2, string city, string state, string zipCode)
        {
            return payors.Where(p => MatchesPart(p.PathSysCode, miteTecCode) && MatchesPart(p.Name, name) && MatchesPart(p.Address1, address1)
                && MatchesPart(p.Address2, address2) && MatchesPart(p.City, city) && MatchesPart(p.State, state) && MatchesPart(p.ZipCode, zipCode))
                .OrderBy(p => p.Name).ToList();
        }

        /// <summary>
        /// The codes of the list (of the signed-in user's session); with leafOnly, leaves only.
        /// </summary>
        private List<IcdCode> IcdCodes(IEnumerable<IcdCode> codes, bool leafOnly)
        {
            CurrentSession();
            lock (_data)
            {
                return codes.Where(c => !leafOnly || c.Level == IcdLevel.Leaf).ToList();
            }
        }

        /// <summary>
        /// The codes of the catalogue that the LMRP list holds for the CPT code, in code order.
        /// </summary>
        private List<IcdCode> Lmrp(List<StandInLmrpCode> list, string cptCode, IEnumerable<IcdCode> catalogue)
        {
            var codes = IcdCodes(catalogue, false);
            lock (_data)
            {
                return codes.Where(c => list.Any(l => l.CptCode == cptCode && l.CodingSystem == c.CodingSystem && l.IcdCode == c.Code))
                    .OrderBy(c => c).ToList();
            }
        }

        /// <summary>
        /// True when the part is blank or the value contains it, ignoring case.
        /// </summary>
        private static bool MatchesPart(string value, string part)
        {
            return string.IsNullOrEmpty(part) || (value != null && value.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }
}
