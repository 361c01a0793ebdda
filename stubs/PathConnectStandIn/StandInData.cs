// Stand-in for the PathConnect web service and its SiteMinder sign-in page, which can't be had here.
// This file: the data the stand-in serves, read from a DataContract XML file at start. Each kind of
// entity has one list, of the model's own types where the model has one; each area's lists are in a
// file of their own (StandInData.<Area>.cs). Changes live in memory only: the file is never written.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using MiteTec.Model;

namespace PathConnectStandIn
{
    /// <summary>
    /// The root of a data file: one list per kind of entity. Members are read in alphabetical order.
    /// SearchResults holds one row per report of an accession: a row with a ReportQueueID waits in
    /// its account's delivery queue (release clears it). Reports holds the reports with their PDFs,
    /// as GetReport serves them.
    /// </summary>
    [DataContract(Namespace = Namespace)]
    public partial class StandInData
    {
        public const string Namespace = "http://schemas.mitetec.com/pathconnect/standin";

        [DataMember] public List<ClientAccount> ClientAccounts { get; set; } = new List<ClientAccount>();
        [DataMember] public List<StandInPdfFile> PdfFiles { get; set; } = new List<StandInPdfFile>();
        [DataMember] public List<Psc> Pscs { get; set; } = new List<Psc>();
        [DataMember] public List<Report> Reports { get; set; } = new List<Report>();
        [DataMember] public List<ReportSearchResults> SearchResults { get; set; } = new List<ReportSearchResults>();
        [DataMember] public List<StandInUser> Users { get; set; } = new List<StandInUser>();

        /// <summary>
        /// The queued rows of SearchResults (those with a ReportQueueID), in the order of the data.
        /// </summary>
        public IEnumerable<ReportSearchResults> ReportQueue
        {
            get { return SearchResults.Where(r => r.ReportQueueID != null); }
        }

        /// <summary>
        /// Reads a data file. Each of PdfFiles is read from the data file's folder into its report's
        /// PDF. Lists missing from the file are empty.
        /// </summary>
        public static StandInData Load(string path)
        {
            StandInData data;
            using (var reader = XmlReader.Create(path))
            {
                data = (StandInData)new DataContractSerializer(typeof(StandInData)).ReadObject(reader);
            }
            foreach (var list in typeof(StandInData).GetProperties().Where(p => p.CanWrite && p.GetValue(data) == null))
            {
                list.SetValue(data, Activator.CreateInstance(list.PropertyType));
            }

            foreach (var user in data.Users)
            {
                user.AccountNos = user.AccountNos ?? new List<string>();
                user.PscCodes = user.PscCodes ?? new List<string>();
            }

            var folder = Path.GetDirectoryName(Path.GetFullPath(path));
            foreach (var pdfFile in data.PdfFiles)
            {
                var report = data.Reports.FirstOrDefault(r => r.GUID == pdfFile.ReportGUID);
                if (report == null)
                {
                    throw new InvalidDataException(string.Format("PdfFiles: no report has GUID {0}.", pdfFile.ReportGUID));
                }
                report.PDF = File.ReadAllBytes(Path.Combine(folder, pdfFile.File));
            }
            return data;
        }
    }

    /// <summary>
    /// A user who can sign in: credentials, what GetCurrentUser serves and the user's locations.
    /// </summary>
    [DataContract(Namespace = StandInData.Namespace)]
    public class StandInUser
    {
        [DataMember] public List<string> AccountNos { get; set; } = new List<string>();
        [DataMember] public string Password { get; set; }
        [DataMember] public List<string> PscCodes { get; set; } = new List<string>();
        [DataMember] public PathConnectUserInfo UserInfo { get; set; }
    }

    /// <summary>
    /// The PDF of the report with this GUID comes from File, a file name relative to the data
    /// file's folder (the PDF may also be given inline, base64, in the report).
    /// </summary>
    [DataContract(Namespace = StandInData.Namespace)]
    public class StandInPdfFile
    {
        [DataMember] public string File { get; set; }
        [DataMember] public Guid ReportGUID { get; set; }
    }
}
