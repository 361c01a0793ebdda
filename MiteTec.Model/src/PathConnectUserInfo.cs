using System;
using System.Runtime.Serialization;
using MiteTec.Model.Enumerations;

namespace MiteTec.Model
{
    /// <summary>
    /// Implements a PathConnect specific user info type
    /// </summary>
    [DataContract(Namespace = "http://schemas.mitetec.com/pathconnect/2008/08")]
    public class PathConnectUserInfo : IUserInfo
    {
        ///<summary>
        /// The username
        ///</summary>
        [DataMember]
        public string UserName { get; private set; }

        /// <summary>
        /// The user's full name
        /// </summary>
        [DataMember]
        public string Name { get; private set; }

        /// <summary>
        /// The user's logon ID
        /// </summary>
        [DataMember]
        public int LogonId { get; private set; }

        /// <summary>
        /// Single sign-on user agreement.
        /// </summary>
        [DataMember]
        public bool Agreement { get; private set; }


        /// <summary>
        /// DateTime of user agreement.
        /// </summary>
        [DataMember]
        public DateTime AgreementDateTime { get; private set; }

        /// <summary>
        /// User's Path system initials
        /// </summary>
        [DataMember]
        public String PathSysInits { get; private set; }

        /// <summary>
        /// User's role for PathConnect
        /// </summary>
        [DataMember]
        public UserRole Role { get; private set; }

        /// <summary>
        /// Flag to allow charges report
        /// </summary>
        [DataMember]
        public bool AllowChargesReport { get; private set; }

        /// <summary>
        /// Flag to disallow reporting job access
        /// </summary>
        [DataMember]
        public bool DisallowReporting { get; private set; }

        /// <summary>
        /// Additional login audit information.
        /// </summary>
        public UserLoginAuditInfo LoginAuditInfo { get; set; }
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <exception cref="ArgumentNullException">username is null or empty</exception>
        public PathConnectUserInfo(string username, string name, int logonId, bool agreement, DateTime agreementDateTime
            , String pathSysInits, UserRole role, bool allowChargesReport, bool disallowReporting)
        {
            // An empty username is rejected as well as null, and both raise ArgumentNullException
            // naming the parameter, so a caller cannot tell the two cases apart by exception type.
            if (string.IsNullOrEmpty(username))
            {
                throw new ArgumentNullException("username");
            }
            // The other arguments are stored as given with no checks, so Name and PathSysInits may
            // be null or empty.
            UserName = username;
            Name = name;
            LogonId = logonId;
            Agreement = agreement;
            AgreementDateTime = agreementDateTime;
            PathSysInits = pathSysInits;
            Role = role;
            AllowChargesReport = allowChargesReport;
            DisallowReporting = disallowReporting;

            // LoginAuditInfo is not a data member, so it is not serialized; a fresh empty instance
            // here means it is never null right after construction, though the public setter can
            // still clear it.
            LoginAuditInfo = new UserLoginAuditInfo();
        }
    }
}
