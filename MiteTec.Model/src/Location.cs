using System;
using System.Runtime.Serialization;
using MiteTec.Model.Enumerations;

namespace MiteTec.Model
{
    /// <summary>
    /// Represents the base (abstract) functionality for a location linked to a PathSys client,
    /// which may be a parent or child node in the network.
    /// </summary>
	[DataContract(Namespace = "http://schemas.example/pathconnect/2008/08")]
    public abstract class Location
    {
		#region Public properties

		/// <summary>
		/// This location's name.
		/// </summary>
		[DataMember]
        public string Name { get; protected set; }

		/// <summary>
		/// Address
		/// </summary>
		[DataMember]
        public string Address1 { get; set; }

		/// <summary>
		/// Address Line 2
		/// </summary>
		[DataMember]
        public string Address2 { get; set; }

		/// <summary>
		/// City
		/// </summary>
		[DataMember]
        public string City { get; set; }

		/// <summary>
		/// State
		/// </summary>
		[DataMember]
		public string State { get; set; }

		/// <summary>
		/// Zip Code
		/// </summary>
		[DataMember]
        public string ZipCode { get; set; }

		/// <summary>
		/// Phone number
		/// </summary>
		[DataMember]
        public string Phone1 { get; set; }

		/// <summary>
		/// Alternate phone number
		/// </summary>
		[DataMember]
        public string Phone2 { get; set; }

		/// <summary>
		/// Contact name for this location.
		/// </summary>
		[DataMember]
        public string Contact1 { get; set; }

		/// <summary>
		/// Fax phone number
		/// </summary>
		[DataMember]
        public string FaxPhone { get; set; }

		/// <summary>
		/// Indicates whether this location is active and available for requisitioning services.
		/// </summary>
		[DataMember]
        public bool IsActive { get; set; }

		/// <summary>
		/// Start date, when this client became active or will become active.
		/// </summary>
		[DataMember]
		public DateTime StartDate { get; set; }

		/// <summary>
		/// Permissions for this client.
		/// </summary>
		[DataMember]
		public UserPermission Permission { get; private set; }

		/// <summary>
		/// Indicates that a call-in test is authorized for this client.
		/// </summary>
		[DataMember]
		public bool IsCallIn { get; set; }

		#endregion

		/// <summary>
		/// Constructor for a PathSys location.
		/// </summary>
		public Location()
        {
            // A new location starts with no permissions. The setter is private, so permissions
            // change only through ClearPermissions and AddPermission.
            Permission = UserPermission.None;
        }

		/// <summary>
		/// Clears all permissions for this Location.
		/// </summary>
		public void ClearPermissions()
		{
			Permission = UserPermission.None;
		}

		/// <summary>
		/// Adds permissions to this Location.
		/// </summary>
		/// <param name="permission">Permission flag to add</param>
		public void AddPermission(UserPermission permission)
		{
			// Permissions accumulate by bitwise OR; adding one that is already set changes
			// nothing.
			Permission = Permission | permission;
		}

		/// <summary>
		/// Determines if a user has a permission for this Location.
		/// </summary>
		/// <param name="permissionToCheck">Permission to check</param>
		/// <returns>True if the permission is set for the location</returns>
		public bool HasPermission(UserPermission permissionToCheck)
		{
			// True only when every bit in the argument is set, so a combined flag needs all of its
			// parts. Checking None, assuming it is zero, is always true.
			return (Permission & permissionToCheck) == permissionToCheck;
		}
    }
}
