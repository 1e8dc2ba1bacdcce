/*
 * Drives a sampler device whose frames travel through the communication channel of another
 * instrument. Outgoing frames are wrapped with a CRC by SendData and handed to the HSConnection
 * built in InitHSConnection. Incoming data and channel connect events switch that connection's
 * pinging on or off. A deadlock event turns pinging off. The start of an analysis is logged, and
 * the stage after it is settled by polling the channel state.
 */
using System.Linq;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Periphery.ASHS;
using Welnovel.Periphery.ASHS.Properties;
using Welnovel.Periphery.ASService;
using Welnovel.Periphery.AS2M;
using Welnovel.Periphery.Connection;
using System.Threading;

namespace Welnovel.Periphery.ASHSAux
{
	/// <summary> Прибор с пробоотборником </summary>
	public class HSAuxDevice : HSDevice
	{

		#region Constructor and Override

		public HSAuxDevice(IPeripheralCommunication communication, string deviceId, string name, 
			IPeripheralStorage storage = null, DagType asType = DagType.Пробоподготовка)
			: base(communication, deviceId, name, storage) { }

		/// <summary>
		/// Logs only while AllowPing is still true and then clears it. Repeated deadlock events
		/// stay silent until incoming data or a reconnect sets AllowPing again.
		/// </summary>
		void ConnectionDeadlock(string _)
		{
			if (isPlannerStarted && HSConnection.AllowPing)
				Log(Resources.Error_LostConnection, true);

			HSConnection.AllowPing = false;
		}

		void SendData(byte[] data) => Communication.Channel.SendData(Welnovel.Periphery.Connection.Utils.WrapCadrByCrc(data));

		protected override void ChannelDataReceived(byte[] obj)
		{
			// With no connection object, the frame is dropped and the ping state is left as it is.
			if (HSConnection == null)
				return;

			// Any incoming frame counts as proof that the link is alive.
			HSConnection.AllowPing = true;
			HSConnection.ConnectionCheckCadr(obj);
		}

		protected override void ChannelConnected(IPeripheralChannel channel, bool isConnected)
		{
			if (!isConnected)
				HSConnection.AllowPing = false;
			else
				HSConnection.AllowPing = true;

			base.ChannelConnected(channel, isConnected);
			// Set on every connection change, including a disconnect, after the base handler has
			// run.
			Config.HardwareStart = true;
		}

		protected override HSConnection InitHSConnection()
		{
			// Through the chromatograph: frames carry only the CRC, and a silent link is reported
			// once instead of resetting a Moxa.
			var connection = new HSConnection(SendData);
			connection.OnConnectionDeadlock += ConnectionDeadlock;
			return connection;
		}

		#endregion

		protected override void OnStartAnalysis(int startChannel)
		{
			Log(AS2M.Properties.Resources.AnalysisStartOnChannel_0_, false, startChannel);
			LogInfo2File("StartAnalyse StartChannel='{0}' ('{1}')", startChannel, Id);
		}

		protected override void OnDispose() 
		{
			base.OnDispose();
			// Disposed after the base cleanup. The null check covers a connection that was never
			// created.
			HSConnection?.Dispose();
		}

		protected override void WaitForPostStageResult(HSSettings stageSettings)
		{
			// Polls every 50 ms until the planner stops, the channel reports an analysis, or a
			// StartFailed error is recorded.
			while (isPlannerStarted && !IsAnalyse(stageSettings.StartChannel) && 
				!stageSettings.Error.Contains(HSVialError.StartFailed))
				Thread.Sleep(50);

			// The channel state alone decides the result, so a stopped planner or an emergency
			// stop gives StartFailed.
			stageSettings.Stage = IsAnalyse(stageSettings.StartChannel) ? HSVialStage.Started : HSVialStage.StartFailed;
		}
	}
}
