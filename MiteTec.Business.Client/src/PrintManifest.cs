using System;
using System.Collections.Generic;
using System.Linq;
using MiteTec.Model;
using MiteTec.Model.Enumerations;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Text;
using MiteTec.Business.Client;

namespace MiteTec.Business.Client
{
	public class PrintManifest
	{
		#region Private Members

		/** \brief For printer output */
		private Printer pr;		

        /** \brief For account destinations */
        private ClientAccount _account;

        /** \brief For psc destinations */
        private Psc _psc;

        /** \brief For printer output */
        private string _printerName;

        /** \brief For manifest */
        private Manifest _manifest;

        /** \brief For destyination location */
        private Location _location;
        
        /** \brief For holding print preview */
		private PrintDocument PrintDoc;
		
        /** \brief For holding print preview */
		private PrintPreviewDialog PreviewPrint;
		
        /** \brief For holding business logic tests */
		private readonly Tests _businessTests = new Tests();
		
        /** \brief for loops & multi pages */
        private bool moreReqs = false;
		
        /** \brief for loops & multi pages */
        private int _currReq = 0;
		
        /** \brief for loops & multi pages */
        private int _currPage = 1;
		
        /** \brief for loops & multi pages */
		private string separator = ".  ";
		
        /** \brief for loops & multi pages */
        private StringBuilder separatorLine = new StringBuilder();
		
        /** \brief for column positions NAME MRN COLLECTION PHYSICIAN */
		private double col1 = 0.4;
        
        /** \brief for column positions NAME MRN COLLECTION PHYSICIAN */
        private double col2 = 2.6;
        
        /** \brief for column positions NAME MRN COLLECTION PHYSICIAN */
        private double col3 = 4.0;
        
        /** \brief for column positions NAME MRN COLLECTION PHYSICIAN */
        private double col4 = 5.0;
        
        /** \brief for column positions NAME MRN COLLECTION PHYSICIAN */
        private double col5 = 6.5;
        
        /** \brief for column positions of Test Names */
        private double colA = 0.8;

        /** \brief for column positions of Test Names */
        private double colB = 3.3;

        /** \brief for column positions of Test Names */
        private double colC = 5.8;
        
        /** \brief Current Requisition */
        private List<RequisitionSearchResult> _reqList = null;
        
        /** \brief Order Accessions by type */
        private bool _sortByAccessionType = true;

        /** \brief Order Accessions by sorted Type */
        private List<AccessionType> _sortOrderAccession;
        
        /** \brief Order Accessions by sorted Name */
        private List<string> _sortOrderName;

        /** \brief Order Accessions by sorted Provider */
        private List<string> _sortOrderProvider;

        /** \brief Order Accessions by Provider */
        private bool _sortByProvider = false;
        
        /** \brief Requisitions not yet printed*/
        private List<RequisitionSearchResult> _currUnprintedReqs = new List<RequisitionSearchResult>();
        
        /** \brief Current Requisition searched*/
        private RequisitionSearchResult _currReqSearchResult = null;
		
        /** \brief Current main header while printing */
        private string _currMainHeaderLabel;
 		
        /** \brief Current sub header while printing */
        private string _currSubHeaderLabel;

        /** \brief count for loops */
        private int _reqCount = 0;
        
        #endregion

		#region Public Methods
		public PrintManifest(Location location, Manifest manifest, string printerName, string manifestSetting)
        {
            _account = location as ClientAccount;
            _psc = location as Psc;
            _printerName = printerName;
            _location = location;
            _manifest = manifest;

            // Any setting other than "Standard Report" switches off the accession-type grouping,
            // so an unknown setting string falls through to the name grouping.
            if (manifestSetting != "Standard Report")
                _sortByAccessionType = false;

            // Provider grouping only takes effect because accession-type grouping was already
            // switched off above for this setting.
            if (manifestSetting == "Ordering Provider")
                    _sortByProvider = true;

            // Must run before GetReqsForManifest, which reads the three sort-order lists built
            // here.
            SetUpSortOrder();

            //prepare PRINT PREVIEW 
            for (int i = 0; i < 80; i++)
                separatorLine.Append(separator);

            //prepare PRINT PREVIEW
            PrintDoc = new PrintDocument();
            // With a null printer name the PrintDocument keeps the system default printer.
            if (_printerName != null)
                PrintDoc.PrinterSettings.PrinterName = _printerName;
            // BeginPrint resets the page and requisition counters, so each Print or preview run
            // starts from the first requisition.
            PrintDoc.BeginPrint += new PrintEventHandler(PrintDoc_BeginPrint);
            PrintDoc.EndPrint += new PrintEventHandler(PrintDoc_EndPrint);
            PrintDoc.PrintPage += new PrintPageEventHandler(PrintDoc_PrintPage);
            PreviewPrint = new PrintPreviewDialog();
            PreviewPrint.Document = PrintDoc;

            //prepare list of accessions to print
            GetReqsForManifest();
        }

