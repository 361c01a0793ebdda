/*
 * Tests the client's printing classes by sending each job to a CUPS printer named "PDF", then
 * finding that job's PDF in the shared output folder and reading it back as text with pdftotext.
 * PrintedPdf snapshots the folder, runs the print call and polls only the files that appear
 * afterwards for this test's random mark; PrintedPages splits the layout text into pages at form
 * feeds. The builders put the mark into the requisition id and patient name, so a job's PDF can be
 * told apart from other jobs in the same folder. Most tests sign in at account 100 first, then
 * build data, print and assert on the page text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using MiteTec.Business.Client;
using MiteTec.Model;
using MiteTec.Model.Enumerations;
using Xunit;

namespace MiteTec.Tests
{
    /// <summary>
    /// J34, J38, J39: requisitions, add-on sheets and plain text printed through 004's Printer to the
    /// CUPS PDF printer (stubs/cups-pdf-printer.sh); each job's PDF is found by a mark of its own and
    /// read with pdftotext.
    /// </summary>
    public class PrintingTests : IDisposable
    {
        /// <summary>
        /// Folder the PDF printer's output is polled in; files already in it when a print call
        /// starts are never examined for that call.
        /// </summary>
        private const string PdfOutFolder = "/tmp/cups-pdf-out";
        /// <summary>
        /// Each test gets its own instance, so each runs on a fresh copy of the sample data,
        /// released again in Dispose.
        /// </summary>
        private readonly StandIn _standIn = new StandIn(StandIn.SampleData());
        /// <summary>
        /// "T" plus the first eight hex digits of a new GUID in capitals, such as "T3F9A0C12"; it
        /// is unique enough to pick this test's PDF out of every other job written to the shared
        /// folder.
        /// </summary>
        private readonly string _mark = "T" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();

        /// <summary>
        /// 004 finds Fonts\ and Resources\ as BaseDirectory + "Fonts\\...": an application's base
        /// ends with a separator, the AppDomain that xunit makes on mono has none, so one is added.
        /// </summary>
        static PrintingTests()
        {
            // A print class's preview dialog would install WinForms' synchronization context on the
            // test thread; service calls from that thread then time out under mono (see README).
            System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = false;
            var domain = AppDomain.CurrentDomain;
            if (!domain.BaseDirectory.EndsWith("/"))
            {
                // The domain's own setup object is changed through a non-public property looked up
                // by name; if the runtime had no such property, GetValue on the null result would
                // throw and the type initializer would fail for every test in the class.
                var setup = (AppDomainSetup)typeof(AppDomain).GetProperty("SetupInformationNoCopy", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(domain);
                setup.ApplicationBase = domain.BaseDirectory + "/";
            }
        }

        public void Dispose()
        {
            _standIn.Dispose();
        }

        /// <summary>
        /// Runs the print call and returns the text of each page of the PDF that CUPS writes for it
        /// (the new PDF in the out folder that holds this test's mark).
        /// </summary>
        internal static List<string> PrintedPages(string mark, Action print)
        {
            // pdftotext ends every page with a form feed, so splitting leaves one extra piece
            // after the last page, which Take drops: "a\fb\f" splits into "a", "b" and "" and
            // yields two pages.
            var text = PdfToText(PrintedPdf(mark, print), "-layout");
            return text.Split('\f').Take(text.Split('\f').Length - 1).ToList();
        }

        /// <summary>
        /// Runs the print call and returns the PDF that CUPS writes for it.
        /// </summary>
        internal static string PrintedPdf(string mark, Action print)
        {
            // Snapshot taken before printing, so that PDFs left by earlier jobs, even ones holding
            // the same mark, are never matched.
            var before = new HashSet<string>(Directory.GetFiles(PdfOutFolder));
            print();
            // 300 passes with a 100 ms pause give a job about 30 seconds to appear.
            for (var i = 0; i < 300; i++)
            {
                // Every pass reads all new files again; files of other jobs, which lack the mark,
                // are read and skipped each time.
                foreach (var file in Directory.GetFiles(PdfOutFolder).Where(f => !before.Contains(f)))
                {
                    // A PDF still being written makes pdftotext fail and yields null, so the file
                    // is simply tried again on the next pass.
                    var text = PdfToText(file, "-layout");
                    if (text != null && text.Contains(mark))
                    {
                        return file;
                    }
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException("No PDF holding " + mark + " appeared in " + PdfOutFolder);
        }

        /// <summary>
        /// pdftotext's output (with "-bbox": each word with its place in points); null while the
        /// PDF is still being written.
        /// </summary>
        internal static string PdfToText(string file, string option)
        {
            // The file name is quoted for paths with spaces, and "-" sends the text to standard
            // output; "-layout" keeps columns on their lines, "-bbox" lists words with their
            // boxes.
            var process = Process.Start(new ProcessStartInfo("pdftotext", option + " \"" + file + "\" -")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            // Output is read to its end before waiting, so the child never blocks on a full pipe
            // while this thread waits for it to exit.
            var text = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            // A non-zero exit code yields null rather than partial text.
            return process.ExitCode == 0 ? text : null;
        }

        private ClientAccount Account()
        {
            // First throws if the sample data holds no account "100", so every requisition builder
            // depends on it.
            return _standIn.Data.ClientAccounts.First(a => a.AccountNo == "100");
        }

        /// <summary>
        /// A requisition of account 100 ordered by doctor D10, with one order per (accession type,
        /// transport zone, modifier) given.
        /// </summary>
        private Requisition Requisition(DateTime dob, params Tuple<AccessionType, TransportZone, string>[] orders)
        {
            // The doctor holds only the code D10; the printed sheets show a full name, so the
            // printing code resolves the code against the signed-in data.
            var req = new Requisition
            {
                ReqId = "R" + _mark,
                ClientAccount = Account(),
                Doctor = new Doctor { DoctorCode = "D10" },
                ReqDateTime = new DateTime(2024, 3, 1, 9, 0, 0, DateTimeKind.Local),
                EnteredBy = "labuser",
                Status = "A",
                InternalComment = "Call before noon",
                IcdCodes = new BindingList<IcdCode> { new Icd10Code { Code = "Z00.00" } },
                ReportComment = "Fax copy",
                Patient = new Patient
                {
                    LastName = "Doe" + _mark,
                    FirstName = "Jane",
                    Dob = dob,
                    Ssn = "111-22-3333",
                    Sex = "F",
                    Mrn = "M1001",
                    Address1 = "5 Elm Street",
                    City = "Springfield",
                    State = "IL",
                    ZipCode = "62701"
                }
            };
            // Orders are numbered from one in the order given: the third order gets test code TC3,
            // name "Test number 3", accession number A24-3 and ICD code Z00.03, which is how the
            // tests below refer to them.
            var number = 1;
            foreach (var order in orders)
            {
                req.Orders.Add(new OrderedTest(req)
                {
                    Test = new Test { TestCode = "TC" + number, TestName = "Test number " + number, AccessionType = order.Item1 },
                    AccessionType = order.Item1,
                    TransportZone = order.Item2,
                    Modifier = order.Item3,
                    AccessionNumber = "A24-" + number,
                    Priority = TestPriority.Routine,
                    AOEPrompts = new BindingList<OrderedTestAOEPrompt>(),
                    IcdCodes = new BindingList<IcdCode> { new Icd10Code { Code = "Z00.0" + number } }
                });
                number++;
            }
            return req;
        }

        /// <summary>
        /// The modifier is null unless given, as in the ABN test's "GA".
        /// </summary>
        private static Tuple<AccessionType, TransportZone, string> Order(AccessionType accessionType, TransportZone zone, string modifier = null)
        {
            return Tuple.Create(accessionType, zone, modifier);
        }

        private List<string> PrintReq(Requisition req, bool maskSsn)
        {
            // Printer name "PDF" is the CUPS queue polled above; MaskSSN decides whether the SSN
            // prints whole or with only its last four digits.
            var printReq = new PrintReq(Account(), req, new PrintReqSettings { PrinterName = "PDF", MaskSSN = maskSsn });
            return PrintedPages(_mark, printReq.PrintDocument);
        }

        [Fact]
        public void PrintReq_PrintsOneSheetPerAccessionTypeAndZone_InOrder_WithBarcodeAndMaskedSsn()
        {
            _standIn.SignInAt("labuser", "secret", "100");
            // Four orders: micro refrigerated (A24-1), clinical frozen (A24-2), clinical ambient
            // (A24-3) and clinical bill-only (A24-4); the bill-only order has no sheet of its own.
            var req = Requisition(new DateTime(1980, 4, 12),
                Order(AccessionType.MicroBiology, TransportZone.Refrigerated),
                Order(AccessionType.ClinicalLab, TransportZone.Frozen),
                Order(AccessionType.ClinicalLab, TransportZone.Ambient),
                Order(AccessionType.ClinicalLab, TransportZone.BillOnly));

            var pages = PrintReq(req, true);

            // Clinical (L) before Micro (M); Ambient with BillOnly before Frozen.
            Assert.Equal(3, pages.Count);
            // Each sheet is headed with the requisition id, accession type letter and zone letter,
            // then the accession number of its first order: L.A takes A24-3, then A24-4 joins it.
            Assert.Contains("Req #R" + _mark + ".L.A - A24-3", pages[0]);
            // The asterisk-wrapped id is the barcode's text form, the way Code 39 barcodes frame
            // their data.
            Assert.Contains("*R" + _mark + ".L.A*", pages[0]);
            Assert.Contains("Test number 3 (TC3)", pages[0]);
            Assert.Contains("Test number 4 (TC4)", pages[0]);
            Assert.Contains("Req #R" + _mark + ".L.F - A24-2", pages[1]);
            Assert.Contains("Req #R" + _mark + ".M.R - A24-1", pages[2]);
            // The micro order must not leak onto the clinical ambient sheet.
            Assert.DoesNotContain("Test number 1", pages[0]);
            // Every sheet repeats the account name, the patient name as "last, first", the masked
            // SSN and the ordering doctor's name in capitals.
            Assert.All(pages, page =>
            {
                Assert.Contains("Main Street Clinic", page);
                Assert.Contains("Doe" + _mark + ", Jane", page);
                Assert.Contains("xxx-xx-3333", page);
                Assert.DoesNotContain("111-22-3333", page);
                Assert.Contains("SMITH, JOHN", page);
            });
        }

        /// <summary>
        /// With the requisition date fixed, a birthday that falls on that day counts as a full year
        /// (10), one falling a day later does not (9), and under a year prints "&lt;1"; the
        /// trailing space stops "AGE: 1" from matching "AGE: 10".
        /// </summary>
        [Theory]
        [InlineData("2001-03-01", "AGE: 10 ")]
        [InlineData("2001-03-02", "AGE: 9 ")]
        [InlineData("2010-03-02", "AGE: <1 ")]
        public void PrintReq_PrintsTheAgeInWholeYearsOnTheRequisitionDate(string dob, string age)
        {
            _standIn.SignInAt("labuser", "secret", "100");
            var req = Requisition(DateTime.Parse(dob), Order(AccessionType.ClinicalLab, TransportZone.Ambient));
            // Set after building because the builder gives every requisition its own fixed date.
            req.ReqDateTime = new DateTime(2011, 3, 1, 9, 0, 0, DateTimeKind.Local);

            // Assert.Single also checks that one ambient order yields exactly one sheet.
            Assert.Contains(age, Assert.Single(PrintReq(req, false)));
        }

        [Fact]
        public void PrintReq_KeepsATestNameThatEndsAtTheLineLimit_OnItsLine()
        {
            _standIn.SignInAt("labuser", "secret", "100");
            var req = Requisition(new DateTime(1980, 4, 12), Order(AccessionType.ClinicalLab, TransportZone.Ambient));
            // "1) " and the name fill the 58 characters of the line.
            req.Orders[0].Test.TestName = "Comprehensive metabolic panel with estimated filtration";

            // Removing one trailing space before each newline lets the match require the newline
            // right after the 55-character name, which shows the name was not wrapped onto a
            // second line.
            Assert.Contains("1) Comprehensive metabolic panel with estimated filtration\n", Assert.Single(PrintReq(req, false)).Replace(" \n", "\n"));
        }

        [Fact]
        public void PrintReq_PrintsTheAbnBlock_OnlyOnSheetsWithAModifiedMedicareOrder()
        {
            _standIn.SignInAt("labuser", "secret", "100");
            // The clinical order carries the GA modifier, the micro one none; with a Medicare
            // payor only the clinical sheet, printed first, should carry the ABN text.
            var req = Requisition(new DateTime(1950, 1, 1),
                Order(AccessionType.ClinicalLab, TransportZone.Ambient, "GA"),
                Order(AccessionType.MicroBiology, TransportZone.Ambient));
            req.Patient.PtInsuranceRecords = new List<PatientInsurance>
            {
                new PatientInsurance { Payor = new InsurancePayor { Name = "Medicare", Category = "MC", PathSysCode = "MCR" }, PatientInsuranceId = "1EG4" }
            };

            var pages = PrintReq(req, false);

            Assert.Equal(2, pages.Count);
            Assert.Contains("Test number 1 (TC1) (GA)", pages[0]);
            Assert.Contains("I confirm an ABN signed by the patient", pages[0]);
            Assert.DoesNotContain("I confirm an ABN signed by the patient", pages[1]);
        }

        [Fact]
        public void PrintReq_PrintsASecondaryPayorWithoutASystemCode()
        {
            _standIn.SignInAt("labuser", "secret", "100");
            var req = Requisition(new DateTime(1980, 4, 12), Order(AccessionType.ClinicalLab, TransportZone.Ambient));
            // The first payor prints as "name (code)"; the second has a null code and must still
            // print by name alone.
            req.Patient.PtInsuranceRecords = new List<PatientInsurance>
            {
                new PatientInsurance { Payor = new InsurancePayor { Name = "Blue Plan", PathSysCode = "BP" }, PatientInsuranceId = "P1" },
                new PatientInsurance { Payor = new InsurancePayor { Name = "Acme Health", PathSysCode = null }, PatientInsuranceId = "P2" }
            };

            var page = Assert.Single(PrintReq(req, false));

            Assert.Contains("Blue Plan (BP)", page);
            Assert.Contains("Acme Health", page);
        }

        [Fact]
        public void PrintReq_InServiceMode_KeepsEachPageAsAnImage_AndPrintsNothing()
        {
            _standIn.SignInAt("labuser", "secret", "100");
            var req = Requisition(new DateTime(1980, 4, 12),
                Order(AccessionType.ClinicalLab, TransportZone.Ambient),
                Order(AccessionType.ClinicalLab, TransportZone.Frozen));
            // IsService renders every sheet into PageImages instead of sending a job to the
            // printer.
            var printReq = new PrintReq(Account(), req, new PrintReqSettings { PrinterName = "PDF", IsService = true });
            // Counted before printing so that any file the job writes, however late, shows up in
            // the comparison at the end.
            var before = Directory.GetFiles(PdfOutFolder).Length;

            printReq.PrintDocument();

            // Two zones give two sheets, so two images.
            Assert.Equal(2, printReq.PageImages.Count);
            foreach (var bytes in printReq.PageImages)
            {
                using (var image = new Bitmap(new MemoryStream(bytes)))
                {
                    // A portrait sheet: wider than 800 pixels and taller than wide.
                    Assert.True(image.Width > 800 && image.Height > image.Width);
                    Assert.Equal(1, image.GetFrameCount(System.Drawing.Imaging.FrameDimension.Page));
                    // The sheet is drawn on it: its text and frames are dark.
                    var dark = 0;
                    // Every third pixel in both directions, a ninth of the image, is enough to
                    // count; more than 1000 dark samples means the sheet was really drawn and not
                    // left blank.
                    for (var x = 0; x < image.Width; x += 3)
                    {
                        for (var y = 0; y < image.Height; y += 3)
                        {
                            dark += image.GetPixel(x, y).GetBrightness() < 0.5 ? 1 : 0;
                        }
                    }
                    Assert.True(dark > 1000, dark + " dark pixels");
                }
            }
            // A print job lands in the folder asynchronously, so the test waits two seconds before
            // checking that none arrived.
            Thread.Sleep(2000);
            Assert.Equal(before, Directory.GetFiles(PdfOutFolder).Length);
        }

        /// <summary>
        /// A requisition with specimens: 123456 collected with an order, 123457 collected without
        /// one, 123458 not collected, and a collected placeholder (NOSPN) container.
        /// </summary>
        private Requisition RequisitionWithSpecimens()
        {
            var req = Requisition(new DateTime(1980, 4, 12), Order(AccessionType.ClinicalLab, TransportZone.Ambient));
            // Department and line sort show up on the V3 label, which asserts "Dept: CHEM".
            req.Orders[0].Test.Department = "CHEM";
            req.Orders[0].Test.LineSort = "B";
            // SampleIds differ so each barcode can be found; 123456 asks for two containers, the
            // urine cup is left uncollected, and NOSPN is collected without a real container.
            var specimens = new[]
            {
                new Specimen(new SpecimenContainer { Name = "Red Top", Type = "SERUM", SpecimenCode = "RT" }) { SampleId = 123456, IsCollected = true, ActualCount = 2 },
                new Specimen(new SpecimenContainer { Name = "Lavender Top", Type = "BLOOD", SpecimenCode = "LT" }) { SampleId = 123457, IsCollected = true, ActualCount = 1 },
                new Specimen(new SpecimenContainer { Name = "Urine Cup", Type = "URINE", SpecimenCode = "UC" }) { SampleId = 123458 },
                new Specimen(new SpecimenContainer { Name = "None", Type = "NONE", SpecimenCode = "NOSPN" }) { SampleId = 123459, IsCollected = true }
            };
            foreach (var specimen in specimens)
            {
                // All four share one accession type and zone, so grouping does not split them.
                specimen.AccessionType = AccessionType.General;
                specimen.TransportZone = TransportZone.Ambient;
                req.Specimens.Add(specimen);
            }
            // Only the first specimen is tied to the order, which is why its label alone is
            // checked for TC1.
            specimens[0].AssignedOrders.Add(new SpecimenOrderedTestAssignment { OrderedTest = req.Orders[0] });
            return req;
        }

        [Fact]
        public void PrintLabelsV3_PrintsOneLabelPerCollectedSpecimen_GoingOnWithoutDymoSettings()
        {
            _standIn.SignInAt("labuser", "secret", "100");

            // Three specimens are collected but two pages are expected, so the NOSPN container
            // gets no label here.
            var pages = PrintedPages(_mark, new PrintLabelsV3(RequisitionWithSpecimens(), "PDF").PrintDocument);

            Assert.Equal(2, pages.Count);
            // This layout writes the name as "last,first" with no space, unlike the requisition
            // sheet.
            Assert.Contains("Doe" + _mark + ",Jane", pages[0]);
            Assert.Contains("*123456*", pages[0]);
            Assert.Contains("TC1", pages[0]);
            Assert.Contains("Dept: CHEM", pages[0]);
            Assert.Contains("Red Top", pages[0]);
            // The second (older layout) label is not read: CUPS's filters turn and clip the pages
            // after the first of a landscape job (mono's PostScript holds them right); PrintLabels
            // below reads that layout.
        }

        [Fact]
        public void PrintLabels_PrintsOneLabelPerContainerCollected()
        {
            _standIn.SignInAt("labuser", "secret", "100");

            // Labels go by container count: two for the red top (ActualCount 2), one for the
            // lavender top, none for the uncollected urine cup or the NOSPN container.
            var pages = PrintedPages(_mark, new PrintLabels(RequisitionWithSpecimens(), "PDF").PrintDocument);

            Assert.Equal(3, pages.Count);
            Assert.Contains("Red Top", pages[0]);
            Assert.Contains("Red Top", pages[1]);
            Assert.Contains("Lavender Top", pages[2]);
            Assert.All(pages, page => Assert.Contains("R" + _mark, page));
            // Each label also carries the requisition id and the ordering doctor's name.
            Assert.All(pages, page => Assert.Contains("Smith, John", page));
        }

        [Fact]
        public void PrintLabels_PrintedASecondTime_PrintsTheSameLabelsAgain()
        {
            _standIn.SignInAt("labuser", "secret", "100");
            var printLabels = new PrintLabels(RequisitionWithSpecimens(), "PDF");

            // The first job's PDF is waited for so it is already in the folder snapshot of the
            // second call; otherwise the second call could match the first PDF, since both hold
            // the mark.
            PrintedPages(_mark, printLabels.PrintDocument);

            // The second run must still give three labels, so the first run must not use up the
            // labels it prints.
            Assert.Equal(3, PrintedPages(_mark, printLabels.PrintDocument).Count);
        }

        /// <summary>
        /// Three requisitions of account 100 on manifest M + mark, stored in the stand-in: Doe's
        /// clinical panel with an ambient (RT) specimen (and, when asked, a frozen order with a
        /// frozen specimen, FZ), Roe's cancelled copy of it (its panel with the FZ specimen), and
        /// Poe's refrigerated culture with a STAT order beside it.
        /// </summary>
        private Manifest ManifestWithRequisitions(bool frozen)
        {
            // Shared by the assign lambda and bumped once per specimen, so every specimen across
            // the three requisitions gets its own SampleId.
            var specimenId = 1;
            var reqs = new List<Requisition>();
            // Each requisition is numbered by its place in reqs: the first is R+mark+1 with PO1
            // and MRN1, the second ends in 2, the third in 3.
            Func<string, string, TransportZone, AccessionType, Requisition> make = (name, status, zone, accessionType) =>
            {
                var req = Requisition(new DateTime(1980, 4, 12), Order(accessionType, zone));
                reqs.Add(req);
                req.ReqId = "R" + _mark + reqs.Count;
                req.PlacerOrderId = "PO" + reqs.Count;
                req.Patient.Mrn = "MRN" + reqs.Count;
                req.Patient.LastName = name + _mark;
                req.Status = status;
                req.ManifestId = "M" + _mark;
                // The doctor is the full sample-data record, not a bare code, since the manifest
                // is read back through a search of the stored data.
                req.Doctor = _standIn.Data.Doctors.First(d => d.DoctorCode == "D10");
                // Stored so that SearchRequisitionsByManifestId at the end finds it; the manifest
                // is built only after all three are added.
                _standIn.Data.Requisitions.Add(req);
                return req;
            };
            Action<OrderedTest, string, TransportZone> assign = (order, code, zone) =>
                order.AssignedSpecimens.Add(new OrderedTestSpecimenAssignment
                {
                    Specimen = new Specimen(new SpecimenContainer { Name = code, SpecimenCode = code }) { SampleId = specimenId++, TransportZone = zone, IsCollected = true }
                });
            foreach (var name in new[] { "Doe", "Roe" })
            {
                // Status "C" marks the second requisition, "Roe", as the cancelled one.
                var req = make(name, name == "Roe" ? "C" : "A", TransportZone.Ambient, AccessionType.ClinicalLab);
                req.Orders[0].Test.TestName = "Basic panel";
                assign(req.Orders[0], "RT", TransportZone.Ambient);
                // With frozen set, "Doe" gets a second, frozen order TC2 holding the FZ specimen,
                // while "Roe" gets its FZ specimen on its ambient panel.
                if (frozen)
                {
                    var order = req.Orders[0];
                    if (name == "Doe")
                    {
                        order = new OrderedTest(req)
                        {
                            Test = new Test { TestCode = "TC2", TestName = "Frozen panel" }, AccessionType = AccessionType.ClinicalLab,
                            TransportZone = TransportZone.Frozen, AOEPrompts = new BindingList<OrderedTestAOEPrompt>()
                        };
                        req.Orders.Add(order);
                    }
                    assign(order, "FZ", TransportZone.Frozen);
                }
            }
            var culture = make("Poe", "A", TransportZone.Refrigerated, AccessionType.MicroBiology);
            culture.Orders[0].Test.TestName = "Urine culture";
            assign(culture.Orders[0], "UC", TransportZone.Refrigerated);
            // The STAT order gets its own UC specimen; the bag insert counts below must leave it
            // out.
            culture.Orders.Add(new OrderedTest(culture)
            {
                Test = new Test { TestCode = "TC9", TestName = "Stat culture" },
                AccessionType = AccessionType.MicroBiology,
                TransportZone = TransportZone.Refrigerated,
                Priority = TestPriority.Stat,
                AOEPrompts = new BindingList<OrderedTestAOEPrompt>()
            });
            assign(culture.Orders[1], "UC", TransportZone.Refrigerated);
            return new Manifest
            {
                ManifestId = "M" + _mark,
                ManifestDateTime = new DateTime(2024, 3, 1),
                Requisitions = new Requisitions().SearchRequisitionsByManifestId("100", null, "M" + _mark, true)
            };
        }

        [Fact]
        public void PrintManifest_ListsTheManifestsRequisitions_WithTheirTests_TaggingTheCancelledOne()
        {
            _standIn.SignInAt("labuser", "secret", "100");
            var manifest = ManifestWithRequisitions(false);

            var pages = PrintedPages(_mark, new PrintManifest(Account(), manifest, "PDF", "Standard Report").PrintDocument);

            // All three requisitions fit on one page.
            var page = Assert.Single(pages);
            Assert.Contains("Manifest List", page);
            Assert.Contains("M" + _mark, page);
            // Ambient and refrigerated requisitions share one section.
            Assert.Contains("Ambient: Ambient/Refrigerated", page);
            Assert.Contains("_____ Basic panel", page);
            Assert.Contains("_____ Urine culture", page);
            Assert.Contains("_____ Stat culture", page);
            // The second requisition is the cancelled one, so its id ends in 2.
            Assert.Contains("R" + _mark + "2 (Cancelled)", page);
            // Sorted by name: Doe, Poe, Roe; each row with its MRN, physician and order id.
            var names = new[] { "DOE", "POE", "ROE" }.Select(n => page.IndexOf(n + _mark + ", JANE")).ToList();
            Assert.True(names[0] >= 0 && names[0] < names[1] && names[1] < names[2]);
            Assert.Contains("Smith, John", page);
            Assert.Contains("MRN1", page);
            Assert.Contains("PO1", page);
        }

        [Fact]
        public void PrintManifest_RequisitionsWithAFrozenComponent_PrintAgainInTheFrozenSection_CancelledOnesToo()
        {
            _standIn.SignInAt("labuser", "secret", "100");
            var manifest = ManifestWithRequisitions(true);

            // Pages are joined back with form feeds so positions can be compared across page
            // breaks.
            var text = string.Join("\f", PrintedPages(_mark, new PrintManifest(Account(), manifest, "PDF", "Standard Report").PrintDocument));

            // Doe's requisition (an ambient and a frozen order) and Roe's cancelled one print in the
            // Ambient/Refrigerated section, then once more under the Frozen heading with their frozen
            // component; the printing ends.
            var frozen = text.IndexOf("Ambient: Frozen");
            // The Frozen heading must come after the ambient section.
            Assert.True(frozen > text.IndexOf("Ambient: Ambient/Refrigerated"));
            Assert.Contains("_____ Basic panel (TC1)", text.Substring(frozen));
            Assert.Contains("_____ Frozen panel (TC2)", text.Substring(frozen));
            foreach (var name in new[] { "DOE", "ROE" })
            {
                // One more piece than occurrences after the split: exactly two means each name
                // prints once per section, and the cancelled requisition is not dropped from the
                // frozen one.
                Assert.Equal(2, text.Split(new[] { name + _mark }, StringSplitOptions.None).Length - 1);
            }
        }

        [Theory]
        [InlineData("Ordering Provider")]
        [InlineData("Patient Name")]
        public void PrintManifest_SortedReports_PrintEachRowsFieldsOnOneLine(string manifestSetting)
        {
            _standIn.SignInAt("labuser", "secret", "100");
            var manifest = ManifestWithRequisitions(false);

            var page = Assert.Single(PrintedPages(_mark, new PrintManifest(Account(), manifest, "PDF", manifestSetting).PrintDocument));

            foreach (var row in new[] { "1", "2", "3" })
            {
                // Single fails if an MRN is missing or spread over several lines, so each row's
                // MRN, doctor and order id must share one line.
                var line = page.Split('\n').Single(l => l.Contains("MRN" + row));
                Assert.Contains("Smith, John", line);
                Assert.Contains("PO" + row, line);
            }
        }

        [Fact]
        public void PrintBagInsert_CountsRequisitionsAndSpecimensByType_AndPrintsOneSheetPerBag()
        {
            _standIn.SignInAt("labuser", "secret", "100");
            var manifest = ManifestWithRequisitions(true);

            // The last argument asks for two bag sheets.
            var bagInsert = new PrintBagInsert(Account(), manifest, "PDF", "Standard Report", 2);

            // Doe's and Roe's panels each count once ambient and once frozen; the STAT order is
            // left out.
            Assert.Equal("Clin 2/F 2;  Mic 1;  ", bagInsert.ManifestReqCounts());
            Assert.Equal("Clin 2/F 2;  Mic 1;  ", bagInsert.ManifestSpecCounts());
            // The sheets carry the manifest id, which holds the mark, so that is what is searched
            // for.
            var pages = PrintedPages("M" + _mark, bagInsert.PrintDocument);
            Assert.Equal(2, pages.Count);
            // Each sheet's barcode is the manifest id with its bag number after a dot.
            Assert.Contains("*M" + _mark + ".1*", pages[0]);
            Assert.Contains("*M" + _mark + ".2*", pages[1]);
            // The printed counts show single spaces where the returned string has two.
            Assert.All(pages, page => Assert.Contains("Clin 2/F 2; Mic 1;", page));
        }

        [Fact]
        public void PrintBagInsert_CountsARequestsQftbTestAsOtherOnly_LeavingOutStatOnes()
        {
            _standIn.SignInAt("labuser", "secret", "100");
            var manifest = ManifestWithRequisitions(false);
            // Doe's panel and Poe's STAT culture are QFTB tests.
            var reqs = _standIn.Data.Requisitions.Where(r => r.ManifestId == manifest.ManifestId).ToList();
            reqs[0].Orders[0].Test.TestCode = "QFTB";
            reqs[2].Orders[1].Test.TestCode = "QFTB";

            var bagInsert = new PrintBagInsert(Account(), manifest, "PDF", "Standard Report", 1);

            // "Doe"'s QFTB panel moves from Clin to Oth, leaving Clin 1 for "Roe"; "Poe"'s QFTB
            // order is STAT and is not counted, so Oth is 1 and Mic stays 1.
            Assert.Equal("Clin 1/F 0;  Mic 1;  Oth 1", bagInsert.ManifestReqCounts());
        }

        [Fact]
        public void PrintPlainText_PrintsTheTitleAndEveryLine_OnAsManyPagesAsItTakes()
        {
            // Eighty lines are more than one page holds, so the job must break onto a second page.
            var lines = Enumerable.Range(1, 80).Select(i => "Line " + i + " of " + _mark);

            var pdf = PrintedPdf(_mark, new PrintPlainText(string.Join(Environment.NewLine, lines), "Title " + _mark, false).PrintDocument);

            var text = PdfToText(pdf, "-layout");
            var pages = text.Split('\f').Take(text.Split('\f').Length - 1).ToList();

            Assert.Equal(2, pages.Count);
            Assert.Contains("Title " + _mark, pages[0]);
            Assert.DoesNotContain("Title", pages[1]);
            Assert.Contains("Page: 1", pages[0]);
            Assert.Contains("Page: 2", pages[1]);
            var printed = string.Join("\n", pages);
            // The newline after each expected line shows it printed whole, not wrapped.
            Assert.All(lines, line => Assert.Contains(line + "\n", printed.Replace(" \n", "\n")));
            // Every line starts at the 0.5 in (36 pt) left margin.
            var lineStarts = PdfToText(pdf, "-bbox").Split('\n').Where(l => l.EndsWith(">Line</word>")).ToList();
            Assert.Equal(80, lineStarts.Count);
            // 0.5 in at 72 pt per inch is 36 pt, so every xMin starts with "36.".
            Assert.All(lineStarts, word => Assert.Contains("xMin=\"36.", word));
        }

        [Fact]
        public void PrintPlainText_PrintedAgain_PrintsEveryLineAgain()
        {
            var plainText = new PrintPlainText("Line 1 of " + _mark + Environment.NewLine + "Line 2", "Title " + _mark, false);
            // The first job's PDF is waited for so the second call sees only its own.
            PrintedPdf(_mark, plainText.PrintDocument);

            // Printing again must still give every line, so the first print must not use up the
            // text.
            var page = Assert.Single(PrintedPages(_mark, plainText.PrintDocument));

            Assert.Contains("Line 1 of " + _mark, page);
            Assert.Contains("Line 2", page);
        }

        [Fact]
        public void PrintPlainText_InLandscape_PrintsOnAWidePage()
        {
            var pdf = PrintedPdf(_mark, new PrintPlainText("Line 1 of " + _mark, "Title " + _mark, true).PrintDocument);

            // The page number ends 0.5 in (36 pt) from the right edge of the 11 in (792 pt) wide
            // page.
            var words = PdfToText(pdf, "-bbox").Split('\n').ToList();
            // The word after "Page:" is the page number.
            var pageNumber = words[words.FindIndex(l => l.EndsWith(">Page:</word>")) + 1];
            // 792 pt less the 36 pt margin is 756; 755 is allowed for rounding.
            Assert.Matches("xMax=\"75[56]\\.", pageNumber);
        }

        [Fact]
        public void PrintAddOn_PrintsTheConfirmationSheet()
        {
            _standIn.SignInAt("labuser", "secret", "100");
            var req = Requisition(new DateTime(1980, 4, 12), Order(AccessionType.ClinicalLab, TransportZone.Ambient));

            // The sheet is built for the requisition's first order, A24-1.
            var pages = PrintedPages(_mark, new PrintAddOn(false, Account(), req, req.Orders[0], "PDF", null).PrintDocument);

            var page = Assert.Single(pages);
            Assert.Contains("ADDITIONAL TEST CONFIRMATION SHEET", page);
            Assert.Contains("Main Street Clinic", page);
            Assert.Contains("Smith, John", page);
            Assert.Contains("Doe" + _mark, page);
            Assert.Contains("A24-1", page);
            Assert.Contains("TC1-Test number 1", page);
            // The requisition's own ICD code Z00.00 prints, not the order's Z00.01.
            Assert.Contains("Z00.00", page);
            // The user who entered the requisition prints on the sheet.
            Assert.Contains("labuser", page);
        }
    }
}
