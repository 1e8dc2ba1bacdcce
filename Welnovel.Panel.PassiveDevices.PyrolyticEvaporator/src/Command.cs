/*
 * One-byte command codes that CommandPacket casts to and from its single payload byte.
 */
namespace Welnovel.Panel.PassiveDevices.PyrolyticEvaporator
{
	public enum Command
	{
		StartSequence = 0x00,
		StopSequence = 0x01,
		StartAnalysis = 0x02,
		StopAnalysis = 0x03
	}
}
