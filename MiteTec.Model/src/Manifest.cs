/*
 * Describes one manifest: its id, date, location, status and accession type, the requisitions it
 * lists, and specimen counts. The counts are overall Ambient, Refrigerated and Frozen totals, plus
 * per-discipline pairs for surgical, cytology, non-gyn, clinical and micro specimens. Each pair is
 * split into ambient-or-refrigerated and frozen.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MiteTec.Model
{
    [DataContract(Namespace = "http://schemas.mitetec.example/pathconnect/2008/08")]
    public class Manifest
    {
        [DataMember]
        public string ManifestId { get; set; }

        [DataMember]
        public DateTime ManifestDateTime { get; set; }

        [DataMember]
        public string LocationCode { get; set; }

        [DataMember]
        public string Status { get; set; }

        [DataMember]
        public MiteTec.Model.Enumerations.AccessionType AccessionType { get; set; }

        /// <summary>
        /// No constructor sets this list, so it is null until assigned or deserialized.
        /// </summary>
        [DataMember]
        public List<RequisitionSearchResult> Requisitions { get; set; }

        [DataMember]
        public int AmbientCount { get; set; }

        [DataMember]
        public int RefrigeratedCount { get; set; }

        [DataMember]
        public int FrozenCount { get; set; }

        /// <summary>
        /// Per-discipline counts merge ambient and refrigerated into one AmbRef figure, unlike the
        /// separate overall AmbientCount and RefrigeratedCount. Nothing here keeps the two sets
        /// consistent.
        /// </summary>
        [DataMember]
        public int SurgicalAmbRefCount { get; set; }

        [DataMember]
        public int SurgicalFrozenCount { get; set; }

        [DataMember]
        public int CytologyAmbRefCount { get; set; }

        [DataMember]
        public int CytologyFrozenCount { get; set; }

        [DataMember]
        public int NonGynAmbRefCount { get; set; }

        [DataMember]
        public int NonGynFrozenCount { get; set; }

        [DataMember]
        public int ClinicalAmbRefCount { get; set; }

        [DataMember]
        public int ClinicalFrozenCount { get; set; }

        [DataMember]
        public int MicroAmbRefCount { get; set; }

        [DataMember]
        public int MicroFrozenCount { get; set; }
    }
}
