/*
 * Gives typed access to the plugin's stored settings. Each property reads its value through the
 * base Get with a key and a default, and writes it through Set at the chromatogram-parameters
 * level. The run step builds the gas calculation program's command line and output path from these
 * values.
 */
using Welnovel.Chromatogram.BaseProcessSettings;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace CalcGas
{
  public class CalcGasSettings : BaseSettings
  {
    /// <summary>
    /// Тип расчета.
    /// </summary>
    public CalcTypeEnum CalcType
    {
      // Defaults to C31369. The run step turns each value into the matching "/C=" switch.
      get { return Get<CalcTypeEnum>("CalcType", CalcTypeEnum.C31369); }
      set { Set("CalcType", value, VariableLevel.ChromatogramParameters); }
    }

    /// <summary>
    /// Название настроек расчета параметров газовыделения
    /// </summary>
    public string GasSettingsName
    {
      // An empty value, which is the default, makes the run log an error and start nothing.
      get { return Get<string>("GasSettingsName", string.Empty); }
      set { Set("GasSettingsName", value, VariableLevel.ChromatogramParameters); }
    }

    public string ReportFolder
    {
      get { return Get<string>("ReportFolder", Analytic3DataPath.Reports); }
      set { Set("ReportFolder", value, VariableLevel.ChromatogramParameters); }
    }

    public string ReportFile
    {
      // The name may hold placeholders such as %AnalysisDate% or %Number%. These are replaced from
      // the chromatogram before the name is appended to ReportFolder.
      get { return Get<string>("ReportFile", Properties.Resources.SettingsFileNameDefault); }
      set { Set("ReportFile", value, VariableLevel.ChromatogramParameters); }
    }

    public int ChromatogramCount
    {
      // Passed unchanged as the "/N=" argument.
      get { return Get<int>("ChromatogramCount", 1); }
      set { Set("ChromatogramCount", value, VariableLevel.ChromatogramParameters); }
    }

    /// <summary>
    /// Флаг фоновой обработки.
    /// </summary>
    public bool IsBackgroudProcess
    {
      // True by default, which adds the "/A" switch to the command line.
      get { return Get<bool>("IsBackgroudProcess", true); }
      set { Set("IsBackgroudProcess", value, VariableLevel.ChromatogramParameters); }
    }

    /// <summary>
    /// Флаг выполнения расчета в режиме диагностики
    /// </summary>
    public bool IsDiagnostic
    {
      get { return Get<bool>("IsDiagnostic", false); }
      set { Set("IsDiagnostic", false, VariableLevel.ChromatogramParameters); }
    }

    /// <summary>
    /// Флаг расчета в режиме тестирования
    /// </summary>
    public bool IsCheck
    {
      get { return Get<bool>("IsCheck", false); }
      set { Set("IsCheck", false, VariableLevel.ChromatogramParameters); }
    }


    /// <summary>
    /// Конструктор настроек плагина.
    /// </summary>
    public CalcGasSettings(string id, PluginData data, Extras settings) : base(id, data, settings)
    {
    }
  }
}
