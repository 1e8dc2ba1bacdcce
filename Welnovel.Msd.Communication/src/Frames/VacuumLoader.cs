/*
 * Loader details parsed by VacuumReadable.GetLoader from a 0xFD reply.
 */
namespace Welnovel.Msd.Communication.Frames
{
	public class VacuumLoader
	{
		public ushort FlashSize { get; internal set; }
		public ushort EepromSize { get; internal set; }
		public string Version { get; internal set; }
	}

}
