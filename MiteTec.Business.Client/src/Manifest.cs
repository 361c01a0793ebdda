using System;
using System.Collections.Generic;
using MiteTec.Business.Service.Contracts;
using MiteTec.Model;
using MiteTec.Model.Enumerations;

namespace MiteTec.Business.Client
{
    public class Manifests
    {
		/// <summary>
		/// Gets the Manifest Test Components for the specified manifestId and Test
		/// </summary>
		/// <returns>Fully populated List of Manifest Test Components</returns>
		/// <exception cref="System.ServiceModel.FaultException">Thrown when there is an exception on the server.</exception>
		/// <exception cref="System.ServiceModel.CommunicationException">Thrown when there is a problem communicating with the server.</exception>
		/// <exception cref="System.TimeoutException">Thrown when the communication times out.</exception>
		public List<ManifestTestComponentsTz> GetManifestTestComponentsTz(string manifestId, string testCode, string transportZone)
		{
			
			return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetManifestTestComponentsTz(manifestId, testCode, transportZone);

		}
		
		/// <summary>
		/// Gets the manifests for the specified location using the specified criteria.
		/// </summary>
		/// <param name="location">The Client Account or PSC</param>
		/// <param name="accessionType">A value for the accession type (Anatomic, Phlebotmy or All(null))</param>
		/// <param name="fromDate">The date to start searching from, inclusive(null to use today's date)</param>
		/// <param name="toDate">The last date to include in the search, inclusive(null for all dates)</param>
		/// <param name="openOnly">If true, only manifests with a status of "Open" will be returned.</param>
		/// <returns>A List of Manifests</returns>
		/// <exception cref="System.ServiceModel.FaultException">Thrown when there is an exception on the server.</exception>
		/// <exception cref="System.ServiceModel.CommunicationException">Thrown when there is a problem communicating with the server.</exception>
		/// <exception cref="System.TimeoutException">Thrown when the communication times out.</exception>
		public List<Model.Manifest> GetManifestsBySearch(Location location, AccessionType? accessionType, DateTime? fromDate, DateTime? toDate, bool openOnly)
        {
            // Stays null when the location is neither a Psc nor a ClientAccount, including a null
            // location; no service call is made and null is returned.
            List<Model.Manifest> result = null;

            //Reference the current Path Connect Web Service Proxy.
            IPathConnectWebService webServiceProxy = UserAccess.CurrentUser.PathConnectWebServiceProxy;

            //PSC or Client Account?
            Psc psc = location as Psc;
            // Only one of the two casts can succeed for a given object, so exactly one identifier
            // is sent to the service and the other is passed as null.
            ClientAccount clientAccount = location as ClientAccount;

            if (psc != null)
            {
                // Psc is checked first, so a Psc-derived type that is also a ClientAccount would
                // be searched by PSC code.
                result = webServiceProxy.GetManifestsBySearch(null, psc.PscCode, accessionType, fromDate, toDate, openOnly);
            }
            else if (clientAccount != null)
            {
                // The service takes the account number first and the PSC code second; the argument
                // order must match that signature.
                result = webServiceProxy.GetManifestsBySearch(clientAccount.AccountNo, null, accessionType, fromDate, toDate, openOnly);
            }

			return result;
		}

		/// <summary>
		/// Gets the Manifest using the specified params...
		/// </summary>
		/// <param name="location">The Client Account or PSC</param>
		/// <param name="manifestId">The manifestId to use to get the manifest</param>
		/// <returns>A List of Manifests</returns>
		/// <exception cref="System.ServiceModel.FaultException">Thrown when there is an exception on the server.</exception>
		/// <exception cref="System.ServiceModel.CommunicationException">Thrown when there is a problem communicating with the server.</exception>
		/// <exception cref="System.TimeoutException">Thrown when the communication times out.</exception>
		public Model.Manifest GetManifestByManifestId(Location location, string manifestId)
		{
			// Null is returned both when the service finds nothing and when the location is of an
			// unsupported type; callers cannot tell the two apart.
			Model.Manifest result = null;

			//Reference the current Path Connect Web Service Proxy.
			IPathConnectWebService webServiceProxy = UserAccess.CurrentUser.PathConnectWebServiceProxy;

			//PSC or Client Account?
			Psc psc = location as Psc;
			ClientAccount clientAccount = location as ClientAccount;

			if (psc != null)
			{
				// The manifest is looked up within the location, so the same manifestId under a
				// different location is a separate request.
				result = webServiceProxy.GetManifestByManifestId(null, psc.PscCode, manifestId);
			}
			else if (clientAccount != null)
			{
				result = webServiceProxy.GetManifestByManifestId(clientAccount.AccountNo, null, manifestId);
			}

			return result;
		}

        /// <summary>
        /// Gets the open manifest for the specified location and accession type.
        /// </summary>
        /// <param name="location">The Client Account or PSC</param>
        /// <param name="accessionType">A value for the accession type (Anatomic, Phlebotmy or All(null))</param>
        /// <returns>An open Manifest if one exists.</returns>
		/// <exception cref="System.ServiceModel.FaultException">Thrown when there is an exception on the server.</exception>
		/// <exception cref="System.ServiceModel.CommunicationException">Thrown when there is a problem communicating with the server.</exception>
		/// <exception cref="System.TimeoutException">Thrown when the communication times out.</exception>
		public Model.Manifest GetOpenManifest(Location location, AccessionType accessionType)
        {
            // Null means no open manifest was found or the location was neither a Psc nor a
            // ClientAccount.
            Model.Manifest result = null;

            //Reference the current Path Connect Web Service Proxy.
            IPathConnectWebService webServiceProxy = UserAccess.CurrentUser.PathConnectWebServiceProxy;

            //PSC or Client Account?
            Psc psc = location as Psc;
            ClientAccount clientAccount = location as ClientAccount;

            if (psc != null)
            {
                // accessionType is not nullable here, unlike in GetManifestsBySearch, so an "all
                // types" open manifest cannot be requested.
                result = webServiceProxy.GetOpenManifest(null, psc.PscCode, accessionType);
            }
            else if (clientAccount != null)
            {
                result = webServiceProxy.GetOpenManifest(clientAccount.AccountNo, null, accessionType);
            }

			return result;
		}

		/// <summary>
		/// Service that is used to update the Manifest Status
		/// </summary>
		/// <exception cref="System.ServiceModel.FaultException">Thrown when there is an exception on the server.</exception>
		/// <exception cref="System.ServiceModel.CommunicationException">Thrown when there is a problem communicating with the server.</exception>
		/// <exception cref="System.TimeoutException">Thrown when the communication times out.</exception>
		/// <exception cref="MiteTec.Model.Exceptions.DataValidationException">Thrown when there is a DataValidation exception.</exception>
		public void UpdateManifestStatus(Location location, string manifestId, string status)
		{
			//Reference the current Path Connect Web Service Proxy.
			IPathConnectWebService webServiceProxy = UserAccess.CurrentUser.PathConnectWebServiceProxy;

			//PSC or Client Account?
			Psc psc = location as Psc;
			// When the location matches neither type, the update is skipped silently with no call
			// and no exception.
			ClientAccount clientAccount = location as ClientAccount;

			if (psc != null)
			{
				// Status is passed through as a raw string; any check on its value happens on the
				// server.
				webServiceProxy.UpdateManifestStatus(null, psc.PscCode, manifestId, status);
			}
			else if (clientAccount != null)
			{
				webServiceProxy.UpdateManifestStatus(clientAccount.AccountNo, null, manifestId, status);
			}
		}
    }
}
