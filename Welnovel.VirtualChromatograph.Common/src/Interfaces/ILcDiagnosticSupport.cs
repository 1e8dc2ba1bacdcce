/*
 * Devices that can run a diagnostic routine on request implement this.
 */
namespace Welnovel.VirtualChromatograph.Common.Interfaces
{
	public interface ILcDiagnosticSupport
	{
		void Diagnostic();
	}
}
