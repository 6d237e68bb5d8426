/*
 * Three debug log levels: Info, Warning and Error.
 */
namespace Fungus
{
	public enum DebugLogType
	{
		Info,
		Warning,
		Error,
	}
}
