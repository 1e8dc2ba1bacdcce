/*
 * Remote device that publishes received and transmitted byte segments, each paired with a string.
 */
using System;

namespace Welnovel.VirtualChromatograph.Common.Interfaces
{
	public interface ILcDiagnosticsLogSupport : ILcRemoteDevice
	{
		event Action<ILcDiagnosticsLogSupport, ArraySegment<byte>, string> Rx;

		event Action<ILcDiagnosticsLogSupport, ArraySegment<byte>, string> Tx;
	}
}
