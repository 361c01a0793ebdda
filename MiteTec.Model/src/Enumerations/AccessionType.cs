/*
 * Lists the accession categories as a plain enum. The first twenty members carry a Description
 * attribute holding a readable label, and the rest have none. EnumExtensions.ToAccessionTypeCode
 * turns a member into a one-letter code.
 */
using System.ComponentModel;

namespace MiteTec.Model.Enumerations
{
    /// <summary>
    /// Values have no explicit numbers, so inserting a member shifts all later ones; every member
    /// without a case in ToAccessionTypeCode falls back to the default code.
    /// </summary>
    public enum AccessionType
    {
        /// <summary>
        /// GynCytology has value 0, so a default or uninitialized AccessionType reads as
        /// GynCytology and maps to code "P", not to Undefined or None.
        /// </summary>
        [Description("Gyn Cytology")]
        GynCytology,
        [Description("Non-Gyn Cytology")]
        NonGynCytology,
        [Description("Surgical Pathology")]
        SurgicalPathology,
        /// <summary>
        /// The label "Clinical" differs from the member name ClinicalLab, so text taken from the
        /// label and text taken from the name do not agree.
        /// </summary>
        [Description("Clinical")]
        ClinicalLab,
        [Description("Microbiology")]
        MicroBiology,
        [Description("DNA Only")]
        DnaOnly,
        [Description("Dermatopathology")]
        DermatoPathology,
        [Description("Urological Pathology")]
        UrologicalPathology,
        [Description("Gastrointestinal Pathology")]
        GastrointestinalPathology,
        [Description("Podiatric Pathology")]
        PodiatricPathology,
        [Description("Hematopathology")]
        HematoPathology,
        [Description("Urological Cytology")]
        UrologicalCytology,
        [Description("Molecular")]
        Molecular,
        [Description("Molecular Genetics")]
        MolecularGenetics,
        [Description("MDLAR - Clinical")]
        MDLARClinical,
        [Description("MDLAR - DNA Only")]
        MDLARDnaOnly,
        [Description("MCCG - Clinical")]
        MCCGClinical,
        [Description("MCCG - DNA Only")]
        MCCGDnaOnly,
        [Description("Mixed")]
        Mixed,
        [Description("Nuclear Medicine")]
        NuclearMedicine,
        /// <summary>
        /// From Undefined (value 20) onward, no member has a Description attribute, and every one
        /// of them maps to the fallback code.
        /// </summary>
        Undefined,
        Unknown,
        HistReview,
        FNAHeld,
        FNANotHeld,
        GenericLabel1,
        GenericLabel2,
        GenericLabel3,
        PapDirect,
        BloodBank,
        Cellular,
        Tissue,
        PreMarital,
        SpecialChemistry,
        CoreLabs,
        /// <summary>
        /// DrugofAbuse (35) and DrugsOfAbuse (36) are separate values despite their near-identical
        /// names.
        /// </summary>
        DrugofAbuse,
        DrugsOfAbuse,
        ProteinSerology,
        MicroCytologyBlood,
        MicroCytologyTissue,
        MicroCytology,
        MicroCultureBlood,
        MicroCultureTissue,
        Invalid,
        HemOnc,
        Send,
        Ambient,
        Collection,
        BulkCollection,
        PreAccessioned,
        PreAccessionedBulk,
        PreBarcodedLabColl,
        Electronic,
        /// <summary>
        /// None has value 53, not 0.
        /// </summary>
        None,
        CollectionContainer,
        ContainerPlaceHolder,
        PlaceHolderTissue,
        General,
        MolecularPathology,
        Anatomic,
        Cytology
    }
}
