/*
 * Holds an account's custom panels in display order and tracks list-level edits. RemovePanel
 * records the panel in PanelsToRemove, renumbers the remaining panels and marks the list dirty.
 * AreAnyPanelsDirty reports unsaved edits inside individual panels.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MiteTec.Model
{
    [DataContract(Namespace = "http://schemas.mitetec.com/pathconnect/2008/08")]
    public class CustomPanelList : DomainObject
    {
        private List<CustomPanel> _customPanels;
        private List<CustomPanel> _panelsToRemove = new List<CustomPanel>(); 
        private bool _isDirty;

        [DataMember]
        public List<CustomPanel> CustomPanels
        {
            get { return _customPanels; }
            set
            {
                _customPanels = value;
                this.NotifyPropertyChanged("CustomPanels");
            }
        }

        [DataMember]
        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                _isDirty = value;
                this.NotifyPropertyChanged("IsDirty");
            }
        }

        /// <summary>
        /// Checks only the panels still in CustomPanels and returns at the first one with edited
        /// tests or name or a moved sequence; the list's own IsDirty and PanelsToRemove are not
        /// consulted.
        /// </summary>
        public bool AreAnyPanelsDirty
        {
            get
            {
                foreach (CustomPanel panel in this.CustomPanels)
                {
                    if (panel.IsDirty || panel.IsSequenceDirty)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        [DataMember]
        public List<CustomPanel> PanelsToRemove
        {
            get { return _panelsToRemove; }
            set
            {
                if (value != _panelsToRemove)
                {
                    _panelsToRemove = value;
                }
            }
        }

        public CustomPanelList()
        {
            CustomPanels = new List<CustomPanel>();
        }

        /// <summary>
        /// Adds without renumbering or marking the list dirty, so the panel keeps the sequence it
        /// was built with.
        /// </summary>
        public void AddPanel(CustomPanel addedPanel)
        {
            this.CustomPanels.Add(addedPanel);
            NotifyPropertyChanged("CustomPanels");
        }

        public void RemovePanel(CustomPanel removedPanel)
        {
            this.CustomPanels.Remove(removedPanel);
            PanelsToRemove.Add(removedPanel);
            RenumberSequences();
            IsDirty = true;
            NotifyPropertyChanged("CustomPanels");
        }

        /// <summary>
        /// RenumberSequences follows list order, so sorting by Sequence first keeps the new numbers
        /// in the same order as the old ones.
        /// </summary>
        public void SortPanelsBySequence()
        {
            this.CustomPanels.Sort((x, y) => x.Sequence.CompareTo(y.Sequence));
            this.NotifyPropertyChanged("CustomPanels");
            this.IsDirty = true;
        }

        /// <summary>
        /// Assigns 1, 2, 3 and so on in list order: panels with sequences 1, 3 and 4 after a
        /// removal become 1, 2 and 3.
        /// </summary>
        public void RenumberSequences()
        {
            int newSequence = 1;
            foreach (CustomPanel panel in this.CustomPanels)
            {
                panel.Sequence = newSequence;
                newSequence++;
            }
            this.IsDirty = true;
            NotifyPropertyChanged("CustomPanels");
        }
    }
}