        /// <summary>
        ///     Set up the sort order to avoid a bug in linq
        /// </summary>
        private void SetUpSortOrder()
        {
            //1) Order Accessions by sorted _sortByAccessionType
            _sortOrderAccession = new List<AccessionType> {AccessionType.MicroCytologyBlood, 
                                                            AccessionType.MicroCytologyTissue,
                                                            AccessionType.MicroCytology,
                                                            AccessionType.MicroCultureBlood,
                                                            AccessionType.MicroCultureTissue,
                                                            AccessionType.Invalid, 
                                                            AccessionType.HemOnc,
                                                            AccessionType.Send,
                                                            AccessionType.Ambient};

            //2) Order Accessions by sorted FullName
            _sortOrderName = new List<string>();
            // Collects each FullName once, in first-seen order; Contains makes this quadratic in
            // the number of requisitions but keeps duplicates out so the SelectMany below emits
            // each requisition exactly once.
            foreach (var t in from t in _manifest.Requisitions
                                                  where !_sortOrderName.Contains(t.FullName)
                                                  select t)
                _sortOrderName.Add(t.FullName);
            // Ordinal-insensitive culture sort; this order decides the group order of the name
            // report, not the ordering in results.
            _sortOrderName.Sort();

            //3) Order Accessions by sorted Provider
            _sortOrderProvider = new List<string>();
            // Collects each DoctorName once; duplicates would make the provider SelectMany emit
            // the same requisition more than once.
            foreach (RequisitionSearchResult t in from t in _manifest.Requisitions
                                                  where !_sortOrderProvider.Contains(t.DoctorName)
                                                  select t)
                _sortOrderProvider.Add(t.DoctorName);
            // This sort decides the order of physician groups on the provider report.
            _sortOrderProvider.Sort();
        } 

		// This function prints the page header
		private void PrintHeader()
		{
		    pr.SetFont("Arial", 12);
		    pr.SetPos(0.1, 0.1);
		    pr.BoldOn();

		    if (_account != null)
		    {
		        pr.PrintString(_account.AccountNo + "  " + _account.Name);
		        pr.BoldOff();
		    }
		    else if (_psc != null)
		    {
		        pr.PrintString(_psc.PscCode + "  " + _psc.Name);
		        pr.BoldOff();
		    }
		    pr.Newline();

		    pr.SetFont("Arial", 9);

		    pr.xpos = 0.2;
		    pr.PrintString(_location.Address1);
		    pr.Newline();

		    if (_location.Address2.Length > 0)
		    {
		        pr.xpos = 0.2;
		        pr.PrintString(_location.Address2);
		        pr.Newline();
		    }

		    pr.xpos = 0.2;
		    pr.PrintString(_location.City + " " + _location.State + " " + _location.ZipCode);
		    pr.Newline();

            pr.xpos = 0.2;
            pr.PrintString("Phone: " + _location.Phone1 + "   Fax: " + _location.Phone2);
            
            if (_account != null)
            {
                if (_account.InterfaceSettings != null)
                {
                    //Check if Account has an Intreface Set Up for Ordering and/or Results:
                    if (_account.InterfaceSettings.HasOrderingInterface || _account.InterfaceSettings.HasResultsInterface)
                    {
                        pr.xpos = 5.5F;
                        pr.PrintString("* Interface Client *");
                    }
                }
            }
            
            pr.PrintImage(AppDomain.CurrentDomain.BaseDirectory + "\\Resources\\PathConnectTM.jpg", 6.5, 0.2, 1.0, 0.46);

		    pr.ypos = 0.3;
		    	    
            pr.SetFont("Arial", 14);
            pr.BoldOn();
            pr.CenterPrint("Manifest List");
            pr.BoldOff();
            pr.Newline();

            pr.SetFont("Arial", 9);
            pr.CenterPrint(string.Format("For {0}", _manifest.ManifestDateTime.ToShortDateString()));
            pr.Newline();
            pr.CenterPrint(string.Format("{0}", _manifest.ManifestId));
		}

		private void PrintColumnHeader()
		{
			// 1" space before item and quantity giving column headers
			pr.xpos = 0F;
			pr.ypos = 1F;
			pr.SetFont("Arial", 8);
			pr.HLineW(8F);
            pr.Newline();
			pr.BoldOn();
			pr.xpos = col1;
			pr.PrintString("PATIENT NAME / REQUISITION NO.");
			pr.xpos = col2;
			pr.PrintString("MRN");
            pr.xpos = col3;
            pr.PrintString("COLLECTION");
            pr.Newline();
			pr.xpos = col3+0.2;
			pr.PrintString("DATE" );
			pr.ypos -= pr.fontheight;
			pr.xpos = col4;
			pr.PrintString("PHYSICIAN");
            pr.xpos = col5;
            pr.PrintString("ORDER ID" );
            pr.Newline();
            pr.Newline();
			pr.HLineW(8F);
			
		}

		#endregion

		#region Private Methods

