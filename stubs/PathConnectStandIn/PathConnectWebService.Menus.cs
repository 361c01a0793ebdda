// Stand-in for the PathConnect web service and its SiteMinder sign-in page, which can't be had here.
// This file: the Menus area's operations (menus, grid layouts, client-service events, add-ons,
// custom panels, the HL7 interface queue, the legacy print queue), over the lists of
// StandInData.Menus.cs. The real service hands client-service events on to its client-services
// desk and the HL7 queue to its interface engine; here they stay in the lists.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using MiteTec.Model;
using MiteTec.Model.Enumerations;

namespace PathConnectStandIn
{
    public partial class PathConnectWebService
    {
        /// <summary>
        /// The entries of the named menu, by Sequence; none for a menu the data lacks.
        /// </summary>
        public List<MenuItem> GetMenuItems(string menuName)
        {
            CurrentUser();
            lock (_data)
            {
                var menu = _data.Menus.FirstOrDefault(m => m.Name == menuName);
                return menu == null ? new List<MenuItem>() : menu.Items.OrderBy(i => i.Sequence).ToList();
            }
        }

        /// <summary>
        /// The columns of the account's grid, by ColumnSequence; none when the account has no layout for it.
        /// </summary>
        public List<GridLayoutItem> GetGridLayoutItems(string accountNo, string gridName)
        {
            RequireAccount(accountNo);
            lock (_data)
            {
                var layout = _data.GridLayouts.FirstOrDefault(g => g.AccountNo == accountNo && g.GridName == gridName);
                return layout == null ? new List<GridLayoutItem>() : layout.Items.OrderBy(i => i.ColumnSequence).ToList();
            }
        }

        /// <summary>
        /// Records a client-service event for the user's account (or PSC, when one is given) and
        /// returns its new event code, the next number after the highest in the data. An event type
        /// that is no ClientServiceEvent is not recorded: the answer is then no code (null).
        /// </summary>
        public string InsertClientService(string EventType, DateTime EventDate, string EventTitle, string Requestor, string RequestorPhone, string AccountNo, string PatientName, string AccessionNo, string AccountName, string SSN, string DoctorCode, string DoctorName, string Phlebotomists, string Comment, string PSC_Code, string MessageBody)
        {
            RequireLocation(AccountNo, PSC_Code);
            ClientServiceEvent eventType;
            if (!Enum.TryParse(EventType, out eventType) || !Enum.IsDefined(typeof(ClientServiceEvent), eventType))
            {
                return null;
            }
            lock (_data)
            {
                int number;
                var code = (_data.ClientServiceEvents.Select(e => int.TryParse(e.EventCode, out number) ? number : 0).DefaultIfEmpty(0).Max() + 1).ToString();
                _data.ClientServiceEvents.Add(new StandInClientServiceEvent
                {
                    AccessionNo = AccessionNo, AccountName = AccountName, AccountNo = AccountNo, Comment = Comment,
                    DoctorCode = DoctorCode, DoctorName = DoctorName, EventCode = code, EventDate = EventDate,
                    EventTitle = EventTitle, EventType = eventType, MessageBody = MessageBody, PatientName = PatientName,
                    Phlebotomists = Phlebotomists, PscCode = PSC_Code, Requestor = Requestor, RequestorPhone = RequestorPhone, Ssn = SSN
                });
                return code;
            }
        }

        /// <summary>
        /// The number of courier pickup events recorded for the user's account, or for the PSC when one is given.
        /// </summary>
        public int CheckClientServiceByCourierAccount(string AccountNo, string PSC)
        {
            var forPsc = RequireLocation(AccountNo, PSC);
            lock (_data)
            {
                return _data.ClientServiceEvents.Count(e => e.EventType == ClientServiceEvent.CourierPickup
                    && (forPsc ? e.PscCode == PSC : e.AccountNo == AccountNo));
            }
        }

        /// <summary>
        /// The account's add-on requests of this status (any, when none is given) collected within
        /// the dates (open-ended where one is missing), by collection date.
        /// </summary>
        public List<AddOn> SearchAddOn(string accountNo, string status, DateTime? startDate, DateTime? endDate)
        {
            RequireAccount(accountNo);
            lock (_data)
            {
                return _data.AddOns.Where(a => a.AccountNo == accountNo).Select(a => a.AddOn)
                    .Where(a => string.IsNullOrEmpty(status) || a.status == status)
                    .Where(a => startDate == null || a.collected_date >= startDate.Value)
                    .Where(a => endDate == null || a.collected_date <= endDate.Value)
                    .OrderBy(a => a.collected_date)
                    .ToList();
            }
        }

