/*
 * Single-callback contract: implementers receive OnNextLineEvent.
 */
namespace Fungus
{
public interface IDialogInputListener
{
	void OnNextLineEvent();
}
}
