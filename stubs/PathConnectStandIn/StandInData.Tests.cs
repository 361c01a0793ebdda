// Stand-in for the PathConnect web service and its SiteMinder sign-in page, which can't be had here.
// This file: the test catalogue's data (area Tests).
using System.Collections.Generic;
using System.Runtime.Serialization;
using MiteTec.Model;

namespace PathConnectStandIn
{
    /// <summary>
    /// Tests: the orderable tests, each with its AOE questions (their triggers and allowed values),
    /// ICD defaults, specimen requirements and components. TestRules: the test rules, by test code.
    /// </summary>
    public partial class StandInData
    {
        [DataMember] public List<Test> Tests { get; set; } = new List<Test>();
        [DataMember] public List<MiteTec.Model.TestRule.TestRule> TestRules { get; set; } = new List<MiteTec.Model.TestRule.TestRule>();
    }
}