        /// <summary>
        ///     Populate _reqList with Manifest.Requisitions. 
        ///     Sort and page selection is controlled by user settings.
        /// </summary>
        private void GetReqsForManifest()
        {
            // Every requisition with a type outside _sortOrderAccession is rewritten to Ambient
            // here, because the SelectMany below keeps only requisitions whose type is in that
            // list; without this they would silently drop off the manifest. Note this changes the
            // objects inside _manifest.Requisitions.
            if (_sortByAccessionType)  //The default is "Ordering Standard"
            {
                //1) Set up Accessions with an unknown type
                foreach (var accItem in _manifest.Requisitions.Where(accItem => accItem.AccessionType != AccessionType.MicroCytologyBlood &&
                    accItem.AccessionType != AccessionType.MicroCytologyTissue &&
                    accItem.AccessionType != AccessionType.MicroCytology &&
                    accItem.AccessionType != AccessionType.MicroCultureBlood &&
                    accItem.AccessionType != AccessionType.MicroCultureTissue &&
                    accItem.AccessionType != AccessionType.Invalid &&
                    accItem.AccessionType != AccessionType.HemOnc &&
                    accItem.AccessionType != AccessionType.Send &&
                    accItem.AccessionType != AccessionType.Ambient))
                    accItem.AccessionType = AccessionType.Ambient;

                //2) Linq statement to "flatten" the list of lists using Order Accessions by sorted _sortByAccessionType
                var results = (from reqItem in _manifest.Requisitions orderby reqItem.AccessionType select reqItem)
                                                              .ThenBy(reqItem => reqItem.TransportZoneText)
                                                              .ThenBy(reqItem => reqItem.LastName.ToUpper())
                                                              .ThenBy(reqItem => reqItem.FirstName.ToUpper());

                //3) Select all Patientents for each AccessionType and then
                //4) Select the sorted list to populate _reqList
                _reqList = _sortOrderAccession.SelectMany(accType => results.ToList(), (accType, reqItem) => new { accType, reqItem })
                                              .Where(a => a.reqItem.AccessionType == a.accType)
                                              .Select(a => a.reqItem)
                                              .ToList();
            }
            else if (_sortByProvider) 
            {
                //Linq statement to "flatten" the list of lists using Order Accessions by sorted DoctorName
                var results = (from reqItem in _manifest.Requisitions orderby reqItem.DoctorName select reqItem)
                                                              .ThenBy(reqItem => reqItem.LastName.ToUpper())
                                                              .ThenBy(reqItem => reqItem.FirstName.ToUpper())
                                                              .ThenBy(reqItem => reqItem.AccessionType)
                                                              .ThenBy(reqItem => reqItem.TransportZoneText);

                 // Each provider in the sorted distinct list pulls every requisition whose
                 // DoctorName matches, so the output follows provider order and keeps the name,
                 // accession and zone order of results within a provider. A requisition whose
                 // DoctorName is null is never added, because List.Sort puts null first but the ==
                 // match still needs the same value, which holds, so null names group first.
                 _reqList = _sortOrderProvider.SelectMany(doctorName => results.ToList(),
                                                                     (doctorName, reqItem) => new { doctorName, reqItem })
                                              .Where(a => a.reqItem.DoctorName == a.doctorName)
                                              .Select(a => a.reqItem)
                                              .ToList();
            }
            else
            {
                //Linq statement to "flatten" the list of lists using Order Accessions by sorted FullName
                var results = (from reqItem in _manifest.Requisitions orderby reqItem.LastName.ToUpper() select reqItem)
                                                              .ThenBy(reqItem => reqItem.FirstName.ToUpper())
                                                              .ThenBy(reqItem => reqItem.AccessionType)
                                                              .ThenBy(reqItem => reqItem.TransportZoneText);

                // Each distinct FullName pulls its matching requisitions from results, which keeps
                // the manifest order grouped by full name. Two patients with the same FullName end
                // up in one group and appear together in results order.
                _reqList =  _sortOrderName.SelectMany(fullName => results.ToList(),
                                                                     (fullName, reqItem) => new { fullName, reqItem })
                                              .Where(a => a.reqItem.FullName == a.fullName)
                                              .Select(a => a.reqItem)
                                              .ToList();
            }
            // _reqCount is the stop condition for printing and is raised later when Ambient/Frozen
            // copies are inserted, so it can end up larger than _reqList.Count.
            _reqCount = _reqList.Count;
        }
        
