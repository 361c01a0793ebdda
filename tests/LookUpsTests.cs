using System;
using System.Collections.Generic;
using System.Linq;
using MiteTec.Business.Client;
using MiteTec.Model;
using MiteTec.Model.Enumerations;
using PathConnectStandIn;
using Xunit;

namespace MiteTec.Tests
{
    /// <summary>
    /// J12 to J15: the look-ups of the business client (Doctors, ClientAccounts, Facilities,
    /// Localities, InsurancePayors, IcdCodes), signed in at account 100 of the PathConnect stand-in.
    /// </summary>
    public class LookUpsTests : IDisposable
    {
        private readonly StandIn _standIn = new StandIn(Data());

        public LookUpsTests()
        {
            // Signing in at "100" makes that account the current client, which the client-payor
            // test reads from UserAccess.CurrentUser.CurrentClient.
            _standIn.SignInAt("labuser", "secret", "100");
        }

        public void Dispose()
        {
            _standIn.Dispose();
        }

        private static StandInData Data()
        {
            var data = new StandInData();
            // The user's AccountNos list holds 100 and 200. Account 300 is not in it.
            data.Users.Add(new StandInUser
            {
                Password = "secret",
                UserInfo = new PathConnectUserInfo("labuser", "Lab User", 7, false, DateTime.MinValue, null, UserRole.Client, false, false),
                AccountNos = new List<string> { "100", "200" }
            });
            data.ClientAccounts.Add(new ClientAccount("100", "Main Street Clinic"));
            data.ClientAccounts.Add(new ClientAccount("200", "Springfield Family Practice"));
            // Account 300 is multisite. Look-ups by number and by name hide it, but the listener
            // look-up still returns it.
            data.ClientAccounts.Add(new ClientAccount("300", "Springfield Health Network") { IsMultisite = true });
            // Listener EMR1 routes two facility codes to two different accounts. EMR2 has a single
            // route, to 200.
            data.ListenerAccounts.Add(new StandInListenerAccount { ListenerId = "EMR1", ServicingFacility = "MAINST", AccountNo = "100" });
            data.ListenerAccounts.Add(new StandInListenerAccount { ListenerId = "EMR1", ServicingFacility = "NETWORK", AccountNo = "300" });
            data.ListenerAccounts.Add(new StandInListenerAccount { ListenerId = "EMR2", ServicingFacility = "LAB", AccountNo = "200" });

            data.Doctors.Add(new Doctor { DoctorCode = "D10", Name = "Smith, John", Npi = "1234567893", Upin = "A12345" });
            data.Doctors.Add(new Doctor { DoctorCode = "D20", Name = "Smithers, Anne", Npi = "1245319599", Upin = "B23456" });
            data.Doctors.Add(new Doctor { DoctorCode = "D30", Name = "Jones, Mary", Npi = "1679576722", Upin = "C34567" });
            // D20 is linked to 100 before D10, yet the account look-up is expected to return D10
            // first, so its result is not in insertion order.
            data.AccountDoctors.Add(new StandInAccountDoctor { AccountNo = "100", DoctorCode = "D20" });
            data.AccountDoctors.Add(new StandInAccountDoctor { AccountNo = "100", DoctorCode = "D10" });
            data.AccountDoctors.Add(new StandInAccountDoctor { AccountNo = "200", DoctorCode = "D30" });

            data.Facilities.Add(new Facility { Code = "SPR", FacilityName = "Springfield Main Lab" });
            data.Facilities.Add(new Facility { Code = "CHI", FacilityName = "Chicago Branch Lab" });
            data.Localities.Add(new Locality { ZipCode = "62701", City = "Springfield", State = "IL" });
            data.Localities.Add(new Locality { ZipCode = "60601", City = "Chicago", State = "IL" });

            // BCIL and BCIN both match the name search used below, and they differ in State. Only
            // MCIL has Category "MC", which the test expects to make IsMedicare true.
            data.InsurancePayors.Add(new InsurancePayor { PathSysCode = "BCIL", Name = "Blue Cross of Illinois", City = "Chicago", State = "IL" });
            data.InsurancePayors.Add(new InsurancePayor { PathSysCode = "BCIN", Name = "Blue Cross of Indiana", City = "Indianapolis", State = "IN" });
            data.InsurancePayors.Add(new InsurancePayor { PathSysCode = "MCIL", Name = "Medicare Part B Illinois", State = "IL", Category = "MC" });
            // Each client payor row carries a ClientCode for one account. The same code, BC1,
            // points to BCIL under 100 and to BCIN under 200, so a look-up by client code must
            // stay within the account.
            data.ClientInsurancePayors.Add(new StandInClientInsurancePayor { AccountNo = "100", Payor = new InsurancePayor { PathSysCode = "BCIL", ClientCode = "BC1", Name = "Blue Cross of Illinois" } });
            data.ClientInsurancePayors.Add(new StandInClientInsurancePayor { AccountNo = "100", Payor = new InsurancePayor { PathSysCode = "MCIL", ClientCode = "MED", Name = "Medicare Part B Illinois" } });
            data.ClientInsurancePayors.Add(new StandInClientInsurancePayor { AccountNo = "200", Payor = new InsurancePayor { PathSysCode = "BCIN", ClientCode = "BC1", Name = "Blue Cross of Indiana" } });

            // Codes with Level Node are hidden by leaf-only look-ups. Codes whose Level is left
            // unset are returned as leaves.
            data.Icd9Codes.Add(new Icd9Code { Code = "250", Description = "Diabetes mellitus", Level = IcdLevel.Node });
            data.Icd9Codes.Add(new Icd9Code { Code = "250.00", Description = "Diabetes mellitus without mention of complication, type II" });
            data.Icd9Codes.Add(new Icd9Code { Code = "V70.0", Description = "Routine general medical examination" });
            data.Icd10Codes.Add(new Icd10Code { Code = "E11", Description = "Type 2 diabetes mellitus", Level = IcdLevel.Node });
            data.Icd10Codes.Add(new Icd10Code { Code = "E11.9", Description = "Type 2 diabetes mellitus without complications" });
            data.Icd10Codes.Add(new Icd10Code { Code = "E11.65", Description = "Type 2 diabetes mellitus with hyperglycemia" });
            data.Icd10Codes.Add(new Icd10Code { Code = "Z00.00", Description = "Encounter for general adult medical examination" });
            // 250.00 maps approximately to two ICD-10 codes. The crosswalk result is expected to
            // keep this order, E11.9 then E11.65.
            data.IcdCrosswalk.Add(new StandInIcdCrosswalk { Icd9Code = "250.00", Icd10Code = "E11.9", Match = IcdMatchType.Approximate });
            data.IcdCrosswalk.Add(new StandInIcdCrosswalk { Icd9Code = "250.00", Icd10Code = "E11.65", Match = IcdMatchType.Approximate });
            data.IcdCrosswalk.Add(new StandInIcdCrosswalk { Icd9Code = "V70.0", Icd10Code = "Z00.00", Match = IcdMatchType.Exact });
            // Rows are split by coding system, I9 or I10. As a result, one CPT code yields four
            // separate lists: inclusions and exclusions, each for ICD-9 and ICD-10.
            data.LmrpInclusions.Add(new StandInLmrpCode { CptCode = "83036", CodingSystem = "I9", IcdCode = "250.00" });
            data.LmrpInclusions.Add(new StandInLmrpCode { CptCode = "83036", CodingSystem = "I10", IcdCode = "E11.9" });
            data.LmrpInclusions.Add(new StandInLmrpCode { CptCode = "83036", CodingSystem = "I10", IcdCode = "E11.65" });
            data.LmrpInclusions.Add(new StandInLmrpCode { CptCode = "80061", CodingSystem = "I10", IcdCode = "Z00.00" });
            data.LmrpExclusions.Add(new StandInLmrpCode { CptCode = "83036", CodingSystem = "I9", IcdCode = "V70.0" });
            data.LmrpExclusions.Add(new StandInLmrpCode { CptCode = "83036", CodingSystem = "I10", IcdCode = "Z00.00" });
            return data;
        }

