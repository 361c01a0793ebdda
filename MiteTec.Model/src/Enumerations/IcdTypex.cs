/*
 * Enumerates diagnosis-code choices; most members carry a Description attribute whose display text
 * includes the ICD-10 code.
 */
using System.ComponentModel;

namespace MiteTec.Model.Enumerations
{
	public enum IcdTypex
	{
		[Description("Routine Gyn - Abn Findings (Z01.411)")]
		RoutineGynAbn,
		[Description("Routine Gyn - No Abn Findings (Z01.419)")]
		RoutineGyn,
		[Description ("Routine Screening Pap - Cervix (Z12.4)")]
		RoutinePhysCerv,
		[Description ("Routine Screening Pap - Vaginal (Z12.72)")]
		RoutinePhysVag,
		[Description ("High Risk - Exposure to Bodily Fluids (Z77.21)")]
		HighRiskFluids,
		[Description ("High Risk - History of Treatment (Z92.89)")]
		HighRiskPers,
		/// <summary>
		/// These four members have no Description attribute, and all values are implicit by
		/// position, so inserting a member renumbers the ones after it.
		/// </summary>
		Routine,
		HighRisk,
		Screening,
		Diagnostic,
		[Description("Non-Covered Services-Signed ABN Required")]
		MCNonCovered
	}
}
