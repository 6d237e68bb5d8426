/*
 * Two ending kinds: GameOver and Alternative.
 */
namespace Fungus
{
public enum EndingType
{
	GameOver,
	Alternative
}
}
