/*
 * Drives a headspace autosampler with thermostat positions over a peripheral channel. One lazily
 * built AS3DUConnection turns commands into frames, and SendData adds a CRC before writing them;
 * ChannelDataReceived hands replies back to the connection, whose events update parameters, logs
 * and analysis state. When a config frame arrives, its hardware counts go into Config, the
 * parameters are rebuilt and the temperature set points are sent. Execute compiles a vial's
 * program, plays it on the shared Player until it ends and maps the outcome. ErrorVial can replace
 * the queued steps mid-run when the incubator position is busy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Panel.Common;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Periphery.AS2M;
using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.ASHS;
using Welnovel.Periphery.Connection;
using Welnovel.Periphery.SequencePlayer;
using Welnovel.PeripheryPlugin.Common;
using as3dup = Welnovel.Periphery.AS3DU2ThermoAux.Properties.Resources;
using Resources = Welnovel.Periphery.ASHS.Properties.Resources;

namespace Welnovel.Periphery.AS3DU2ThermoAux
{
	public class AS3DUDevice : HSDeviceBase<AS3DUMethod, AS3DUMethod, AS3DUConfig>
	{
		public const int DeviceNumber = 14;
		private AS3DUConnection _connection;
		/// <summary>
		/// Set by OnStartAnalysis while Execute waits for playback, read by Execute afterwards, and
		/// reset at the start of each Execute.
		/// </summary>
		private bool _isAnalysisStarted;
		public AS3DUDevice(IPeripheralCommunication communication, string deviceId, string name, IPeripheralStorage storage = null)
			: base(communication, deviceId, name, storage)
		{
			base.Config = new AS3DUConfig();
			base.Config.PropertyChanged += Config_PropertyChanged;
			StaticLog.LogInfo("\t=>\tCREATE AS3DU2ThermoAux device");
		}
		/// <summary>
		/// Sends the running method's CommonParameters while the planner runs and the method has
		/// them; in every other case it sends the device Config.
		/// </summary>
		private void OnSetTemperature()
		{
			AS3DUMethod aS3DUMethod = base._runningMethod as AS3DUMethod;
			CommonParameters connectionParamsBase;
			if (aS3DUMethod != null)
			{
				connectionParamsBase = aS3DUMethod.CommonParameters;
				if (base.isPlannerStarted && connectionParamsBase != null)
				{
					UpdateStateSetParams(connectionParamsBase);
					return;
				}
			}
			UpdateStateSetParams(base.Config);
		}

		protected override void SendTemperatureMethod()
		{
			SendTemperatureMethod(Connection);
		}
		/// <summary>
		/// Builds three parameters with ordinals 1 to 3. Measured values come from the last state
		/// frame and stay null until one arrives; the shaker frequency gets no controlled value.
		/// </summary>
		private void CreateParams(HSConfigCadr init)
		{
			Param param = CreateParam(as3dup.Plugin_Name, "CommonParam_ThermostatTemp", Resources.CommonParam_ThermostatTemp, ParamCategory.Process, 1);
			param.Measured = Connection.HSState?.ThermostatTemp;
			param.Controlled = base.Config.ThermostatTemp;
			Param param2 = CreateParam(as3dup.Plugin_Name, "CommonParam_SyringeTemp", Resources.CommonParam_SyringeTemp, ParamCategory.Process, 2);
			param2.Measured = Connection.HSState?.SyringeTemp;
			param2.Controlled = base.Config.SyringeTemp;
			Param param3 = CreateParam(as3dup.Plugin_Name, "ShakerParam_ShakerFrequency", Resources.ShakerParam_ShakerFrequency, ParamCategory.None, 3);
			param3.Measured = Connection.HSState?.ShakerFrequency;
			Param[] source = new Param[3] { param, param2, param3 };
			CreateParams(as3dup.Plugin_Name, init, Connection, source);
		}

		/// <summary>
		/// Created on first access and cached, so every caller shares one connection and its events
		/// are subscribed only once.
		/// </summary>
		public AS3DUConnection Connection => _connection ?? (_connection = CreateConnection());

		/// <summary>
		/// The headspace connection of this device: frames carry only the CRC (the chromatograph
		/// tunnels them), and its events are joined to this device's handlers.
		/// </summary>
		private AS3DUConnection CreateConnection()
		{
			AS3DUConnection connection = new AS3DUConnection(SendData);
			connection.OnStartAnalyse += HSConnectionOnStartAnalyse;
			connection.OnHardwareStartAnalyse += HSConnectionOnHardwareStartAnalyse;
			connection.PropertyChanged += HSConnectionPropertyChanged;
			connection.OnCheckReady += HSConnectionCheckReady;
			connection.OnWorkflowInfo += SetDeviceInfo;
			connection.OnConnectionDeadlock += ConnectionDeadlock;
			connection.RawData += LogReceivedData;
			connection.StateCadr += OnStateReceived;
			connection.DataSend += LogSentData;
			connection.OnLog += LogCollapsed;
			connection.OnInitChanged += OnConfigReceived;
			connection.OnSetTemperature += OnSetTemperature;
			return connection;
		}

		/// <summary>
		/// Sampling of the stage's vial: the compiled vial program is played through the connection
		/// until its injection has started the analysis.
		/// </summary>
		public override PeripheralStageExecutionResult Execute(IPanelStage stage)
		{
			AS3DUSettings settings = ((AS3DUThermoStage)stage).Settings;
			LogInfo2File("AS3DU2DeviceThermo.Execute stage='{0}' ('{1}')", stage, base.Id);
			SetRunningMethod(settings.Method, settings.VialNumber);
			// Both outcome markers are cleared before playback, so a result left from an earlier
			// vial is not read as this one's.
			_isAnalysisStarted = false;
			settings.Stage = HSVialStage.Unknown;
			SeqObject[] program = CreateCompiler().CompileMethod(settings.Method, settings, base.Config);
			lock (base.Player)
			{
				// The previous program is stopped and waited out before the connection starts and
				// the player is pointed at Connection.Send, so steps of two programs do not
				// interleave.
				base.Player.Stop(false);
				base.Player.WaitTrueFinish();
				Connection.Start(base.Player);
				base.Player.Init(Connection.Send, Connection.IsFree);
				base.Player.Enqueue(program, true);
				base.Player.Play();
			}
			// Blocks until the player has no steps left; ErrorVial may queue new steps during this
			// wait, which lengthens it.
			WaitWhile(() => base.Player.IsPlaying);
			Connection.Stop();
			base.ClearDeviceState();
			// Success is tested first, so a started analysis counts even if the planner stopped
			// later. Next come a stopped planner and then an equipment failure; anything else
			// means the program ended without starting an analysis.
			if (_isAnalysisStarted || settings.Stage == HSVialStage.Started)
				return new PeripheralStageExecutionResult { Result = PeripheralExecutionResult.Success };
			if (!base.isPlannerStarted)
				return new PeripheralStageExecutionResult { Result = PeripheralExecutionResult.Stopped };
			if (settings.Stage == HSVialStage.Failure || settings.Stage == HSVialStage.StartFailed)
				return new PeripheralStageExecutionResult { Result = PeripheralExecutionResult.EquipmentFailure };
			return new PeripheralStageExecutionResult { Result = PeripheralExecutionResult.AnalysisMissing };
		}

		/// <summary>
		/// Logs the loss once per outage: AllowPing is cleared here and set again only when
		/// ChannelDataReceived gets data, so further deadlocks before then stay silent.
		/// </summary>
		private void ConnectionDeadlock(string s)
		{
			if (base.isPlannerStarted && Connection.AllowPing)
			{
				Log(Resources.Error_LostConnection, true);
			}
			Connection.AllowPing = false;
		}
		private void SendData(byte[] data)
		{
			base.Communication.Channel.SendData(Welnovel.Periphery.Connection.Utils.WrapCadrByCrc(data));
		}
		protected override void ChannelDataReceived(byte[] obj)
		{
			if (Connection == null)
				return;
			Connection.AllowPing = true;
			Connection.ConnectionCheckCadr(obj);
		}
		protected override void RegisterConfig(AS3DUConfig config)
		{
			RegisterBaseConfig(config);
		}

		private void StopPlanner()
		{
			base.Player.Stop(base.Communication.Channel.IsConnected);
			((DirectConnectionBase)Connection).Reset();
			Connection.Stop();
			base.ClearDeviceState();
		}
		protected override void OnStop()
		{
			StopPlanner();
		}

		protected override void OnStart()
		{
		}
		protected override void OnStartAnalysis(int startChannel)
		{
			_isAnalysisStarted = true;
			base.OnStartAnalysis(startChannel);
		}

		/// <summary>
		/// On disconnect the parameters are removed; OnConfigReceived builds them again once a
		/// config frame comes in.
		/// </summary>
		protected override void ChannelConnected(IPeripheralChannel channel, bool isConnected)
		{
			InitRequest(Connection, isConnected);
			if (!isConnected)
			{
				RemoveParams();
			}
		}
		public override IEnumerable<IPanelStage> GetStages(IPeripheralSettings settings)
		{
			LogInfo2File("AS3DU2DeviceThermo.GetStages settings= '{0}' ('{1}')", settings, base.Id);
			AS3DUSettings set = (AS3DUSettings)settings;
			// The device type and the settings are checked only while the scheduler is busy;
			// otherwise the stage is returned unchecked.
			if (base.Communication.Master.Scheduler.IsBusy)
			{
				if (!Connection.IsCorrectDevice)
				{
					throw new PeripheryException(Welnovel.Periphery.AS2M.Properties.Resources.AS2DeviceBase_Check_Несоответствующий_тип_устройства);
				}
				// Returns a message when the incubator number is not among the configured
				// thermostat positions; null means no error.
				set.Check(set, base.Config, delegate
				{
					if (!base.Config.UseThermostatPositions.Contains(set.IncubatorNumber))
						return string.Format(Resources.HSDevice_Check_WrongThermoPos, set.IncubatorNumber);
					return null;
				});
			}
			return new IPanelStage[1]
			{
				new AS3DUThermoStage((AS3DUSettings) settings, PanelStageType.StartForSelected)
			};
		}

		/// <summary>
		/// Records the error on the vial. While the planner runs, it clears the queue, and only
		/// ERR_IINCUB_BUSY leads to a retry: the vial moves to another free position, its program
		/// is recompiled and play resumes from the step that headed the queue.
		/// </summary>
		public override void ErrorVial(HSVialError error, int vialNumber, IHSVial vial)
		{
			if (vial == null)
				return;
			vial.AddError(error);
			if (base.isPlannerStarted)
			{
				SeqObject[] sequence = base.Player.GetSequence();
				// Read before ClearSequence empties the queue: the ordinal of the next unplayed
				// step, or 0 when none was left.
				int headOrdinal = ((sequence.Any()) ? ((HSElement)sequence[0]).OrdinalNumber : 0);
				base.Player.ClearSequence();
				base.Player.WaitTrueFinish();
				if (error == HSVialError.ERR_READY_FLAG)
				{
					LogInfo2File("Device not ready ({0})", error);
					return;
				}
				LogInfo2File("Vial {0} error ({1})", vial.VialNumber, error);
				// Here BlockThermo must be a List<int> at run time, because it is cast to one to
				// add the busy position.
				if (error == HSVialError.ERR_IINCUB_BUSY)
				{
					// The busy position goes into the vial's own BlockThermo list, so CorrectVial
					// passes it over.
					((List<int>)vial.BlockThermo).Add(vial.IncubatorNumber);
				}
				else
				{
					return;
				}
				// If no position is free, compiledSteps stays null and the same compile error is
				// logged.
				bool isVialPlaced = CorrectVial(vial);
				SeqObject[] compiledSteps = null;
				if (isVialPlaced)
				{
					compiledSteps = CreateCompiler().CompileMethod(base._runningMethod as AS3DUMethod, vial, base.Config);
				}
				if (compiledSteps == null)
				{
					LogInfo2File("ErrorVial: Компиляция виал не выполнена");
					Log(Welnovel.Periphery.AS3DU2ThermoAux.Properties.Resources.ErrorVial_CompilingError, true);
					return;
				}
				// With headOrdinal 0 remainingSteps stays all null and an empty sequence is queued.
				SeqObject[] remainingSteps = new SeqObject[compiledSteps.Length];
				if (headOrdinal > 0)
				{
					// Skips the steps already done: with 10 compiled steps and headOrdinal 3, it copies
					// steps from index 2 into slots 0 to 7, and the nulls left after them are
					// filtered out below.
					Array.ConstrainedCopy(compiledSteps, headOrdinal - 1, remainingSteps, 0, remainingSteps.Length - headOrdinal + 1);
					remainingSteps = (from seqObj in remainingSteps
							  where seqObj != null
							  select seqObj).ToArray();
				}
				base.Player.Enqueue(remainingSteps, true);
				base.Player.Play();
			}
		}

		/// <summary>
		/// Takes the first configured position not blocked for the vial, in config order: with
		/// positions 1, 2, 3 and BlockThermo holding 1, IncubatorNumber becomes 2. It returns false
		/// only when every position is blocked; one free position with needle thermostating active
		/// logs a warning but still returns true.
		/// </summary>
		private bool CorrectVial(IHSVial vial)
		{
			if (vial == null)
			{
				return false;
			}
			List<int> freePositions = new List<int>();
			foreach (int incubatorNumber in base.Config.UseThermostatPositions)
			{
				if (!vial.BlockThermo.Contains(incubatorNumber))
				{
					freePositions.Add(incubatorNumber);
				}
			}
			if (freePositions.Count == 0)
			{
				Log(Welnovel.Periphery.AS3DU2ThermoAux.Properties.Resources.PrepareVial_NoAvailableThermoPosition, true);
				return false;
			}
			vial.IncubatorNumber = freePositions.FirstOrDefault();
			AS3DUMethod aS3DUMethod = base._runningMethod as AS3DUMethod;
			if (freePositions.Count == 1 && (aS3DUMethod != null) && aS3DUMethod.NeedleThermostating.IsActive)
			{
				Log(Welnovel.Periphery.AS3DU2ThermoAux.Properties.Resources.PrepareVial_NoAvailableNeedleThermoPosition, true);
			}
			return true;
		}
		private AS3DUCompiler CreateCompiler()
		{
			return new AS3DUCompiler();
		}

		protected override void OnDispose()
		{
			base.OnDispose();
			Connection?.Dispose();
		}
		private void LogReceivedData(byte[] bytes)
		{
			LogInfo2File("in<={0}", bytes.ToHexShort());
		}
		/// <summary>
		/// The collapse group "stateAS3DU" groups repeated state frames in the log before the
		/// measured values are refreshed.
		/// </summary>
		private void OnStateReceived(HSStateCadr cadr, byte[] bytes)
		{
			Log2FileCollapsed("stateAS3DU", "Info*", "in<={0} Data:{1}", cadr.ToLogString(), bytes.ToHexShort());
			UpdateStateReadParams(cadr);
		}
		private void LogSentData(byte[] bytes)
		{
			LogInfo2File("out=>{0}", bytes.ToHexShort());
		}
		private void LogCollapsed(string collapsedGroup, string s)
		{
			Log2FileCollapsed(collapsedGroup, "Info*", s);
		}
		/// <summary>
		/// Config is updated from the frame before CreateParams reads it, and temperatures are sent
		/// once the parameters exist.
		/// </summary>
		private void OnConfigReceived(HSConfigCadr cadr)
		{
			base.Config.SetDefaultPositions((int)cadr.ThermostatPositionNum);
			base.Config.MaxVialNumber = (int)cadr.CountVials;
			base.Config.CountWashVials = (int)cadr.CountSolventVials;
			base.Config.PP3 = cadr.PP3;
			base.Config.PP4 = cadr.PP4;

			CreateParams(cadr);
			SendTemperatureMethod();
		}
	}
}
