using NLog;
using System;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace MiteTec.Model
{
    /// <summary>
    /// A diagnosis code and type that while viewing a specified test,
    /// is default and thus used on claims, in PCV and potentially on reports
    /// </summary>
    [DataContract(Namespace = "http://schemas.labservices.example/pathconnect/2008/08")]
    public class TestIcdDefault : IcdCode
    {
        ///<summary>
        /// The diagnosis code
        ///</summary>
        [DataMember]
        public IcdCode IcdCode { get; set; }
        ///<summary>
        /// The type of diagnosis
        ///</summary>
        [DataMember]
        public IcdDiagnosisType IcdType { get; set; }
        ///<summary>
        ///Used for DCH test orders. If true we will attempt to send an HCPCS code to Medicare, when an ABN 
        ///and additional description is required. This ensures the description requested by Medicare is attached.
        ///</summary>
        [DataMember]
        public bool UseHCPCSForMedicareScreening { get; set; }

        ///<summary>
        ///Uses <see cref="IcdCode"/>.Code to get the Code
        ///</summary>
        public override string Code
        {
            // Gives an empty string when no diagnosis code is linked.
            get { return IcdCode != null ? IcdCode.Code : ""; }
            // Writes through to the linked code; with no linked code the value is discarded.
            set { if (IcdCode != null) IcdCode.Code = value; }
        }

        ///<summary>
        ///Uses <see cref="IcdCode"/>.Description to get the text description
        ///</summary>
        public override string Description
        {
            get { return IcdCode != null ? IcdCode.Description : ""; }
            // Like Code, the text lives on the linked code and is lost when none is linked.
            set { if (IcdCode != null) IcdCode.Description = value; }
        }

        ///<summary>
        ///Uses <see cref="IcdCode"/>.CodingSystem to get the CodingSystem of the code
        ///</summary>
        public override string CodingSystem
        {
            get { return IcdCode != null ? IcdCode.CodingSystem : string.Empty; }
            // The coding system always comes from the linked code, so any value assigned here is
            // dropped.
            protected set { }
        }

        ///<summary>
        ///The description used in display text
        ///</summary>
        public string DisplayText
        {
            get { return IcdType.Description; }
        }

        public override int GetHashCode()
        {
            // Code, coding system and diagnosis type all feed the hash, so the same code under
            // another type or coding system hashes differently; "^" separates the fields.
            return String.Format("{0}^{1}^{2}", Code, CodingSystem, IcdType).GetHashCode();
        }

        public override bool Equals(object obj)
        {
            TestIcdDefault other = obj as TestIcdDefault;
            return other != null && Code == other.Code && CodingSystem == other.CodingSystem && Equals(IcdType, other.IcdType);
        }
    }
}
