/*
 * Builds the general-information section of a combined report as a two-column table of label and
 * value rows. Each setting is read through CombineBase.GetValue under the calculation name stored
 * in _calcName, so GetReportSection sets that field before any lookup. The source setting chooses
 * whether protocol and sampling data come from the first or last chromatogram or from the
 * calculation's own parameters. Rows appear only when their show flag is on or their value is
 * non-empty, and most rows also register a key on the subsection.
 */
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.ReportHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Panel.InstrumentInfo;

namespace Welnovel.Analytic31.Combine.Calculations
{
  public class CommonInfo
  {
    #region Параметры расчета
    /// <summary>
    /// Serves as the settings Id and as the Id of both the section and its subsection.
    /// </summary>
    public const string Id = "CommonInfo";
    #endregion

    #region Названия параметров
    private const string CommonInfoProtocolNumber = "CommonInfoProtocolNumber";
    private const string CommonInfoSamplingDate = "CommonInfoSamplingDate";
    private const string CommonInfoSamplingLocation = "CommonInfoSamplingLocation";
    private const string CommonInfoSamplingCondition = "CommonInfoSamplingCondition";
    private const string CommonInfoContainer = "CommonInfoContainer";
    private const string CommonInfoNotes = "CommonInfoNotes";
    private const string CommonInfoSourceKey = "CommonInfoSource";
    private const string CommonInfoShowInstrument = "CommonInfoShowInstrument";
    private const string CommonInfoShowApp = "CommonInfoShowApp";
    private const string CommonInfoShowHeader = "CommonInfoShowHeader";
    private const string CommonInfoShowProject = "CommonInfoShowProject";
    private const string CommonInfoShowSamplindDate = "CommonInfoShowSamplindDate";
    #endregion

    /// <summary>
    /// Overwritten at the start of every GetReportSection call, and read by each settings lookup in
    /// that call.
    /// </summary>
    private static string _calcName;

