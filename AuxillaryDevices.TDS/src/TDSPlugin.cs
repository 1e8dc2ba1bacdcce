/*
 * Registers one host parameter per TDSParams value, compiles the current vial's method into bytes
 * for the device, and decodes the frames the device sends back. Frames longer than 30 bytes that
 * start with 6 are parsed into _cadr and written into the registered parameters, while a two-byte
 * 5,1 frame clears _waitNext. The host's AskMethod event sets _waitNext, and ProcessAscNextAnalyse
 * then blocks until that frame arrives. _isPaused blocks ProcessPause in the same way until Resume
 * clears it. Stopping clears both flags and resets the vial states.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using ASCommon.Classes;
using Welnovel.Controls.Common;
using Welnovel.Panel.Common;
using Welnovel.Panel.Periphery.ASCommon;
using Welnovel.Panel.Periphery.Common;
using System.Runtime.CompilerServices;
using Welnovel.Panel.Periphery.TDS.Classes;

namespace Welnovel.Panel.Periphery.TDS
{
	// Inside Welnovel.* the bare name Logger binds to the namespace Welnovel.Logger; the plugin logs through ASCommon's Logger.
	using Logger = Welnovel.Panel.Periphery.ASCommon.Logger;
	public class TDSPlugin : ASCommonPlugin<TDSModel, TDSStage>, IPauseablePeripheryPlugin, INotifyPropertyChanged
	{
		public TDSPlugin() : base(() => new TDSModel(), "TDS", "TDS")
		{
			Enums.AddResourceManager(Properties.Resources.ResourceManager);
			// Each construction replaces the static controls in TDSCommands with new instances,
			// which are also added to this plugin's Controls.
			TDSCommands.Sequence = new UserControls.Sequence();
			TDSCommands.Mode = new UserControls.Mode();
			Controls.Add(TDSCommands.Sequence);
			Controls.Add(TDSCommands.Mode);
			AutoNextAnalyse = true;
		}

		public override void Init()
		{
			Logger.LoggerFileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Welnovel\\TDSPlugin\\log", Logger.GenerateLoggerFileName());
			Name = Properties.Resources.TDSPlugin_Name;
			CreateParams();
		}

		/// <summary>
		/// _wrappers holds one entry per parameter that registered without error, in TDSParams
		/// order. _cadr is reused for every measurement frame.
		/// </summary>
		private readonly List<ParamWrapper> _wrappers = new List<ParamWrapper>();
		private readonly TDSParameterCadr _cadr = new TDSParameterCadr();

		private void CreateParams()
		{
			foreach (var param in Enum.GetValues(typeof(TDSParams)).Cast<TDSParams>())
			{

				try
				{
					// A value whose registration throws is skipped, so _wrappers can hold fewer
					// entries than TDSParams has values. The lambdas capture regParam, so each
					// wrapper reads and writes that parameter's Measured value.
					var regParam = ASStatic.Host.RegisterParameters(this, new[] { param.ToString() }).Cast<Param>().First();
					var paramWrapper = new ParamWrapper(param, () => regParam.Measured, value => regParam.Measured = value);
					_wrappers.Add(paramWrapper);
				}
				catch (Exception)
				{

				}
			}
		}
		/// <summary>
		/// vial is assigned before any check, so the caller gets the vial even when null is
		/// returned. Null comes back when the vial is disabled or the host's PrepareAnalysis
		/// returns false. The callback given to the host compiles the model again and sends it
		/// through TransferMethod.
		/// </summary>
		protected override byte[] Compile(TDSModel model, out ASVial vial)
		{
			var method = model.GetMethod(CurrentAnalysis) as TDSMethod;
			var runningVial = model.CurrentVial;
			vial = runningVial;
			if (!runningVial.IsEnabled)
				return null;
			var vialNumber = runningVial.VialNumber.ToString(CultureInfo.InvariantCulture);
			if (!ASStatic.Host.PrepareAnalysis(this, runningVial.SampleInfo, StartChannel, 
				new VialInfo
				{
					Number = vialNumber,
					ModeText = GetText(method, vialNumber)
				}, true,
				() => TransferMethod(TDSCompiler.Compile(model))))
				return null;
			return TDSCompiler.Compile(model);
		}

		public string GetText(TDSMethod method, string vialNumber)
		{
			// The text is built on the application dispatcher thread, and the caller blocks until
			// it is done. It has three lines: the plugin name in brackets, the vial line and the
			// method's ToString.
			return Application.Current.Dispatcher.Invoke(new Func<string>(() =>
			{
				var builder = new StringBuilder();
				builder.AppendLine(string.Format("[{0}]", Name));
				builder.AppendLine(string.Format(Properties.Resources.TDSPlugin_GetText__Виала___0_, vialNumber));
				builder.AppendLine(method.ToString());
				return builder.ToString();
			})) as string;
		}

		private bool _waitNext;
		private bool _isPaused;
		protected override void ProcessDataFromPeriphery(byte[] data)
		{
			// Frames are told apart by length and leading bytes. A 5,1 frame releases the wait in
			// ProcessAscNextAnalyse. Every frame shorter than 30 bytes, including 5,1, is logged
			// as hex. A frame of exactly 30 bytes is neither parsed nor logged.
			if (data.Length > 30 && data[0] == 6)
			{
				_cadr.GetDataFrom(data);
				_cadr.SetValuesToCollection(_wrappers);
			}
			else if (data.Length == 2 && data[0] == 5 && data[1] == 1)
			{
				_waitNext = false;
			}
			if (data.Length < 30)
			{
				var str = new StringBuilder();
				for (int i = 0; i < data.Length; i++)
				{
					str.Append(data[i].ToHex() + ", ");
				}
				Logger.FullWrite(str.ToString());
			}
		}

		[Localizable(false)]
		public override bool CheckSupport(string id)
		{
			// For example, "10 20" and "20 05" are accepted, but "10 21" is not.
			if (String.IsNullOrEmpty(id))
				return false;

			return id == "10 20" || id.StartsWith("20");
		}

		protected override void ProcessPause(TDSModel model)
		{
			// The vial is marked Paused only while a method request is pending. The calling thread
			// then polls every 100 ms until Resume or a stop clears _isPaused.
			if (model.GetMethod(CurrentAnalysis) is TDSMethod)
			{
				var vial = model.CurrentVial;
				if (vial != null && _waitNext)
					vial.State = ASVial.ProcessingState.Paused;
			}
			while(_isPaused)
				Thread.Sleep(100);
		}

		protected override void ProcessAscNextAnalyse(TDSModel model)
		{
			if (_waitNext)
				Logger.FullWrite("Ожидание запроса методики");
			else
				Logger.FullWrite("Ожидание анализа не требуется");
			TDSVial vial = null;
			try
			{
				// This looks up the method of the previous analysis index. Any exception from the
				// lookup is logged, and the wait below still runs.
				if (model.GetMethod(CurrentAnalysis - 1) is TDSMethod)
				{

					vial = model.CurrentVial;
					if (vial != null && _waitNext)
						vial.State = ASVial.ProcessingState.Paused;
				}
			}
			catch(Exception ex)
			{
				Logger.ErrWrite(ex, "");
			}
			
			// This blocks until a 5,1 frame or a stop clears _waitNext. The vial goes back to
			// RunNow only if it was fetched above.
			while (_waitNext)
				Thread.Sleep(100);
			if (vial != null)
				vial.State = ASVial.ProcessingState.RunNow;
			Logger.FullWrite("Дождались");
		}

		protected override void ProcessEvent(ChromEvent chromEvent, object param)
		{
			if (chromEvent == ChromEvent.AskMethod)
				_waitNext = true;
		}

		public bool IsPaused
		{
			get { return _isPaused; }
			private set
			{
				_isPaused = value;
				// The new pause state is pushed to every control that implements IPausedControl,
				// and the rest are skipped.
				ProcessAllControls(a =>
				{
					var pausedControl = a as IPausedControl;
					if (pausedControl == null)
						return;
					pausedControl.IsPaused = _isPaused;
				}, false);
			}
		}

		public void Pause()
		{
			IsPaused = true;
		}

		public void Resume()
		{
			IsPaused = false;
			// After a pause, the analysis count is recomputed from the running model.
			AnalysesCount = _runningModel.GetCountAnalyses();
		}

		protected override void ProcessStopSequence(bool intern)
		{
			// Only a stop that comes from outside sends the default stop command, and only then is
			// !intern passed as true to ResetAllVialsState.
			if (!intern)
				SendDefaultStop();
			IsPaused = false;
			_waitNext = false;
			if (_runningModel == null)
				return;
			_runningModel.ResetAllVialsState(!intern);
		}

		public override bool CanStartSequence(String state)
		{
			// A null state checks the plugin's current Model. Any other state is decoded from
			// Base64 into a fresh model, which is checked for errors.
			if (state == null)
				return CanStartSequence(Model);
			var model = new TDSModel();
			model.LoadFromBase64String(state);
			return CanStartSequence(model);
		}

		private bool CanStartSequence(TDSModel model)
		{
			return !(model.HaveAnyErrors);
		}

		public string Icon
		{
			get { return Properties.Resources.Icon; }
		}
	}
}
