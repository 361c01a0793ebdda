/*
 * Version 2 specimen handler, which splits accession types into two schemes. For SpecialChemistry,
 * CoreLabs, DrugofAbuse, ProteinSerology and DrugsOfAbuse, each new order adds or enlarges
 * specimens from its test's priority-1 specimen requirements, matching on container code,
 * transport zone and accession type. For every other type, the requisition's specimens of that
 * type are thrown away and rebuilt from the answered AOE prompts that carry a SpecimenIncrement
 * trigger. All changes are made directly on requisition.Specimens. CleanUpUnusedSpecimens later
 * drops specimens whose ActualCount is zero and those whose accession type has no order left.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using MiteTec.Model;
using MiteTec.Model.Enumerations;

namespace MiteTec.Business.Client
{
    public class SpecimensV2 : Specimens
    {
        

        #region Methods

        /// <summary>
        /// In the requirement-based types, an order with test code PHLEB changes no specimens. For
        /// the other types, the AOE rebuild replaces every specimen of that type, not only those
        /// belonging to the new order.
        /// </summary>
        public override void UpdateReqSpecimensForNewOrder(Requisition requisition, OrderedTest newOrder)
        {
            

            List<SpecimenRequirement> reqs = GetSpecimenRequirementsForOrder(newOrder);

            if (newOrder.AccessionType == AccessionType.SpecialChemistry ||
                newOrder.AccessionType == AccessionType.CoreLabs ||
                newOrder.AccessionType == AccessionType.DrugofAbuse ||
                newOrder.AccessionType == AccessionType.ProteinSerology ||
                newOrder.AccessionType == AccessionType.DrugsOfAbuse)
            {
                if (newOrder.TestCode != "PHLEB")
                {
                    foreach (SpecimenRequirement req in reqs)
                    {
                        UpdateSpecimensForSpecimenRequirement(requisition, req, newOrder.AccessionType);
                    }
                }
            }
            else
            {
                UpdateSpecimensFromAOE(newOrder.AccessionType, requisition);
            }
        }

        /// <summary>
        /// A test with no requirements gets one placeholder requirement. Otherwise only priority 1
        /// requirements count, so a test whose requirements all have another priority yields an
        /// empty list and adds no specimen.
        /// </summary>
        private List<SpecimenRequirement> GetSpecimenRequirementsForOrder(OrderedTest order)
        {            
            List<SpecimenRequirement> reqs = new List<SpecimenRequirement>();

            if ((order.Test.SpecimenRequirements == null) || (order.Test.SpecimenRequirements.Count == 0))
            {
                reqs.Add(CreateUnknownSpecimenRequirement(order.Test.TestCode));
            }
            else
            {                   
                reqs.AddRange(order.Test.SpecimenRequirements.Where(s => s.Priority == 1));

            }

            return reqs;
        }

        private void UpdateSpecimensForSpecimenRequirement(Requisition requisition, SpecimenRequirement requirement, AccessionType accessionType)
        {
            Specimen existingSpecimen = GetMatchingSpecimen(requirement, requisition.Specimens, accessionType);

            if (existingSpecimen != null)
            {
                // Volumes add up: a specimen holding 3 that meets a requirement preferring 2 now
                // holds 5.
                existingSpecimen.Volume = existingSpecimen.Volume + requirement.PreferredVolume;

                if (requirement.AllowCombinedSpecimen)
                {
                    // With a container maximum of 2, the volume of 5 above needs ceiling(2.5) = 3
                    // containers. The count is only raised here, never lowered.
                    int recommended = (int)Math.Ceiling(existingSpecimen.Volume / existingSpecimen.Container.MaxVolume);
                    if (recommended > existingSpecimen.RecommendedCount)
                    {
                        existingSpecimen.RecommendedCount = recommended;
                    }
                }
                else
                {
                    // Without combining, each further matching requirement adds one container
                    // regardless of volume.
                    existingSpecimen.RecommendedCount++;
                }
                return;
            }

            // A new specimen starts with ActualCount 0, so CleanUpUnusedSpecimens removes it
            // unless its actual count is raised first.
            Specimen newSpecimen = new Specimen(requirement.Container)
            {
                TransportZone = requirement.TransportZone,
                Volume = requirement.PreferredVolume,
                RecommendedCount = 1,
                ActualCount = 0,
                AccessionType = accessionType
            };

            
            requisition.Specimens.Add(newSpecimen);
        }

        private Specimen GetMatchingSpecimen(SpecimenRequirement requirement, IList<Specimen> specimens, AccessionType accessionType)
        {
            Specimen matchingSpecimen = null;

            // A requirement with TransportZone.Unknown matches an existing specimen in any zone. The
            // first such match wins.
            Specimen match = specimens.Where(s => (s.Container.SpecimenCode == requirement.Container.SpecimenCode) && ((s.TransportZone == requirement.TransportZone) || (requirement.TransportZone == TransportZone.Unknown)) && (s.AccessionType == accessionType)).FirstOrDefault();

            if (match != null)
            {
                matchingSpecimen = match;
            }
            return matchingSpecimen;
        }

        /// <summary>
        /// Every placeholder uses code UNKNOWN and the Ambient zone. Placeholders for different
        /// tests of one accession type therefore match the same specimen in GetMatchingSpecimen;
        /// that specimen keeps the first test's name and gains one RecommendedCount per further
        /// test.
        /// </summary>
        private SpecimenRequirement CreateUnknownSpecimenRequirement(string testCode)
        {
            SpecimenContainer container = new SpecimenContainer
            {
                Name = string.Format("{0} SPECIMEN", testCode),
                SpecimenCode = "UNKNOWN",
                Type = "UNKNOWN",
                MaxVolume = 0
            };

            SpecimenRequirement requirement = new SpecimenRequirement
            {
                AllowCombinedSpecimen = false,
                Comment = "",
                Container = container,
                PreferredVolume = 0,
                RequiredVolume = 0,
                Priority = 1,
                RequiresSource = false,
                TransportZone = TransportZone.Ambient
            };

            return requirement;
        }

        /// <summary>
        /// Returns the specimen that was counted or created, which is already in
        /// requisition.Specimens either way.
        /// </summary>
        public override Specimen AddSpecimen(SpecimenContainer container, TransportZone transportZone, Requisition requisition, AccessionType accessionType)
        {
            BindingList<Specimen> specimens = requisition.Specimens;

            // A specimen of the same container, zone and accession type is counted once more;
            // otherwise a new one is created in the given zone.
            Specimen returnSpecimen = specimens.Where(s => (s.Container.SpecimenCode == container.SpecimenCode) && (s.TransportZone == transportZone) && (s.AccessionType == accessionType)).FirstOrDefault();

            if (returnSpecimen != null)
            {
                returnSpecimen.RecommendedCount++;
            }
            else
            {
                returnSpecimen = new Specimen(container)
                {
                    TransportZone = transportZone,
                    Volume = 0,
                    RecommendedCount = 1,
                    ActualCount = 0,
                    AccessionType = accessionType
                };

                specimens.Add(returnSpecimen);
            }

            return returnSpecimen;
        }


        /// <summary>
        /// Does nothing for the five requirement-based types, whose specimens come from
        /// UpdateSpecimensForSpecimenRequirement instead.
        /// </summary>
        public override void UpdateSpecimensFromAOE(AccessionType accessionType, Requisition requisition)
        {
            List<Specimen> newSpecimens = new List<Specimen>();

            if ((accessionType != AccessionType.SpecialChemistry) &&
                (accessionType != AccessionType.CoreLabs) &&
                (accessionType != AccessionType.DrugofAbuse) &&
                (accessionType != AccessionType.ProteinSerology) &&
                (accessionType != AccessionType.DrugsOfAbuse))
            {
                RemoveSpecimensOfType(accessionType, requisition.Specimens); // remove specimens of this type, so we can start with a clean slate.

                // Each order's prompts become specimens in that order's own transport zone, so the
                // same answer on orders in different zones yields separate specimens.
                List<OrderedTest> orders = GetOrdersOfType(accessionType, requisition.Orders);

                foreach (OrderedTest order in orders)
                {
                    List<OrderedTestAOEPrompt> specimenPrompts = GetTriggeredAOEPrompts(order, AOETriggerType.SpecimenIncrement);

                    newSpecimens.AddRange(CreateSpecimensForAOEPrompts(requisition, accessionType, order.TransportZone, specimenPrompts));
                }

                // Merging runs on the new list before it is added, so duplicates across orders
                // collapse into one specimen. These types are not among the five, so
                // NormalizeSpecimens drops the extras without summing counts, leaving ActualCount
                // 1.
                NormalizeSpecimens(newSpecimens);

                foreach (Specimen specimen in newSpecimens)
                {
                    requisition.Specimens.Add(specimen);
                }

            }
        }

  
       
        protected override void RemoveSpecimensOfType(AccessionType accessionType, IList<Specimen> specimens)
        {
            // ToList copies the matches first, so the loop is not enumerating the list it removes
            // from.
            foreach (Specimen specimen in specimens.Where(s => s.AccessionType == accessionType).ToList())
            {
                specimens.Remove(specimen);
            }
        }

        /// <summary>
        /// Merges specimens that share container, transport zone and accession type
        /// </summary>
        /// <param name="specimens"></param>
        public override void NormalizeSpecimens(IList<Specimen> specimens)
        {            
            // Groups by container name rather than specimen code, together with zone and accession
            // type. The groups are materialized with ToList, so the grouping is finished before
            // specimens is changed.
            foreach (IGrouping<dynamic, Specimen> group in specimens.GroupBy(s => new { s.Container.Name, s.TransportZone, s.AccessionType }).ToList())
            {                
                List<Specimen> groupSpecimens = group.ToList();
                if (groupSpecimens.Count > 0)
                {
                    // The first specimen of each group is kept and the rest are removed. For the
                    // five requirement-based types, the removed specimens' ActualCount is added to
                    // the kept one: counts 1, 2 and 0 leave one specimen with 3.
                    for (int i = 1; i < groupSpecimens.Count; i++)
                    {
                        if ((groupSpecimens[0].AccessionType == AccessionType.SpecialChemistry) ||
                            (groupSpecimens[0].AccessionType == AccessionType.CoreLabs) ||
                            (groupSpecimens[0].AccessionType == AccessionType.DrugofAbuse) ||
                            (groupSpecimens[0].AccessionType == AccessionType.ProteinSerology) ||
                            (groupSpecimens[0].AccessionType == AccessionType.DrugsOfAbuse))
                        {
                            groupSpecimens[0].ActualCount = groupSpecimens[0].ActualCount + groupSpecimens[i].ActualCount;
                        }
                        specimens.Remove(groupSpecimens[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Removes specimens from the requisition that are not used  
        /// </summary>
        /// <param name="requisition"></param>
        public override void CleanUpUnusedSpecimens(Requisition requisition)
        {
            // The ToList copy lets the loop remove from requisition.Specimens. Unused specimens go
            // first, then RemoveOrphanedSpecimens drops those whose accession type no longer has
            // an order.
            foreach (Specimen specimen in requisition.Specimens.Where(s => s.ActualCount == 0).ToList())
            {
                requisition.Specimens.Remove(specimen);
            }

            RemoveOrphanedSpecimens(requisition);
        }


        /// <summary>
        /// Removes only this specimen; the counts of other specimens and the orders are left as
        /// they are.
        /// </summary>
        public override void RemoveSpecimen(Requisition requisition, Specimen specimen)
        {
            requisition.Specimens.Remove(specimen);
        }
        #endregion

       

    }
}