        [Fact]
        public void J12_Doctors_ByCodeNpiUpinNameAndAccount()
        {
            var doctors = new Doctors();
            Assert.Equal("Smith, John", doctors.GetDoctorByDoctorCode("D10").Name);
            Assert.Equal("D20", doctors.GetDoctorByNpi("1245319599").DoctorCode);
            Assert.Equal("D30", doctors.GetDoctorByUpin("C34567").DoctorCode);
            // "smith" matches both doctors whose names start with "Smith", whatever the case.
            Assert.Equal(new[] { "D10", "D20" }, doctors.GetDoctorByName("smith").Select(d => d.DoctorCode));
            // Only the doctors linked to 100 come back. D30 is linked to 200.
            Assert.Equal(new[] { "D10", "D20" }, doctors.GetDoctorByAccountNo("100").Select(d => d.DoctorCode));
            // PrintReq and the label printers look up the ordering doctor by code: an unknown one is null.
            Assert.Null(doctors.GetDoctorByDoctorCode("D99"));
        }

        [Fact]
        public void J13_ClientAccounts_HideMultisiteAccounts_ButNotByListener()
        {
            var accounts = new ClientAccounts();
            // Every call here passes null as the first argument.
            Assert.Equal("Main Street Clinic", accounts.GetClientAccountByAccountNo(null, "100").Name);
            // 300 exists but is multisite, so the number look-up returns null, just as it does for
            // the unknown 999.
            Assert.Null(accounts.GetClientAccountByAccountNo(null, "300"));
            Assert.Null(accounts.GetClientAccountByAccountNo(null, "999"));
            // Two account names contain "Springfield", but only 200 comes back because 300 is
            // multisite.
            Assert.Equal(new[] { "200" }, accounts.GetClientAccountsByName(null, "springfield").Select(a => a.AccountNo));

            // The candidates are tried in order; the listener look-up leaves multisite accounts in.
            Assert.Equal("300", accounts.GetClientAccountByListenerIdAndServicingFacilityCandidates("EMR1", new List<string> { "LAB", "NETWORK", "MAINST" }).AccountNo);
            // With only MAINST as a candidate, EMR1 resolves to account 100.
            Assert.Equal("100", accounts.GetClientAccountByListenerIdAndServicingFacilityCandidates("EMR1", new List<string> { "MAINST" }).AccountNo);
            // NETWORK is routed only for EMR1, so listener and facility must match on the same
            // row.
            Assert.Null(accounts.GetClientAccountByListenerIdAndServicingFacilityCandidates("EMR2", new List<string> { "NETWORK" }));
        }

