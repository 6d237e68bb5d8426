/*
 * Three screen mode choices: Toggle, Fullscreen and Windowed.
 */
namespace Fungus
{
public enum FullscreenMode
{
	Toggle,
	Fullscreen,
	Windowed
}
}
