/*
 * Mascot display actions: None, Show or Hide.
 */
namespace Fungus
{
public enum MascotDisplayType
{
	None,
	Show,
	Hide
}
}
