/*
 * Describes a location identified by a code and a name, created with empty contact fields, marked
 * inactive and with StartDate at DateTime.MinValue.
 */
using System;
using System.Runtime.Serialization;

namespace MiteTec.Model
{
    [DataContract(Namespace = NameSpace.ModelNameSpace)]
    public class Psc : Location
    {
        #region Properties

        [DataMember]
        public string PscCode { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Runs the private constructor's defaults first, then sets the code, which has no public
        /// setter, and the name.
        /// </summary>
        public Psc(string pscCode, string name)
            : this()
        {
            PscCode = pscCode;
            Name = name;
        }

        private Psc()
        {
            Address1 = "";
            Address2 = "";
            City = "";
            State = "";
            ZipCode = "";
            Phone1 = "";
            Phone2 = "";
            Contact1 = "";
            FaxPhone = "";
            IsActive = false;
            StartDate = DateTime.MinValue;
        }

        #endregion
    }
}
