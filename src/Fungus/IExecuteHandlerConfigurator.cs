/*
 * Write-only settings for starting and repeating execution, one group counted in frames and one in
 * time.
 */
using UnityEngine;

namespace Fungus
{
public interface IExecuteHandlerConfigurator
{
	int UpdateExecuteStartOnFrame { set; }
	int UpdateExecuteRepeatFrequency { set; }
	bool UpdateExecuteRepeat { set; }

	float TimeExecuteStartAfter { set; }
	float TimeExecuteRepeatFrequency { set; }
	bool TimeExecuteRepeat { set; }
}
}
