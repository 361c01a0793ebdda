/*
 * Models an editable panel of tests for an account and tracks unsaved edits so they can be
 * committed or rolled back. AddTest and RemoveTest change Tests and also record each change in
 * TestsToAdd or TestsToRemove. SaveChanges accepts the edits by clearing both lists and copying
 * Name to OriginalName, while UndoChanges replays the lists in reverse to restore the old tests
 * and name. Name and Tests changes set IsDirty, but sequence changes are tracked separately by
 * comparing Sequence with OriginalSequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace MiteTec.Model
{
    [DataContract(Namespace = "http://schemas.mitetec.com/pathconnect/2008/08")]
    public class CustomPanel : DomainObject, IFlyoutMenuItem
    {
        private int _panelId;
        private String _accountNo;
        private String _name;
        private String _originalName;
        private int _sequence;
        private int _originalSequence;
        private List<Test> _tests;
        private List<Test> _testsToAdd = new List<Test>(); 
        private List<Test> _testsToRemove = new List<Test>(); 
        private bool _isDirty;
        private bool _isSequenceDirty;

        /// <summary>
        /// The constructor starts every panel at -1; UndoChanges treats only values above zero as a
        /// stored panel.
        /// </summary>
        [DataMember]
        public int PanelId
        {
            get { return _panelId; }
            set
            {
                if (value != _panelId)
                {
                    _panelId = value;
                }
            }
        }

        [DataMember]
        public String Name
        {
            get { return _name; }
            set
            {
                if (value != _name)
                {
                    _name = value;
                    NotifyPropertyChanged("Name");
                    IsDirty = true;
                }
            }
        }

        [DataMember]
        public String OriginalName
        {
            get { return _originalName; }
            set
            {
                if (value != _originalName)
                {
                    _originalName = value;
                }
            }
        }

        [DataMember]
        public String AccountNo
        {
            get { return _accountNo; }
            set
            {
                if (value != _accountNo)
                {
                    _accountNo = value;
                }
            }
        }

        /// <summary>
        /// Changing the sequence notifies but leaves IsDirty alone; reordering is detected through
        /// IsSequenceDirty instead.
        /// </summary>
        [DataMember]
        public int Sequence
        {
            get { return _sequence; }
            set
            {
                if (value != _sequence)
                {
                    _sequence = value;
                    NotifyPropertyChanged("Sequence");  
                }
            }
        }

        [DataMember]
        public int OriginalSequence
        {
            get { return _originalSequence; }
            set
            {
                if (value != _originalSequence)
                {
                    _originalSequence = value;
                }
            }
        }


        [DataMember]
        public List<Test> Tests
        {
            get { return _tests; }
            set
            {
                if (value != _tests)
                {
                    _tests = value;
                    NotifyPropertyChanged("Tests");
                    this.IsDirty = true;
                }
            }
        }

        [DataMember]
        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                if (value != _isDirty)
                {
                    _isDirty = value;
                    NotifyPropertyChanged("IsDirty");
                }
            }
        }

        /// <summary>
        /// Recomputed on every read, so it clears itself when Sequence returns to OriginalSequence:
        /// original 3, set to 1 gives true, set back to 3 gives false. SaveChanges does not update
        /// OriginalSequence.
        /// </summary>
        [IgnoreDataMember]
        public bool IsSequenceDirty
        {
            get { return !(OriginalSequence == Sequence); }
        }

        /// <summary>
        /// Tests added since the last save or undo, kept so UndoChanges can take them back out of
        /// Tests.
        /// </summary>
        [DataMember]
        public List<Test> TestsToAdd
        {
            get { return _testsToAdd; }
            set
            {
                if (value != _testsToAdd)
                {
                    _testsToAdd = value;
                }
            }
        }

        [DataMember]
        public List<Test> TestsToRemove
        {
            get { return _testsToRemove; }
            set
            {
                if (value != _testsToRemove)
                {
                    _testsToRemove = value;
                }
            }
        }

        /// <summary>
        /// Panel name, then one test name per line, or "No tests" when Tests is empty; Tests must
        /// not be null.
        /// </summary>
        public string TestsToolTip
        {
            get
            {
                StringBuilder str = new StringBuilder();
                str.Append(Name + ":" + Environment.NewLine);
                if (Tests.Count > 0)
                {
                    foreach (Test ordTest in Tests)
                    {
                        str.Append(ordTest.TestName + Environment.NewLine);
                    }
                }
                else
                {
                    str.Append("No tests");
                }
                return str.ToString();
            }
        }

        /// <summary>
        /// Both original values start equal to the current ones, so IsSequenceDirty starts false.
        /// isNewPanel seeds IsDirty, and the passed list itself becomes Tests, so later edits also
        /// change the caller's list.
        /// </summary>
        public CustomPanel(String accountNo, String name, int sequence, bool isNewPanel, List<Test> testList)
        {
            this._panelId = -1;
            this._accountNo = accountNo;
            this._name = name;
            this._originalName = name;
            this._sequence = sequence;
            this._originalSequence = sequence;
            this._tests = testList;
            this._isDirty = isNewPanel;
            this._isSequenceDirty = isNewPanel;
        }

        /// <summary>
        /// Keeps Tests ordered by TestCode after each add; duplicates are not checked, so adding
        /// the same test twice lists it twice.
        /// </summary>
        public void AddTest(Test addedTest)
        {
            this.Tests.Add(addedTest);
            this.TestsToAdd.Add(addedTest);
            this.Tests.Sort((x, y) => x.TestCode.CompareTo(y.TestCode));
            this.IsDirty = true;
            NotifyPropertyChanged("Tests");
        }

        /// <summary>
        /// Removes the first matching entry; no re-sort is needed because removal keeps the
        /// TestCode order.
        /// </summary>
        public void RemoveTest(Test removedTest)
        {
            Tests.Remove(removedTest);
            TestsToRemove.Add(removedTest);
            this.IsDirty = true;
            NotifyPropertyChanged("Tests");
        }

        /// <summary>
        /// Commits name and test edits by forgetting the undo lists; sequence state and PanelId are
        /// left unchanged.
        /// </summary>
        public void SaveChanges()
        {
            OriginalName = Name;
            _testsToAdd.Clear();
            _testsToRemove.Clear();
            IsDirty = false;
        }

        /// <summary>
        /// Re-adds removed tests before taking out added ones, so a test T that was added and then
        /// removed ends up absent: both lists hold T, so undo adds T and then removes it. Restoring
        /// Name can mark the panel dirty, and only a panel with PanelId above zero is then marked
        /// clean, so a new panel stays dirty.
        /// </summary>
        public void UndoChanges()
        {
            Name = this.OriginalName;
            foreach (Test removeTest in this.TestsToRemove)
            {
                this.Tests.Add(removeTest);
            }
            foreach (Test addTest in this.TestsToAdd)
            {
                this.Tests.Remove(addTest);
            }
            this.TestsToAdd.Clear();
            this.TestsToRemove.Clear();
            this.Tests.Sort((x, y) => x.TestCode.CompareTo(y.TestCode));
            if (this.PanelId > 0)
            {
                this.IsDirty = false;
            }
        }

        /// <summary>
        /// Test names get no indent because PadLeft to their own length adds nothing; each
        /// component name is indented by its Level, so ABC at level 2 gets two leading spaces.
        /// </summary>
        private string BuildTooltipString()
        {
            StringBuilder str = new StringBuilder();
            str.Append(Name + Environment.NewLine);
            foreach (Test tst in Tests)
            {
                str.Append(tst.TestName.PadLeft(tst.TestName.Length) + Environment.NewLine);
                if (tst.TestComponents != null)
                {
                    foreach (TestComponent comp in tst.TestComponents)
                    {
                        str.Append(comp.TestName.PadLeft(comp.TestName.Length + comp.Level) + Environment.NewLine);
                    }
                }
            }
            return str.ToString();
        }

        /// <summary>
        /// PanelId as text, so a panel straight from the constructor reports -1.
        /// </summary>
        public string Id
        {
            get { return this.PanelId.ToString(); }
        }

        public string Description
        {
            get { return this.Name; }
        }

        public string TooltipText
        {
            get { return BuildTooltipString(); }
        }
    }
}
