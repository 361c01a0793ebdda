/*
 * Defines a fixed set of charge code kinds, each pairing a short key with a display description.
 * The static constructor builds them once and exposes them both as named properties and as one
 * ordered list. Equality and hashing look only at the key.
 */
using System.Collections.Generic;

namespace ChargeLookup.Model
{  
    public class ChargeCodeType : ObjectBase
    {
        /// <summary>
        /// The list holds the four instances in the order Cpt, Hcpcs, ClientBill, SelfPay.
        /// Reassigning one of the public named properties later does not change this list.
        /// </summary>
        public static IList<ChargeCodeType> ChargeCodeTypes { get; private set; }
        public static ChargeCodeType Cpt { get; set; }
        public static ChargeCodeType Hcpcs { get; set; }
        public static ChargeCodeType ClientBill { get; set; }
        public static ChargeCodeType SelfPay { get; set; }

        static ChargeCodeType()
        {
            Cpt = new ChargeCodeType("CPT", "CPT Code");
            Hcpcs = new ChargeCodeType("HCPCS", "HCPCS Code");
            ClientBill = new ChargeCodeType("ClientBill", "Client Bill Code");
            SelfPay = new ChargeCodeType("SelfPay", "Patient Self-Pay Code");                        
            ChargeCodeTypes = new List<ChargeCodeType> { Cpt, Hcpcs, ClientBill, SelfPay };
        }

        public string Type { get; set; }
        public string Description { get; set; }

        public ChargeCodeType() 
        {
        }

        public ChargeCodeType(string type, string description) 
        {
            this.Type = type;
            this.Description = description;
        }

        public override int GetHashCode() 
        {
            // Hashing on Type alone keeps the hash consistent with Equals.
            return this.Type.GetHashCode();
        }

        /// <summary>
        /// Instances with the same Type key compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            ChargeCodeType other = obj as ChargeCodeType;
            // Description is ignored, so new ChargeCodeType("CPT", "Other") equals Cpt.
            return other != null && this.Type == other.Type;
        }
    }
}
