/*
 * Stage actions for portraits: show, hide, swap, move to front, undim all or dim non-speakers.
 */
namespace Fungus
{
	public enum StageDisplayType
	{
		None,
		Show,
		Hide,
		Swap,
		MoveToFront,
		UndimAllPortraits,
		DimNonSpeakingPortraits
	}
}
