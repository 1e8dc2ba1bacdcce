/*
 * Runs one batch operation, chosen by settings.Type, over the chromatograms in the first group of
 * the selection. The operations are processing by a sample, copying passport fields, building a
 * calibration method, exporting to a package archive or to MSD text files, importing files or
 * archives into a project, running reports and deleting files. Calculate checks the settings,
 * opens a data store for the store-based types and loads the sample when the type needs one, then
 * dispatches. Work on each chromatogram goes through CycleDest, which loads it and passes it to a
 * callback wrapped in AddResult. Every step writes to one shared StringBuilder log, and the
 * finally block publishes either a built UI element or that log as Result; NeedAbort on the
 * CalculationObject is polled between items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Welnovel.A4MSD.Data;
using Welnovel.A4MSD.Data.StoreUtils;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Analytic31.FileDataAcces;
using Welnovel.Analytic31.GroupProcessing.Properties;
using Welnovel.Analytic31.MSD;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Manager.Helpers;
using Welnovel.Chromatogram.Model;
using Welnovel.Controls.Common;
using Utils = Welnovel.Analytic31.CommonClasses.Utils;

namespace Welnovel.Analytic31.GroupProcessing
{
  /// <summary>
  /// Plugin calculation whose Settings object is created once in the constructor, returned by
  /// GetSettings and used by Calculate(param); everything else is driven from the protected
  /// Calculate overload.
  /// </summary>
  public class GroupProcess : DefaultCalculation, IExtendedExtension
  {
    /// <summary>
    /// Reset to 0 when a method is created, then raised to the largest destination Number seen by
    /// CreateMethod.
    /// </summary>
    int _maxNumber;     //Номер для хроматограммы

    public GroupProcess()
    {
      Settings = new GroupProcessSettings();
    }

    /// <summary>
    /// The completion hooks do nothing; this class publishes its outcome itself in the finally
    /// block of Calculate.
    /// </summary>
    protected override void CalculationComplete(ExecutedChromatogramPackageResultAsync resultAsync)
    {
    }

    protected override void ProcessBySampleComplete(ExecutedChromatogramPackageResultAsync resultAsync)
    {
    }

    protected override void ActionComplete(ExecutedResultAsync resultAsync)
    {
    }

    public override string Id
    {
      get
      {
        return "Welnovel.Analytic31.Calculation.GroupProcessing";
      }
    }

    public override string Name
    {
      get { return Resources.GroupProcess_Name_Групповая_обработка; }
    }

    /// <summary>Путь к иконке запуска плагина</summary>
    public override string Icon
    {
      get { return Resources.Extension_Icon; }
    }

    public GroupProcessSettings Settings { get; private set; }

    /// <summary>
    /// Получить устанавливаемые настройки для обработки
    /// </summary>
    public override BaseSettings GetSettings()
    {
      return Settings;
    }

    /// <summary>
    /// Обработка параметров
    /// </summary>
    public override void Calculate(CalculationObject param)
    {
      // Runs with the instance's own Settings; the overload below is the single entry point for
      // all operation types.
      Calculate(param, Settings);
    }

    /// <summary>
    /// Picks the provider string the data store is created from. For CreateMethod it takes the
    /// first chromatogram of the last group (the sample group when there are two); for other types
    /// it takes the first chromatogram of the first group. First() throws on an empty group, so
    /// this must run after the settings check.
    /// </summary>
    string GetLastChromatogramString(GroupProcessSettings settings)
    {
      return settings.Type == GroupProcessingType.CreateMethod
        ? ((SelectionInfo) settings).GroupsInfo.Last().Chromatograms.First()
        : ((SelectionInfo) settings).GroupsInfo.First().Chromatograms.First();
    }

    /// <summary>
    /// Works in two switches: the first handles the types that need a sample (ProcessBySample,
    /// SetupPassportFieldSample, CreateMethod), the second handles those that don't.
    /// SetupPassportFieldSample passes through both: the first fills the passport copy from the
    /// sample and the second writes it to every destination. ProcessBySample and CreateMethod match
    /// no case in the second switch.
    /// </summary>
    protected void Calculate(CalculationObject param, GroupProcessSettings settings)
    {
      // When set, this object replaces the text log as Result; it is assigned inside GUI calls
      // because it holds WPF elements, which must be created on the UI thread.
      object content = null;
      var sb = new StringBuilder();

      try
      {
        var type = settings.Type;

        // Invalid settings end the run here; the finally block still runs and shows the red error
        // text as Result.
        var errStr = CheckSettingsStr(settings);
        if (!String.IsNullOrEmpty(errStr))
        {
          GuiUtils.InvokeInGui(() => {
            content = new TextBlock{Text = errStr, Foreground = Brushes.Red, VerticalAlignment = VerticalAlignment.Top};
          });
          return;
        }

        IDataStore store = null;
        // Export and Import work on paths only and leave the store null; the branches that use the
        // store are the other types.
        if (settings.Type != GroupProcessingType.Export && settings.Type != GroupProcessingType.Import)
        {
          store = Welnovel.Analytic31.CommonClasses.Common.CreateStore(GetLastChromatogramString(settings));
        }

        SetInfinityProgress();

        // Passport values taken from the sample are written into this clone, which is what
        // SetPassportField later reads, rather than through settings.PassportCopy directly.
        var passportCopy = (GroupProcessSettingsPassportCopy) settings.PassportCopy.Clone();

        var sample = String.Empty;
        if (type == GroupProcessingType.ProcessBySample || type == GroupProcessingType.SetupPassportFieldSample || type == GroupProcessingType.CreateMethod)
        {
          // The sample is always the first chromatogram of the second group; CheckSettings demands
          // a non-empty second group for each of these three types.
          sample = ((SelectionInfo) settings).GroupsInfo[1].Chromatograms.First();
          State = String.Format(Resources.GroupProcess_Calculate_Загрузка_образца______0__, sample);
          // The -1 arguments take the place of the position and total that CycleDest passes when
          // it loads items in a sequence. A failed load throws; the finally block still publishes
          // the log collected so far.
          var sampleEx = LoadChromatogram(store, sample, LoadOptions.Full, -1, -1);
          if (sampleEx == null)
          {
            throw new Exception(Resources.GroupProcess_Calculate_Не_могу_загрузить_образец);
          }

          switch (type)
          {
              #region Process by sample   - Обработка по образцу

            // Each destination is loaded in full and processed against the sample by ProcessBy
            // with the stored ProcessBySampleSettings; a false result from ProcessBy stops the
            // loop through AddResult.
            case GroupProcessingType.ProcessBySample:
              sb.AppendLine(Resources.GroupProcess_Calculate_Обработка_хроматограмм_по_образцу_ + sample);
              sb.AppendLine();
              // The destinations are loaded in full; ProcessBy replaces their calculation options
              // with those taken from the sample.
              CycleDest(param, store, settings.GroupsInfo[0], LoadOptions.Full, 
                (p, providerString, packageEx) => AddResult(packageEx, providerString, sb, () => 
                  ProcessBy(p, store, providerString, sampleEx, packageEx, Storage.ProcessBySampleSettings.ProcessByMethod)));
              break;
            
              #endregion

              #region Setup passport

            // All six passport values are copied from the sample unconditionally; the Copy flags
            // on the clone decide later which of them reach the destinations.
            case GroupProcessingType.SetupPassportFieldSample:
              {
                var chr = sampleEx.Package.Chromatogram;

                passportCopy.Purpose = chr.Purpose;
                passportCopy.Operator = chr.User;
                passportCopy.SampleName = chr.Sample.Name;
                passportCopy.SamplingPlace = chr.Sample.SamplingPlace;
                passportCopy.Volume = chr.Sample.Volume;
                passportCopy.GradLevel = chr.GraduationLevelNumber;
              }
              break;
              
              #endregion

              #region Create method
              
            // Order matters here. The name is checked, the sample's graduation levels are checked,
            // and the sample is passed as its own destination so it becomes the method's base
            // chromatogram. Then each destination is processed by the sample and added to the
            // method, and finally the method is saved.
            case GroupProcessingType.CreateMethod:
            {
              _maxNumber = 0;
              var methodName = settings.CreateMethod.Name;
              if (String.IsNullOrEmpty(methodName))
              {
                throw new Analytic31Exception(Resources.GroupProcess_Calculate_Имя_метода_не_может_быть_пустым);
              }
              sb.AppendLine(Resources.GroupProcess_Calculate_Создание_метода_на_основе_образца_ + sample);

              if(!CheckGradLevels(sampleEx, settings))
              {
                sb.AppendLine(Resources.GroupProcess_Calculate_Проверка_градуировочных_уровней_в_образце_провалилась___);
                sb.AppendLine(Resources.GroupProcess_Calculate_Создание_метода_невозможно);
                // Leaves without a method; content stays null, so the finally block shows the log
                // with the failure lines.
                return;
              }

              var method = new ChromatogramPackage();
              // One parameter object is shared by every ProcessBySample call made while building
              // this method.
              var processParams = Logic.CreateDefault(TypeCombine.ProcessBySample);
              // Passing sampleEx twice makes CreateMethod take its "same package" path, which sets
              // method.Chromatogram instead of adding a copy.
              AddResult(sampleEx, sampleEx.ProviderString, sb, () => CreateMethod(param, store, settings, sampleEx, sampleEx, method, processParams, sb));

              CycleDest(param, store, settings.GroupsInfo[0], LoadOptions.Full, 
                (p, providerString, packageEx) => AddResult(packageEx, providerString, sb, () => CreateMethod(p, store, settings, sampleEx, packageEx, method, processParams, sb)));

              SetInfinityProgress();
              State = String.Format(Resources.GroupProcess_Calculate_Сохранение_метода__0_, methodName);
              var chr = method.Chromatogram;
              chr.AnalyseDate = DateTime.Now;
              // The method's number is derived from the sample: a sample numbered 7 gives a method
              // numbered 7000.
              chr.Number = sampleEx.Package.Chromatogram.Number * 1000;
              var fileName = SaveMethod(store, method, methodName);
              // The result panel shows the log plus a link to the saved method file.
              content = CreateMethodContent(sb, fileName);
            }
              break;

              #endregion
          }
        }

        // Handles the operations that need no sample, plus the second half of
        // SetupPassportFieldSample.
        switch (type)
        {
            #region Setup passport - Установка полей паспорта - процессинг - SetupPassportField (не требует указания образца)

          case GroupProcessingType.SetupPassportField:
          case GroupProcessingType.SetupPassportFieldSample:
          {
            sb.Append(Resources.GroupProcess_Calculate_Установка_полей_паспорта);
            if (type == GroupProcessingType.SetupPassportFieldSample)
            {
              sb.Append(Resources.GroupProcess_Calculate__из_образца_ + sample);
            }
            sb.AppendLine();
            // Writes a one-line summary of the fields to be set before the per-chromatogram lines.
            SetPassportField(sb, passportCopy);
            sb.AppendLine(Environment.NewLine);
            CycleDest(param, store, settings.GroupsInfo[0], LoadOptions.Full, 
              (p, providerString, packageEx) => AddResult(packageEx, providerString, sb, () => SetPassportField(p, store, providerString, packageEx, passportCopy)));
          }
            break;

            #endregion

            #region Export - Экспорт хроматограммы (когда обрабатываем хроматограммы в список)
            
          case GroupProcessingType.Export:
          {
            // Returns the first written text file for TxtMSD exports and null for archive exports.
            var exp = DoExport(param, settings, sb);
            GuiUtils.InvokeInGui(() => 
            {
              // For an archive, Result becomes a panel with a button that opens the archive and
              // the log below it. For TxtMSD the first text file is opened at once and content
              // stays null, so the plain log becomes Result.
              if (settings.Export.ExportType == ExportType.Zchrx)
              {
                var panel = new StackPanel();
                var button = new Button
                  {
                    Content = Resources.GroupProcess_Calculate_Показать_архив,
                    Margin = new Thickness(10),
                    HorizontalAlignment = HorizontalAlignment.Left
                  };
                UserControlClasses.SetWidth(button, 200);
                // The handler reads settings.Export.FileName when clicked, not when the button is
                // built.
                button.Click += (sender, args) =>
                  {
                    Utils.ShowFile(settings.Export.FileName);
                  };
                panel.Children.Add(button);
                panel.Children.Add(new ContentControl{Content = sb.ToString()});
                content = panel;
              }
              else if (settings.Export.ExportType == ExportType.TxtMSD)
              {
                Utils.ShowFile(exp);
              }
              
            });
          }
            break;
            
            #endregion

            #region Import - Импорт
            
          case GroupProcessingType.Import:
            {
              // The target project comes from the first group's Project, which CheckSettings
              // requires to be non-empty for Import.
              DoImport(param, ((SelectionInfo)settings).GroupsInfo[0].Project, settings.Import, sb);
            }
            break;
            #endregion

            #region Пакетная обработка

          case GroupProcessingType.Report:
            {
              DoReport(param, settings, sb, store);
            }
            break;

            #endregion

            #region Удаление

          case GroupProcessingType.Delete:
          {
            // Progress is updated before the abort check, so the item being aborted is already
            // counted. Example: 4 files give 25, 50, 75, 100.
            var all = ((SelectionInfo) settings).GroupsInfo[0].Chromatograms.Count;
            double counter = 0;
            using (SecureUser.TryImpersonate())
            {
              // Each provider string is turned into a file name; the main file is deleted first,
              // then its companion files. A failure on one item is logged and the loop moves on.
              foreach (var chromatograms in ((SelectionInfo) settings).GroupsInfo[0].Chromatograms)
              {
                counter++;
                Progress = 100*counter/all;
                if (param.NeedAbort) break;

                var fileName = FileDataUtils.GetFileNameFromProviderInfo(chromatograms);
                State = String.Format(Resources.GroupProcess_Calculate_Удаление_____0_, fileName);
                try
                {
                  DeleteFile(fileName, sb);
                  foreach (var additionFile in GetAdditionFiles(fileName))
                  {
                    if (param.NeedAbort) break;
                    DeleteFile(additionFile, sb);
                  }
                }
                catch (Exception ex)
                {
                  AddEvent(ex, Resources.GroupProcess_DoExport_Ошибка_удаления__0_, fileName);
                }
              }
            }
          }
            break;
            
            #endregion
        }
      }
      finally
      {
        // Runs on every exit, including early returns and exceptions, so Result is always set: the
        // UI element if one was built, otherwise the text log.
        Result = content ?? sb.ToString();
        State = Resources.GroupProcess_Calculate_Выполнено;
      }
    }

    /// <summary>
    /// A missing file is skipped without a log line; a deleted one is reported to ProjectJournal
    /// and logged. Errors are logged instead of thrown, so callers continue with the next file.
    /// </summary>
    private void DeleteFile(string fileName, StringBuilder sb)
    {
      try
      {
        if (!File.Exists(fileName)) return;

        File.Delete(fileName);
        ProjectJournal.ChromatogramRemoved(fileName);
        sb.AppendLine(String.Format(Resources.GroupProcess_Calculate_Удалено__0_, fileName));
      }
      catch (Exception ex)
      {
        AddEvent(ex, Resources.GroupProcess_DoExport_Ошибка_удаления__0_, fileName);
      }
    }

    /// <summary>
    /// Builds, on the UI thread, a vertical panel with the wrapped log text and a hyperlink to the
    /// method file. The link text and Tag hold the name after Utils.UnPrefix, and that Tag is what
    /// hyperLink_Click opens.
    /// </summary>
    public object CreateMethodContent(StringBuilder stringBuilder, string fileName)
    {
      StackPanel sPanel = null;
      GuiUtils.InvokeInGui(() =>
      {
        fileName = Utils.UnPrefix(fileName);

        sPanel = new StackPanel {Orientation = Orientation.Vertical};

        var sTextBlock = new TextBlock
          {
            TextWrapping = TextWrapping.Wrap,
            Text = stringBuilder.ToString()
          };

        sPanel.Children.Add(sTextBlock);

        var sEnd = new TextBlock();

        var hyperLink = new Hyperlink
        {
          Foreground = new SolidColorBrush(Color.FromRgb(0, 102, 204)),
        };
        hyperLink.Click += hyperLink_Click;
        hyperLink.Tag = fileName;

        hyperLink.Inlines.Add(new TextBlock { Text = fileName });

        sEnd.Inlines.Add(hyperLink);

        sPanel.Children.Add(sEnd);
      });

      return sPanel;
    }

    /// <summary>
    /// Opens the linked file and switches the view to Processing.
    /// </summary>
    void hyperLink_Click(object sender, RoutedEventArgs e)
    {
      var path = ((Hyperlink)sender).Tag as string;

      View.Open(path);
      View.ViewType = ViewType.Processing;
    }

    /// <summary>
    /// Imports each selected file by extension. .chrx files go to the project's chromatogram folder
    /// and .mthx files to its methods folder, each with its companion files. The archive extension
    /// is unpacked by UnPack. Any other extension is ignored but still counted in progress. One
    /// exception ends the whole import, because the catch sits outside the loop.
    /// </summary>
    void DoImport(CalculationObject param, string projectPath, GroupProcessSettingsImport settings, StringBuilder sb)
    {
      using (SecureUser.TryImpersonate())
      {
        try
        {
          double counter = 0;
          var items = settings.FileNames;
          if (items == null) return;
          var destChromatogram = FileDataUtils.GetChromatogramsDirectory(projectPath);
          var destMethod = FileDataUtils.GetMethodsDirectory(projectPath);
          var all = items.Length;

          foreach (var fileName in items)
          {
            if (param.NeedAbort) break;

            counter++;
            Progress = 100*counter/all;

            var extenstion = Path.GetExtension(fileName);
            // Path.GetExtension returns null only for a null name; a name with no extension gives
            // an empty string, which matches no branch and is skipped silently.
            if (extenstion == null)
            {
              ToSB(Resources.GroupProcess_DoImport_Непонятный_файл, fileName, sb);
              continue;
            }
            
            if (extenstion.EndsWith(".chrx", StringComparison.InvariantCultureIgnoreCase))
            {
              ToSB(Resources.GroupProcess_DoImport_Добавление_к_хроматограммам_, fileName, sb);
              AppendToFolder(destChromatogram, fileName, sb);
              AppendAdditionFiles(param, destChromatogram, fileName, sb);
            }
            else if (extenstion.EndsWith(".mthx", StringComparison.InvariantCultureIgnoreCase))
            {
              ToSB(Resources.GroupProcess_DoImport_Добавление_к_методам_, fileName, sb);
              AppendToFolder(destMethod, fileName, sb);
              AppendAdditionFiles(param, destMethod, fileName, sb);
            }
            else if (extenstion.EndsWith(ExportExtension.Zchrx, StringComparison.InvariantCultureIgnoreCase))
            {
              ToSB(Resources.GroupProcess_DoImport_Распаковка_архива, fileName, sb);
              UnPack(param, projectPath, fileName, sb);
            }
          }
        }
        catch (Exception ex)
        {
          AddEvent(ex, Resources.GroupProcess_DoImport_Ошибка_импорта);
        }
      }
    }

    /// <summary>
    /// Unpacks an archive through FileDataUtils.UnPack, passing an abort predicate, a callback that
    /// sets progress and logs each extracted file by extension, and an error callback that goes to
    /// AddEvent. Unknown extensions are logged as chromatograms.
    /// </summary>
    public void UnPackEx(CalculationObject param, string projectId, string fileName, StringBuilder sb)
    {
      FileDataUtils.UnPack(projectId, fileName,
        () => param.NeedAbort,
        (progress, outFileName) =>
          {
            Progress = progress;
            var extension = Path.GetExtension(outFileName);
            if(".mthx".Equals(extension, StringComparison.InvariantCultureIgnoreCase))
            {
              ToSB(Resources.GroupProcess_DoImport_Добавление_к_методам_, outFileName, sb);
            }
            else if(".chromatograms".Equals(extension, StringComparison.InvariantCultureIgnoreCase))
            {
              ToSB(Resources.GroupProcess_DoImport_Добавление_к_хроматограммам_, outFileName, sb);
            }
            else if(".methods".Equals(extension, StringComparison.InvariantCultureIgnoreCase))
            {
              ToSB(Resources.GroupProcess_DoImport_Добавление_к_методам_, outFileName, sb);
            }
            else if(".config".Equals(extension, StringComparison.InvariantCultureIgnoreCase))
            {
              ToSB(Resources.GroupProcess_UnPack_Распаковка_конфигурации, outFileName, sb);
            }
            else
            {
              ToSB(Resources.GroupProcess_DoImport_Добавление_к_хроматограммам_, outFileName, sb);
            } 
          }, 
        (ex, fName) => AddEvent(ex, fName));
    }

    /// <summary>
    /// Extracts each package entry into the project folder chosen by its extension: methods,
    /// chromatograms, config, or chromatograms by default. Entries without an extension are
    /// skipped, and an abort returns at once while the using block closes the package.
    /// </summary>
    public void UnPack(CalculationObject param, string projectId, string fileName, StringBuilder sb)
    {
      var destChromatogram = FileDataUtils.GetChromatogramsDirectory(projectId);
      var destMethod = FileDataUtils.GetMethodsDirectory(projectId);
      var config = FileDataUtils.GetConfigDirectory(projectId);

      using (Package pack = Package.Open(fileName))
      {
        // Entries are handled in name order. Example: a.chrx.chromatograms sorts before
        // a.chrx.stream.chromatograms, since 'c' comes before 's', so a main file is written
        // before a properties entry that belongs to it.
        var names = pack.GetStreamNames().OrderBy(a => a);
        var all = names.Count();
        double counter = 0;
        foreach (var streamName in names)
        {
          if (param.NeedAbort) return;

          counter++;
          Progress = 100 * counter / all;

          var extension = Path.GetExtension(streamName);
          if (string.IsNullOrEmpty(extension))
          {
            continue;
          }
          var inStream = pack.GetStream(streamName);
          string outFileName;
          if (extension.EndsWith(".mthx"))
          {
            outFileName = Path.Combine(destMethod, streamName);
            ToSB(Resources.GroupProcess_DoImport_Добавление_к_методам_, outFileName, sb);
            AppendToFolder(destMethod, inStream, outFileName, sb);
          }
          else if (extension.EndsWith(".chromatograms"))
          {
            // The extension suffix is passed to FileDataUtils.CutString before joining. When the
            // resulting name ends in .stream, as DoExport names property entries, AppendToFolder
            // writes the data into that file's properties0 stream instead of a file.
            outFileName = Path.Combine(destChromatogram, FileDataUtils.CutString(streamName, ".chromatograms"));
            ToSB(Resources.GroupProcess_DoImport_Добавление_к_хроматограммам_, outFileName, sb);
            AppendToFolder(destChromatogram, inStream, outFileName, sb);
          }
          else if (extension.EndsWith(".methods"))
          {
            outFileName = Path.Combine(destMethod, FileDataUtils.CutString(streamName, ".methods"));
            ToSB(Resources.GroupProcess_DoImport_Добавление_к_методам_, outFileName, sb);
            AppendToFolder(destMethod, inStream, outFileName, sb);
          }
          else if (extension.EndsWith(".config"))
          {
            outFileName = Path.Combine(config, FileDataUtils.CutString(streamName, ".config"));
            // A config entry is written only if its resolved path stays under the config folder
            // and FileDataUtils.Filter does not exclude it.
            if (IsInsideFolder(config, outFileName) && !FileDataUtils.Filter(outFileName))
            {
              ToSB(Resources.GroupProcess_UnPack_Распаковка_конфигурации, outFileName, sb);
              AppendToFolder(config, inStream, outFileName, sb);

              var file = Path.GetFileName(outFileName);
              // A restored settings.xml is announced through a global communication channel under
              // the key ProjectSettingsFileName.
              if (!string.IsNullOrEmpty(file) && file.Equals("settings.xml", StringComparison.InvariantCultureIgnoreCase))
              {
                using (var globalCommunication = Utils.CreateGlobalCommunication())
                {
                  globalCommunication.Send("ProjectSettingsFileName", outFileName);
                }
              }
            }
          }
          else
          {
            outFileName = Path.Combine(destChromatogram, streamName);
            ToSB(Resources.GroupProcess_DoImport_Добавление_к_хроматограммам_, outFileName, sb);
            AppendToFolder(destChromatogram, inStream, outFileName, sb);
          }
          // Disposed here for every entry that reached GetStream; AppendToFolder catches its own
          // errors, so this line is reached.
          inStream.Dispose();
        }
      }
    }

    /// <summary>
    /// Joins text and argument with a space and sends the same line to State and the log.
    /// </summary>
    void ToSB(string text, string arg, StringBuilder sb)
    {
      var s = text + " " + arg;
      State = s;
      sb.AppendLine(s);
    }

    /// <summary>
    /// Copies each companion file of fileName that exists into the same folder; missing ones are
    /// skipped and an abort stops the loop.
    /// </summary>
    void AppendAdditionFiles(CalculationObject param, string folder, string fileName, StringBuilder sb)
    {
      foreach (var additionFileName in GetAdditionFiles(fileName))
      {
        if (param.NeedAbort) return;

        if (File.Exists(additionFileName))
        {
          sb.AppendLine(fileName);
          AppendToFolder(folder, additionFileName, sb);
        }
      }
    }

    /// <summary>
    /// Copies a file into the folder under its own name through the stream overload, which replaces
    /// an existing target. Afterwards it copies the source's properties0 stream onto the new file,
    /// so the stream is attached after the file is recreated. Errors are logged, not thrown.
    /// </summary>
    void AppendToFolder(string folder, string fileName, StringBuilder sb)
    {
      try
      {
        var name = Path.Combine(folder, Path.GetFileName(fileName));
        using (var inStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {
          AppendToFolder(folder, inStream, name, sb);
        }
        var inNtfsStream = GetCromatogramNTFSStream(fileName, true);
        if (inNtfsStream != null)
        {
          var outNtfsStream = GetCromatogramNTFSStream(name, false);
          if (outNtfsStream != null)
          {
            inNtfsStream.CopyTo(outNtfsStream);
            outNtfsStream.Dispose();
          }
          inNtfsStream.Dispose();
        }
      }
      catch (Exception ex)
      {
        AddEvent(ex, fileName);
      }
    }

    /// <summary>
    /// Resolves both paths to full form and checks the prefix case-insensitively. A separator is
    /// appended so a sibling folder with a longer name does not match: root C:\p\cfg\ rejects
    /// C:\p\cfg2\a.xml. An empty folder means the current directory.
    /// </summary>
    private static bool IsInsideFolder(string folder, string path)
    {
      var root = Path.GetFullPath(String.IsNullOrEmpty(folder) ? "." : folder);
      if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
      {
        root += Path.DirectorySeparatorChar;
      }
      return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Writes a stream to outFileName. A path outside the folder throws an IOException that the
    /// catch below logs, so nothing is written. The folder is created if needed. A name ending in
    /// .stream goes into the properties0 stream of the file named without that suffix and no file
    /// is created. Otherwise an existing file is deleted, with a journal removal for chromatograms,
    /// and a new file is created and journaled.
    /// </summary>
    void AppendToFolder(string folder, Stream stream, string outFileName, StringBuilder sb)
    {
      try
      {
        if (!IsInsideFolder(folder, outFileName))
        {
          throw new IOException(outFileName);
        }
        if(!Directory.Exists(folder))
        {
          Directory.CreateDirectory(folder);
        }
        if (outFileName.EndsWith(".stream"))
        {
          var outNtfsStream = GetCromatogramNTFSStream(FileDataUtils.CutString(outFileName, ".stream"), false);
          if(outNtfsStream != null)
          {
            stream.CopyTo(outNtfsStream);
            outNtfsStream.Dispose();
          }
          return;
        }
        else if (File.Exists(outFileName))
        {
          sb.AppendLine(String.Format(Resources.GroupProcess_AppendToFolder_Удаление_файла__0_, outFileName));
          File.Delete(outFileName);
          if(FileDataUtils.IsChromatogram(outFileName))
          {
            ProjectJournal.ChromatogramRemoved(outFileName);
          }
        }
        using (var outStream = new FileStream(outFileName, FileMode.Create, FileAccess.Write, FileShare.Read))
        {
          stream.CopyTo(outStream);
          if (FileDataUtils.IsChromatogram(outFileName))
          {
            ProjectJournal.ChromatogramCreated(outFileName);
          }
        }
      }
      catch (Exception ex)
      {
        AddEvent(ex, outFileName);
      }
    }

    /// <summary>
    /// Lazily yields companion names built by changing the extension: a.chrx gives a.msdx, a.msr,
    /// then one name per 3D channel extension. The files may not exist, so callers check before
    /// using them.
    /// </summary>
    public IEnumerable<string> GetAdditionFiles(string fileName)
    {
      yield return Path.ChangeExtension(fileName, ".msdx");
      yield return Path.ChangeExtension(fileName, ".msr");
      foreach (var additional in FileDataUtils.GetAllChannel3DExtension())
      {
        yield return Path.ChangeExtension(fileName, additional);
      }
    }

    /// <summary>
    /// Opens the file's properties0 alternate stream, reading an existing one in read mode or
    /// creating or truncating it in write mode. It returns null when the stream can't be opened,
    /// and the caller owns and disposes the returned stream.
    /// </summary>
    Stream GetCromatogramNTFSStream(string fileName, bool read)
    {
      FileStream stream;
      Ntfs.TryCreateFileStream(fileName + ":properties0", read ? FileMode.Open : FileMode.Create,
        read ? FileAccess.Read : FileAccess.Write,
        read ? FileShare.ReadWrite : FileShare.Read, out stream);
      if(stream == null)
      {
        return null;
      }
      stream.Position = 0;
      return stream;
    }

    /// <summary>
    /// For archive exports it deletes any old output, then adds each chromatogram to a new package:
    /// its properties stream as name + ".stream" + subFolder if non-empty, then the main file and
    /// companion files. Non-filtered project config files follow. On abort the partial archive is
    /// deleted after the package is closed. It returns null; TxtMSD exports are delegated and
    /// return a path.
    /// </summary>
    String DoExport(CalculationObject param, GroupProcessSettings settings, StringBuilder sb)
    {
      if (settings.Export.ExportType == ExportType.TxtMSD)
      {
        return DoExportTxt(param, settings, sb);
      }

      var gcs = ((SelectionInfo) settings).GroupsInfo[0];
      var outputFile = settings.Export.FileName;
      var all = gcs.Chromatograms.Count;
      double counter = 0;

      if (File.Exists(outputFile))
      {
        sb.AppendLine(String.Format(Resources.GroupProcess_DoExport_Удаление____0__, outputFile));
        File.Delete(outputFile);
      }

      sb.AppendLine(String.Format(Resources.GroupProcess_DoExport_Создание______0__, outputFile));
      using(var outFileStream = new FileStream(outputFile, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
      using (var pack = Package.Open(outFileStream, FileMode.Create))
      {
        foreach (var chromatogram in gcs.Chromatograms)
        {
          if (param.NeedAbort) break;

          var fileName = FileDataUtils.GetFileNameFromProviderInfo(chromatogram);
          // Without a subfolder the entry name is just the file name.
          var subFolder = FileDataUtils.GetProjectSubFolder(chromatogram) ?? String.Empty;

          counter++;
          Progress = 100*counter/all;

          var ntfsStream = GetCromatogramNTFSStream(fileName, true);
          if (ntfsStream != null && ntfsStream.Length > 0)
          {
            using (var outStream = pack.CreateStream(Path.GetFileName(fileName) + ".stream" + subFolder))
            {
              ntfsStream.CopyTo(outStream);
            }
            ntfsStream.Dispose();
          }

          if (param.NeedAbort) break;

          AddToPackage(pack, fileName, subFolder, sb);

          foreach (var addFile in GetAdditionFiles(fileName))
          {
            if (param.NeedAbort) break;
            AddToPackage(pack, addFile, subFolder, sb);
          }
        }

        var config = FileDataUtils.GetConfigDirectory(gcs.Project);
        var files = Directory.EnumerateFiles(config);
        foreach (var file in files)
        {
          if (param.NeedAbort) break;
          if (FileDataUtils.Filter(file)) continue;
          var subFolder = FileDataUtils.GetProjectSubFolder(file);
          AddToPackage(pack, file, subFolder, sb);
        }
      }
      if (param.NeedAbort)
      {
        try
        {
          File.Delete(outputFile);
        }
        catch (Exception exc)
        {
          AddEvent(exc, Resources.GroupProcess_DoExport_Ошибка_удаления__0_, outputFile);
        }
      }
      return null;
    }

    /// <summary>
    /// Creates a new empty folder with a random name under the system temp path; nothing here
    /// removes it.
    /// </summary>
    public string GetTemporaryDirectory()
    {
      var tempFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
      Directory.CreateDirectory(tempFolder);
      return tempFolder;
    }

    /// <summary>
    /// Writes one ASCII text file per chromatogram with MSD data into a fresh temp folder;
    /// chromatograms without data get a "- name" log line. Each scan becomes one line: begin time,
    /// then " (x;y)" per point, formatted with the current culture. Example: time 1.5 with points
    /// (50;1200) and (51;300) gives "1.5 (50;1200) (51;300)". It returns the first file written, or
    /// an empty string if none.
    /// </summary>
    string DoExportTxt(CalculationObject param, GroupProcessSettings settings, StringBuilder sb)
    {
      var gcs = ((SelectionInfo) settings).GroupsInfo[0];

      var all = gcs.Chromatograms.Count;
      double counter = 0;

      var path = GetTemporaryDirectory();
      var firstTxt = string.Empty;

      foreach (var chromatogram in gcs.Chromatograms)
      {
        if (param.NeedAbort) break;

        var fileName = MSDataUtils.GetMsdFileName(FileDataUtils.GetFileNameFromProviderInfo(chromatogram));
        
        var msdData = MSDataUtils.LoadFromFile(fileName);
        counter++;
        Progress = 100*counter/all;

        if (msdData == null)
        {
          sb.AppendLine(string.Format("- {0}", fileName));
          continue;
        }

        var scans = msdData.EnumerateAllScans();

        var newFileName = Path.Combine(path, Path.GetFileNameWithoutExtension(fileName) + ".txt");
        if(string.IsNullOrEmpty(firstTxt))
        {
          firstTxt = newFileName;
        }
        using (var writer = new StreamWriter(newFileName, false, Encoding.ASCII))
        {
          foreach (var scanInterface in scans)
          {
            var builder = new StringBuilder();
            builder.Append(scanInterface.BeginTime);
            for (var i = 0; i < scanInterface.Count; i++)
            {
              builder.Append(string.Format(" ({0};{1})", scanInterface.ArX[i], scanInterface.ArY[i]));
            }
            writer.WriteLine(builder.ToString());
          }
        }
      }
      return firstTxt;
    }

    /// <summary>
    /// Adds an existing file as a package entry named file name + subFolder; a missing file is
    /// skipped silently and errors are logged rather than thrown.
    /// </summary>
    void AddToPackage(Package package, string fileName, string subFolder, StringBuilder sb)
    {
      if (!File.Exists(fileName)) return;

      try
      {
        State = fileName;
        sb.AppendLine(fileName);
        using (var outStream = package.CreateStream(Path.GetFileName(fileName) + subFolder))
        {
          using (var inStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
          {
            inStream.CopyTo(outStream);
          }
        }
      }
      catch (Exception ex)
      {
        AddEvent(ex, Resources.GroupProcess_AddToPackage_Ошибка_загрузки__0_, fileName);
      }
    }

    /// <summary>
    /// Checks each distinct configured level once. The check fails if any permanent peak on an
    /// integrable channel has fewer graduation levels than that number. Example: level 3 with a
    /// peak holding 2 levels returns false, while level 0 always passes.
    /// </summary>
    bool CheckGradLevels(ChromatogramPackageEx sample, GroupProcessSettings settings)
    {
      var gradLevels = settings.GradLevels;
      var setGradLevel = new List<int>();
      var channels = sample.Package.Chromatogram.Channels.Where(a => a.IsIntegrable).ToList();
      foreach (var gradLevel in gradLevels)
      {
        var level = gradLevel.Level;
        if (setGradLevel.Contains(level)) continue;
        setGradLevel.Add(level);
        foreach (var channel in channels)
        {
          var peaks = channel.Peaks.Where(a => a.IsPermanent).ToList();
          foreach(var peak in peaks)
          {
            if (peak.GraduationLevels.Length < level)
            {
              return false;
            }
          }
        }
      }
      return true;
    }

    /// <summary>
    /// For the sample itself, its chromatogram becomes the method base and is saved only if its
    /// purpose changed to Calibration. Any other destination is processed by the sample, given its
    /// configured graduation level when above 0, added to the method and always saved. An exception
    /// or abort returns false, which ends CycleDest's loop through AddResult.
    /// </summary>
    bool CreateMethod(CalculationObject param, IDataStore store, GroupProcessSettings settings, 
      ChromatogramPackageEx sample, ChromatogramPackageEx packageEx, ChromatogramPackage method, 
      ProcessBySampleParams processParams, StringBuilder sb)
    {
      try
      {
        if (param.NeedAbort) return false;

        var dest = packageEx.Package.Chromatogram;
        _maxNumber = Math.Max(dest.Number, _maxNumber);

        var wantPurpose = ChromatogramPurpose.Calibration;

        var needSave = false;
        if (dest.Purpose != wantPurpose)
        {
          sb.AppendLine(Resources.GroupProcess_CreateMethod_Смена_назначения_хроматограммы_ + packageEx.ProviderString + Resources.GroupProcess_CreateMethod__на_ + 
            wantPurpose.ConvertToString());
          dest.Purpose = wantPurpose;
          needSave = true;
        }

        var notChange = (sample == packageEx);
        if (notChange)
        {
          method.Chromatogram = dest;
        }
        else
        {
          Logic.ProcessBySample(sample.Package.Chromatogram, dest, processParams);
        }
        // Levels are matched by provider string; the first match wins, and a missing match leaves
        // the level untouched.
        var level = settings.GradLevels.FirstOrDefault(a => a.Key == packageEx.ProviderString);
        if(level != null && level.Level > 0)
        {
          if(dest.SetGradLevel(level.Level))
          {
            sb.AppendLine(string.Format(Resources.GroupProcess_CreateMethod_Установк_градуировочного_уровня___0___для___1__, level.Level, packageEx.ProviderString));
          }
          else
          {
            var s = string.Format(Resources.GroupProcess_CreateMethod_Ошибка_установки_градуировочного_уровня___0___для___1__, level.Level, packageEx.ProviderString);
            sb.AppendLine(s);
            AddEvent(s);
          }
        }
        if (!notChange)
        {
          method.AddChromatogram(dest);
        }
        if ((notChange && needSave) || (!notChange))
        {
          sb.AppendLine(String.Format(Resources.GroupProcess_CreateMethod_Сохранение__0_, packageEx.ProviderString));
          SaveChromatogram(store, packageEx);
        }
      }
      catch (Exception ex)
      {
        AddEvent(ex, packageEx.ProviderString);
        return false;
      }

      return true;
    }

    /// <summary>
    /// Logs "processed" or "skipped" with the text. A null package, meaning the load failed, skips
    /// func and returns true so the loop continues; a false from func is logged as skipped and
    /// returned, which stops CycleDest.
    /// </summary>
    bool AddResult(ChromatogramPackageEx packageEx, string text, StringBuilder sb, Func<bool> func)
    {
      var available = packageEx != null;
      var result = (packageEx == null || func());
      var comment = available && result
        ? Resources.GroupProcess_AddResult_Обработано
        : Resources.GroupProcess_AddResult_Пропущено;
      sb.AppendLine(string.Format("{0} {1}", comment, text));
      return result;
    }

    /// <summary>
    /// Цикл по хроматограммам
    /// </summary>
    void CycleDest(CalculationObject param, IDataStore store, GroupChromatogramInfo dest, LoadOptions options, 
      Func<CalculationObject, string, ChromatogramPackageEx, bool> func)
    {
      // Loads each provider string with the given options and passes it to func, setting progress
      // and state first. Example: 4 items give 25, 50, 75, 100. The loop stops on abort or when
      // func returns false.
      var count = dest.Chromatograms.Count;
      double counter = 0;
      foreach (var providerString in dest.Chromatograms)
      {
        counter++;
        Progress = 100*counter/count;
        State = String.Format(Resources.GroupProcess_CycleDest_Обработка_____0___1_____2__, counter, count, providerString);
        if (param.NeedAbort) break;
        if (!func(param, providerString, LoadChromatogram(store, providerString, options, counter, count))) break;
      }
    }

    /// <summary>
    /// Copies processing from the sample package into the destination, recalculates with the
    /// project settings and saves. An abort between any two stages returns false before saving.
    /// </summary>
    bool ProcessBy(CalculationObject param, IDataStore store, string providerString, ChromatogramPackageEx sample, ChromatogramPackageEx dest, ProcessBySampleParams processParams)
    {
      if (param.NeedAbort) return false;
      var sampleSource = sample.Package;
      var destSource = dest.Package;
      Logic.ProcessBySample(sampleSource, destSource, processParams);
      if (param.NeedAbort) return false;
      ExecuteCalc(dest, store.GetProjectSettings());
      if (param.NeedAbort) return false;
      SaveChromatogram(store, providerString, dest);
      return true;
    }


    /// <summary>
    /// Applies only the fields whose Copy flag is set; a graduation level is followed by
    /// SetupGraduationLevel. The chromatogram is saved in every case except abort.
    /// </summary>
    bool SetPassportField(CalculationObject param, IDataStore store, string providerString, ChromatogramPackageEx dest, GroupProcessSettingsPassportCopy copyParam)
    {
      if (param.NeedAbort) return false;

      var destChromatogram = dest.Package.Chromatogram;

      if(copyParam.CopyGradLevel)
      {
        destChromatogram.GraduationLevelNumber = copyParam.GradLevel;
        GraduationLevelController.SetupGraduationLevel(destChromatogram);
      }
      if(copyParam.CopyOperator)
      {
        destChromatogram.User = copyParam.Operator;
      }
      if(copyParam.CopyPurpose)
      {
        destChromatogram.Purpose = copyParam.Purpose;
      }
      if(copyParam.CopySampleName)
      {
        destChromatogram.Sample.Name = copyParam.SampleName;
      }
      if(copyParam.CopySamplingPlace)
      {
        destChromatogram.Sample.SamplingPlace = copyParam.SamplingPlace;
      }
      if (copyParam.CopyVolume)
      {
        destChromatogram.Sample.Volume = copyParam.Volume;
      }

      SaveChromatogram(store, providerString, dest);

      return true;
    }

    /// <summary>
    /// Builds the summary of the selected fields. The first entry gets an empty comma and later
    /// ones a ",", so two fields give ` A = "2", B = "5"`.
    /// </summary>
    void SetPassportField(StringBuilder sb, GroupProcessSettingsPassportCopy copyParam)
    {
      var comma = String.Empty;

      if (copyParam.CopyGradLevel)
      {
        sb.Append(BuildString(Resources.GroupProcess_SetPassportField_Градуировочный_уровень, copyParam.GradLevel, ref comma));
      }
      if (copyParam.CopyOperator)
      {
        sb.Append(BuildString(Resources.GroupProcess_SetPassportField_Оператор, copyParam.Operator, ref comma));
      }
      if (copyParam.CopyPurpose)
      {
        sb.Append(BuildString(Resources.GroupProcess_SetPassportField_Назначение, Welnovel.Controls.Common.Enums.ConvertToString(copyParam.Purpose), ref comma));
      }
      if (copyParam.CopySampleName)
      {
        sb.Append(BuildString(Resources.GroupProcess_SetPassportField_Название_пробы, copyParam.SampleName, ref comma));
      }
      if (copyParam.CopySamplingPlace)
      {
        sb.Append(BuildString(Resources.GroupProcess_SetPassportField_Место_отбора, copyParam.SamplingPlace, ref comma));
      }
      if (copyParam.CopyVolume)
      {
        sb.Append(BuildString(Resources.GroupProcess_SetPassportField_Объём, copyParam.Volume.ToString(), ref comma));
      }
    }

    [Localizable(false)]
    private string BuildString(string parameterName, object value, ref string comma)
    {
      var result = string.Format("{0} {1} = \"{2}\"", comma, parameterName, value);
      comma = ",";
      return result;
    }

    /// <summary>
    /// Builds MSD channels first, logging a failure and carrying on. It then fills pluginData, a
    /// new object when none is given, with this package's data and runs the processing. Error-type
    /// Messages are logged afterwards. A pluginData passed in, such as DoReport's shared one, is
    /// overwritten for each chromatogram.
    /// </summary>
    void ExecuteCalc(ChromatogramPackageEx packageEx, ProjectSettings projectSettings, Chromatogram.Model.PluginData pluginData = null)
    {
      try
      {
        MsdWork.BuildMSDChannels(packageEx.Package, packageEx.MSDData as IMSData);
      }
      catch (Exception tt)
      {
        AddEvent(tt, Resources.GroupProcess_ExecuteCalc_Ошибка_построение_МСД_канала__0_, packageEx.ProviderString);
      }

      if (pluginData == null)
      {
        pluginData = new Chromatogram.Model.PluginData();
      }
      pluginData.Package = packageEx.Package;
      pluginData.MSDData = packageEx.MSDData;
      pluginData.IsLastInGroup = packageEx.IsLastInGroup;
      DataProcessing.ExecuteCalc(this, pluginData, projectSettings, false);

      foreach (var message in Messages)
      {
        if (message.Type == MessageType.Error)
        {
          AddEvent(new Exception(), "{0}: {1}", message.Source, message.Description);
        }
      }
    }

    /// <summary>
    /// Ошибки настроек одной строкой (null, если ошибок нет)
    /// </summary>
    public static string CheckSettingsStr(GroupProcessSettings settings)
    {
      // Returns null when there are no errors, otherwise one "* text" line per error.
      var errors = CheckSettings(settings);
      if (!errors.Any()) return null;

      var builder = new StringBuilder();
      foreach (var error in errors)
      {
        builder.AppendLine(string.Format("* {0}", error.ErrorStr));
      }
      // Drops the final two characters, the trailing newline on Windows, so the text doesn't end
      // with an empty line.
      return builder.ToString(0, builder.Length - 2);
    }

    /// <summary>
    /// Проверка настроек на корректность
    /// </summary>
    public static IEnumerable<GPError> CheckSettings(GroupProcessSettings settings)
    {
      // Collects every problem instead of stopping at the first. Import is the only type allowed
      // an empty first group but needs a project and files; an archive export needs a file name
      // while TxtMSD does not; sample types need a sample.
      if (settings == null) return new []{new GPError(GroupProcessSettingsErrors.SettingsEmpty, "Настройки пусты (SETTINGS EMPTY)")};

      var destChroms = ((SelectionInfo) settings).GroupsInfo[0];
      var sampleChroms = ((SelectionInfo) settings).GroupsInfo[1];

      var ret = new List<GPError>();

      var type = settings.Type;
      if (!destChroms.Chromatograms.Any() && type != GroupProcessingType.Import)
      {
        ret.Add(new GPError(GroupProcessSettingsErrors.NoSelectDestChroms, Resources.GroupProcessSettingsErrors_NoSelectDestChroms));
      }

      if (type == GroupProcessingType.ProcessBySample || type == GroupProcessingType.SetupPassportFieldSample || type == GroupProcessingType.CreateMethod)
      {
        if (!sampleChroms.Chromatograms.Any())
        {
          ret.Add(new GPError(GroupProcessSettingsErrors.NoSelectSampleChrom, Resources.GroupProcessSettingsErrors_NoSelectSampleChrom));
        }
      }
      if (type == GroupProcessingType.SetupPassportField || type == GroupProcessingType.SetupPassportFieldSample)
      {
        if (!settings.PassportCopy.GetIsAnyFieldSelected())
        {
          ret.Add(new GPError(GroupProcessSettingsErrors.NoSelectPassportFieldToCopy, Resources.GroupProcessSettingsErrors_NoSelectPassportFieldToCopy));
        }
      }
      if (type == GroupProcessingType.Export)
      {
        var exportSettings = settings.Export;
        if (exportSettings.ExportType == ExportType.Zchrx && String.IsNullOrEmpty(exportSettings.FileName))
        {
          ret.Add(new GPError(GroupProcessSettingsErrors.NoExportFileName, Resources.GroupProcessSettingsErrors_NoExportFileName));
        }
      }
      if (type == GroupProcessingType.Import)
      {
        var importSettings = settings.Import;
        if (importSettings.FileNames == null || !importSettings.FileNames.Any())
        {
          ret.Add(new GPError(GroupProcessSettingsErrors.NoImportFiles, Resources.GroupProcessSettingsErrors_NoImportFiles));
        }
        if (String.IsNullOrEmpty(destChroms.Project))
        {
          ret.Add(new GPError(GroupProcessSettingsErrors.NoImportProject, Resources.GroupProcessSettingsErrors_NoImportProject));
        }
      }
      if(type == GroupProcessingType.Report && settings.ReportSettings.IsWrongReportMode())
      {
        ret.Add(new GPError(GroupProcessSettingsErrors.WrongReportMode, Resources.GroupProcessSettingsErrors_WrongReportMode));        
      }

      return ret;
    }


    /// <summary>
    /// Иконка для плагина
    /// </summary>
    public System.Drawing.Icon IconForDesctop
    {
      get
      {
        return Resources.Welnovel_Analytic31_GroupProcessing;
      }
    }

    /// <summary>
    /// Выполнение пакетной обработки
    /// </summary>
    /// <param name="param">object</param>
    /// <param name="settings">Параметры пакетной обработки </param>
    /// <param name="sb">StringBuilder</param>
    private void DoReport(CalculationObject param, GroupProcessSettings settings, StringBuilder sb, IDataStore store)
    {
      // Runs the report on every destination using the shared ProcessesUtils.PluginData; a failed
      // report returns false and ends the loop.
      sb.AppendLine(Resources.GroupProcess_DoReport_Групповой_отчёт);
      sb.AppendLine();
      var pluginData = ProcessesUtils.PluginData;

      CycleDest(param, store, settings.GroupsInfo[0], LoadOptions.Full,
          (p, providerString, packageEx) => AddResult(packageEx, providerString, sb, () =>
            PrintReport(packageEx, store.GetProjectSettings(), settings.ReportSettings, pluginData)));
    }

    /// <summary>
    /// Печать отчета
    /// </summary>
    /// <param name="packEx">Хроматограмма</param>
    bool PrintReport(ChromatogramPackageEx packEx, ProjectSettings projectSettings, GroupProcessReportSettings reportSettings, Chromatogram.Model.PluginData pluginData)
    {
      // Sets the user info, clears the process list, then enables the report from
      // DataProcessing.CheckReport and sets its extras before ExecuteCalc runs. Nothing is saved
      // by this path, and errors are logged with false returned.
      try
      {
        var chrom = packEx.Package.Chromatogram;
        chrom.UserInfo = reportSettings.UserInfo;
        chrom.Processes.Clear();
        var rep = DataProcessing.CheckReport(chrom, true);
        rep.IsEnabled = true;
        rep.Extras = reportSettings.Extras;

        ExecuteCalc(packEx, projectSettings, pluginData);

        return true;
      }
      catch (Exception ex)
      {
        AddEvent(ex, Resources.GroupProcess_PrintReport_Ошибка_печати__0_, packEx.Package.Chromatogram.Provider);
        return false;
      }
    }
  }
}
