/*
 * Plugin for the SPME autosampler, identified by the device id "10 12". The constructor creates
 * the Sequence and Mode controls and stores them in SPMECommands, so the commands have targets.
 * Init registers two Params, each split into a measured and a controlled SPMEParameter. Incoming
 * frames are decoded into those parameters. Compile prepares each analysis with the host and
 * builds its program. Pause and Resume toggle a flag that ProcessPause polls.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using AsHeadSpaceSPME.Properties;
using AsHeadSpaceSPME.UserControls;
using Welnovel.Common.CadrWrapper;
using Welnovel.Panel.Common;
using Welnovel.Panel.Periphery.ASCommon;
using Welnovel.Panel.Periphery.Common;

#endregion

namespace AsHeadSpaceSPME {
  public class SPMEPlugin: ASCommonPlugin<SPMEModel, ASStage>, IPauseablePeripheryPlugin {
    #region Constructors

    public SPMEPlugin() : base(() => new SPMEModel(), "SPME", "SPME") {
      // The commands in SPMECommands act on these two static references, so they must be set
      // before any command can execute.
      SPMECommands.Sequence = new Sequence();
      SPMECommands.Mode = new Mode();
      Controls.Add(SPMECommands.Sequence);
      Controls.Add(SPMECommands.Mode);
      AutoNextAnalyse = true;
    }

    #endregion

    public Param ThermoTemp {
      get;
      private set;
    }

    public Param Shaker {
      get;
      private set;
    }

    #region Methods: Public

    public override void Init() {
      Logger.LoggerFileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Welnovel\SPMEPlugin\log", Logger.GenerateLoggerFileName());
      Name = Resources.SPMEPlugin_Name;

      // ProcessRegister appends to this list, so it has to exist before the parameters are
      // registered.
      AllParameters = new List<IParameter>();

      ThermoTemp = RegisterParameter("SPMEThermoTemp", Resources.ThermoTemp, new[] { SPMEParamId.ThermoTemp, SPMEParamId.ThermoTempSet });
      Shaker = RegisterParameter("SPMEShaker", Resources.Shaker, new[] { SPMEParamId.ShakerSpeed, SPMEParamId.ShakerSpeedSet });
    }

    #endregion

    #region Overrides

    protected override void ProcessRegister(Param param, String name, Object value = null) {
      // Parameters the host registered with no category (Cadr) are re-registered as State (Control)
      // so they appear as user-facing values under the given name.
      if(param.Info.Category == ParamCategory.None)
        param.Info = new ParamInfo(param.Id.DeviceId, param.Id.ParamId, new DeviceInfo(param.Info.Device.Name, param.Info.Device.Category, String.Empty))
                                   {
                                     Category = ParamCategory.State,
                                     Name = name
                                   };
      // value must be an SPMEParamId array of at least two: index 0 maps to Measured and index 1
      // to Controlled, e.g. ThermoTemp reads Measured and ThermoTempSet reads Controlled.
      AllParameters.Add(new SPMEParameter(param, ((SPMEParamId[])value)[0], p => p.Measured, (p, val) => p.Measured = val));
      AllParameters.Add(new SPMEParameter(param, ((SPMEParamId[])value)[1], p => p.Controlled, (p, val) => p.Controlled = val));
    }

    protected override byte[] Compile(SPMEModel model, out ASVial vial) {
      var method = model.GetMethod(CurrentAnalysis) as SPMEMethod;
      var analyse = model.CurrentVial;
      // The out vial is set before either early return, so the caller sees which vial was skipped.
      vial = analyse;
      if(analyse.IsEnabled == false)
        return null;
      var vialNumber = analyse.VialNumber.ToString(CultureInfo.InvariantCulture);
      if(ASStatic.Host.PrepareAnalysis(this, analyse.SampleInfo, StartChannel, new VialInfo {
        Number = vialNumber,
        ModeText = GetText(method, vialNumber)
      }) == false)
        return null;
      return SPMECompiler.Compile(model, analyse);
    }

    public string GetText(SPMEMethod method, string vialNumber) {
      // Builds the mode text on the UI thread and blocks the caller until it is done.
      return Application.Current.Dispatcher.Invoke(new Func<String>(() => {
        var sb = new StringBuilder();
        sb.AppendLine(String.Format("[{0}]", Name));
        sb.AppendLine(String.Format(Resources.SPMEPlugin_GetText__Виала___0_, vialNumber));
        sb.AppendLine(method.ToString());
        return sb.ToString();
      })) as String;
    }

    [Localizable(false)]
    public override bool CheckSupport(string id) {
      if(String.IsNullOrEmpty(id))
        return false;
      // Only the exact id string "10 12" is accepted.
      return id == "10 12";
    }

    protected override void ProcessDataFromPeriphery(byte[] data) {
      // The log line records whether the frame decoded (true or false) along with its bytes in
      // hex.
      Logger.Write(String.Format("SPMEData(Norm={0}) = {1}", SPMECadrParser.ParseTempCadr(data, AllParameters), ASStatic.ToHex(data)));
    }

    /// <summary>
    /// Marks the current vial as paused, then blocks this thread, checking every 100 ms until
    /// Resume clears the flag.
    /// </summary>
    protected override void ProcessPause(SPMEModel model) {
      var method = model.GetMethod(CurrentAnalysis) as SPMEMethod;
      if(method != null) {
        var vial = model.CurrentVial;
        if(vial != null && _isPaused)
          vial.State = ASVial.ProcessingState.Pause;
      }
      while(_isPaused)
        Thread.Sleep(100);
    }

    public bool IsPaused {
      get {
        return _isPaused;
      }
      // Every control that implements IPausedControl gets the new flag so the UI follows the pause
      // state.
      private set {
        _isPaused = value;
        ProcessAllControls(a => {
          var p = a as IPausedControl;
          if(p == null)
            return;
          p.IsPaused = _isPaused;
        }, false);
      }
    }

    public void Pause() {
      IsPaused = true;
    }

    public void Resume() {
      IsPaused = false;
      // The analysis count is recalculated from the running model, so changes made during the
      // pause are taken into account.
      AnalysesCount = _runningModel.GetCountAnalyses();
    }

    protected override void ProcessStopSequence(bool intern) {
      // An external stop sends the default stop command; clearing the pause flag releases a thread
      // blocked in ProcessPause.
      if(intern == false)
        SendDefaultStop();
      IsPaused = false;
      if(_runningModel == null)
        return;
      // An external stop (intern false) marks the vials as interrupted; an internal one returns
      // them to Waiting.
      _runningModel.ResetAllVialsState(!intern);
    }

    public override bool CanStartSequence(String state) {
      if(state == null)
        return CanStartSequence(Model);
      // A saved state string is loaded into a new model and checked there, leaving the current
      // Model untouched.
      var model = new SPMEModel();
      model.LoadFromBase64String(state);
      return CanStartSequence(model);
    }

    #endregion

    private bool CanStartSequence(SPMEModel model) {
      return model.HaveAnyErrors == false;
    }

    #region Fields

    private List<IParameter> AllParameters;
    private Boolean _isPaused;

    #endregion
  }
}