        /// <summary>
        ///     Print the Standard panel for _currReqSearchResult.
        ///     This is a multi-page report print.
        /// </summary>
        /// <param name="e"></param>
        private void PrintStandardManifestReport(PrintPageEventArgs e)
        {
            try
            {
                //Get data for one completed Panel
                if ((!_sortByAccessionType && !_sortByProvider) || _sortByProvider)
                {
                    PrintSortedManifestReport(e);
                    return;
                }

                //Get data for one completed Panel
                IEnumerable<ManifestTestComponentsTz> manifestTestComponentsTz = null;

                // Page 1 seeds the work list; later pages continue from the remaining entries. An
                // empty _reqList prints the headers alone.
                if (_currPage == 1)
                {
                    //fill _currUnprintedReqs
                    foreach (var item in _reqList)
                        _currUnprintedReqs.Add(item);

                    //start Current Requisition searching
                    _currReqSearchResult = _currUnprintedReqs.FirstOrDefault();

                    //print page header only once at the beginning
                    PrintHeader();
                }

                PrintColumnHeader();

                // Both labels still set at the top of a page means a group was cut off by the page
                // break, so its heading is repeated with "(continued)".
                if (!string.IsNullOrEmpty(_currMainHeaderLabel) && !string.IsNullOrEmpty(_currSubHeaderLabel))
                {
                    string outString = "";

                    //save old Font
                    var activeFont = pr.font;

                    pr.SetFont("Arial", 12);

                    if (_sortByAccessionType)                                 //the default is "Ordering Standard"
                        outString = string.Format("{0}: {1} (continued)", _currMainHeaderLabel, _currSubHeaderLabel);
                    else if (_sortByProvider)
                        outString = string.Format("{0}, {1} (continued)", _currMainHeaderLabel, _currSubHeaderLabel);
                    else
                        outString = string.Format("{0}, {1} (continued)", _currMainHeaderLabel, _currSubHeaderLabel);

                    pr.xpos = 0.2;
                    pr.BoldOn();
                    pr.PrintString(outString);
                    pr.Newline();
                    pr.Newline();
                    pr.BoldOff();

                    //restore old Font
                    pr.SetFont(activeFont.Name, activeFont.Size);
                    // activeFont came from pr.font, so it is disposed only after its name and size
                    // were copied into the new font.
                    activeFont.Dispose();
                }

                if (_currReqSearchResult == null)
                    return;

                //Get data for one completed Panel, a function call only once per page
                manifestTestComponentsTz = GetManifestTestComponentsTzList(_currReqSearchResult.ManifestId, null);

                // moreReqs is cleared once _currReq reaches _reqCount, which also stops printing
                // if the list still holds entries.
                while (moreReqs && _currUnprintedReqs.Count > 0)
                {
                    // Empty labels mark the start of a new accession type or transport zone group;
                    // they are cleared at the end of each requisition when the next one differs.
                    if (string.IsNullOrEmpty(_currMainHeaderLabel) || string.IsNullOrEmpty(_currSubHeaderLabel))
                    {
                        #region PRINT MAIN HEADER LABEL

                        _currMainHeaderLabel = _currReqSearchResult.AccessionTypeText;
                        _currSubHeaderLabel = _currReqSearchResult.TransportZoneText;

                        string outString = string.Format("{0}: {1}", _currMainHeaderLabel, _currSubHeaderLabel);

                        //save old Font
                        var activeFont = pr.font;

                        pr.SetFont("Arial", 12);
                        pr.xpos = 0.2;
                        pr.BoldOn();
                        pr.PrintString(outString);
                        pr.Newline();
                        pr.Newline();
                        pr.BoldOff();

                        //restore old Font
                        pr.SetFont(activeFont.Name, activeFont.Size);
                        activeFont.Dispose();

                        #endregion
                    }

                    string fullName = string.Format("{0}, {1}", _currReqSearchResult.LastName.ToUpper(), _currReqSearchResult.FirstName.ToUpper());
                    string reqId = _currReqSearchResult.ReqId;
                    // Status "C" marks a cancelled requisition; it still prints, tagged after the
                    // requisition id.
                    if (_currReqSearchResult.Status == "C")
                        reqId += " (Cancelled)";
                    string mrn = _currReqSearchResult.Mrn;
                    string collectionDate = _currReqSearchResult.CollectedDateTime.ToShortDateString();
                    string phys = _currReqSearchResult.DoctorName;
                    string orderID = _currReqSearchResult.PlacerOrderID;

                    //SPLIT OrderedTests & OrderedTestsNames PER TransportZone.
                    //Current database record may contain results of related transport zones (e.g. ZFA and ZFK), but we want each zone returned on it's own line
                    //This may return the additional lines from a query for orderedTests, fix that with a query OrderedTestNames is stored as: "zhb|sa|cbc|urin|"

                    List<string> orderedTests = new List<string>();

                    if (_currReqSearchResult.OrderedTestNames != null)
                    {
                        orderedTests = _currReqSearchResult.OrderedTestNames.Split(Convert.ToChar(",")).ToList();

                        //remember to remove CLINICAL TEST from "Ambient" zone only, not "Ambient/Frozen"
                        //Ostensibly CLINICAL TEST is to indicate whole clinical orders :(
                        var orderedTestList = _currReqSearchResult.OrderedTests.Split(Convert.ToChar(",")).ToList();
                        var clinicalTest = orderedTestList.SingleOrDefault(r => r == "Clinical");
                        if (clinicalTest != null) 
                            orderedTestList.Remove(clinicalTest);
                    }

                    // This split on "|" replaces the comma split above, so the ordered test names
                    // used for printing are always the "|"-separated pieces.
                    if (_currReqSearchResult.OrderedTestNames != null)
                    {
                        //used only as a legend
                        orderedTests = _currReqSearchResult.OrderedTestNames.Split(Convert.ToChar("|")).ToList();
                    }


                    #region PRINT AMBIENT

                    int columns = 1;
                    const string tab = "_____ ";

                    // Only "Ambient/Refrigerated" and "Frozen" subgroups print the patient block;
                    // a requisition in any other transport zone is removed from the list without
                    // printing anything.
                    if (_currSubHeaderLabel == "Ambient/Refrigerated")
                    {
                        PrintPatientName(pr, col1, col2, col3, col4, col5,
                                        fullName, reqId, mrn, collectionDate, phys, orderID);

                        pr.Newline();
                        pr.xpos = col1 + 0.15F;

                        //TESTS
                        bool frozenCriteriaExist = false;

                        foreach (var t in orderedTests)                          
                        {
                            var ambientSpecimenCodes = FindAmbientOrderedTests(manifestTestComponentsTz, _currReqSearchResult.ReqId, t);
                            // A test that has frozen components is still printed here with its
                            // non-frozen component codes, and the requisition is flagged so a
                            // Frozen copy is queued after this group.
                            if (FindFrozenOrderedTests(manifestTestComponentsTz, _currReqSearchResult.ReqId, t).Count > 0)    
                            {
                                frozenCriteriaExist = true;                     //printed below

                                if (ambientSpecimenCodes.Count > 0)
                                {
                                    string sortedSpecimenCodeList = SortDistinctAmbientSpecimenCodeList(ambientSpecimenCodes);

                                    //limit size of SortDistinctSpecimenCodeList to 10 characters
                                    if (sortedSpecimenCodeList.Length > 10)
                                        sortedSpecimenCodeList = sortedSpecimenCodeList.Substring(0, 10) + " ... ";

                                    if (pr.xpos < 0.15F)
                                        pr.xpos = col1 + 0.15F;
                   
                                    pr.PrintStringInBounds(
                                                    tab + t + " (" + sortedSpecimenCodeList + ") ",
                                                    pr.xpos, pr.ypos, colC - colA, pr.fontheight);
                                    // columns goes 1 to 2 then wraps; SetPrinterColumn is given
                                    // columns + 1, so the second entry on a line starts at 4.5
                                    // inches.
                                    columns++;
                                    if (columns > 2)
                                    {
                                        pr.Newline();
                                        columns = 1;
                                    } //this assumes a MAX of 2 columns
                                    else SetPrinterColumn(pr, columns + 1);
                                }
                            }
                            else
                            {     
                                if (pr.xpos < 0.6F)                                 //short script names from Ambient/Frozen
                                    pr.xpos = col1 + 0.15F;            //to restore indentation

                                pr.PrintStringInBounds(
                                                tab + t,
                                                pr.xpos, pr.ypos, colB - colA, pr.fontheight);
                                columns++;
                                if (columns > 2)
                                {
                                    pr.Newline();
                                    columns = 1;
                                } //this assumes a MAX of 2 columns
                                else SetPrinterColumn(pr, columns + 1);
                            }
                        }
                        pr.Newline();

                        //END OF PATIENT NAME
                        pr.xpos = 0.2;
                        pr.PrintString(separatorLine.ToString());
                        pr.Newline();

                        //Search _currUnprintedReqs for the insert position of a copy
                        //of this requisition, which will appear after frozen
                        if (frozenCriteriaExist)
                        {
                            var searchResult = DeepCopy(_currReqSearchResult);         //save a _currReqSearchResult.AccessionTypeText
                            // The copy gets TransportZone.Frozen, so it prints in the Frozen section.
                            searchResult.TransportZone = TransportZone.Frozen;         //UPDATE the KEY

                            int idx = 0;
                            bool needsInsert = false;

                            foreach (var requisitionSearchResult in _currUnprintedReqs)
                            {
                                //while there are still zhb ZA's left on the list
                                if (requisitionSearchResult.TransportZone == TransportZone.Ambient)
                                {
                                   needsInsert = true;
                                   //sort by name
                                   if (String.Compare(searchResult.FullName, requisitionSearchResult.FullName, StringComparison.Ordinal) <= 0)
                                   {
                                       _currUnprintedReqs.Insert(idx, searchResult);        //This should work
                                       // _reqCount counts the inserted copy so printing does not
                                       // stop one short when this patient is the last.
                                       _reqCount++;                                      //must increment because it may be the last patient
                                       break;
                                   }
                                }
                                //insert at earliest insert point in _currUnprintedReqs
                                else if (needsInsert)
                                {
                                   _currUnprintedReqs.Insert(idx, searchResult);        //This should work
                                   _reqCount++;                                      //must increment because it may be the last patient
                                   break;
                                }

                                //don't insert among a different accession
                                if (searchResult.AccessionType != requisitionSearchResult.AccessionType)
                                {
                                    _currUnprintedReqs.Insert(idx, searchResult);        //This should work
                                    _reqCount++;
                                    break;
                                }

                                // If the loop ends without a break, no copy is inserted and
                                // _reqCount is unchanged.
                                idx += 1;           //it's too expensive to use an iterator on a List
                            }
                        }
                    }
                    #endregion

                    #region PRINT FROZEN

                    columns = 1;
                    if (_currSubHeaderLabel == "Frozen")
                    {
                        PrintPatientName(pr, col1, col2, col3, col4, col5,
                                        fullName, reqId, mrn, collectionDate, phys, orderID);

                        pr.Newline();
                        pr.xpos = col1 + 0.15F;

                        //TESTS
                        foreach (var t in orderedTests)
                        {
                            var frozenSpecimenCodes = FindFrozenOrderedTests(manifestTestComponentsTz, _currReqSearchResult.ReqId, t);
                            // Tests without frozen components still print in the Frozen section,
                            // without a specimen code list.
                            if (frozenSpecimenCodes.Count > 0)                 //an ambient orderedtest list of zero is possible
                            {
                                string sortedSpecimenCodeList = SortDistinctFrozenSpecimenCodeList(frozenSpecimenCodes);

                                //limit size of SortDistinctSpecimenCodeList to 10 characters
                                if (sortedSpecimenCodeList.Length > 10)
                                    sortedSpecimenCodeList = sortedSpecimenCodeList.Substring(0, 10) + " ... ";

                                //short script names from Ambient and 
                                if (pr.xpos < 0.15F)
                                    pr.xpos = col1 + 0.15F;

                                pr.PrintStringInBounds(
                                                tab + t + " (" + sortedSpecimenCodeList + ") ",
                                                pr.xpos, pr.ypos, colC- colA, pr.fontheight);
                                columns++;
                                if (columns > 2)
                                {
                                    pr.Newline();
                                    columns = 1;
                                } //this assumes a MAX of 2 columns
                                else SetPrinterColumn(pr, columns + 1);
                            }
                            else
                            {
                                if (pr.xpos < 0.6F)                                 //short script names from Ambient and 
                                    pr.xpos = col1 + 0.15F;                         //Frozen columns only
                   
                                pr.PrintStringInBounds(
                                                tab + t,
                                                pr.xpos, pr.ypos, colB - colA, pr.fontheight);
                                columns++;
                                if (columns > 2)
                                {
                                    pr.Newline();
                                    columns = 1;
                                } //this assumes a MAX of 2 columns
                                else SetPrinterColumn(pr, columns + 1);
                            }
                        }
                        pr.Newline();

                        //END OF PATIENT NAME
                        pr.xpos = 0.2;
                        pr.PrintString(separatorLine.ToString());
                        pr.Newline();

                    }
                    #endregion

                    _currReq++;
                    // Removes the printed entry by reference, so an inserted copy, a separate
                    // object, stays queued.
                    _currUnprintedReqs.Remove(_currReqSearchResult);
                    if (_currUnprintedReqs.Count > 0)
                        _currReqSearchResult = _currUnprintedReqs[0];

                    //if all patients in a division, e.g. "PATHOLOGY", are printed, then
                    //start a new division, "MOLECULAR PATHOLOGY" and provide the next 
                    //header to print
                    if (_currMainHeaderLabel != _currReqSearchResult.AccessionTypeText)
                        _currMainHeaderLabel = string.Empty;
                    if (_currSubHeaderLabel != _currReqSearchResult.TransportZoneText)
                        _currSubHeaderLabel = string.Empty;

                    if (_currReq >= _reqCount)
                    {
                        _currMainHeaderLabel = string.Empty;
                        _currSubHeaderLabel = string.Empty;
                        moreReqs = false;
                    }

                    //starting a multi-page report
                    if (pr.ypos > 10 && moreReqs)
                    {
                        e.HasMorePages = true;
                        _currPage++;
                        return;
                    }
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "PathConnect", MessageBoxButtons.OK, MessageBoxIcon.Asterisk); }
        }

