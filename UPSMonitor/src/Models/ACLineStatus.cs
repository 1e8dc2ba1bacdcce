/*
 * Three AC power line states, with Unknown as zero default.
 */
namespace UPSMonitor.Models
{
	public enum ACLineStatus
	{
		Unknown = 0,
		Online = 1,
		Offline = 2
	}
}
