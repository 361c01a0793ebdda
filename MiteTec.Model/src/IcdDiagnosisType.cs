/*
 * Defines diagnosis types identified by a Type string, together with a fixed set of shared
 * standard instances. The static constructor creates eleven instances and registers each in
 * StandardDiagnosisTypes under its own Type string, so a stored string can be turned back into the
 * shared object. Equality, hashing, ordering and ToString all depend only on Type. An instance
 * deserialized with the same Type as a standard one therefore counts as equal to it, and
 * Description plays no part.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MiteTec.Model
{
    [DataContract(Namespace="http://schemas.mitetec.com/pathconnect/2008/08")]
    public class IcdDiagnosisType : DomainObject, IComparable<IcdDiagnosisType>
    {
        public static IcdDiagnosisType RoutineGynAbn { get; private set; }
        public static IcdDiagnosisType RoutineGyn { get; private set; }
        public static IcdDiagnosisType RoutinePhysCerv { get; private set; }
        public static IcdDiagnosisType RoutinePhysVag { get; private set; }
        public static IcdDiagnosisType HighRiskFluids { get; private set; }
        public static IcdDiagnosisType HighRiskPers { get; private set; }

        public static IcdDiagnosisType Routine { get; private set; }
        public static IcdDiagnosisType HighRisk { get; private set; }
        public static IcdDiagnosisType Screening { get; private set; }
        public static IcdDiagnosisType Diagnostic { get; private set; }
        public static IcdDiagnosisType MCNonCovered { get; private set; }

        /// <summary>
        /// Filled once by the static constructor with the eleven standard types, keyed by Type.
        /// </summary>
        public static Dictionary<String, IcdDiagnosisType> StandardDiagnosisTypes { get; private set; }

        [DataMember]
        public string Type { get; set; }

        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Leaves Type and Description null; Type has to be set before the instance is compared,
        /// hashed or used as a key.
        /// </summary>
        public IcdDiagnosisType()
        {
        }

        public IcdDiagnosisType(string type, string description)
        {
            this.Type = type;
            this.Description = description;
        }
        /// <summary>
        /// Orders by Type alone using culture-sensitive String.CompareTo, so Diagnostic sorts
        /// before HighRisk whatever their descriptions say.
        /// </summary>
        public int CompareTo(IcdDiagnosisType other)
        {
            return this.Type.CompareTo(other.Type);
        }

        public override string ToString()
        {
            return this.Type;
        }

        public override int GetHashCode()
        {
            return Type.GetHashCode();
        }

        /// <summary>
        /// Any non-null object counts as equal when its hash code matches; for two IcdDiagnosisType
        /// instances this means equal Type strings. A null argument always gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool isEqual = false;
            if (obj != null)
            {
                isEqual = GetHashCode() == obj.GetHashCode();
            }
            return isEqual;
        }

        /// <summary>
        /// Runs once before first use of the type; each Type string here matches its dictionary
        /// key, which keeps StandardDiagnosisTypes lookups in step with Equals.
        /// </summary>
        static IcdDiagnosisType()
        {
            RoutineGynAbn = new IcdDiagnosisType("RoutineGynAbn", "Routine Gyn - Abn Findings (Z01.411)");
            RoutineGyn = new IcdDiagnosisType("RoutineGyn", "Routine Gyn - No Abn Findings (Z01.419)");
            RoutinePhysCerv = new IcdDiagnosisType("RoutinePhysCerv", "Routine Screening Pap - Cervix (Z12.4)");
            RoutinePhysVag = new IcdDiagnosisType("RoutinePhysVag", "Routine Screening Pap - Vaginal (Z12.72)");
            HighRiskFluids = new IcdDiagnosisType("HighRiskFluids", "High Risk - Exposure to Bodily Fluids (Z77.21)");
            HighRiskPers = new IcdDiagnosisType("HighRiskPers", "High Risk - History of Treatment (Z92.89)");

            Routine  = new IcdDiagnosisType("Routine", "Routine");
            HighRisk  = new IcdDiagnosisType("HighRisk", "High Risk");
            Screening  = new IcdDiagnosisType("Screening", "Screening");
            Diagnostic  = new IcdDiagnosisType("Diagnostic", "Diagnostic");

            MCNonCovered = new IcdDiagnosisType("MCNonCovered", "Non-Covered Services-Signed ABN Required");

            StandardDiagnosisTypes = new Dictionary<string, IcdDiagnosisType>();
            StandardDiagnosisTypes["RoutineGynAbn"] = RoutineGynAbn;
            StandardDiagnosisTypes["RoutineGyn"] = RoutineGyn;
            StandardDiagnosisTypes["RoutinePhysCerv"] = RoutinePhysCerv;
            StandardDiagnosisTypes["RoutinePhysVag"] = RoutinePhysVag;
            StandardDiagnosisTypes["HighRiskFluids"] = HighRiskFluids;
            StandardDiagnosisTypes["HighRiskPers"] = HighRiskPers;
            StandardDiagnosisTypes["Routine"] = Routine;
            StandardDiagnosisTypes["HighRisk"] = HighRisk;
            StandardDiagnosisTypes["Screening"] = Screening;
            StandardDiagnosisTypes["Diagnostic"] = Diagnostic;
            StandardDiagnosisTypes["MCNonCovered"] = MCNonCovered;
        }
    }
}
