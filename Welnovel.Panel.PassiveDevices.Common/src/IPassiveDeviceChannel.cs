/*
 * A disposable byte channel that carries outgoing writes and raises events for incoming data,
 * connect and disconnect, and instrument method-run and analysis start and stop notifications.
 */
using System;
using Welnovel.Panel.Common;

namespace Welnovel.Panel.PassiveDevices.Common
{
    public interface IPassiveDeviceChannel : IDisposable
    {
        event Action<ArraySegment<byte>> DataRecveived;
        void WriteData(ArraySegment<byte> data);

        event Action Connected;
        event Action Disconnected;

        event Action<int> OnRunMethod;
        event Action<int, bool> OnAnalysisStarted;
        event Action<int, bool> OnAnalysisStopped;

        Welnovel.Panel.Common.IInstrument2 Instrument { get; }

        bool IsConnected { get; }

        void Reset();
    }
}
