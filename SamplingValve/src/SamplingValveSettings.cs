/*
 * Plugin settings type that adds nothing to the passive periphery base.
 */
using PassivePeripheryCommon;

namespace SamplingValve
{
	public class SamplingValveSettings : PassivePeripherySettings{}
}
