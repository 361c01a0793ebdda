/*
 * Extension methods for enum values. The generic method hands string conversion to EnumUtil<T>.
 * ToAccessionTypeCode maps AccessionType members to one-letter codes through a switch, with a
 * fallback for unlisted members, and its one-argument overload is the non-manifest form.
 */
namespace MiteTec.Model.Enumerations.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The struct, System.Enum constraint limits callers to enum types, so a call on a non-enum
        /// struct does not compile.
        /// </summary>
        public static string GetEnumAsString<T>(this T input) where T : struct, System.Enum
        {
            return EnumUtil<T>.GetEnumAsString(input);
        }

        /// <summary>
        /// Passes forManifest as false, so unlisted members yield "S" through this overload.
        /// </summary>
        public static string ToAccessionTypeCode(this AccessionType input)
        {
            return input.ToAccessionTypeCode(false);
        }

        /// <summary>
        /// Maps an accession type to its one-letter code. Any value without a case,
        /// SurgicalPathology included, yields "H" for a manifest and "S" otherwise, so on a
        /// manifest it matches HematoPathology's code.
        /// </summary>
        public static string ToAccessionTypeCode(this AccessionType input, bool forManifest)
        {
            string ret;
            switch (input)
            {
                // Each listed member gets its own letter (P, N, L and so on), and forManifest has
                // no effect on these cases.
                case AccessionType.GynCytology:
                    ret = "P";
                    break;
                case AccessionType.NonGynCytology:
                    ret = "N";
                    break;
                case AccessionType.ClinicalLab:
                    ret = "L";
                    break;
                case AccessionType.MicroBiology:
                    ret = "M";
                    break;
                case AccessionType.DnaOnly:
                    ret = "D";
                    break;
                case AccessionType.DermatoPathology:
                    ret = "K";
                    break;
                case AccessionType.UrologicalPathology:
                    ret = "U";
                    break;
                case AccessionType.UrologicalCytology:
                    ret = "V";
                    break;
                case AccessionType.GastrointestinalPathology:
                    ret = "G";
                    break;
                case AccessionType.PodiatricPathology:
                    ret = "F";
                    break;
                case AccessionType.HematoPathology:
                    ret = "H";
                    break;
                case AccessionType.Molecular:
                    ret = "O";
                    break;
                case AccessionType.MolecularGenetics:
                    ret = "E";
                    break;
                case AccessionType.MDLARClinical:
                    ret = "R";
                    break;
                case AccessionType.MDLARDnaOnly:
                    ret = "J";
                    break;
                case AccessionType.MCCGClinical:
                    ret = "Q";
                    break;
                case AccessionType.MCCGDnaOnly:
                    ret = "T";
                    break;
                case AccessionType.Mixed:
                    ret = "A";
                    break;
                case AccessionType.NuclearMedicine:
                    ret = "X";
                    break;
                default:
                    // forManifest is read only here. For example, Undefined, or a cast number
                    // outside the enum such as (AccessionType)99, yields "S", or "H" when
                    // forManifest is true.
                    ret = (forManifest) ? "H" : "S";
                    break;
            }
            return ret;
        }
    }
}
