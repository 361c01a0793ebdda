/*
 * Plans the specimens (containers) on a requisition and links them to its ordered tests. Each link
 * is kept in two places: a SpecimenOrderedTestAssignment in Specimen.AssignedOrders and an
 * OrderedTestSpecimenAssignment in OrderedTest.AssignedSpecimens, and most methods add or remove
 * both together. For MicroBiology, BloodBank, Cellular, PreMarital and Tissue, specimens come from
 * test or component SpecimenRequirements, are redistributed by BalanceSpecimens and are topped up
 * with priority 99 extras. Other accession types are rebuilt from triggered AOE prompts and merged
 * by NormalizeSpecimens. Many entry points end with ResequenceSpecimens, which renumbers specimens
 * within each container code and accession type.
 */
using MiteTec.Business.Client.ViewModel;
using MiteTec.Model;
using MiteTec.Model.Enumerations;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace MiteTec.Business.Client
{
    /// <summary>
    /// Requirement-driven specimen logic for one requisition, overriding the Specimens base
    /// behaviour; it keeps no per-instance state, so every call works only on the requisition and
    /// lists passed in.
    /// </summary>
    public class SpecimensV3 : Specimens
    {
        /// <summary>
        /// Shared class logger; here it only records orders that BalanceSpecimens could not place
        /// on any specimen.
        /// </summary>
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        #region Interface Implementation

        /// <summary>
        /// Base-class entry point; it always runs the full removal, including re-adding setup
        /// extras for the removed specimen's accession type.
        /// </summary>
        public override void RemoveSpecimen(Requisition requisition, Specimen specimen)
        {
            RemoveSpecimen(requisition, specimen, false);
        }

        /// <summary>
        /// Unlinks the specimen from every order on both sides, drops it from the requisition, then
        /// prunes unused specimens of the same accession type. skipAddExtra lets a caller that
        /// removes several specimens in a row add extras only once at the end.
        /// </summary>
        public void RemoveSpecimen(Requisition requisition, Specimen specimen, bool skipAddExtra)
        {
            // The assignments are copied to a new list because the loop removes from
            // specimen.AssignedOrders while walking it.
            foreach (SpecimenOrderedTestAssignment satCopy in new List<SpecimenOrderedTestAssignment>(specimen.AssignedOrders))
            {
                specimen.AssignedOrders.Remove(satCopy);
                // Every reverse link from this order to this specimen is removed, whatever its
                // TestComponent, so no link remains on the order side.
                foreach (OrderedTestSpecimenAssignment otsaToDelete in new List<OrderedTestSpecimenAssignment>(from otsa in satCopy.OrderedTest.AssignedSpecimens
                                                     where otsa.Specimen == specimen
                                                     select otsa))
                {
                    satCopy.OrderedTest.AssignedSpecimens.Remove(otsaToDelete);
                }
            }
            requisition.Specimens.Remove(specimen);

            // Cleanup is limited to the removed specimen's accession type, so specimens of other
            // types are left as they are.
            CleanUpUnusedSpecimens(requisition, s => s.AccessionType == specimen.AccessionType);

            if (!skipAddExtra)
            {
                AddExtraSpecimensFromSetup(requisition, specimen.AccessionType);
            }

            // Renumbering runs last, after any specimens were removed or extras added, so Sequence
            // values stay contiguous.
            ResequenceSpecimens(requisition.Specimens);
        }
        /// <summary>
        /// Drops the removed order's assignments from specimens of its accession type and
        /// recomputes Volume on every specimen in the requisition. Afterwards unused specimens of
        /// that type are pruned, extras are re-added and the list is renumbered.
        /// </summary>
        public void RemoveSpecimenForRemovedOrder(Requisition requisition, OrderedTest removedOrder)
        {
            foreach (Specimen specimen in requisition.Specimens)
            {
                if (specimen.AccessionType == removedOrder.AccessionType)
                {
                    // The copy allows removing assignments while iterating; only links whose
                    // OrderedTest is the removed order are dropped.
                    foreach (SpecimenOrderedTestAssignment satCopy in new List<SpecimenOrderedTestAssignment>(specimen.AssignedOrders))
                    {
                        if (satCopy.OrderedTest == removedOrder)
                        {
                            specimen.AssignedOrders.Remove(satCopy);
                        }
                    }
                }

                //reset volume as necessary
                specimen.Volume = 0;
                // Volume is rebuilt from the remaining assignments: requirements count only when
                // both container code and transport zone match. A non-combinable requirement adds
                // only while the total is still 0. Example: remaining requirements of 2
                // (combinable) and 3 (not combinable) give 2, while in the reverse order they give
                // 3 + 2 = 5.
                foreach (SpecimenOrderedTestAssignment assignment in specimen.AssignedOrders)
                {
                    if (assignment.SpecimenRequirements != null)
                    {
                        foreach (SpecimenRequirement req in assignment.SpecimenRequirements)
                        {
                            if (
                                specimen.Container.SpecimenCode == req.Container.SpecimenCode &&
                                specimen.TransportZone == req.TransportZone)
                            {
                                if (req.AllowCombinedSpecimen || specimen.Volume == 0)
                                {
                                    specimen.Volume += req.RequiredVolume;
                                }
                            }
                        }
                    }
                }
            }
            // Cleanup, extras and resequencing use the removed order's accession type, which
            // matches the specimens edited above.
            CleanUpUnusedSpecimens(requisition, s => s.AccessionType == removedOrder.AccessionType);
            AddExtraSpecimensFromSetup(requisition, removedOrder.AccessionType);
            ResequenceSpecimens(requisition.Specimens);
        }
        /// <summary>
        /// True when more than one specimen shares this OrderSummary and their IsCollected flags
        /// disagree. Such groups are left untouched by the cleanup in UpdateReqSpecimensForAllOrders.
        /// </summary>
        private bool TestIsWonky(Requisition requisition, Specimen specimen)
        {
            // Specimens with no OrderSummary match each other here too, since equality is compared
            // directly.
            bool retval = false;
            var specimensForSummary = requisition.Specimens.Where(s => s.OrderSummary == specimen.OrderSummary).ToList();
            if (specimensForSummary.Count() > 1)
            {
                bool defaultValue = specimen.IsCollected;
                foreach (Specimen s in specimensForSummary)
                {
                    if (s.IsCollected != defaultValue)
                    {
                        retval = true;
                    }
                }
            }
            return retval;
        }
        /// <summary>
        /// Rebuilds specimens for one accession type in a fixed order. First, uncollected specimens
        /// without a SampleId are dropped. Then requirements are turned into specimens, the orders
        /// are rebalanced across them, extras are added and the list is renumbered. Balancing must
        /// follow the recommendations, because it only redistributes orders across specimens that
        /// already exist.
        /// </summary>
        public void UpdateReqSpecimensForAllOrders(Requisition requisition, AccessionType accessionType)
        {
            //remove unused specimens
            //copy collection to prevent wonkiness with removing from collection during iteration of it
            foreach (Specimen specimen in requisition.Specimens.Where(s => s.AccessionType == accessionType).ToList())
            {
                // Groups with mixed IsCollected flags are kept whole, so a partly collected set is
                // not thinned out.
                if (!TestIsWonky(requisition, specimen))
                {
                    // Only specimens that were never collected and have no SampleId are discarded.
                    // skipAddExtra is true because extras are added once below.
                    if (specimen.SampleId == 0 && !specimen.IsCollected)
                    {
                        RemoveSpecimen(requisition, specimen, true);
                    }
                }
            }
            //Do Specimen Recommendations
            DoSpecimenRecommendations(requisition, accessionType);

            // keepExistingAssociations is false, so every link for this accession type is cleared
            // and rebuilt. ignoreVolume is false, so full specimens leave the candidate pool.
            BalanceSpecimens(requisition, accessionType, false, false);

            AddExtraSpecimensFromSetup(requisition, accessionType);

            ResequenceSpecimens(requisition.Specimens);
        }

        /// <summary>
        /// Ensures each order of the given type that has a priority 99 requirement has a matching
        /// extra specimen. A test-level priority 99 requirement is used if there is one; otherwise
        /// each component's priority 99 requirement is checked.
        /// </summary>
        private void AddExtraSpecimensFromSetup(Requisition requisition, AccessionType accessionType)
        {
            // Extras are only created for the five special accession types; for any other type the
            // method does nothing.
            if (accessionType == AccessionType.MicroBiology || accessionType == AccessionType.BloodBank || accessionType == AccessionType.Cellular || accessionType == AccessionType.PreMarital || accessionType == AccessionType.Tissue)
            {
                foreach (var order in requisition.Orders.Where(o=>o.AccessionType == accessionType).ToList())
                {
                    //test level specimenRequirements
                    var specReq = order.Test.SpecimenRequirements.FirstOrDefault(s => s.Priority == 99);
                    if (specReq != null)
                    {
                        var alreadyExists = false;
                        // An extra already exists when a specimen of this type has the same
                        // ContainerDescription and a Priority of 99. A missing Priority counts as
                        // 0, so it never matches.
                        foreach (var currentSpecimen in requisition.Specimens.Where(s => s.AccessionType == accessionType).ToList())
                        {
                            if (currentSpecimen.ContainerDescription == specReq.ContainerDescription && currentSpecimen.Priority.GetValueOrDefault() == 99)
                            {
                                alreadyExists = true;
                                break;
                            }
                        }
                        if (!alreadyExists)
                        {
                            // When the requirement has no SpecimenGroup, the group becomes "EX"
                            // plus the test code, cut to 10 characters. Example: test code
                            // ABCDEFGHIJ gives EXABCDEFGH.
                            requisition.Specimens.Add(new Specimen(specReq.Container) { TransportZone = specReq.TransportZone, Volume = specReq.RequiredVolume, ActualCount = 1, AccessionType = accessionType, SpecimenGroup = specReq.SpecimenGroup ?? new string($"EX{order.TestCode}".Take(10).ToArray()), Priority = specReq.Priority });
                        }
                    }
                    else //components could have them
                    {
                        // This branch is reached only when the test itself has no priority 99
                        // requirement; each component with one may add its own extra.
                        foreach (var component in order.Test.TestComponents)
                        {
                            if (component.SpecimenRequirements != null && component.SpecimenRequirements.Count > 0)
                            {
                                specReq = component.SpecimenRequirements.FirstOrDefault(s => s.Priority == 99);
                                if (specReq != null)
                                {
                                    var alreadyExists = false;
                                    foreach (var currentSpecimen in requisition.Specimens.Where(s => s.AccessionType == accessionType).ToList())
                                    {
                                        if (currentSpecimen.ContainerDescription == specReq.ContainerDescription && currentSpecimen.Priority.GetValueOrDefault() == 99)
                                        {
                                            alreadyExists = true;
                                            break;
                                        }
                                    }
                                    if (!alreadyExists)
                                    {
                                        // Same construction as the test-level extra, but the
                                        // fallback group is built from the component's test code.
                                        requisition.Specimens.Add(new Specimen(specReq.Container) { TransportZone = specReq.TransportZone, Volume = specReq.RequiredVolume, ActualCount = 1, AccessionType = accessionType, SpecimenGroup = specReq.SpecimenGroup ?? new string($"EX{component.TestCode}".Take(10).ToArray()), Priority = specReq.Priority });
                                    }
                                }
                            }
                        }
                    }

                }
            }
        }
        /// <summary>
        /// Assigns orders of the five special accession types to the specimens of accessionType,
        /// one requirement at a time. Orders that find no candidate are logged and left unassigned.
        /// ignoreVolume keeps full specimens in the candidate pool, and keepExistingAssociations
        /// skips the initial clearing of links.
        /// </summary>
        public void BalanceSpecimens(Requisition requisition, AccessionType accessionType, bool keepExistingAssociations, bool ignoreVolume)
        {
            if (accessionType == AccessionType.MicroBiology || accessionType == AccessionType.BloodBank || accessionType == AccessionType.Cellular || accessionType == AccessionType.PreMarital || accessionType == AccessionType.Tissue)
            {
                // Working pool of candidate specimens; a specimen is taken out of it once it
                // should accept no more orders.
                List<Specimen> specimensToBalance = requisition.Specimens.Where(s => s.AccessionType == accessionType).ToList();
                if (!keepExistingAssociations)
                {
                    RemoveAllSpecimenAndOrderAssignments(requisition, accessionType);
                }

                List<AssignableOrder> orphanedOrders = new List<AssignableOrder>();
                // Orders of all five special accession types are gathered, not only accessionType.
                // Specimens are still filtered by the order's own type below, so cross-type orders
                // only match their own specimens.
                List<AssignableOrder> orders = GetAssignableOrders(requisition.Orders.Where(o => o.AccessionType == AccessionType.MicroBiology || o.AccessionType == AccessionType.BloodBank || o.AccessionType == AccessionType.Cellular || o.AccessionType == AccessionType.PreMarital||o.AccessionType == AccessionType.Tissue).ToList());
                // Orders sorted by AllowCombined put false before true, so orders needing their
                // own specimen are placed first. Within that, orders with a SpecimenGroup come
                // before ungrouped ones, and then lower DepartmentSamplePriority comes first.
                orders = orders.OrderBy(ao => ao.AllowCombined).ThenBy(ao => string.IsNullOrEmpty(ao.SpecimenGroup)).ThenBy(ao => ao.DepartmentSamplePriority).ToList();

                while(orders.Count > 0)
                {
                    var currentOrder = orders[0];
                        foreach (SpecimenRequirement sr in currentOrder.PrimarySpecimenRequirements)
                        {
                            TransportZone transportZone = sr.TransportZone;
                            // An Unknown zone on the requirement means the ordered test's own
                            // transport zone is inherited.
                            if (transportZone == TransportZone.Unknown)
                            {
                                transportZone = currentOrder.OrderedTest.TransportZone;
                            }
                            // Candidates match type, zone and container code, and are empty or
                            // allowed to be shared. The specimen group must also match unless the
                            // requirement has none. They are ranked by exact group match, then
                            // ungrouped specimens, then most free room. Example: two ungrouped
                            // specimens with MaxVolume 10 and Volume 3 and 7 rank as 7 free before
                            // 3 free.
                            var appropriateSpecimens = specimensToBalance
                                .Where(s => s.AccessionType == currentOrder.AccessionType
                                    && s.TransportZone == transportZone
                                    && s.Container.SpecimenCode == sr.Container.SpecimenCode
                                    && (s.AssignedOrders.Count == 0 || sr.AllowCombinedSpecimen)
                                    && (s.SpecimenGroup == sr.SpecimenGroup || string.IsNullOrEmpty(sr.SpecimenGroup))
                                )
                                .OrderByDescending(s => s.SpecimenGroup == sr.SpecimenGroup).ThenByDescending(s=>string.IsNullOrEmpty(s.SpecimenGroup)).ThenByDescending(s=> s.Container.MaxVolume - s.Volume)
                                .ToList();
                            // Prefers an empty specimen or one already shared with the same
                            // DepartmentSamplePriority that still has room. The volume test is
                            // strict (<), so a requirement that would exactly fill the container
                            // is rejected here. The fallback below may still take it.
                            var matchingSpecimen = appropriateSpecimens
                                .Where(s => s.AssignedOrders.Count == 0
                                           ||
                                           (
                                               s.AssignedOrders.Count != 0
                                               &&
                                               (
                                                   s.AssignedOrders.Any(ao => ao.DepartmentSamplePriority == currentOrder.DepartmentSamplePriority)
                                                   &&
                                                   (
                                                       s.Volume + sr.RequiredVolume < s.Container.MaxVolume
                                                   )
                                               )
                                           )
                                )
                                .OrderByDescending(s => s.AssignedOrders.Count)
                                .FirstOrDefault();

                            // Fallback: the best-ranked candidate from the ranking above is used even
                            // if it has no room or holds another priority. It can therefore be
                            // overfilled past MaxVolume.
                            if (matchingSpecimen == null && appropriateSpecimens.Count > 0)
                            {
                                // The first element is the top of the ranking above: best group
                                // match, then most remaining room.
                                matchingSpecimen = appropriateSpecimens[0];
                            }

                            if (matchingSpecimen != null)
                            {
                                // The assignment stores the whole PrimarySpecimenRequirements
                                // list, which the volume recomputation below reads.
                                SpecimenOrderedTestAssignment sat = new SpecimenOrderedTestAssignment()
                                {
                                    OrderedTest = currentOrder.OrderedTest,
                                    TestComponent = currentOrder.TestComponent,
                                    SpecimenRequirements = currentOrder.PrimarySpecimenRequirements
                                };
                                matchingSpecimen.AssignedOrders.Add(sat);

                                if (matchingSpecimen.RequiresVolume)
                                {
                                    // Volume is rebuilt from scratch from every assignment on the
                                    // specimen, not incremented, so repeated balancing does not
                                    // double-count. A near-zero test replaces == 0 to allow for
                                    // floating-point rounding.
                                    matchingSpecimen.Volume = 0;
                                    foreach (SpecimenOrderedTestAssignment assignment in matchingSpecimen.AssignedOrders)
                                    {
                                        if (assignment.SpecimenRequirements != null)
                                        {
                                            foreach (SpecimenRequirement req in assignment.SpecimenRequirements)
                                            {
                                                if (
                                                    matchingSpecimen.Container.SpecimenCode == req.Container.SpecimenCode &&
                                                    matchingSpecimen.TransportZone == req.TransportZone)
                                                {
                                                    if (req.AllowCombinedSpecimen || Math.Abs(matchingSpecimen.Volume) < .000001)
                                                    {
                                                        matchingSpecimen.Volume += req.RequiredVolume;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                var ots = new OrderedTestSpecimenAssignment()
                                {
                                    Specimen = matchingSpecimen,
                                    TestComponent = currentOrder.TestComponent
                                };
                                // The reverse link on the order side, so the order also knows this
                                // specimen.
                                currentOrder.OrderedTest.AssignedSpecimens.Add(ots);

                                // Because && binds tighter than ||, a requirement that disallows
                                // combining always retires the specimen. Otherwise the specimen is
                                // retired only when ignoreVolume is false, the requirement has no
                                // group, volume is tracked and Volume has reached MaxVolume.
                                if (!ignoreVolume && string.IsNullOrEmpty(sr.SpecimenGroup) &&  matchingSpecimen.RequiresVolume && matchingSpecimen.Volume >= matchingSpecimen.Container.MaxVolume || !sr.AllowCombinedSpecimen)
                                {
                                    specimensToBalance.Remove(matchingSpecimen);
                                }
                            }
                            else
                            {
                                orphanedOrders.Add(currentOrder);
                            }
                            // Removing the current order from the working list is what moves the
                            // outer while loop forward.
                            orders.Remove(currentOrder);
                        }

                }

                // Unmatched orders are only logged at Info level; no specimen is created for them
                // here.
                if (orphanedOrders.Count > 0)
                {
                    _logger.Info("Could not map specimens to orders:");
                    foreach (AssignableOrder order in orphanedOrders)
                    {
                        _logger.Info("Test ({0}), Component({1})", order.OrderedTest.TestCode, order.TestComponent);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the work items for requirement-based assignment. Test-level requirements take
        /// precedence; components are considered only when the test has none. Orders of other
        /// accession types, or that do not require a specimen, are skipped.
        /// </summary>
        private List<AssignableOrder> GetAssignableOrders(IList<OrderedTest> orders)
        {
            List<AssignableOrder> results = new List<AssignableOrder>();
            foreach (OrderedTest order in orders)
            {
                if (order.AccessionType == AccessionType.MicroBiology || order.AccessionType == AccessionType.BloodBank || order.AccessionType == AccessionType.Cellular || order.AccessionType == AccessionType.PreMarital || order.AccessionType == AccessionType.Tissue)
                {
                    if (order.RequiresSpecimen)
                    {
                        if (order.Test.SpecimenRequirements.Count > 0)
                        {
                            // The test is offered only when none of its existing links is
                            // test-level (null component). An order with no links passes, because
                            // All is true on an empty list.
                            if (order.AssignedSpecimens.All(asp => asp.TestComponent != null))
                            {
                                results.Add(new AssignableOrder(order, null, order.Test.SpecimenRequirements));
                            }
                        }
                        else
                        {
                            foreach (var componentTest in order.Test.TestComponents)
                            {
                                // Each component is offered only if it has requirements and the
                                // order has no link for that component yet.
                                if (componentTest.SpecimenRequirements.Count > 0 && order.AssignedSpecimens.All(asp => asp.TestComponent != componentTest))
                                {
                                    results.Add(new AssignableOrder(order, componentTest, componentTest.SpecimenRequirements));
                                }
                            }
                        }
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Clears links on both sides for one special accession type, so that BalanceSpecimens can
        /// redistribute from a blank state.
        /// </summary>
        private void RemoveAllSpecimenAndOrderAssignments(Requisition requisition, AccessionType accessionType)
        {
            if (accessionType == AccessionType.MicroBiology || accessionType == AccessionType.BloodBank || accessionType == AccessionType.Cellular || accessionType == AccessionType.PreMarital || accessionType == AccessionType.Tissue)
            {
                foreach (Specimen specimen in requisition.Specimens.Where(s => s.AccessionType == accessionType))
                {
                    // ToList snapshots the collection because items are removed from it while
                    // looping.
                    foreach (SpecimenOrderedTestAssignment sat in specimen.AssignedOrders.ToList())
                    {
                        specimen.AssignedOrders.Remove(sat);
                    }
                }
                foreach (OrderedTest order in requisition.Orders.Where(o => o.AccessionType == accessionType))
                {
                    foreach (OrderedTestSpecimenAssignment otsa in order.AssignedSpecimens.ToList())
                    {
                        order.AssignedSpecimens.Remove(otsa);
                    }
                }
            }
        }

        /// <summary>
        /// Breaks every link between one specimen and one order on both sides, whatever the
        /// TestComponent.
        /// </summary>
        private void UnassignSpecimenAndOrder(Specimen specimen, OrderedTest order)
        {
            foreach (SpecimenOrderedTestAssignment spnAssign in specimen.AssignedOrders.Where(ao => ao.OrderedTest == order).ToList())
            {
                specimen.AssignedOrders.Remove(spnAssign);
            }
            foreach (OrderedTestSpecimenAssignment orderAssignment in order.AssignedSpecimens.Where(asp => asp.Specimen == specimen).ToList())
            {
                order.AssignedSpecimens.Remove(orderAssignment);
            }
        }

        /// <summary>
        /// Routes to requirement-based recommendations for the five special types, and to the
        /// AOE-prompt rebuild for every other type.
        /// </summary>
        private void DoSpecimenRecommendations(Requisition requisition, AccessionType accessionType)
        {
            if (accessionType == AccessionType.MicroBiology || accessionType == AccessionType.BloodBank || accessionType == AccessionType.Cellular || accessionType == AccessionType.PreMarital|| accessionType == AccessionType.Tissue)
            {
                // GetAssignableOrders skips components and tests that are already linked, so only
                // unplaced requirements get new specimens.
                foreach (AssignableOrder ao in GetAssignableOrders(requisition.Orders.Where(o => o.AccessionType == accessionType).ToList()))
                {
                    UpdateSpecimensForSpecimenRequirement(ao.PrimarySpecimenRequirements, requisition, ao.OrderedTest, ao.TestComponent);
                }
            }
            else
            {
                UpdateSpecimensFromAOE(accessionType, requisition);
            }
            
        }

        /// <summary>
        /// A new order triggers a full rebuild for its accession type, not just placement of that
        /// one order.
        /// </summary>
        public override void UpdateReqSpecimensForNewOrder(Requisition requisition, OrderedTest newOrder)
        {
            UpdateReqSpecimensForAllOrders(requisition, newOrder.AccessionType);
        }
        private void UpdateReqSpecimensForClinicalOrderInternal(Requisition requisition, OrderedTest newOrder)
        {
            // Only priority 1 requirements are taken; FindAll returns an empty list, not null,
            // when none match.
            List<SpecimenRequirement> sras = newOrder.Test.SpecimenRequirements.FindAll(s => s.Priority == 1);
            if (sras != null)
            {
                UpdateSpecimensForSpecimenRequirement(sras, requisition, newOrder, null);
            }
            else
            {
                foreach (TestComponent ctest in newOrder.Test.TestComponents)
                {
                    sras = ctest.SpecimenRequirements.FindAll(s => s.Priority == 1);
                    if (sras != null)
                    {
                        UpdateSpecimensForSpecimenRequirement(sras, requisition, newOrder, ctest);
                    }
                }
            }
        }

        /// <summary>
        /// For types other than the five special ones, discards and recreates the type's specimens
        /// from AOE prompts. Collected sample ids are carried over where a new specimen has the
        /// same container code and source as an old one for the same order.
        /// </summary>
        public override void UpdateSpecimensFromAOE(AccessionType accessionType, Requisition requisition)
        {
            List<Specimen> specimensToAdd = new List<Specimen>();
            if (accessionType != AccessionType.MicroBiology && accessionType != AccessionType.BloodBank && accessionType != AccessionType.Cellular && accessionType != AccessionType.PreMarital && accessionType != AccessionType.Tissue)
            {
                //store away collected stuff to make overrides more seamless
                Dictionary<OrderedTest, Dictionary<string, int>> sampleIds = new Dictionary<OrderedTest, Dictionary<string, int>>();
                foreach (OrderedTest order in requisition.Orders)
                {
                    Dictionary<string, int> orderSampleIds = new Dictionary<string, int>();
                    // Distinct keeps a specimen linked through several components from being
                    // visited more than once.
                    foreach (Specimen spec in order.AssignedSpecimens.Where(asp => asp.Specimen.SampleId != 0).Select(asp => asp.Specimen).Distinct())
                    {
                        var specKey = string.Format("{0}.{1}", spec.Container.SpecimenCode, spec.Source);
                        orderSampleIds[specKey] = spec.SampleId;
                    }
                    sampleIds[order] = orderSampleIds;
                }
                // The stored sample ids must be captured before this removal, since it unlinks the
                // old specimens from their orders.
                RemoveSpecimensOfType(accessionType, requisition.Specimens);

                foreach (OrderedTest order in GetOrdersOfType(accessionType, requisition.Orders))
                {
                    List<OrderedTestAOEPrompt> specPrompts = GetTriggeredAOEPrompts(order, AOETriggerType.Specimen);
                    List<OrderedTestAOEPrompt> containerPrompts = GetTriggeredAOEPrompts(order, AOETriggerType.AddContainer);

                    // The specimen prompts and add-container prompts together decide which
                    // containers are created, in the order's transport zone.
                    List<Specimen> specimens = CreateSpecimensForAOEPrompts(requisition, accessionType, order.TransportZone, specPrompts, containerPrompts);
                    foreach (Specimen specimen in specimens)
                    {
                        order.AssignedSpecimens.Add(new OrderedTestSpecimenAssignment()
                        {
                            Specimen = specimen,
                            TestComponent = null
                        });
                        // Each new specimen is linked on both sides with a null TestComponent,
                        // meaning it belongs to the whole order.
                        specimen.AssignedOrders.Add(new SpecimenOrderedTestAssignment()
                        {
                            OrderedTest = order,
                            TestComponent = null
                        });

                        var specKey = string.Format("{0}.{1}", specimen.Container.SpecimenCode, specimen.Source);
                        // A key match restores the previous SampleId and marks the new specimen
                        // collected, so rebuilding does not lose collection state.
                        if (sampleIds[order].ContainsKey(specKey))
                        {
                            specimen.SampleId = sampleIds[order][specKey];
                            specimen.IsCollected = true;
                        }
                    }
                    specimensToAdd.AddRange(specimens);
                }
                // Normalization runs on the new specimens only, before they join the requisition,
                // so they merge among themselves.
                NormalizeSpecimens(specimensToAdd);

                foreach (Specimen spec in specimensToAdd)
                {
                    requisition.Specimens.Add(spec);
                }
            }
        }

        /// <summary>
        /// Unlinks each specimen of the type from all its orders before removing it, so no order
        /// keeps a link to a removed specimen.
        /// </summary>
        protected override void RemoveSpecimensOfType(AccessionType accessionType, IList<Specimen> specimens)
        {
            foreach (Specimen specimen in specimens.Where(s => s.AccessionType == accessionType).ToList())
            {
                foreach (SpecimenOrderedTestAssignment spnAssign in specimen.AssignedOrders.ToList())
                {
                    UnassignSpecimenAndOrder(specimen, spnAssign.OrderedTest);
                }
                specimens.Remove(specimen);
            }
        }

        /// <summary>
        /// Places each requirement on a specimen, creating one if none fits. Every new assignment
        /// carries the full requirements list. An order with several requirements can end up linked
        /// to several specimens.
        /// </summary>
        private void UpdateSpecimensForSpecimenRequirement(List<SpecimenRequirement> requirements, Requisition requisition, OrderedTest order, TestComponent component)
        {
            foreach (SpecimenRequirement requirement in requirements)
            {
                SpecimenOrderedTestAssignment assignment = new SpecimenOrderedTestAssignment()
                {
                    OrderedTest = order,
                    TestComponent = component,
                    SpecimenRequirements = requirements
                };

                TransportZone transportZone = requirement.TransportZone;
                // An Unknown zone on the requirement falls back to the ordered test's own
                // transport zone.
                if (transportZone == TransportZone.Unknown)
                {
                    transportZone = order.TransportZone;
                }

                Specimen appropriateSpecimen = null;
                // Group compatibility is looser than in BalanceSpecimens: it passes when the
                // groups are equal or when either side has no group.
                var matchingSpecimens =
                    requisition.Specimens.Where(s => 
                        s.Container.SpecimenCode == requirement.Container.SpecimenCode 
                        && s.AccessionType == order.AccessionType 
                        && s.TransportZone == transportZone 
                        && (s.SpecimenGroup == requirement.SpecimenGroup || string.IsNullOrEmpty(requirement.SpecimenGroup) || string.IsNullOrEmpty(s.SpecimenGroup)));

                if (requirement.AllowCombinedSpecimen)
                {
                    // Whether a specimen can be shared is judged only from its first assignment's
                    // first requirement; an assignment without requirements does not prevent it.
                    matchingSpecimens = matchingSpecimens.Where(s => s.AssignedOrders.Count == 0 || (s.AssignedOrders[0].SpecimenRequirements == null || s.AssignedOrders[0].SpecimenRequirements.Count == 0 || s.AssignedOrders[0].SpecimenRequirements[0].AllowCombinedSpecimen));
                }
                else
                {
                    // A requirement that cannot be combined only accepts specimens with no
                    // assignments.
                    matchingSpecimens = matchingSpecimens.Where(s => s.AssignedOrders.Count == 0);
                }

                var appropriateSpecimens = matchingSpecimens.ToList();
                // The first candidate in requisition order that fits wins; the loop stops as soon
                // as one is chosen.
                for (int i = 0; appropriateSpecimen == null && i < appropriateSpecimens.Count; i++)
                {
                    Specimen currentSpecimen = appropriateSpecimens[i];
                    // A specimen is accepted without a volume check when both sides have a group,
                    // or when the specimen does not track volume.
                    if ((!string.IsNullOrEmpty(currentSpecimen.SpecimenGroup) && !string.IsNullOrEmpty(requirement.SpecimenGroup)) || !currentSpecimen.RequiresVolume)
                    {
                        appropriateSpecimen = currentSpecimen;
                    }
                    else
                    {
                        double currentVolume = 0;
                        // Current usage sums every requirement with the same container code across
                        // all assignments, whatever their zone.
                        foreach (SpecimenOrderedTestAssignment spnAssign in currentSpecimen.AssignedOrders)
                        {
                            if (spnAssign.SpecimenRequirements != null)
                            {
                                foreach (SpecimenRequirement rq in spnAssign.SpecimenRequirements)
                                {
                                    if (currentSpecimen.Container.SpecimenCode == rq.Container.SpecimenCode)
                                    {
                                        currentVolume += rq.RequiredVolume;
                                    }
                                }
                            }
                        }
                        // Unlike the check in BalanceSpecimens, capacity here is inclusive: a
                        // requirement that exactly fills the container fits.
                        if (currentVolume + requirement.RequiredVolume <= currentSpecimen.Container.MaxVolume)
                        {
                            appropriateSpecimen = currentSpecimen;
                        }
                    }
                }
                if (appropriateSpecimen == null)
                {
                    // Nothing fits, so a new specimen is made with the resolved zone, not the raw
                    // Unknown.
                    appropriateSpecimen = new Specimen(requirement.Container){TransportZone = transportZone, Volume = requirement.RequiredVolume, ActualCount = 1, AccessionType = order.AccessionType, Priority = requirement.Priority}; 
                    requisition.Specimens.Add(appropriateSpecimen);
                }
                appropriateSpecimen.AssignedOrders.Add(assignment);
                // Volume is rebuilt the same way as in BalanceSpecimens, but the non-combinable
                // case checks for exactly 0.
                appropriateSpecimen.Volume = 0;
                foreach (SpecimenOrderedTestAssignment spnAssign in appropriateSpecimen.AssignedOrders)
                {
                    if (spnAssign.SpecimenRequirements != null)
                    {
                        foreach (SpecimenRequirement rq in spnAssign.SpecimenRequirements)
                        {
                            if (
                                appropriateSpecimen.Container.SpecimenCode == rq.Container.SpecimenCode &&
                                appropriateSpecimen.TransportZone == rq.TransportZone)
                            {
                                if (rq.AllowCombinedSpecimen || appropriateSpecimen.Volume == 0)
                                {
                                    appropriateSpecimen.Volume += rq.RequiredVolume;
                                }
                            }
                        }
                    }
                }
                // A grouped requirement stamps its group on the specimen, so later requirements in
                // that group match it.
                if (!string.IsNullOrEmpty(requirement.SpecimenGroup))
                {
                    appropriateSpecimen.SpecimenGroup = requirement.SpecimenGroup;
                }
                OrderedTestSpecimenAssignment ots = new OrderedTestSpecimenAssignment()
                {
                    Specimen = appropriateSpecimen,
                    TestComponent = component
                };
                order.AssignedSpecimens.Add(ots);
            }
        }

        /// <summary>
        /// Adds a manually chosen, empty specimen: no volume or orders. Resequencing gives it the
        /// next number for its container code and type.
        /// </summary>
        public override Specimen AddSpecimen(SpecimenContainer container, TransportZone transportZone, Requisition requisition, AccessionType accessionType)
        {
            Specimen specimen = new Specimen(container){TransportZone = transportZone, AccessionType = accessionType, ActualCount = 1};
            requisition.Specimens.Add(specimen);
            ResequenceSpecimens(requisition.Specimens);
            return specimen;
        }

        /// <summary>
        /// The order matters: sources are set first because coalescing groups specimens by Source.
        /// Renumbering runs last, after duplicates have been removed.
        /// </summary>
        public override void NormalizeSpecimens(IList<Specimen> specimens)
        {
            UpdateClinicalSpecimenSource(specimens);
            CoalesceAOEBasedSpecimens(specimens);
            ResequenceSpecimens(specimens);
        }

        /// <summary>
        /// Merges specimens of non-special types that share container name, transport zone,
        /// accession type and source. The first specimen in each group keeps all assignments, and
        /// the others are removed from the list.
        /// </summary>
        private void CoalesceAOEBasedSpecimens(IList<Specimen> specimens)
        {
            //look for dupes and combine where possible
            foreach (var specGrp in specimens.Where(s => 
                    s.AccessionType != AccessionType.MicroBiology 
                    && s.AccessionType != AccessionType.Cellular
                    && s.AccessionType != AccessionType.BloodBank
                    && s.AccessionType != AccessionType.PreMarital
                    && s.AccessionType != AccessionType.Tissue)
                .GroupBy(s => new{s.Container.Name,s.TransportZone, s.AccessionType, s.Source}).ToList())
            {
                List<Specimen> currentSpecimens = specGrp.ToList();
                if (currentSpecimens.Count > 1)
                {
                    for (int i = 1; i < currentSpecimens.Count; i++)
                    {
                        foreach (SpecimenOrderedTestAssignment currentAssignment in currentSpecimens[i].AssignedOrders.ToList())
                        {
                            // The assignment object is moved to the surviving specimen as it is,
                            // and a new order-side link pointing at the survivor replaces the old
                            // one.
                            UnassignSpecimenAndOrder(currentSpecimens[i], currentAssignment.OrderedTest);
                            currentAssignment.OrderedTest.AssignedSpecimens.Add(new OrderedTestSpecimenAssignment()
                            {
                                Specimen = currentSpecimens[0],
                                TestComponent = currentAssignment.TestComponent
                            });
                            currentSpecimens[0].AssignedOrders.Add(currentAssignment);
                        }
                        specimens.Remove(currentSpecimens[i]);
                    }
                }
            }

        }

        /// <summary>
        /// Sets Source and SourceDescription from the first non-empty DSOUR AOE answer among the
        /// specimen's assigned orders. PreMarital specimens are not included, and specimens without
        /// such an answer keep their current source.
        /// </summary>
        private static void UpdateClinicalSpecimenSource(IList<Specimen> specimens)
        {
            foreach (Specimen specimen in specimens.Where(s => s.AccessionType == AccessionType.MicroBiology || s.AccessionType == AccessionType.BloodBank || s.AccessionType == AccessionType.Cellular || s.AccessionType == AccessionType.Tissue))
            {
                OrderedTestAOEPrompt prompt = specimen.AssignedOrders.SelectMany(ao=>ao.OrderedTest.AOEPrompts, (ao,aoe)=>new {ao,aoe}).Where(a=>a.aoe.ResultCode == "DSOUR" && !string.IsNullOrEmpty(a.aoe.AOEResultValue)).Select(a=>a.aoe).FirstOrDefault();
                if (prompt != null)
                {
                    specimen.Source = prompt.AOEResultValue;
                    specimen.SourceDescription = prompt.GetAOEResultValueForDisplay();
                }
            }
        }

        /// <summary>
        /// Numbers specimens from 1 upward within each (container code, accession type) group, in
        /// list order. Example: three specimens with code A and one with code B get A 1, 2, 3 and B
        /// 1.
        /// </summary>
        private void ResequenceSpecimens(IList<Specimen> specimens)
        {
            foreach (var specimenGroup in specimens.GroupBy(s => new { s.Container.SpecimenCode, s.AccessionType }).ToList())
            {
                var thisSpecimens = specimenGroup.ToList();
                if (thisSpecimens.Count > 0)
                {
                    for (int i = 0; i < thisSpecimens.Count; i++)
                    {
                        thisSpecimens[i].Sequence = i + 1;
                    }
                }
            }
        }

        /// <summary>
        /// Without a predicate, cleanup covers all five special accession types at once.
        /// </summary>
        public override void CleanUpUnusedSpecimens(Requisition requisition)
        {
            CleanUpUnusedSpecimens(requisition, 
                s => s.AccessionType == AccessionType.MicroBiology 
                    || s.AccessionType == AccessionType.BloodBank 
                    || s.AccessionType == AccessionType.Cellular 
                    || s.AccessionType == AccessionType.PreMarital
                    || s.AccessionType == AccessionType.Tissue);
        }

        /// <summary>
        /// Removes specimens selected by the predicate in two cases. The first is an uncollected
        /// specimen with no SampleId that no order links to. The second is a specimen whose
        /// accession type no longer has any order on the requisition, even if it was collected.
        /// </summary>
        public void CleanUpUnusedSpecimens(Requisition requisition, Func<Specimen, bool> specimenSearchPredicate)
        {
            // Removals are gathered first and done afterwards, because the Where query is still
            // enumerating requisition.Specimens.
            List<Specimen> unusedSpecimens = new List<Specimen>();
            foreach (Specimen specimen in requisition.Specimens.Where(specimenSearchPredicate))
            {
                if (!specimen.IsCollected && specimen.SampleId == 0 && !requisition.Orders.Any(o => o.AssignedSpecimens.Any(asp => asp.Specimen == specimen)))
                {
                    unusedSpecimens.Add(specimen);
                }
                else if (!requisition.Orders.Any(o => o.AccessionType == specimen.AccessionType))
                {
                    unusedSpecimens.Add(specimen);
                }
            }
            foreach (Specimen specimen in unusedSpecimens)
            {
                requisition.Specimens.Remove(specimen);
            }
            // Further pruning is done by the base class; renumbering follows so Sequence values
            // close any gaps left by removals.
            RemoveOrphanedSpecimens(requisition);
            ResequenceSpecimens(requisition.Specimens);
        }

        /// <summary>
        /// Lists orders that could still be put on a specimen with this container. They are
        /// restricted to requirements whose container code matches and to tests or components that
        /// are not yet linked. Orders whose indexer returns an empty string for AssignedSpecimens
        /// are skipped.
        /// </summary>
        public IList<AssignableOrder> GetAssignableOrdersForSpecimenContainer(SpecimenContainer container, IList<OrderedTest> requisitionOrders)
        {
            List<AssignableOrder> results = new List<AssignableOrder>();
            foreach (OrderedTest order in requisitionOrders)
            {
                if (!string.IsNullOrEmpty(order["AssignedSpecimens"]))
                {
                    // The test level is used only when the test has requirements and the order has
                    // no links. In every other case the components are examined, each offered only
                    // if it has no link yet.
                    if (order.Test.SpecimenRequirements.Count > 0 && order.AssignedSpecimens.Count == 0)
                    {
                        List<SpecimenRequirement> existingReqs = order.Test.SpecimenRequirements.FindAll(delegate(SpecimenRequirement sr) { return sr.Container.SpecimenCode == container.SpecimenCode; });
                        if (existingReqs.Count > 0)
                        {
                            results.Add(new AssignableOrder(order, null, existingReqs));
                        }
                    }
                    else
                    {
                        foreach (var component in order.Test.TestComponents)
                        {
                            if (component.SpecimenRequirements.Count > 0 && !order.AssignedSpecimens.Any(asp => asp.TestComponent == component))
                            {
                                List<SpecimenRequirement> existingReqs = component.SpecimenRequirements.FindAll(delegate(SpecimenRequirement sr) { return sr.Container.SpecimenCode == container.SpecimenCode; });
                                if (existingReqs.Count > 0)
                                {
                                    results.Add(new AssignableOrder(order, component, existingReqs));
                                }
                            }
                        }
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Already-linked orders come first with IsAssigned set and no requirements, followed by
        /// the orders that could still be added for this container.
        /// </summary>
        public IList<AssignableOrder> GetAllOrdersForSpecimen(Specimen specimen, IList<OrderedTest> requisitionOrders)
        {
            List<AssignableOrder> results = new List<AssignableOrder>();
            foreach (SpecimenOrderedTestAssignment assign in specimen.AssignedOrders)
            {
                results.Add(new AssignableOrder(assign.OrderedTest, assign.TestComponent, null){IsAssigned = true});
            }
            results.AddRange(GetAssignableOrdersForSpecimenContainer(specimen.Container, requisitionOrders));
            return results;
        }

        /// <summary>
        /// Replaces all links of the specimen with the given list. Existing links are removed on
        /// both sides, then one link pair is made per AssignableOrder. Volume is not recalculated
        /// here.
        /// </summary>
        public void MapAssignableOrdersToSpecimens(Specimen specimen, IList<AssignableOrder> assignableOrders)
        {
            foreach (SpecimenOrderedTestAssignment assignment in specimen.AssignedOrders.ToList())
            {
                RemoveSpecimenOrderedTestAssignment(specimen, assignment);
            }
            foreach (AssignableOrder ao in assignableOrders)
            {
                List<SpecimenRequirement> specimenRequirements;
                // Entries without their own SpecimenRequirements, such as the assigned ones from
                // GetAllOrdersForSpecimen, fall back to PrimarySpecimenRequirements.
                if (ao.SpecimenRequirements != null)
                {
                    specimenRequirements = ao.SpecimenRequirements;
                }
                else
                {
                    specimenRequirements = ao.PrimarySpecimenRequirements;
                }

                SpecimenOrderedTestAssignment assignment = new SpecimenOrderedTestAssignment()
                                                {
                                                    OrderedTest = ao.OrderedTest, 
                                                    TestComponent = ao.TestComponent, 
                                                    SpecimenRequirements = specimenRequirements
                                                };
                specimen.AssignedOrders.Add(assignment);
                OrderedTestSpecimenAssignment ots = new OrderedTestSpecimenAssignment()
                                                {
                                                    Specimen = specimen, 
                                                    TestComponent = ao.TestComponent
                                                };
                ao.OrderedTest.AssignedSpecimens.Add(ots);
            }
        }

        /// <summary>
        /// Removes one assignment from the specimen and only those order-side links that point at
        /// this specimen with the same TestComponent. Links of the same order for other components
        /// stay in place.
        /// </summary>
        public void RemoveSpecimenOrderedTestAssignment(Specimen specimen, SpecimenOrderedTestAssignment orderedTestAssignment)
        {
            specimen.AssignedOrders.Remove(orderedTestAssignment);
            foreach (OrderedTestSpecimenAssignment otsaToDelete in new List<OrderedTestSpecimenAssignment>(
                from otsa in orderedTestAssignment.OrderedTest.AssignedSpecimens
                where otsa.Specimen == specimen && otsa.TestComponent == orderedTestAssignment.TestComponent
                select otsa))
            {
                orderedTestAssignment.OrderedTest.AssignedSpecimens.Remove(otsaToDelete);
            }
        }

        #endregion
    }
}
