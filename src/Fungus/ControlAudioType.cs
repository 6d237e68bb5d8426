namespace Fungus
{
/// <summary>
/// Trailing comments list which audio kind each action applies to.
/// </summary>
public enum ControlAudioType
{
	PlayOnce, // BGM & SFX
	PlayLoop, // BGM
	PauseLoop,// BGM
	StopLoop, // BGM
	ChangeVolume // BGM
}
}
