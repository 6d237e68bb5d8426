/*
 * Chooses between two audio modes: Beeps or a SoundEffect.
 */
namespace Fungus
{
public enum AudioMode
{
	Beeps,
	SoundEffect
}
}