    /// <summary>
    /// The names here must match those read in GetReportSection; the Action values set how each
    /// parameter is edited, as a date picker or a combo box.
    /// </summary>
    public static CalculationSettings DefaultSettings()
    {
      return new CalculationSettings
      {
        Id = Id,
        Version = 5,
        IsActive = true,
        IsEnabled = true,
        Parameters = new System.Collections.ObjectModel.ObservableCollection<Parameter>
        {
          new Parameter{ Name = CommonInfoProtocolNumber, Value = "" },
          new Parameter{ Name = CommonInfoShowHeader, Value = true },
          new Parameter{ Name = CommonInfoShowInstrument, Value = true },
          new Parameter{ Name = CommonInfoShowApp, Value = true },
          new Parameter{ Name = CommonInfoShowProject, Value = true },
          new Parameter{ Name = CommonInfoShowSamplindDate, Value = true },
          new Parameter{ Name = CommonInfoSourceKey, Value = CommonInfoSource.FirstChrom },
          new Parameter{ Name = CommonInfoSamplingDate, Value = "", Action = ActionId.DateTime },
          new Parameter{ Name = CommonInfoSamplingLocation, Value = ""},
          new Parameter{ Name = CommonInfoSamplingCondition, Value = "", Action = ActionId.ComboBox },
          new Parameter{ Name = CommonInfoContainer, Value = "" },
          new Parameter{ Name = CommonInfoNotes, Value = "", Action = ActionId.ComboBox }
        }
      };
    }
    public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
    {
      _calcName = calcName;
      
      //
      //  Настройки
      //
      var title = CombineBase.GetValue(settings.Calculations, _calcName, CommonInfoShowHeader, true) ? CombineHelper.GetName(_calcName) : "";

      var section = new ReportSection { Id = Id, Name = title, SubSections = new List<ReportSubSection>() };

      var subSection = new ReportSubSection
      {
        Id = Id,
        Style = TableStyle.Areas
      };

      //
      //  ВХОДНЫЕ ДАННЫЕ
      //  
      CommonInfoSource source = CombineBase.GetValue(settings.Calculations, _calcName, CommonInfoSourceKey, CommonInfoSource.FirstChrom);
      // Only LastChrom selects the last chromatogram. FirstChrom and Settings both use the first,
      // so with Settings the sample name, instrument and passport extras still come from a
      // chromatogram.
      var firstChrom = source == CommonInfoSource.LastChrom ? data.Package.AllChromatograms.LastOrDefault() : data.Package.AllChromatograms.FirstOrDefault();

      // Clamps a sampling date later than the analysis date, and changes the chromatogram's sample
      // itself, not a copy.
      if (firstChrom.Sample.SamplingDate > firstChrom.AnalyseDate)
        firstChrom.Sample.SamplingDate = firstChrom.AnalyseDate;

      // With the Settings source and no stored value, the protocol number falls back to "1".
      var protocolNumber = source != CommonInfoSource.Settings ? firstChrom?.UserInfo.ProtocolNumber : CombineBase.GetValue(settings.Calculations, _calcName, CommonInfoProtocolNumber, "1");
      var sampleName = firstChrom?.Sample.Name;
      var showSamplingDate = CombineBase.GetValue(settings.Calculations, _calcName, CommonInfoShowSamplindDate, true);

      //
      // Информация о пробе
      //
      string samplingDate = source != CommonInfoSource.Settings 
        ? (firstChrom?.Number > 0) && showSamplingDate ? firstChrom?.Sample.SamplingDate.ToString("yyyy-MM-dd") : ""
        : CombineBase.GetValue(settings.Calculations, _calcName, CommonInfoSamplingDate, "");
      // Outside stream mode, a sampling date that matches the analysis day is blanked, and the
      // empty-value check below then drops the row.
      if (!CombineExtension.IsStream)
      {
        if (samplingDate == firstChrom?.AnalyseDate.ToString("yyyy-MM-dd"))
        {
          samplingDate = "";
        }
      }
      string samplingLocation = source != CommonInfoSource.Settings ? firstChrom?.Sample.SamplingPlace : CombineBase.GetValue(settings.Calculations, _calcName, CommonInfoSamplingLocation, "");
      string notes = source != CommonInfoSource.Settings ? firstChrom?.Comment : CombineBase.GetValue(settings.Calculations, _calcName, CommonInfoNotes, "");

      //
      // Информация о условиях пробоотбора
      //
      var extras = firstChrom?.Extras;
      // Container and conditions come from the chromatogram extras under fixed keys, converted
      // with ToString.
      string container = source != CommonInfoSource.Settings ? extras?.FirstOrDefault(e => e.Key == "SamplerId")?.Value?.ToString() : CombineBase.GetValue(settings.Calculations, _calcName, CommonInfoContainer, "");
      string samplingCondition = source != CommonInfoSource.Settings ? extras?.FirstOrDefault(e => e.Key == "SamplingConditions")?.Value?.ToString() : CombineBase.GetValue(settings.Calculations, _calcName, CommonInfoSamplingCondition, "");

      //
      // Информация о приборе и программе
      //
      Assembly assembly = Assembly.GetEntryAssembly();
      // Empty when the process has no managed entry assembly, in which case the row shows no build
      // number.
      var version = assembly != null ? assembly.GetName().Version.ToString() : "";

      //
      // Прибор 
      //
      InstrumentInfo instrument = InstrumentInfo.FromString(firstChrom?.InstrumentInfoXml);

      ReportTable table = new ReportTable();
      
      //
      //  ГЕНЕРАЦИЯ ОТЧЕТА
      //
      //
      // Информация о пробе
      if (!string.IsNullOrEmpty(protocolNumber))
      {
        table.Add(new Cells(Resources.CommonInfoProtocolNumber, protocolNumber ?? ""));
        subSection.AddKey("ProtocolNumber", Resources.CommonInfoProtocolNumber);
      }

      //
      // Информация о приборе
      //
      if (CombineBase.GetValue(settings.Calculations, _calcName, CommonInfoShowInstrument, true))
      {
        // Any culture name containing "ru" gets the numero sign. Under en-US, model "X" with
        // serial "12" gives "X #12".
        var spreadChar = Thread.CurrentThread.CurrentCulture.Name.Contains("ru") ? "№" : "#";
        var s = instrument.Model + " " + spreadChar + instrument.SerialNumber;
        table.Add(new Cells(Resources.CommonInstrument, s));
        subSection.AddKey("Instrument", Resources.CommonInstrument);
      }

      //
      // Информация о программе 
      //
      if (CombineBase.GetValue(settings.Calculations, _calcName, CommonInfoShowApp, true))
      {
        table.Add(new Cells(Resources.CommonApp, Resources.CommonAnalytic + ", " + Resources.CommonBuild.ToLower() + " " + version));
        subSection.AddKey("AppName", Resources.CommonApp);
      }
      //
      // Информация о хроматрографическом методе
      //
      if (CombineBase.GetValue(settings.Calculations, _calcName, CommonInfoShowProject, true))
      {
        // A non-empty workbook path from the DataPreparation calculation takes the place of the
        // project name.
        var calibrationProject = CombineBase.GetValue(settings.Calculations, "DataPreparation", "DataPreparationXlsxFile", "");
        var project = !string.IsNullOrEmpty(calibrationProject) ? calibrationProject : data.Project;
        table.Add(new Cells(Resources.CommonProject, project));
        subSection.AddKey("Project", Resources.CommonProject);
      }
      // The generation time and the sample name are added on every call, with no show flag.
      table.Add(new Cells(Resources.CommonDate, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
      subSection.AddKey("Date", Resources.CommonDate);
      
      table.Add(new Cells(Resources.SampleName, sampleName ?? ""));
      subSection.AddKey("SampleName", Resources.SampleName);


      // Показываем поле "Дата отбора пробы"
      if (!string.IsNullOrEmpty(samplingDate))
      {
        table.Add(new Cells(Resources.CommonInfoSamplingDate, samplingDate ?? ""));
        subSection.AddKey("SamplingDate", Resources.CommonInfoSamplingDate);
      }

      // Показываем поле "Место отбора пробы"
      if (!string.IsNullOrEmpty(samplingLocation))
      {
        table.Add(new Cells(Resources.CommonInfoSamplingLocation, samplingLocation ?? ""));
        subSection.AddKey("SamplingLocation", Resources.CommonInfoSamplingLocation);
      }

      // Показываем поле "Условия отбора пробы"
      if (!string.IsNullOrEmpty(samplingCondition))
      {
        table.Add(new Cells(Resources.CommonInfoSamplingCondition, samplingCondition));
        subSection.AddKey("SamplingCondition", Resources.CommonInfoSamplingCondition);
      }

      // Показываем поле "Контейнер"
      if (!string.IsNullOrEmpty(container))
      {
        table.Add(new Cells(Resources.CommonInfoContainer, container ?? ""));
        subSection.AddKey("Container", Resources.CommonInfoContainer);
      }

      // Показываем пользовательские поля паспорта
      if (source != CommonInfoSource.Settings)
      {
        // User passport rows come only from chromatogram sources. They are placed before the
        // notes, so notes stay last, and they register no subsection key.
        var store = Common.CreateStore(firstChrom.Provider);
        ProjectSettings projectSettings = store?.GetProjectSettings();

        // Distinct keeps a key that appears in several extras from giving more than one row.
        var extraKeys = GetExtraKeys(firstChrom).Distinct();
        foreach (string key in extraKeys)
        {
          PassportField field = projectSettings?.PassportFields.UserField.FirstOrDefault(f => f.Path == key);
          // A key is shown only when the project defines a user field with that path that is not
          // fixed and is visible. The row takes the field's display name and the first matching
          // extra's value.
          if (field != null && (field?.IsFixed == false) && (bool)field?.IsVisible)
          {
            string name = field.Name;
            string value = ((firstChrom?.Extras.FirstOrDefault(e => e.Key == key))?.Value?.ToString()) ?? "";
            Cells row = new Cells();
            row.AddCell(name, CellStyle.RU, "R");
            row.AddCell(value, CellStyle.RU, "R");
            table.Add(row);
          }
        }
      }

      // Показываем поле "Примечание"
      if (!string.IsNullOrEmpty(notes))
      {
        table.Add(new Cells(Resources.CommonInfoNotes, notes));
        subSection.AddKey("Notes", Resources.CommonInfoNotes);
      }

      // The table is attached only after all rows are added, and the single subsection is then
      // placed in the section.
      subSection.Table = table;
      section.AddSubSection(subSection);
      return section;
    }

    /// <summary>
    /// Returns the keys of extras in the "Input" group that have a value, leaving out
    /// "somePassportField". The list may hold repeated keys.
    /// </summary>
    private static List<string> GetExtraKeys(Chromatogram.Model.Chromatogram chromatogram)
    {
      return chromatogram.Extras.Where(e => e.Group == "Input" && e.Key != "somePassportField" && e.Value != null).Select(e => e.Key).ToList();
    }
  }
}