        /// <summary>
        /// Column 2 maps to 3.0 and column 3 to 4.5 inches; any other value leaves xpos unchanged.
        /// </summary>
        private static void SetPrinterColumn(Printer pr, int column)
        {
            switch (column)
            {
                case 1:
                    pr.xpos = 0.3;
                    break;
                case 2:
                    pr.xpos = 3.0;
                    break;
                case 3:
                    pr.xpos = 4.5;
                    break;
            }
        }

        /// <summary>
        ///     Clean up pr print code
        /// </summary>
        /// <param name="pr"></param>
        /// <param name="col1"></param>
        /// <param name="col2"></param>
        /// <param name="col3"></param>
        /// <param name="patientName"></param>
        /// <param name="reqId"></param>
        /// <param name="mrn"></param>
        /// <param name="collectionDate"></param>
        /// <param name="phys"></param>
        /// <param name="order"></param>
        /// <param name="col5"></param>
        /// <param name="col4"></param>
        private static void PrintPatientName(Printer pr, double col1, double col2, double col3, double col4, double col5,
                                      string patientName, string reqId, string mrn, string collectionDate, string phys, string order)
        {
            pr.BoldOn();
            pr.xpos = col1;
            pr.PrintString(patientName);
            pr.BoldOff();
            // The requisition id prints one line below the name, then ypos steps back so the other
            // fields share the name's line.
            pr.ypos += pr.fontheight;
            pr.xpos = col1 + 0.15F;
            pr.PrintString(reqId);
            pr.ypos -= pr.fontheight;
            pr.xpos = col2;
            pr.PrintString(mrn);
            pr.xpos = col3;
            pr.PrintString(collectionDate);
            pr.xpos = col4;
            pr.PrintString(phys);
            pr.xpos = col5;
            pr.PrintString(order);
            pr.Newline();
        }

