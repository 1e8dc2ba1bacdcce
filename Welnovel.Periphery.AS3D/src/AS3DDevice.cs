/*
 * Connects the AS3D autosampler to the panel. It compiles method or sample-preparation stages with
 * AS3DCompiler, parses the device's identification answers into the config and a busy/state
 * display, and holds off execution while the device reports busy. Incoming data reaches
 * ChannelDataReceived, which fills in the config through UpdateConfigNS; an optional status byte
 * then sets IsBusy and DeviceState. Execute polls IsBusy, so it depends on those answers arriving
 * to clear it.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Periphery.AS2M;
using Welnovel.Periphery.AS3D.Properties;
using Welnovel.Periphery.ASService;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.AS3D
{
	public class AS3DDevice : AS2DeviceBase<AS3DConfig, AS3DMethod, AS3DSamplePreparation>, INotifyPropertyChanged, IPeripheralBusyDevice
	{
		public const int DeviceNumber = 4;

		bool _isBusy;
	    string _deviceState;

		public AS3DDevice(IPeripheralCommunication communication, string deviceId, string name, IPeripheralStorage storage)
			: base(communication, deviceId, name, storage, DagType.PnvAs2Manager)
		{
			// The config starts with no syringes. Device answers later overwrite MaxVialNumber and
			// MaxVialDepth.
			Config = new AS3DConfig(null);

			StaticLog.LogInfo("\t=>\tCREATE AS3DDevice");
		}

		protected override void OnStop()
		{
			// Sends a fixed two-byte message on the channel and waits for no reply.
			Communication.Channel.SendData(new byte[] { 5, 1});
		}

		protected override void ChannelDataReceived(byte[] data)
		{
			LogInfo2File("ChannelDataReceived data='{0}' ('{1}')", data.ToHexShort(), Id);

			// Only answers that Check classifies as ASAnswer.Id update the config. Other answers
			// are only logged.
			if (Check(data, DeviceNumber) == ASAnswer.Id)
			{
				UpdateConfigNS(data, Config);
			}
		}

		/// <summary>
		/// Byte 2 becomes MaxVialNumber and byte 3 becomes MaxVialDepth, but only when more than
		/// three bytes arrived. Byte 4, if present, is the status byte. A message of three bytes or
		/// fewer changes nothing.
		/// </summary>
		public void UpdateConfigNS(byte[] data, AS2Config config)
		{
			if (data.Length > 3)
			{
				config.MaxVialNumber = data[2];
				config.MaxVialDepth = data[3];

				if (data.Length > 4)
				{// доп. информация
					SetupState(data[4]);
				}
			}
		}

		void SetupState(byte state)
		{
			// The high bit marks busy and the low seven bits select the stage text. For example,
			// 0x85 gives IsBusy true and stage 5, while 0x01 gives not busy and stage 1.
			IsBusy = (state & 0x80) > 0; //10000000
			int stateValue = state & 0x7f; //01111111
			string stateStr;
			switch (stateValue)
			{
				case 0:
					stateStr = Resources.AS3DDevice_SetupState_нет_метода;
					break;
				case 1:
					stateStr = Resources.AS3DDevice_SetupState_готовность;
					break;
				case 2:
					stateStr = Resources.AS3DDevice_SetupState_промывка_растровором;
					break;
				case 3:
					stateStr = Resources.AS3DDevice_SetupState_промывка_пробой;
					break;
				case 4:
					stateStr = Resources.AS3DDevice_SetupState_набор_пробы;
					break;
				case 5:
					stateStr = Resources.AS3DDevice_SetupState_ввод_пробы;
					break;
				case 6:
					stateStr = Resources.AS3DDevice_SetupState_старт_анализа;
					break;
				case 7:
					stateStr = Resources.AS3DDevice_SetupState_цикл_выполнен;
					break;
				case 8:
					stateStr = Resources.AS3DDevice_SetupState_двойной_ввод_пробы;
					break;
				case 9:
					stateStr = Resources.AS3DDevice_SetupState_стоп_дозатора;
					break;
				// Values above 9 are shown through a formatted message that includes the number.
				default:
					stateStr = string.Format(Resources.AS3DDevice_SetupState_Неизвестный_этап___0__, stateValue);
					break;
			}
			DeviceState = stateStr;
		}

		/// <summary>
		/// Resets IsStoped and then checks IsBusy every 500 ms. It runs the stage only if the
		/// device became free before a stop was requested; otherwise it returns a Stopped result
		/// without executing.
		/// </summary>
		public override PeripheralStageExecutionResult Execute(IPanelStage stage)
		{
			IsStoped = false;
			while (IsBusy && !IsStoped)
			{
				LogInfo2File("Занято...");
				Thread.Sleep(500);
			}
			if (!IsStoped)
				return base.Execute(stage);
			return new PeripheralStageExecutionResult {Result = PeripheralExecutionResult.Stopped};
		}

		public bool IsBusy
		{
			get { return _isBusy; }
			set
			{
				_isBusy = value;
				OnPropertyChanged("IsBusy");
			}
		}

	    public string DeviceState
	    {
	        get { return _deviceState; }
            set { _deviceState = value; OnPropertyChanged("DeviceState"); }
	    }

		protected override CompileResult Compile(IPeripheralSettings settings, bool analyse)
		{
			AS3DSettings aS3DSettings = (AS3DSettings)settings;

			AS3DCompiler compiler = new AS3DCompiler();
			// With analyse set, the method's stages and name are compiled; otherwise the
			// sample-preparation stages and name are used. Vial numbers and the evaporator number
			// are narrowed to ushort for the compiler.
			ObservableCollection<Stage> stages = analyse ?
				aS3DSettings.Method.Stages
				: GetSamplePreparationStage(aS3DSettings.SamplePreparation);
			string name = analyse ? aS3DSettings.Method.Name : aS3DSettings.SamplePreparation.Name;

			return new CompileResult(compiler.Compile(stages,
											 Config,
											 AsLowCompiler,
											 aS3DSettings.StartChannel,
											 (ushort)aS3DSettings.VialNumber,
											 aS3DSettings.Volume,
											 (ushort)aS3DSettings.VialNumber2, 
											 (ushort)aS3DSettings.EvaporatorNumber), name);
		}

		public override void Check(IPeripheralSettings settings)
		{
			AS3DSettings aS3DSettings = (AS3DSettings)settings;
			// Accepts evaporators 1 to 3, matching EvaporatorsCount in AS3DConfig. Any other value
			// throws before the base checks run, with the number passed as a message parameter.
			if (aS3DSettings.EvaporatorNumber < 1 ||
				 aS3DSettings.EvaporatorNumber > 3)
			{
				PeripheryException exception = new PeripheryException(Resources.AS3DDevice_Check_Некорректный_номер_испарителя__0_);
				exception.Parameters = new[] { aS3DSettings.EvaporatorNumber.ToString() };
				throw exception;
			}
			base.Check(settings);
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