        [Fact]
        public void J13_FacilityByCode_AndLocalityFromZipCode()
        {
            // Unknown facility codes and zip codes give null rather than an exception.
            Assert.Equal("Chicago Branch Lab", new Facilities().GetFacilityByCode("CHI").FacilityName);
            Assert.Null(new Facilities().GetFacilityByCode("XXX"));

            var locality = new Localities().GetLocalityFromZipCode("62701");
            Assert.Equal("Springfield", locality.City);
            Assert.Equal("IL", locality.State);
            Assert.Null(new Localities().GetLocalityFromZipCode("99999"));
        }

        [Fact]
        public void J14_InsurancePayors_GlobalAndOfTheClient()
        {
            var payors = new InsurancePayors();
            // MCIL is the PathSysCode given in Data, and this method finds the global payor by it.
            var medicare = payors.GetInsurancePayorByMiteTecCode("MCIL");
            Assert.Equal("Medicare Part B Illinois", medicare.Name);
            Assert.True(medicare.IsMedicare);
            Assert.Null(payors.GetInsurancePayorByMiteTecCode("NONE"));
            // Only the name criterion is set. The null criteria are ignored, and both matching
            // payors come back ordered by code.
            Assert.Equal(new[] { "BCIL", "BCIN" }, payors.GetInsurancePayorBySearch(null, "blue cross", null, null, null, null, null).Select(p => p.PathSysCode));
            // Empty strings count as unset. The "IL" in the sixth place filters out BCIN, whose
            // State is "IN".
            Assert.Equal(new[] { "BCIL" }, payors.GetInsurancePayorBySearch("", "blue", "", "", "", "IL", "").Select(p => p.PathSysCode));

            var account = UserAccess.CurrentUser.CurrentClient;
            // Client look-ups return the account's own row, which carries ClientCode. BCIN exists
            // globally but is not linked to 100, so it gives null.
            Assert.Equal("BC1", payors.GetClientInsurancePayorByMiteTecCode(account, "BCIL").ClientCode);
            Assert.Null(payors.GetClientInsurancePayorByMiteTecCode(account, "BCIN"));
            Assert.Equal("BCIL", payors.GetClientInsurancePayorByClientCode(account, "BC1").PathSysCode);
            // The client search covers only the payors linked to the account, so MCIL is the
            // single match.
            Assert.Equal(new[] { "MCIL" }, payors.GetClientInsurancePayorBySearch(account, null, "medicare", null, null, null, null, null).Select(p => p.PathSysCode));
            // Only the account's number is sent, so a missing account fails before any call.
            Assert.Throws<NullReferenceException>(() => payors.GetClientInsurancePayorByClientCode(null, "BC1"));
        }

