/*
 * Holds noise-check settings that are stored in the process extras through CheckupExtraHelper.
 * Each setting is keyed by its accessor method and carries a display text, the "Checkup" group and
 * a default. The constructor merges per-detector serial numbers and modifications between a stored
 * serialized dictionary and the chromatogram's channels, then writes the result back. It also
 * fills in a default instrument type when none is set. Most setters raise PropertyChanged with
 * their property name, and the two interval-search flags exclude each other.
 */
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Welnovel.Chromatogram.Checkup.Process.Helpers;
using Welnovel.Chromatogram.Checkup.Process.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Panel.InstrumentInfo;

namespace Welnovel.Chromatogram.Checkup.Process
{
  /// <summary>
  /// Serial number and modification kept for one detector channel, stored as a dictionary value
  /// keyed by the channel's OriginalId.
  /// </summary>
  public class DetectorSettingsParams
  {
    public string SerialNumber
    {
      get; set;
    }

    public string Modification
    {
      get; set;
    }
  }
  
  public class NoiseSettings : SettingsBase, INoiseSettings
  {
    private const string Group = "Checkup";

    public NoiseSettings(Extras processExtras, Model.Chromatogram chromatogram)
      : base(processExtras, chromatogram)
    {
      Init();

      var detectors = ToStringSerializer.Deserialize<SerializableDictionary<string, DetectorSettingsParams>>(Detectors);
      // A null result is replaced by an empty dictionary, so the merge loop always has one to work
      // on.
      if (detectors == null)
      {
        detectors = new SerializableDictionary<string, DetectorSettingsParams>();
      }
      foreach (var channel in chromatogram.Channels.Select(ch => new ChannelWrapper(ch)))
      {
        // A null entry here is treated as a channel that has not been stored yet.
        var params1 = detectors[channel.Channel.OriginalId];
        if (params1 == null)
        {
          // On first sight, the channel's current values are stored as they are.
          detectors[channel.Channel.OriginalId] = new DetectorSettingsParams
          {
            Modification = channel.Modification,
            SerialNumber = channel.SerialNumber,
          };
        }
        else
        {
          // Non-empty channel values overwrite stored ones, and then the channel takes back the
          // merged values. For example, stored serial "A" with an empty channel serial leaves both
          // as "A". A channel serial of "B" makes both "B".
          if (!string.IsNullOrEmpty(channel.SerialNumber))
          {
            params1.SerialNumber = channel.SerialNumber;
          }
          if (!string.IsNullOrEmpty(channel.Modification))
          {
            params1.Modification = channel.Modification;
          }
          channel.SerialNumber = params1.SerialNumber;
          channel.Modification = params1.Modification;
        }
      }
      // Written back on every construction, so entries for newly seen channels are saved.
      Detectors = ToStringSerializer.Serialize(detectors);

      // Only a missing or empty instrument type gets the default, so a stored choice is kept.
      if (string.IsNullOrEmpty(InstrumentType))
      {
        InstrumentType = GetDefaultInstrumentType();
      }
    }

    /// <summary>
    /// Настройки детекторов
    /// </summary>
    public string Detectors
    {
      // All detectors live in one serialized string. Unlike the other setters, this one raises no
      // PropertyChanged.
      get { return CheckupExtraHelper.GetValue(ProcessExtras, MethodInfo.GetCurrentMethod(), "Настройки детекторов", Group, ""); }
      set { CheckupExtraHelper.SetValue(ProcessExtras, MethodInfo.GetCurrentMethod(), value); }
    }

    /// <summary>
    /// Начало интервала шума
    /// </summary>
    public double BeginNoiseInterval
    {
      get { return CheckupExtraHelper.GetValue(ProcessExtras, MethodInfo.GetCurrentMethod(), Resources.NoiseSettings_BeginNoiseInterval, Group, 0d); }
      set { CheckupExtraHelper.SetValue(ProcessExtras, MethodInfo.GetCurrentMethod(), value); PropertyChanged.Raise(this, "BeginNoiseInterval"); }
    }

    /// <summary>
    /// Конец интервала шума
    /// </summary>
    public double EndNoiseInterval
    {
      // Together with BeginNoiseInterval, the defaults give an interval from 0 to 10.
      get { return CheckupExtraHelper.GetValue(ProcessExtras, MethodInfo.GetCurrentMethod(), Resources.NoiseSettings_EndNoiseInterva, Group, 10d); }
      set { CheckupExtraHelper.SetValue(ProcessExtras, MethodInfo.GetCurrentMethod(), value); PropertyChanged.Raise(this, "EndNoiseInterval"); }
    }

