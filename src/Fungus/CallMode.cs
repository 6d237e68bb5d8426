/*
 * Lists three call modes: Stop, Continue and WaitUntilFinished.
 */
namespace Fungus
{
public enum CallMode
{
	Stop,
	Continue,
	WaitUntilFinished
}
}
