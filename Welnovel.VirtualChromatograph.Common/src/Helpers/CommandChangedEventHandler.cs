/*
 * Delegate for handlers that receive the sender and a changed Command.
 */
using Welnovel.Panel.CommonPM3;

namespace Welnovel.VirtualChromatograph.Common.Helpers
{
	public delegate void CommandChangedEventHandler(object sender, Command command);
}