    /// <summary>
    /// Использовать интервал с графика
    /// </summary>
    public bool UseGraphicInterval
    {
      get { return CheckupExtraHelper.GetValue(ProcessExtras, MethodInfo.GetCurrentMethod(), Resources.NoiseSettings_UseGraphicInterval, Group, false); }
      set
      {
        // Setting true clears FindIntervalWithMinNoise. That setter, receiving false, does not
        // touch this flag, so the calls do not loop. Setting false leaves the other flag alone, so
        // both can end up false.
        CheckupExtraHelper.SetValue(ProcessExtras, MethodInfo.GetCurrentMethod(), value); 
        if (value)
        {
          FindIntervalWithMinNoise = false;
        }
        PropertyChanged.Raise(this, "UseGraphicInterval"); 
      }
    }

    /// <summary>
    /// Искать интервал с минимальным уровнем шума
    /// </summary>
    public bool FindIntervalWithMinNoise
    {
      get { return CheckupExtraHelper.GetValue(ProcessExtras, MethodInfo.GetCurrentMethod(), Resources.NoiseSettings_FindIntervalWithMinNoise, Group, true); }
      set
      {
        CheckupExtraHelper.SetValue(ProcessExtras, MethodInfo.GetCurrentMethod(), value);
        // Mirrors UseGraphicInterval: setting true forces that flag to false.
        if (value)
        {
          UseGraphicInterval = false;
        }
        PropertyChanged.Raise(this, "FindIntervalWithMinNoise");
      }
    }

    /// <summary>
    /// Среди удовлетворяющих по дрейфу
    /// </summary>
    public bool FindWithSatisfactoryDrift
    {
      get { return CheckupExtraHelper.GetValue(ProcessExtras, MethodInfo.GetCurrentMethod(), Resources.NoiseSettings_FindWithSatisfactoryDrift, Group, true); }
      set { CheckupExtraHelper.SetValue(ProcessExtras, MethodInfo.GetCurrentMethod(), value); PropertyChanged.Raise(this, "FindWithSatisfactoryDrift"); }
    }

    /// <summary>
    /// Разрешить дрейф
    /// </summary>
    public bool AllowDrift
    {
      get { return CheckupExtraHelper.GetValue(ProcessExtras, MethodInfo.GetCurrentMethod(), Resources.NoiseSettings_AllowDrift, Group, true); }
      set { CheckupExtraHelper.SetValue(ProcessExtras, MethodInfo.GetCurrentMethod(), value); PropertyChanged.Raise(this, "AllowDrift"); }
    }

    /// <summary>
    /// Длинна интервала шума
    /// </summary>
    public double IntervalLength
    {
      get { return CheckupExtraHelper.GetValue(ProcessExtras, MethodInfo.GetCurrentMethod(), Resources.NoiseSettings_IntervalLength, Group, 10d); }
      set { CheckupExtraHelper.SetValue(ProcessExtras, MethodInfo.GetCurrentMethod(), value); PropertyChanged.Raise(this, "IntervalLength"); }
    }

    /// <summary>
    /// Прибор
    /// </summary>
    public string InstrumentType
    {
      get { return CheckupExtraHelper.GetValue(ProcessExtras, MethodInfo.GetCurrentMethod(), Resources.CheckupSettings_ChromatographType, Group, ""); }
      set { CheckupExtraHelper.SetValue(ProcessExtras, MethodInfo.GetCurrentMethod(), value); PropertyChanged.Raise(this, "InstrumentType"); }
    }

    /// <summary>
    /// Методика выполнения измерений
    /// </summary>
    public string Document
    {
      get { return CheckupExtraHelper.GetValue(ProcessExtras, MethodInfo.GetCurrentMethod(), Resources.CheckupSetting_Document, Group, ""); }
      set { CheckupExtraHelper.SetValue(ProcessExtras, MethodInfo.GetCurrentMethod(), value); PropertyChanged.Raise(this, "Document"); }
    }

    /// <summary>
    /// Parses the chromatogram's instrument XML, falling back to an empty InstrumentInfo when
    /// parsing gives null. It then picks the first allowed instrument whose IdRus or IdEng starts
    /// with the model, or whose model starts with one of them. For example, model "X-2000 ext"
    /// matches IdEng "X-2000". A null model matches nothing.
    /// </summary>
    private string GetDefaultInstrumentType()
    {
      var instrumentInfo = InstrumentInfo.FromString(Chromatogram.InstrumentInfoXml) ?? new InstrumentInfo();
      var instrument = AllowedValues.Instance.Instruments.FirstOrDefault(i => instrumentInfo.Model != null && 
        (instrumentInfo.Model.StartsWith(i.IdRus) || instrumentInfo.Model.StartsWith(i.IdEng) 
        || i.IdRus.StartsWith(instrumentInfo.Model) || i.IdEng.StartsWith(instrumentInfo.Model))) ?? AllowedValues.Instance.Instruments.FirstOrDefault();
      // This is reached only when the allowed instrument list is empty, because an unmatched model
      // already falls back to the first listed instrument.
      if (instrument == null)
      {
        return string.Empty;
      }
      return instrument.IdRus;
    }

    public override event PropertyChangedEventHandler PropertyChanged;
  }
}