        /// <summary>
        ///     Get a a list of Test Components/Subtests for an Manifest
        /// </summary>
        /// <param name="manifestId"></param>
        /// <param name="testCode"></param>
        /// <returns></returns>
        private static IEnumerable<ManifestTestComponentsTz> GetManifestTestComponentsTzList(string manifestId,
                                                                                             string testCode)
        {
            var manifests = new Manifests();
            return manifests.GetManifestTestComponentsTz(manifestId, testCode, null);
        }

        /// <summary>
        ///     Only return the FROZEN Sublist of SpecimenCodes for a Requisitioned Test Name
        ///     
        ///    To print ( ) script code use FindFrozenOrderedTests() to get the list of SpecimenCode
        ///    List<string> frozenSpecimenCodes = FindFrozenOrderedTests(manifestTestComponentsTz, reqId, compName)
        ///    ( string sortedSpecimenCodeList = SortDistinctFrozenSpecimenCodeList(orderedTests) ) code later sorted string
        /// </summary>
        /// <param name="manifestTestComponentsTz"></param>
        /// <param name="reqId"></param>
        /// <param name="test"></param>
        /// <returns></returns>
        private static List<string> FindFrozenOrderedTests
            (IEnumerable<ManifestTestComponentsTz> manifestTestComponentsTz, string reqId, string test)
        {
            // Matches by requisition id, zone "F" and exact test description.
            return manifestTestComponentsTz.Where(x => (x.ReqId.Equals(reqId) &&
                                                        x.TransportZone == "F" &&
                                                        (x.TestDescription.Equals(test)))).Select(x => x.ComponentTest).ToList();
        }

        /// <summary>
        ///     Only return the NON-FROZEN Sublist of SpecimenCodes for a Requisitioned Test Name
        /// </summary>
        /// <param name="manifestTestComponentsTz"></param>
        /// <param name="reqId"></param>
        /// <param name="test"></param>
        /// <returns></returns>
        private static List<string> FindAmbientOrderedTests
            (IEnumerable<ManifestTestComponentsTz> manifestTestComponentsTz, string reqId, string test)
        {
            return manifestTestComponentsTz.Where(x => (x.ReqId.Equals(reqId) &&
                                                        x.TransportZone != "F" &&
                                                        (x.TestDescription.Equals(test)))).Select(x => x.ComponentTest).ToList();
        }

        /// <summary>
        ///     Will sort a List of specimen codes
        /// </summary>
        /// <param name="frozenSpecimenCodeList"></param>
        /// <returns></returns>
        private static string SortDistinctFrozenSpecimenCodeList(IEnumerable<string> frozenSpecimenCodeList)
        {
            // Example: {"B","A","B"} gives "A,B"; an empty input gives "".
            string outString = "";
            var result = frozenSpecimenCodeList.Distinct().ToList();
            if (result.Count > 0)
            {
                result.Sort();
                int i = 0;
                foreach (var code in result)
                {
                    outString += code;
                    if (i < result.Count - 1) outString += ",";
                    i++;
                }
            }
            return outString;
        }

        /// <summary>
        ///     Will sort a List of strings
        /// </summary>
        /// <param name="ambientSpecimenCodeList"></param>
        /// <returns></returns>
        private static string SortDistinctAmbientSpecimenCodeList(IEnumerable<string> ambientSpecimenCodeList)
        {
            string outString = "";
            // Null or empty codes are left out before counting, so no trailing comma is left.
            var result = ambientSpecimenCodeList.Where(code => !string.IsNullOrEmpty(code)).Distinct().ToList();
            if (result.Count > 0)
            {
                result.Sort();
                int i = 0;
                foreach (var code in result)
                {
                    if (!string.IsNullOrEmpty(code))               //Ambient uses chemistry "Clinical"  over specimen code
                    {
                        outString += code;
                        if (i < result.Count - 1) outString += ",";
                        i++;
                    }
                }
            }
            return outString;
        }

