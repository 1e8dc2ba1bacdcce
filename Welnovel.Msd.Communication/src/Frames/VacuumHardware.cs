/*
 * Identity data parsed by VacuumReadable.GetHardware. The internal setters leave it read-only
 * outside the assembly.
 */
namespace Welnovel.Msd.Communication.Frames
{
	public class VacuumHardware
	{
		public uint UniqueId { get; internal set; }
		public string SerialId { get; internal set; }
		public ushort Type { get; internal set; }
		public ushort HardVersion { get; internal set; }
		public string Name { get; internal set; }
	}

}
