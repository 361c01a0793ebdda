/*
 * Lists North American time-zone abbreviations, each tagged with its full name through a
 * Description attribute, with daylight and standard variants as separate members.
 */
using System.ComponentModel;

namespace MiteTec.Model.Enumerations
{
	public enum TimeZoneDesignations
	{
		/// <summary>
		/// Values are implicit by position, so ADT is 0 and PST is 13.
		/// </summary>
		[Description("Atlantic Daylight Time")]
		ADT,
		[Description("Atlantic Standard Time")]
		AST,
		[Description("Alaska Daylight Time")]
		AKDT,
		[Description("Alaska Standard Time")]
		AKST,
		[Description("Central Daylight Time")]
		CDT,
		[Description("Central Standard Time")]
		CST,
		[Description("Eastern Daylight Time")]
		EDT,
		[Description("Eastern Standard Time")]
		EST,
		[Description("Mountain Daylight Time")]
		MDT,
		[Description("Mountain Standard Time")]
		MST,
		[Description("Newfoundland Daylight Time")]
		NDT,
		[Description("Newfoundland Standard Time")]
		NST,
		[Description("Pacific Daylight Time")]
		PDT,
		[Description("Pacific Standard Time")]
		PST
	}
}