        /// <summary>
        /// The account's active custom panels, by Sequence.
        /// </summary>
        public CustomPanelList GetCustomPanelsByAccount(string account)
        {
            RequireAccount(account);
            lock (_data)
            {
                return new CustomPanelList
                {
                    CustomPanels = _data.CustomPanels.Where(p => p.Active && p.Panel.AccountNo == account)
                        .Select(p => p.Panel).OrderBy(p => p.Sequence).ToList()
                };
            }
        }

        /// <summary>
        /// Stores a new active panel of one of the user's accounts, with its tests, under the next
        /// PanelId after the highest in the data; returns that id.
        /// </summary>
        public int InsertCustomPanel(CustomPanel newPanel, string currentUser)
        {
            RequireAccount(newPanel.AccountNo);
            lock (_data)
            {
                newPanel.PanelId = _data.CustomPanels.Select(p => p.Panel.PanelId).DefaultIfEmpty(0).Max() + 1;
                newPanel.Tests = newPanel.Tests ?? new List<Test>();
                Saved(newPanel);
                _data.CustomPanels.Add(new StandInCustomPanel { Active = true, ChangedBy = currentUser, Panel = newPanel });
                return newPanel.PanelId;
            }
        }

        /// <summary>
        /// Gives the stored panel the panel's name and sequence, and makes it active or inactive.
        /// </summary>
        public void UpdateCustomPanel(CustomPanel customPanel, string currentUser, bool activeFlag)
        {
            lock (_data)
            {
                var stored = StoredPanel(customPanel);
                stored.Panel.Name = customPanel.Name;
                stored.Panel.Sequence = customPanel.Sequence;
                Saved(stored.Panel);
                stored.Active = activeFlag;
                stored.ChangedBy = currentUser;
            }
        }

        /// <summary>
        /// Adds the panel's test of this code (the client adds it to the panel first) to the
        /// stored panel; a test the stored panel already holds is not added twice.
        /// </summary>
        public void InsertCustomPanelTest(CustomPanel customPanel, string testCode)
        {
            var test = (customPanel.Tests ?? new List<Test>()).Concat(customPanel.TestsToAdd ?? new List<Test>())
                .FirstOrDefault(t => t.TestCode == testCode);
            if (test == null)
            {
                throw new FaultException(string.Format("Panel {0} holds no test {1}.", customPanel.PanelId, testCode));
            }
            lock (_data)
            {
                var stored = StoredPanel(customPanel);
                if (stored.Panel.Tests.All(t => t.TestCode != testCode))
                {
                    stored.Panel.AddTest(test);
                    Saved(stored.Panel);
                }
            }
        }

        /// <summary>
        /// Takes the test of this code off the stored panel.
        /// </summary>
        public void RemoveCustomPanelTest(CustomPanel customPanel, string testCode)
        {
            lock (_data)
            {
                var stored = StoredPanel(customPanel);
                var test = stored.Panel.Tests.FirstOrDefault(t => t.TestCode == testCode);
                if (test != null)
                {
                    stored.Panel.RemoveTest(test);
                    Saved(stored.Panel);
                }
            }
        }

        /// <summary>
        /// The queued messages of the listener in this direction and of this type, in queue order (MessageId).
        /// </summary>
        public List<HL7Message> GetHL7Messages(string listenerId, InterfaceDirection direction, string messageType)
        {
            CurrentUser();
            lock (_data)
            {
                return _data.HL7Messages.Where(m => m.ListenerId == listenerId && m.Direction == direction && m.MessageType == messageType)
                    .OrderBy(m => m.MessageId).ToList();
            }
        }

        /// <summary>
        /// The first count queued messages in this direction and of this type, in queue order (MessageId).
        /// </summary>
        public List<HL7Message> GetHl7MessagesByCount(int count, InterfaceDirection direction, string messageType)
        {
            CurrentUser();
            lock (_data)
            {
                return _data.HL7Messages.Where(m => m.Direction == direction && m.MessageType == messageType)
                    .OrderBy(m => m.MessageId).Take(count).ToList();
            }
        }

