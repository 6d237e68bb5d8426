namespace Fungus
{
// Defines the current execution state of a Flowchart
public enum ExecutionState
{
	/// <summary>
	/// Idle is zero, so a default state reads as Idle.
	/// </summary>
	Idle,
	Executing
}
}
