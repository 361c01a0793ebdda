/*
 * Declares Edi271Message, an empty type with no members.
 */
namespace MiteTec.Model
{
	public class Edi271Message
	{
	}
}