        /// <summary>
        ///     Returns a clone of RequisitionSearchResult
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        private static RequisitionSearchResult DeepCopy(RequisitionSearchResult p)
        {
            // Return the new object you made
            return new RequisitionSearchResult
            {
                AccessionType = p.AccessionType,
                AccountNo = p.AccountNo,
                CollectedDateTime = p.CollectedDateTime,
                DoctorName = p.DoctorName,
                EnteredBy = p.EnteredBy,
                FirstName = p.FirstName,
                FullOrderedTests = p.FullOrderedTests,
                LastName = p.LastName,
                ManifestId = p.ManifestId,
                Mrn = p.Mrn,
                ReqId = p.ReqId,
                ReqDateTime = p.ReqDateTime,
                OrderedTests = p.OrderedTests,
                OrderedTestNames = p.OrderedTestNames,
                Ssn = p.Ssn,
                Status = p.Status,
                PscCode = p.PscCode,
                TransportZone = p.TransportZone,
                PlacerOrderID = p.PlacerOrderID
            };
        }

        /// <summary>
        ///     Print the Sorted panel for _currReqSearchResult.
        ///     This is a multi-page report print.
        /// </summary>
        /// <param name="e"></param>
        private void PrintSortedManifestReport(PrintPageEventArgs e)
        {
            if (_currPage == 1)
            {
                //fill _currUnprintedReqs
                foreach (var item in _reqList)
                    _currUnprintedReqs.Add(item);

                //start Current Requisition searching
                _currReqSearchResult = _currUnprintedReqs.FirstOrDefault();

                //print page header only once at the beginning
                PrintHeader();
            }

            PrintColumnHeader();

            if (!string.IsNullOrEmpty(_currMainHeaderLabel) && !string.IsNullOrEmpty(_currSubHeaderLabel)) 
            {
                string outString = "";

                //save old Font
                var activeFont = pr.font;

                pr.SetFont("Arial", 12);

                if (_sortByAccessionType)  
                    outString = string.Format("{0}: {1} (continued)", _currMainHeaderLabel, _currSubHeaderLabel);
                else if (_sortByProvider)
                    outString = string.Format("{0}, {1} (continued)", _currMainHeaderLabel, _currSubHeaderLabel);
                else
                    outString = string.Format("{0}, {1} (continued)", _currMainHeaderLabel, _currSubHeaderLabel);
                
                pr.xpos = 0.2;
                pr.BoldOn();
                pr.PrintString(outString);
                pr.Newline();
                pr.Newline();
                pr.BoldOff();

                //restore old Font
                pr.SetFont(activeFont.Name, activeFont.Size);
                activeFont.Dispose();
            }

            // Unlike the standard report, this loop also continues while unprinted entries remain,
            // so it runs on after moreReqs is cleared if the list is not empty.
            while (moreReqs || _currUnprintedReqs.Count > 0)
            {                
                if (string.IsNullOrEmpty(_currMainHeaderLabel) || string.IsNullOrEmpty(_currSubHeaderLabel))
                {
                    #region PRINT MAIN HEADER LABEL

                    string outString = "";

                    if (_sortByAccessionType)   //the default is "Ordering Standard"
                    {
                        _currMainHeaderLabel = _currReqSearchResult.AccessionTypeText;
                        _currSubHeaderLabel = _currReqSearchResult.TransportZoneText;

                        outString = string.Format("{0}: {1}", _currMainHeaderLabel, _currSubHeaderLabel);
                    }
                    else if (_sortByProvider)  
                    {
                        _currMainHeaderLabel = _currReqSearchResult.DoctorName;
                        // A single space keeps the sub label non-empty, so the provider heading is
                        // not reprinted for every requisition of the same physician.
                        _currSubHeaderLabel = " ";

                        outString = _currMainHeaderLabel;
                    }
                    else
                    {
                        _currMainHeaderLabel = _currReqSearchResult.LastName.ToUpper();
                        _currSubHeaderLabel = _currReqSearchResult.FirstName.ToUpper();

                        outString = string.Format("{0}, {1}", _currMainHeaderLabel, _currSubHeaderLabel);
                    }
                    
                    //save old Font
                    var activeFont = pr.font;

                    pr.SetFont("Arial", 12);
                    pr.xpos = 0.2;
                    pr.BoldOn();
                    pr.PrintString(outString);
                    pr.Newline();
                    pr.Newline();
                    pr.BoldOff();

                    //restore old Font
                    pr.SetFont(activeFont.Name, activeFont.Size);
                    activeFont.Dispose();

                    #endregion
                }

                //Collect first requisition on the list (AccessionTypeText will be primary column)
                string fullName = null; string reqId = null; string mrn = null; string collectionDate = null; string phys = null; 
                string orderID = null; var orderedTests = new List<string>();

                if (_sortByAccessionType || _sortByProvider)
                {
                    fullName = string.Format("{0}, {1}", _currReqSearchResult.LastName.ToUpper(), _currReqSearchResult.FirstName.ToUpper());
                }

                reqId = _currReqSearchResult.ReqId;
                if (_currReqSearchResult.Status == "C")
                    reqId += " (Cancelled)";
                mrn = _currReqSearchResult.Mrn;
                collectionDate = _currReqSearchResult.CollectedDateTime.ToShortDateString();
                phys = _currReqSearchResult.DoctorName;
                orderID = _currReqSearchResult.PlacerOrderID;
                //returns one multivalue result per patient
                if (_currReqSearchResult.OrderedTestNames != null)
                    orderedTests = _currReqSearchResult.OrderedTestNames.Split(Convert.ToChar("|")).ToList();

                //PRINT patient demograpics
                //assume a double print header has already printed "pathology: histology"

                if (_sortByAccessionType || _sortByProvider)
                {
                    pr.Newline();
                    pr.BoldOn();
                    pr.xpos = col1;
                    pr.PrintString(fullName);
                    pr.Newline();
                    pr.BoldOff();
                    pr.ypos += pr.fontheight;
                }

                pr.xpos = col1 + 0.25;
                pr.PrintString(reqId);
                pr.ypos -= pr.fontheight;
                pr.xpos = col2;
                pr.PrintString(mrn);
                pr.xpos = col3;
                pr.PrintString(collectionDate);
                pr.xpos = col4;
                pr.PrintString(phys);
                pr.xpos = col5;
                pr.PrintString(orderID);
                pr.Newline();
                pr.Newline();
                pr.Newline();

                int columns = 1;

                //PRINT TEST NAMES AND SCRIPT CODES

                //Print orderedTests in 3 columns
                const string tab = "_____ ";
                if (orderedTests.Count > 0)
                {

                    foreach (var t in orderedTests)
                    {
                        if (columns == 1)
                            pr.xpos = colA;
                        else if (columns == 2)
                            pr.xpos = colB;
                        else if (columns == 3)
                            pr.xpos = colC;

                        pr.PrintStringInBounds(tab + t, pr.xpos, pr.ypos, colB - colA, pr.fontheight);

                        // After the third column the line wraps; with three or fewer tests no
                        // extra Newline is added here.
                        if (columns == 3 && columns < orderedTests.Count)
                        {
                            pr.Newline();
                            columns = 0;
                        }
                        columns++;                   //this assumes a MAX of 3 columns
                    }
                    pr.Newline();
                    pr.Newline();
                }

                //Need detect end of one patient
                pr.xpos = 0.2;
                pr.PrintString(separatorLine.ToString());
                pr.Newline();

                _currReq++;                                             //_currReq updates the current requisition counter
                _currUnprintedReqs.Remove(_currReqSearchResult);        //_currUnp... updates the list of unprinted
                if (_currUnprintedReqs.Count > 0)                       //if there are nore to report
                    _currReqSearchResult = _currUnprintedReqs[0];       //go to next

                //if all patients in a division, e.g. "PATHOLOGY", are printed, then
                //start a new division, "MOLECULAR PATHOLOGY" and provide the next 
                //header to print
                if (_sortByAccessionType)
                {
                    if (_currMainHeaderLabel != _currReqSearchResult.AccessionTypeText)
                        _currMainHeaderLabel = string.Empty;
                    if (_currSubHeaderLabel != _currReqSearchResult.TransportZoneText)
                        _currSubHeaderLabel = string.Empty;
                }
                else if (_sortByProvider)
                {
                    // Provider grouping only compares the main label; the sub label stays " ".
                    if (_currMainHeaderLabel != _currReqSearchResult.DoctorName)
                        _currMainHeaderLabel = string.Empty;
                }
                else
                {
                    if (_currMainHeaderLabel != _currReqSearchResult.LastName.ToUpper())
                        _currMainHeaderLabel = string.Empty;
                    if (_currSubHeaderLabel != _currReqSearchResult.FirstName.ToUpper())
                        _currSubHeaderLabel = string.Empty;
                }

                if (_currReq >= _reqCount)
                {
                    _currMainHeaderLabel = string.Empty;
                    _currSubHeaderLabel = string.Empty;
                    moreReqs = false;
                }

                //starting a multi-page report
                if (pr.ypos > 9.5 && moreReqs)
                {
                    e.HasMorePages = true;
                    _currPage++;
                    return;
                }
            }
        }

