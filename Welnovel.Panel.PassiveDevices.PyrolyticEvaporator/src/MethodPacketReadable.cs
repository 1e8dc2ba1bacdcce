/*
 * Reuses the whole MethodPacketWritable layout and Serialize, overriding only the packet Id to
 * 0x05.
 */
namespace Welnovel.Panel.PassiveDevices.PyrolyticEvaporator
{
	public class MethodPacketReadable : MethodPacketWritable
	{
		private const byte ID = 0x05;

		public override byte Id => ID;
	}
}