        [Fact]
        public void J15_IcdCodes_ByCodeDescriptionAndSearch_HonourLeafOnly()
        {
            var icdCodes = new IcdCodes();
            // With leaf-only false, the node 250 is returned, and its coding system reads back as
            // "ICD-9".
            var node = icdCodes.GetIcd9CodeByCode("250", false);
            Assert.Equal(IcdLevel.Node, node.Level);
            Assert.Equal("ICD-9", icdCodes.GetCodingSystemDescription(node.CodingSystem));
            // With leaf-only true, the same node is hidden.
            Assert.Null(icdCodes.GetIcd9CodeByCode("250", true));
            Assert.Equal("I10", icdCodes.GetIcd10CodeByCode("E11.9", true).CodingSystem);

            // The description search ignores case and sorts by code as text. "E11.65" comes before
            // "E11.9" because '6' sorts before '9'.
            Assert.Equal(new[] { "E11", "E11.65", "E11.9" }, icdCodes.GetIcd10CodeBySearch("DIABETES", false).Select(c => c.Code));
            // The search also matches on the code itself, and leaf-only drops the node E11.
            Assert.Equal(new[] { "E11.65", "E11.9" }, icdCodes.GetIcd10CodeBySearch("e11", true).Select(c => c.Code));
            Assert.Equal(new[] { "V70.0" }, icdCodes.GetIcd9CodeBySearch("examination", true).Select(c => c.Code));
            // Look-up by description ignores case and matches the whole text.
            Assert.Equal("250.00", icdCodes.GetIcd9CodeByDescription("diabetes mellitus without mention of complication, type II", true).Code);
            // This text is exactly the description of the node E11, so a leaf-only look-up finds
            // nothing.
            Assert.Null(icdCodes.GetIcd10CodeByDescription("Type 2 diabetes mellitus", true));

            Assert.Equal("ICD-10", icdCodes.GetCodingSystemDescription("I10"));
            // An unknown coding system passes through unchanged, and null gives null.
            Assert.Equal("X", icdCodes.GetCodingSystemDescription("X"));
            Assert.Null(icdCodes.GetCodingSystemDescription(null));
        }

        [Fact]
        public void J15_IcdCodes_CrosswalkAndLmrpListsOfACptCode()
        {
            var icdCodes = new IcdCodes();
            var matches = icdCodes.GetIcd10CodeFromIcd9Code("250.00");
            // Crosswalk matches keep the order in which Data added them, not code order.
            Assert.Equal(new[] { "E11.9", "E11.65" }, matches.Select(m => m.IcdCode.Code));
            Assert.All(matches, m => Assert.Equal(IcdMatchType.Approximate, m.Match));
            // An ICD-9 code without crosswalk rows yields an empty list rather than null.
            Assert.Empty(icdCodes.GetIcd10CodeFromIcd9Code("401.9"));

            Assert.Equal(new[] { "250.00" }, icdCodes.GetLmrpInclusionsIcd9("83036").Select(c => c.Code));
            // Unlike the crosswalk, this list is sorted by code, so E11.65 precedes E11.9.
            Assert.Equal(new[] { "E11.65", "E11.9" }, icdCodes.GetLmrpInclusionsIcd10("83036").Select(c => c.Code));
            Assert.Equal(new[] { "V70.0" }, icdCodes.GetLmrpExclusionsIcd9("83036").Select(c => c.Code));
            Assert.Equal(new[] { "Z00.00" }, icdCodes.GetLmrpExclusionsIcd10("83036").Select(c => c.Code));
            // 80061 has an inclusion but no exclusion, so its exclusion list is empty.
            Assert.Empty(icdCodes.GetLmrpExclusionsIcd10("80061"));
        }
    }
}
