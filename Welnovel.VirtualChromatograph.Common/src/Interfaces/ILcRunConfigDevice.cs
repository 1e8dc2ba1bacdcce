/*
 * Devices exposing a single RunConfig operation implement this interface.
 */
namespace Welnovel.VirtualChromatograph.Common.Interfaces
{
	public interface ILcRunConfigDevice
	{
		void RunConfig();
	}
}
