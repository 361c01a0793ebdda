/*
 * Chooses and shares a specimen handler per requisition version, and supplies the logic common to
 * every version. That shared logic reads container and requirement lists from the current user's
 * web service proxy, picks the answered AOE prompts that trigger a specimen, and turns groups of
 * such prompts into specimens. Subclasses implement the per-version steps, and the shared
 * RemoveOrphanedSpecimens calls back into their RemoveSpecimensOfType. The two handler instances
 * live in static fields, so every caller of GetHandlerForRequisition for the same version works
 * with the same object.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MiteTec.Model;
using MiteTec.Model.Enumerations;

namespace MiteTec.Business.Client
{
    public abstract class Specimens
    {
       

        #region Methods

        /// <summary>
        /// Version 3 and above gets the V3 handler, while any lower version (for example 1 or 2)
        /// gets the V2 handler. Each handler is built on its first request, and the same instance
        /// is returned on every later call.
        /// </summary>
        public static Specimens GetHandlerForRequisition(Requisition requisition)        
        {
            Specimens returnValue;
            if (requisition.Version > 2)
            {
                if (_specimensV3 == null)
                {
                    _specimensV3 = new SpecimensV3();
                }
                returnValue = _specimensV3;
            }
            else
            {
                if (_specimensV2 == null)
                {
                    _specimensV2 = new SpecimensV2();
                }
                returnValue = _specimensV2;
            }
            return returnValue;
        }

        public abstract void UpdateReqSpecimensForNewOrder(Requisition requisition, OrderedTest newOrder);


        /// <summary>
        /// Both lookups go straight to the current user's web service proxy on each call; nothing
        /// is cached here.
        /// </summary>
        public List<SpecimenContainer> GetSpecimenContainers()
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetSpecimenContainers();
        }

        public List<SpecimenRequirement> GetSpecimenRequirementsByTestCode(string testCode)
        {
            return UserAccess.CurrentUser.PathConnectWebServiceProxy.GetSpecimenRequirementsByTestCode(testCode);
        }


        public abstract Specimen AddSpecimen(SpecimenContainer container, TransportZone transportZone, Requisition requisition, AccessionType accessionType);

        /// <summary>
        /// Keeps a prompt only when it has a non-empty answer and the order's test has an AOE
        /// question with the same result code carrying a trigger of the requested type. An order
        /// with null AOEPrompts yields an empty list, and kept prompts stay in their original
        /// order.
        /// </summary>
        protected List<OrderedTestAOEPrompt> GetTriggeredAOEPrompts(OrderedTest order, AOETriggerType triggerType)
        {
            List<OrderedTestAOEPrompt> prompts = new List<OrderedTestAOEPrompt>();

            if (order.AOEPrompts != null)
            {
                foreach (OrderedTestAOEPrompt prompt in order.AOEPrompts)
                {
                    if (!string.IsNullOrEmpty(prompt.AOEResultValue))
                    {
                        // Pairs every question of the test with each of its triggers, so a
                        // question with several triggers matches if any one of them has the
                        // requested type.
                        if ((from qt in order.Test.AOEQuestions.SelectMany(q => q.Triggers, (q, t) => new { Question = q, Trigger = t }) where qt.Trigger.TriggerType == triggerType && qt.Question.ResultCode == prompt.ResultCode select qt.Trigger).FirstOrDefault() != null)
                        {
                            prompts.Add(prompt);
                        }
                    }
                }
            }

            return prompts;
        }

        protected List<OrderedTest> GetOrdersOfType(AccessionType accessionType, IList<OrderedTest> orders)
        {
            return orders.Where(o => o.AccessionType == accessionType).ToList();
        }

        /// <summary>
        /// Passing an empty source list means no source prompt is ever found, so Source and
        /// SourceDescription stay null on every created specimen.
        /// </summary>
        protected List<Specimen> CreateSpecimensForAOEPrompts(Requisition requisition, AccessionType accessionType, TransportZone transportZone, IList<OrderedTestAOEPrompt> specimenPrompts)
        {
            return CreateSpecimensForAOEPrompts(requisition, accessionType, transportZone, specimenPrompts, new List<OrderedTestAOEPrompt>());
        }

        /// <summary>
        /// Returns null for an empty list. The first prompt sets the start: with ResultSequence 3
        /// it becomes "#3 " plus its display value, and with sequence 0 just its raw answer. Each
        /// later prompt appends " - " and its raw answer, giving for example "#3 A - B".
        /// </summary>
        protected string GetSpecimenDescriptionForSingleSpecimenAoePrompts(IList<OrderedTestAOEPrompt> specimenPrompts)
        {
            string returnValue = null;

            foreach (OrderedTestAOEPrompt prompt in specimenPrompts)
            {
                if (returnValue == null)
                {
                    if (prompt.ResultSequence > 0)
                    {
                        returnValue = string.Format("#{0} ", prompt.ResultSequence) + prompt.GetAOEResultValueForDisplay(false);
                    }
                    else
                    {
                        returnValue = prompt.AOEResultValue;
                    }

                }
                else
                {                    
                    returnValue += " - " + prompt.AOEResultValue;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Creates one specimen per distinct ResultSequence among the prompts, not one per prompt.
        /// Nothing is added to the requisition here; callers add the returned list themselves.
        /// </summary>
        protected List<Specimen> CreateSpecimensForAOEPrompts(Requisition requisition, AccessionType accessionType, TransportZone transportZone, IList<OrderedTestAOEPrompt> specimenPrompts, IList<OrderedTestAOEPrompt> sourcePrompts)
        {
            List<Specimen> newSpecimens = new List<Specimen>();

            foreach (IGrouping<int, OrderedTestAOEPrompt> promptGroup in specimenPrompts.GroupBy(p => p.ResultSequence))
            {
                string containerName = null;
                string code = null;
                string source = null;
                string sourceDescription = null;

                foreach (OrderedTestAOEPrompt prompt in promptGroup)
                {
                    if (code == null)
                    {
                        code = prompt.ResultCode;
                        // The sequence number keeps repeated answers apart: result code "ABC" in
                        // group 2 becomes "ABC2", while group 0 keeps "ABC".
                        if (promptGroup.Key > 0)
                        {
                            code = code + promptGroup.Key.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        }
                    }

                    // The container name follows the same pattern as
                    // GetSpecimenDescriptionForSingleSpecimenAoePrompts: "#2 " plus the first
                    // prompt's display value, then " - " and the raw answer of each further prompt
                    // in the group.
                    if (containerName == null)
                    {
                        if (promptGroup.Key > 0)
                        {
                            containerName = string.Format("#{0} ", promptGroup.Key) + prompt.GetAOEResultValueForDisplay(false);
                        }
                        else
                        {
                            containerName = prompt.AOEResultValue;
                        }
                    }
                    else
                    {
                        containerName = containerName + " - " + prompt.AOEResultValue;
                    }

                    if (source == null)
                    {
                        // Only the first source prompt with a matching ResultSequence is used.
                        // Every prompt in a group shares that sequence, so the lookup is repeated
                        // for later prompts only while no source has been found.
                        OrderedTestAOEPrompt sourcePrompt = sourcePrompts.Where(s => s.ResultSequence == prompt.ResultSequence).FirstOrDefault();
                        if (sourcePrompt != null)
                        {
                            source = sourcePrompt.AOEResultValue;
                            sourceDescription = sourcePrompt.GetAOEResultValueForDisplay(false);
                        }
                    }
                }

                // The container is built here rather than fetched from the service, with zero
                // maximum volume and an empty type; its code and name carry the AOE answers.
                SpecimenContainer specimenContainer = new SpecimenContainer();
                specimenContainer.SpecimenCode = code;
                specimenContainer.Name = containerName;
                specimenContainer.MaxVolume = 0;
                specimenContainer.Type = "";

                // Created specimens start with ActualCount 1, so the V2 CleanUpUnusedSpecimens,
                // which drops specimens with ActualCount 0, keeps them.
                Specimen specimen = new Specimen(specimenContainer)
                {
                    AccessionType = accessionType,
                    Volume = 0,
                    RecommendedCount = 1,
                    ActualCount = 1,
                    TransportZone = transportZone,
                    Source = source,
                    SourceDescription = sourceDescription
                };
                
                newSpecimens.Add(specimen);
            }

            return newSpecimens;
        }


        public abstract void UpdateSpecimensFromAOE(AccessionType accessionType, Requisition requisition);

        protected abstract void RemoveSpecimensOfType(AccessionType accessionType, IList<Specimen> specimens);

        /// <summary>
        /// Merges specimens that share container, transport zone and accession type
        /// </summary>
        /// <param name="specimens"></param>
        public abstract void NormalizeSpecimens(IList<Specimen> specimens);
       

        /// <summary>
        /// Removes specimens from the requisition that are not used  
        /// </summary>
        /// <param name="requisition"></param>
        public abstract void CleanUpUnusedSpecimens(Requisition requisition);

       

        public abstract void RemoveSpecimen(Requisition requisition, Specimen specimen);

        /// <summary>
        /// Removes every specimen whose accession type no longer appears on any order, such as
        /// CoreLabs specimens after the last CoreLabs order is gone. Removal goes through the
        /// subclass's RemoveSpecimensOfType.
        /// </summary>
        protected void RemoveOrphanedSpecimens(Requisition requisition)
        {
            List<AccessionType> specimenAccessionTypes = requisition.Specimens.Select(s => s.AccessionType).Distinct().ToList(); 
            List<AccessionType> orderAccessionTypes = requisition.Orders.Select(o => o.AccessionType).Distinct().ToList();
           
            foreach (AccessionType accessionType in specimenAccessionTypes.Where(sa => !orderAccessionTypes.Contains(sa)).ToList())
            {
                RemoveSpecimensOfType(accessionType, requisition.Specimens);
            }            
        }

        #endregion

        #region Private member variables

        /// <summary>
        /// Static, so one handler per version is shared by every requisition for the life of the
        /// process.
        /// </summary>
        private static SpecimensV2 _specimensV2;
        private static SpecimensV3 _specimensV3;

        #endregion

       

    }
}