		#endregion

		#region Event Handlers

        /// <summary>
        ///     EVENT:  A page is being printed (starts the page and renders the report)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PrintDoc_PrintManifest(object sender, PrintPageEventArgs e)
        {
            pr.BeginPage(e);
            PrintStandardManifestReport(e);
        }

        /// <summary>
        ///     EVENT:  A printout was started (initializes the Printer class)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void PrintDoc_BeginPrint(object sender, PrintEventArgs e)
		{
		    pr = new Printer();
		    // With no requisitions, moreReqs stays false, so no requisition rows are printed.
		    if (_reqList.Count <= 0)
		        return;
		    moreReqs = true;
		    _currReq = 0;
		    _currPage = 1;
		    // Frozen copies and headings of an earlier run are dropped.
		    _reqCount = _reqList.Count;
		    _currUnprintedReqs.Clear();
		    _currMainHeaderLabel = _currSubHeaderLabel = string.Empty;
		}

        /// <summary>
        ///     EVENT:  A printout has ended (releases the Printer class)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void PrintDoc_EndPrint(object sender, PrintEventArgs e)
		{
             // pr is created anew in each BeginPrint, so disposing it here lets the next print or
             // preview run start fresh.
             pr.Dispose();
		}

        /// <summary>
        ///     EVENT:  A print page being printed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void PrintDoc_PrintPage(object sender, PrintPageEventArgs e)
		{
             PrintDoc_PrintManifest(sender, e);
		}
	
        /// <summary>
        ///     Calls to Actual Printer
        /// </summary>
		public void PrintDocument()
		{
			PrintDoc.Print();
		}

        /// <summary>
        ///     Print Preview
        /// </summary>
        /// <param name="left"></param>
        /// <param name="top"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
		public void PreviewDocument(int left, int top, int width, int height)
		{
			PreviewPrint.Left = left; 
			PreviewPrint.Top = top; 
			PreviewPrint.Width = width;
			PreviewPrint.Height = height;
			// Preview runs the same BeginPrint, PrintPage and EndPrint handlers as printing, so it
			// reproduces the printed pages.
			PreviewPrint.ShowDialog() ;
		}
		#endregion

    }
}
