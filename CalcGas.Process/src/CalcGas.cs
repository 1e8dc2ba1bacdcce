using System;
using System.Globalization;
using System.IO;

using Welnovel.Chromatogram.Model;
using Welnovel.Analytic3.SourceProcess;

namespace CalcGas
{
  [PluginExport("Rennodex.Chromatogram.CalcGas.Id")]
  public class CalcGas : BaseProcess
  {
    public const string id = "Rennodex.Chromatogram.CalcGas.Process";
    public const string SettingsKey = "CalcGasSettings";
    public const string FileName = "FileName";

    /// <summary>
    /// Тип расчета
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(ResourceEnumConverter))]
    public enum CalcType
    {
      C31369,
      C31371P1,
      C31371P7,
      C31371P7A,
      C31371P7Gr,
      C31371P7St
    }

    /// <summary>
    /// Конструктор
    /// </summary>
    public CalcGas() : base(Properties.Resources.ProcessName)
    {
      Use = PluginUse.CHROMATOGRAM;

      Icon = Properties.Resources.Plugin_Icon;
      Group = Properties.Resources.ProcessGroup;
      Id = CalcGas.id;

    }

    /// <summary>
    /// Возвращает файл хроматограммы из данных плагина.
    /// </summary>
    /// <param name="chromatogram">Хроматограмма.</param>
    /// <param name="curFileName">Имя текущего файла.</param>
    public static string GetFileName(Chromatogram chromatogram, string curFileName = null)
    {
      try
      {
        if (chromatogram == null)
        {
          return null;
        }

        Extra extra = chromatogram.Extras[FileName];
        if (extra == null)
        {
          return null;
        }

        string fileName = extra.Value as string;
        if (string.IsNullOrEmpty(fileName))
        {
          return null;
        }

        // With curFileName given, only the stored file name is kept and it is moved into
        // curFileName's folder. For example, "D:\old\a.chr" with "E:\new\b.chr" gives
        // "E:\new\a.chr".
        return string.IsNullOrEmpty(curFileName) ? fileName : Path.Combine(Path.GetDirectoryName(curFileName), Path.GetFileName(fileName));
      }
      catch (Exception)
      {
        // Any failure during lookup is reported as null, the same result as a missing file.
        return null;
      }
    }


    /// <summary>
    /// Запуск процесса
    /// </summary>
    protected override void Run(PluginData data, Extras settings, ILog log, Action checkChancel)
    {
      // The settings are read from the plugin data on every run, so changes made between runs take
      // effect.
      CalcGasSettings Settings = new CalcGasSettings(Id, data, settings);

      //Полный путь к папке экстрактора
      string appFolder = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Welnovel\Welnovel Gas 2", "AppFolder", null) ?? @"c:\Program Files (x86)\Welnovel\Welnovel Gas 2";
      //Полный путь к exe файлу расчета параметров газовыделения
      string exeFullFile = Path.Combine(appFolder, "Welnovel Gas 2.exe");

      //Проверка на наличие 
      if (!File.Exists(exeFullFile))
      {
        log.Error(Properties.Resources.ErrorGasNotFound, null);
        return;
      }

      string arguments = string.Empty;
      //Получить параметры хроматограммы
      string fileFullName = GetFileName(data.Package.Chromatogram);
      string fileName = Path.GetFileName(fileFullName);
      string folderPath = Path.GetDirectoryName(fileFullName);

      if (folderPath == null)
      {
        return;
      }

      // Strips the ".chromatograms" segment, so "/P=" names the folder above the chromatogram
      // storage folder and not the storage folder itself.
      folderPath = folderPath.Replace(Path.DirectorySeparatorChar + ".chromatograms", "");
      //Параметры командной строки. Точно соответствует "Welnovel Gas 2". Не менять !!!!!!!!!!!!!!!!

      string strCalcType = "\"/C=";
      // If the value matches no case, strCalcType stays as an unclosed "\"/C=" and is passed on as
      // is.
      switch (Settings.CalcType)
      {
        case CalcTypeEnum.C31369:
          strCalcType += "31369\" ";
          break;
        case CalcTypeEnum.C31371P1:
          strCalcType += "31371P1\" ";
          break;
        case CalcTypeEnum.C31371P7:
          strCalcType += "31371P7\" ";
          break;
        case CalcTypeEnum.C31371P7A:
          strCalcType += "31371P7A\" ";
          break;
        case CalcTypeEnum.C31371P7Gr:
          strCalcType += "31371P7Gr\" ";
          break;
        case CalcTypeEnum.C31371P7St:
          strCalcType += "31371P7St\" ";
          break;
      }

      int chromatogramCount = Settings.ChromatogramCount;
      string gasSettingsName = Settings.GasSettingsName;

      if (string.IsNullOrEmpty(gasSettingsName))
      {
        // Сообщить об отсутствии выбранных настроек расчета газовыделения
        log.Error(Properties.Resources.ErrorNotCalcSettings, null);
        return;
      }

      // When the flag is off, only a space is added, so the switch positions that follow keep
      // their separator.
      string isBackgroudProcess = Settings.IsBackgroudProcess ? "\"/A\" " : " ";

      // Always joined with a backslash, so a ReportFolder that already ends in one yields a
      // doubled separator.
      string outputFile = Settings.ReportFolder + @"\" + GetFileOutput(data.Package.Chromatogram, settings, Settings.ReportFile);

      //Выполнять расчет в режиме диагностики.Если добаить параметр "/D",
      //то формируется файл с расширением ".diag" и добавляется в перечень генерируемых файлов 
      //вместе с файлом результатов. Файл диагностики начинается строкой "diagnostic".
      //Если параметр отсутствует, то формируется файл с расширением ".log" и добавляется в перечень генерируемых файлов 
      //вместе с файлом результатов.Лог файл начинается строкой "info".
      //Этот файл можно переименовать в "txt", и он будет понятен любому пользователю.
      //Средствами хроматограммных систем его можно отображать в окне задач
      //как информацию для диагностики результатов анализа.
      string diagnostic = Settings.IsDiagnostic ? "\"/D\" " : " ";
      // "/M=CheckSignTool" //Расчет параметров газовыделения в режиме тестирования работоспособности "не заполненног" отчета         
      string isCheck = Settings.IsCheck ? "\"/M=CheckSignTool\"" : "";


      // The switch and the appends below fix the order and quoting of the switches. Each value is
      // wrapped as "/X=value" and followed by a space.
      arguments += strCalcType;
      arguments += "\"/P=" + EscapeArgument(folderPath) + "\" ";
      arguments += "\"/I=" + EscapeArgument(fileName) + "\" ";
      arguments += "\"/N=" + chromatogramCount + "\" ";
      arguments += "\"/S=" + EscapeArgument(gasSettingsName) + "\" ";
      arguments += isBackgroudProcess;
      arguments += "\"/O=" + EscapeArgument(outputFile) + "\" ";
      arguments += diagnostic;
      arguments += isCheck;

      // Запуск расчета параметров газовыделения
      var process = new System.Diagnostics.Process
      {
        StartInfo =
        {
          WorkingDirectory = appFolder,
          FileName = exeFullFile, //Полный путь к exe файлу расчета параметров газовыделения
          Arguments = arguments
        }
      };
      // Starts the process and returns without waiting. Its exit code and output are never read,
      // so a failed calculation is not reported here.
      process.Start();
    }

    /// <summary>
    /// Экранирование кавычек в значении параметра командной строки
    /// </summary>
    private static string EscapeArgument(string value)
    {
      if (string.IsNullOrEmpty(value))
      {
        return value;
      }
      // Only double quotes are escaped, as \". Backslashes before them are left as they are. For
      // example, 'a"b' becomes 'a\"b'.
      return value.Replace("\"", "\\\"");
    }

    /// <summary>
    /// Настройка имени файла для вывода отчета
    /// </summary>
    private string GetFileOutput(Chromatogram chromatogram, Extras settings, string fileName)
    {
      // Dashes are used because colons are not allowed in file names.
      fileName = fileName.Replace("%AnalysisDate%", string.Format("{0:yyyy-MM-dd HH-mm-ss}", chromatogram.AnalyseDate));
      fileName = fileName.Replace("%User%", string.Join("_", (chromatogram.User ?? "").Split(Path.GetInvalidFileNameChars())));
      // Sample and its fields are read without null checks, so a chromatogram with no Sample
      // throws here. An exception here ends Run before the process is started.
      fileName = fileName.Replace("%SampleName%", string.Join("_", (chromatogram.Sample.Name ?? "").Split(Path.GetInvalidFileNameChars())));
      fileName = fileName.Replace("%SampleLocation%", chromatogram.Sample.SamplingPlace);
      fileName = fileName.Replace("%Number%", chromatogram.Number.ToString(CultureInfo.InvariantCulture));
      return fileName;

    }


    public override void Init(PluginData data, Extras settings)
    {
      // The settings object is only created here and is never stored.
      CalcGasSettings Settings = new CalcGasSettings(Id, data, settings);
    }

  }
}
