/*
 * Declares Edi270Message, an empty type with no members.
 */
namespace MiteTec.Model
{
	public class Edi270Message
	{
	}
}
