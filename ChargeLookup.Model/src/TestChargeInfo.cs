/*
 * Models a test's charges as a tree, where each test either carries its own charge entry or is
 * built from component and anatomic sub-tests. GetFlatListOfCharges walks that tree depth first
 * and returns the leaf tests whose entries pass a filter.
 */
using System;
using System.Collections.Generic;

namespace ChargeLookup.Model
{
    public class TestChargeInfo : ObjectBase
    {
        public string TestCode { get; set; }
        public bool MultiOrder { get; set; }
        public string Description { get; set; }
        public ChargeEntry ChargeEntry { get; set; }

        public IList<TestChargeInfo> ComponentTestCharges { get; set; }
        public IList<TestChargeInfo> AnatomicCharges { get; set; }

        /// <summary>
        /// A non-null ChargeEntry ends the walk at that node, so its sub-test lists are ignored;
        /// null lists are skipped, and an empty result means no leaf passed the filter.
        /// </summary>
        public IList<TestChargeInfo> GetFlatListOfCharges(Func<ChargeEntry, bool> filter)
        {
            var flatList = new List<TestChargeInfo>();

            // lowest level, test has no compenent or anotomic charges but has a billable charge entry
            if (ChargeEntry != null)
            {
                if (filter(ChargeEntry))
                {
                    flatList.Add(this);
                }
            }
            else
            {
                if (ComponentTestCharges != null)
                {
                    foreach (var ctc in ComponentTestCharges)
                    {
                        // Leaves from each component sub-tree are appended in list order, ahead of
                        // all anatomic ones.
                        foreach (var f in ctc.GetFlatListOfCharges(filter))
                            flatList.Add(f);
                    }
                }

                if (AnatomicCharges != null)
                {
                    foreach (var ac in AnatomicCharges)
                    {
                        foreach (var f in ac.GetFlatListOfCharges(filter))
                            flatList.Add(f);
                    }
                }
            }
            return flatList;
        }

        public IList<TestChargeInfo> GetFlatListOfCharges()
        {
            // A filter that accepts every entry yields all leaf charges in the tree.
            return GetFlatListOfCharges(c => true);
        }
    }
}