        /// <summary>
        /// Takes the processed message off the queue. The real service also keeps the processing
        /// time for its interface statistics; the stand-in has none.
        /// </summary>
        public void DeleteHL7Message(HL7Message hl7Message, double processedElapsedTimeMs)
        {
            CurrentUser();
            lock (_data)
            {
                _data.HL7Messages.RemoveAll(m => m.MessageId == hl7Message.MessageId);
            }
        }

        /// <summary>
        /// Gives the queued message with this MessageId the new message type.
        /// </summary>
        public void UpdateHL7MessageType(HL7Message hl7Message, string messageType)
        {
            CurrentUser();
            lock (_data)
            {
                foreach (var message in _data.HL7Messages.Where(m => m.MessageId == hl7Message.MessageId))
                {
                    message.MessageType = messageType;
                }
            }
        }

        /// <summary>
        /// The patient relation that the listener's relation code stands for, for this relationship
        /// type; a fault when the listener has no such code.
        /// </summary>
        public PatientRelation GetPatientRelationForInterface(string listenerId, string intfRelation, string relationshipType)
        {
            CurrentUser();
            lock (_data)
            {
                var mapping = _data.InterfaceRelations.FirstOrDefault(r => r.ListenerId == listenerId
                    && r.InterfaceRelation == intfRelation && r.RelationshipType == relationshipType);
                if (mapping == null)
                {
                    throw new FaultException(string.Format("Listener {0} has no {1} relation code {2}.", listenerId, relationshipType, intfRelation));
                }
                return mapping.PatientRelation;
            }
        }

        /// <summary>
        /// The billing type that the listener's bill type code stands for; null when it has no such code.
        /// </summary>
        public InterfaceBillingType GetBillingTypeForInterface(string listenerId, string intfBillType)
        {
            CurrentUser();
            lock (_data)
            {
                var mapping = _data.InterfaceBillingTypes.FirstOrDefault(b => b.ListenerId == listenerId && b.InterfaceBillType == intfBillType);
                return mapping == null ? null : mapping.BillingType;
            }
        }

        /// <summary>
        /// The first processCount accessions of the user's accounts waiting in the legacy print queue, in queue order.
        /// </summary>
        public List<Accession> GetAccessions(int processCount)
        {
            var user = CurrentUser();
            lock (_data)
            {
                return _data.PrintQueue.Where(a => user.AccountNos.Contains(a.AccountNo)).Take(processCount).ToList();
            }
        }

        /// <summary>
        /// Marks the accession printed: it leaves the print queue. A fault when it is another account's.
        /// </summary>
        public void UpdateStatus(string accessionNo)
        {
            var user = CurrentUser();
            lock (_data)
            {
                var accession = _data.PrintQueue.FirstOrDefault(a => a.AccessionNo == accessionNo);
                if (accession != null)
                {
                    if (!user.AccountNos.Contains(accession.AccountNo))
                    {
                        throw new FaultException(string.Format("Account {0} is not one of this user's accounts.", accession.AccountNo));
                    }
                    _data.PrintQueue.Remove(accession);
                }
            }
        }

        /// <summary>
        /// A fault unless the PSC (when one is given) or else the account is one of the signed-in
        /// user's. True when it is the PSC.
        /// </summary>
        private bool RequireLocation(string accountNo, string pscCode)
        {
            if (string.IsNullOrEmpty(pscCode))
            {
                RequireAccount(accountNo);
                return false;
            }
            if (!CurrentUser().PscCodes.Contains(pscCode))
            {
                throw new FaultException(string.Format("PSC {0} is not one of this user's PSCs.", pscCode));
            }
            return true;
        }

        /// <summary>
        /// The stored panel with the panel's PanelId, of one of the user's accounts; a fault when there is none.
        /// </summary>
        private StandInCustomPanel StoredPanel(CustomPanel customPanel)
        {
            var stored = _data.CustomPanels.FirstOrDefault(p => p.Panel.PanelId == customPanel.PanelId);
            if (stored == null)
            {
                throw new FaultException(string.Format("No custom panel {0}.", customPanel.PanelId));
            }
            RequireAccount(stored.Panel.AccountNo);
            return stored;
        }

        /// <summary>
        /// A stored panel is as the client finds it after saving: nothing pending, not dirty.
        /// </summary>
        private static void Saved(CustomPanel panel)
        {
            panel.TestsToAdd = new List<Test>();
            panel.TestsToRemove = new List<Test>();
            panel.SaveChanges();
            panel.OriginalSequence = panel.Sequence;
        }
    }
}
