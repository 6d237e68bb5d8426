/*
 * Effect display actions limited to None, Show and Hide.
 */
namespace Fungus
{
public enum EffectDisplayType
{
	None,
	Show,
	Hide
}
}
