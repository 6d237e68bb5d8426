/*
 * Message scope: only the SameFlowchart, or AllFlowcharts.
 */
namespace Fungus
{
public enum MessageTarget
{
	SameFlowchart,
	AllFlowcharts
}
}
