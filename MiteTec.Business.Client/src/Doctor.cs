using MiteTec.Business.Service.Contracts;
using MiteTec.Model;
using System.Collections.Generic;
namespace MiteTec.Business.Client
{
    // NOTE: This class is tightly coupled to UserAccess singleton & to IPathConnectWebService auto-generated proxy code.
    //       It is bad practice to use a singleton but I do not see a way to avoid it otherwise.
    //       Cut and paste coding is also not a good practice but I can't find a way to create .NET 4.0.3 proxy code that
    //       will work with the existing .NET 4.5.2 client.
    public class Doctors
    {
        #region Public Methods
        /// <summary>
        /// Doctor lookups by code, name, UPIN, NPI or account, each passed straight to the service.
        /// </summary>
        public MiteTec.Model.Doctor GetDoctorByDoctorCode(string doctorCode)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetDoctorByDoctorCode(doctorCode);
        }

        /// <summary>
        /// Calls the proxy's GetDoctorsByName, which has a plural name unlike this method.
        /// </summary>
        public List<MiteTec.Model.Doctor> GetDoctorByName(string name)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetDoctorsByName(name);
        }

        public MiteTec.Model.Doctor GetDoctorByUpin(string upin)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetDoctorByUpin(upin);
        }

        public MiteTec.Model.Doctor GetDoctorByNpi(string npi)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetDoctorByNpi(npi);
        }

        public List<MiteTec.Model.Doctor> GetDoctorByAccountNo(string accountNo)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetDoctorByAccountNo(accountNo);
        }
        #endregion
    }
}
