/*
 * Models one specimen to be collected in a given container, with its counts, volume, collection
 * flag, transport zone and the ordered tests assigned to it. The container-based and order-based
 * display strings are worked out on each read, not stored. A ListChanged hook on the assignment
 * list announces the two order strings whenever assignments change. The single validation rule
 * flags a specimen that has assignments but is not marked collected, unless its container is a
 * placeholder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using MiteTec.Model.Enumerations;

namespace MiteTec.Model
{
    /// <summary>
    /// Describes a specimen to be collected and logged.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506")]
    [DataContract(IsReference = true, Namespace = "http://schemas.lab.example/connect/2008/08")]
    public class Specimen : DomainObject
    {
        #region Fields

        private TransportZone _transportZone;
        private int _actualCount;
        private bool _isCollected;
        /// <summary>
        /// A BindingList raises ListChanged when items are added or removed, and the AssignedOrders
        /// setter relies on this to keep the order strings' notices current.
        /// </summary>
        private BindingList<SpecimenOrderedTestAssignment> _assignedOrders;

        #endregion

        #region Properties

        /// <summary>
        /// Set only by the constructor; the container-based properties below read as empty or false
        /// while it is null.
        /// </summary>
        [DataMember]
        public SpecimenContainer Container { get; private set; }

        [DataMember]
        public double Volume { get; set; }

        [DataMember]
        public int RecommendedCount { get; set; }

        /// <summary>
        /// Only TransportZone, ActualCount, IsCollected and AssignedOrders raise change notices;
        /// the auto-properties change silently.
        /// </summary>
        [DataMember]
        public TransportZone TransportZone
        {
            get { return _transportZone; }
            set
            {
                if (value != _transportZone)
                {
                    _transportZone = value;
                    NotifyPropertyChanged("TransportZone");
                }
            }
        }

        [DataMember]
        public AccessionType AccessionType { get; set; }

        [DataMember]
        public int SampleId { get; set; }

        [DataMember]
        public int Sequence { get; set; }

        [DataMember]
        public string Source { get; set; }

        [DataMember]
        public string SourceDescription { get; set; }

        [DataMember]
        public string SpecimenGroup { get; set; }

        [DataMember]
        public int? Priority { get; set; }

        [DataMember]
        public int ActualCount
        {
            get { return _actualCount; }
            set
            {
                if (value != _actualCount)
                {
                    _actualCount = value;
                    NotifyPropertyChanged("ActualCount");
                }
            }
        }

        [DataMember]
        public bool IsCollected
        {
            get { return _isCollected; }
            set
            {
                if (value != _isCollected)
                {
                    _isCollected = value;
                    NotifyPropertyChanged("IsCollected");
                }
            }
        }

        [DataMember]
        public BindingList<SpecimenOrderedTestAssignment> AssignedOrders
        {
            get { return _assignedOrders; }
            set
            {
                if (value != _assignedOrders)
                {
                    _assignedOrders = value;
                    // Each newly assigned list gets a handler that announces OrderSummary and
                    // OrderDetails, because those strings are rebuilt from the list on every read.
                    _assignedOrders.ListChanged += (sender, args) => NotifyPropertyChanged("OrderSummary", "OrderDetails");
                    NotifyPropertyChanged("AssignedOrders");
                }
            }
        }

        public string ContainerDescription
        {
            get
            {
                string description = "";

                if (Container != null)
                {
                    description = Container.Name;
                }

                return description;
            }   
        }

        public string SpecimenType
        {
            get
            {
                string type = "";

                if (Container != null)
                {
                    type = Container.Type;
                }

                return type;
            }
        }

        public bool RequiresVolume
        {
            get
            {
                bool retVal = false;

                if(Container != null) {
                    // A volume is needed only for a container with a positive MaxVolume; with no
                    // container, none is needed.
                    retVal = Container.MaxVolume > 0;
                }

                return retVal;
            }
        }

        public string OrderSummary
        {
            get
            {
                StringBuilder orders = new StringBuilder();

                if (AssignedOrders != null)
                {
                    bool first = true;

                    // Sorted by test code, then by component code, with a missing component
                    // treated as an empty string, so a whole test comes before its components. For
                    // assignments B, A with component X, and A alone, the lines read "A", "A - X",
                    // "B".
                    IOrderedEnumerable<SpecimenOrderedTestAssignment> assignedOrders 
                        = AssignedOrders.OrderBy(ao => ao.OrderedTest.TestCode).ThenBy(ao => ao.TestComponent == null ? string.Empty : ao.TestComponent.TestCode);

                    foreach (SpecimenOrderedTestAssignment orderedTest in assignedOrders)
                    {
                        if (!first)
                        {
                            orders.Append(Environment.NewLine);
                        }

                        if (orderedTest.TestComponent == null)
                        {
                            orders.Append(orderedTest.OrderedTest.TestCode);
                        }
                        else
                        {
                            orders.AppendFormat("{0} - {1}", orderedTest.OrderedTest.TestCode, orderedTest.TestComponent.TestCode);
                        }
                        first = false;
                    }
                }

                return orders.ToString();
            }
        }

        public string OrderDetails
        {
            get
            {
                StringBuilder orders = new StringBuilder();

                if (AssignedOrders != null)
                {
                    bool first = true;

                    // Uses the same code-based sort as OrderSummary, so the two strings line up
                    // line for line even though this one shows test names.
                    IOrderedEnumerable<SpecimenOrderedTestAssignment> assignedOrders 
                        = AssignedOrders.OrderBy(ao => ao.OrderedTest.TestCode).ThenBy(ao => ao.TestComponent == null ? string.Empty : ao.TestComponent.TestCode);

                    foreach (SpecimenOrderedTestAssignment orderedTest in assignedOrders)
                    {
                        if (!first)
                        {
                            orders.Append(Environment.NewLine);
                        }

                        if (orderedTest.TestComponent == null)
                        {
                            orders.Append(orderedTest.OrderedTest.TestName);
                        }
                        else
                        {
                            orders.AppendFormat("{0} - {1}", orderedTest.OrderedTest.TestName,  orderedTest.TestComponent.TestName);
                        }
                        first = false;
                    }
                }

                return orders.ToString();
            }
        }

        public string UniqueDescription
        {
            // Exposes the ToString text as a property.
            get { return ToString(); }
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// A new specimen starts with a recommended count of one, an actual count of zero and an
        /// empty assignment list, which also attaches the ListChanged hook from the start.
        /// </summary>
        public Specimen(SpecimenContainer container)
        {
            Container = container;
            RecommendedCount = 1;
            ActualCount = 0;
            AssignedOrders = new BindingList<SpecimenOrderedTestAssignment>();
        }

        #endregion

        #region Public Methods

        public override string ToString()
        {
            string retVal;

            // A positive SampleId identifies the specimen; otherwise its sequence number is shown
            // with a #. A container named Tube with SampleId 0 and Sequence 3 reads "Tube (#3)",
            // and with SampleId 57 it reads "Tube (57)".
            if (SampleId > 0)
            {
                retVal = string.Format("{0} ({1})", ContainerDescription, SampleId);
            }
            else
            {
                retVal = string.Format("{0} (#{1})", ContainerDescription, Sequence);
            }

            return retVal;
        }

        #endregion

        #region Validation

        protected override List<Rule> CreateRules()
        {
            // The rule returns a validity flag paired with a message so the text can name the
            // specimen; the message is empty whenever the specimen is valid.
            return new List<Rule>
                       {
                           new DynamicDescriptionRule("IsCollected",
                                          "The specimen is assigned to tests but has not been marked as collected.", () =>
                                            {
                                                bool isValid = true;
                                                StringBuilder errorMessage = new StringBuilder();

                                                if (!IsCollected && AssignedOrders.Count > 0)
                                                {
                                                    // Placeholder containers are exempt but a missing
                                                    // container is not, so an uncollected specimen with
                                                    // tests fails unless its container is a placeholder.
                                                    if (Container == null || !Container.IsPlaceholder)
                                                    {
                                                        isValid = false;
                                                        errorMessage.AppendFormat("The specimen {0} is assigned to tests but has not been marked as collected.", ToString());
                                                    }
                                                }

                                                return new KeyValuePair<bool, string>(isValid, errorMessage.ToString());
                                            })
                       };
        }

        #endregion
    }
}
