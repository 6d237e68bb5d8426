/*
 * Text color modes: Default, SetVisible, SetAlpha and SetColor.
 */
namespace Fungus
{
public enum TextColor
{	
    Default,
    SetVisible,
    SetAlpha,
    SetColor,
}
}
