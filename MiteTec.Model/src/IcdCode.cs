/*
 * Abstract, serializable base for diagnosis codes, holding a code, description, hierarchy level
 * and coding system that only subclasses set. The KnownType list lets the serializer carry the
 * listed subtypes. Codes sort by Code alone, while equality and hashing combine Code with
 * CodingSystem.
 */
using System;
using System.Runtime.Serialization;
using MiteTec.Model.Enumerations;

namespace MiteTec.Model
{
    [DataContract(Namespace = "http://schemas.mitetec.com/pathconnect/2008/08")]
    [KnownType(typeof(Icd9Code))]
    [KnownType(typeof(Icd10Code))]
    [KnownType(typeof(TestIcdDefault))]
    public abstract class IcdCode : DomainObject, IComparable<IcdCode>
    {
        private string _code;
        private string _description;
        protected string _codingSystem;

        /// <summary>
        /// New codes start as leaf entries unless Level is set.
        /// </summary>
        private IcdLevel _level = IcdLevel.Leaf;
        [DataMember]
        public IcdLevel Level
        {
            get { return _level; }
            set { _level = value; }
        }

        [DataMember]
        public virtual string Code
        {
            get { return _code; }
            set { _code = value;}
        }

        [DataMember]
        public virtual string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        [DataMember]
        public virtual string CodingSystem
        {
            get { return _codingSystem; }
            // Only subclasses may set the coding system.
            protected set { _codingSystem = value; }
        }

        public int CompareTo(IcdCode other)
        {
            // Orders by Code only, with culture-sensitive string comparison; this instance's Code
            // must not be null.
            return this.Code.CompareTo(other.Code);
        }

        public override int GetHashCode()
        {
            // Hashes a combined key, e.g. Code "A01" with CodingSystem "ICD10" hashes "A01^ICD10";
            // a null part becomes empty, giving "A01^".
            return string.Format("{0}^{1}", this.Code, this.CodingSystem).GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Two objects count as equal when their hash codes match, which keeps Equals
            // consistent with GetHashCode in dictionaries and sets.
            return obj != null && this.GetHashCode() == obj.GetHashCode();
        }
    }
}
