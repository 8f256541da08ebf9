/*
 * Declares an empty BIOS class in the DirectPCI namespace, with no members.
 */
namespace DirectPCI
{
	public class BIOS
	{
	}
}
