/*
 * Implements the handlers behind a group of view commands: showing or hiding a graph marker,
 * removing peaks and refining retention values on integrable channels, noise calculation and its
 * settings dialog, saving, applying and removing standard samples, deleting and editing caches,
 * cleaning the package, resetting stored view settings, the report toggle, the formula editor, the
 * default process queue, and a console opened by typed key sequences. Most handlers start from the
 * current ChromatogramPackage, write to StaticLog, and catch exceptions into the log instead of
 * rethrowing. The standard-sample commands rebuild their menus through FillTheseMenu after the
 * project's sample list changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Windows;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Analytic31.UserControls.SpecialControls;
using Welnovel.Analytic31.UserControls.SpecialControls.Menu;
using Welnovel.Chromatogram.Checkup.Process.UI;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Analytic31.UserControls.Windows;
using Welnovel.Chromatogram.Checkup.Process;
using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.ViewModel.Classes;
using Welnovel.Analytic31.ViewModel.Properties;
using Welnovel.Analytic31.ViewModel.UserControls.SmartReport;
using Welnovel.Analytic31.ViewModel.Windows;
using Welnovel.Analytic31.WcfPanelConnection;
using Welnovel.Chromatogram.SmartReport.Process;
using Process = Welnovel.Chromatogram.Model.Process;

namespace Welnovel.Analytic31.ViewModel
{
	public partial class Analytic31View : BaseAsyncCalculation, IWeakEventListener, IAnalytic31ViewGui
	{
		#region "Реализация команды ShowHideMarker"
		public IAnalytic31Command ShowHideMarker { get; private set; }

		/// <summary>
		/// Marker holds NaN while no marker is shown. To show one, it is placed at the middle of
		/// the visible X range (MinX 2 and MaxX 10 give 6). It is then passed as an adapter that
		/// reads and writes Marker, so the drawn marker and the property stay linked. When a marker
		/// is already shown, ShowMarker(null) is called instead.
		/// </summary>
		private void ShowHideMarkerExecute()
		{
			StaticLog.LogCommand("ShowHideMarkerExecute");
			if (Double.IsNaN(Marker))
			{
				var graph = _graph.Value;
				// Without a graph, Marker stays NaN and nothing is shown.
				if (graph == null)
					return;

				Marker = (graph.MaxX + graph.MinX) / 2;
				ShowMarker(NumberAdaptersFactory.Create(() => Marker, a => Marker = a));
			}
			else
			{
				ShowMarker(null);
			}
		}
		#endregion "Реализация команды ShowHideMarker"

		#region "Реализация команды RemovePeaks"
		public IAnalytic31Command RemovePeaks { get; private set; }

		/// <summary>
		/// The parameter must be a RemovePeaksParam, because the cast throws otherwise and the
		/// exception is only logged. Each integrable channel gets a freshly built Peaks collection
		/// that replaces its old one as a whole. The finally block always unblocks the journal,
		/// ends the update and redraws, even after an exception.
		/// </summary>
		private void RemovePeaksExecute(object param)
		{
			try
			{
				StaticLog.LogCommand("RemovePeaksExecute={0}", param);
				BeginUpdate();
				_chromatogramJournal.Block();

				var removePeaksParam = (RemovePeaksParam)param;
        // The journal entry is recorded before any channel is changed.
        AddToJournal(removePeaksParam);

        // ToArray fixes the channel list before each channel's Peaks property is reassigned inside
        // the loop.
        foreach (var channel in ChromatogramPackage.Chromatogram.Channels.Where(a => a.IsIntegrable).ToArray())
				{
					var oldPeaks = channel.Peaks;
					var newPeaks = new Peaks();
          // SyncChange stays set while the collection is filled and is cleared again before the
          // collection is assigned to the channel.
          newPeaks.SyncChange = true;

          // Any other enum value matches no case and leaves newPeaks empty, so every peak of the
          // channel is removed.
          switch (removePeaksParam)
					{
            // Only permanent peaks survive. They are deep clones with Points set to null, so none
            // keeps its old peak boundaries, and the channel is marked as not point-edited.
            case RemovePeaksParam.All:
              foreach (var permanentPeak in
                Serializer.DeepClone(oldPeaks.Where(a => a.IsPermanent).ToArray()))
								{
									permanentPeak.Points = null;
									newPeaks.Add(permanentPeak);
								}
								channel.IsPeakPointsEdited = false;
								break;
						// Keeps the same permanent peak instances, together with their points, and
						// marks the channel as point-edited.
						case RemovePeaksParam.Undetected:
							foreach (var permanentPeak in oldPeaks.Where(a => a.IsPermanent).ToArray())
							{
								newPeaks.Add(permanentPeak);
							}
							channel.IsPeakPointsEdited = true;
							break;
            // Also keeps peaks whose points were edited, whether or not they are permanent.
            case RemovePeaksParam.NotUserCorrected:
              foreach (var permanentPeak in oldPeaks.Where(a => a.IsPermanent || a.IsPointsEdited).ToArray())
              {
                newPeaks.Add(permanentPeak);
              }
              channel.IsPeakPointsEdited = true;
              break;
          }
          newPeaks.SyncChange = false;

          channel.Peaks = newPeaks;
			  }
				return;
			}
			catch (Exception ex)
			{
				StaticLog.Log(ex);
			}
			finally
			{
				_chromatogramJournal.UnBlock();
				EndUpdate();
				Redraw();
			}
		}
		#endregion "Реализация команды RemovePeaks"

		#region "Реализация команды ClarifyPeakRetention"
		public IAnalytic31Command ClarifyPeakRetentionParam { get; private set; }

		/// <summary>
		/// Copies calculated values into each peak's retention settings, rounded to three decimals
		/// with midpoints away from zero (0.0625 becomes 0.063). Time is taken from the top of the
		/// peak's points, and peaks without points are skipped. Index is taken from the calculation
		/// for every peak. Unlike RemovePeaks, this handler makes no update bracket and no redraw.
		/// </summary>
		private void ClarifyPeakRetentionParamExecute(object param)
		{
			try
			{
				StaticLog.LogCommand("ClarifyPeakRetentionParamExecute={0}", param);
				var clarifyItem = (ClarifyPeaksParam)param;
				foreach (var channel in ChromatogramPackage.Chromatogram.Channels.Where(a => a.IsIntegrable))
				{
					foreach (var peak in channel.Peaks)
					{
						switch (clarifyItem)
						{
							case ClarifyPeaksParam.Time:
								if (peak.Points != null)
								{
									peak.Retention.Time.Value = Math.Round(peak.Points.Top.Time, 3, MidpointRounding.AwayFromZero);
								}
								break;
							case ClarifyPeaksParam.Index:
								peak.Retention.Index.Value = Math.Round(peak.Calculation.Index, 3, MidpointRounding.AwayFromZero);
								break;
						}
					}
				}
				return;
			}
			catch (Exception ex)
			{
				StaticLog.Log(ex);
			}
		}
		#endregion "Реализация команды ClarifyPeakRetention"

		#region "Реализация команды NoiseCalculation"

		/// <summary>
		/// Takes its channels from the _getChannel delegate and runs the noise calculation on each
		/// channel, wrapped in a ChannelWrapper. With UseGraphicInterval set, the visible X range
		/// of the graph overwrites the interval bounds stored in NoiseSettings before the
		/// calculation, so those bounds stay in the settings afterwards.
		/// </summary>
		private void DoNoiseCalculation()
		{
			try
			{
        StaticLog.LogCommand("DoNoiseCalculation");

			  var channels = _getChannel();

        if (NoiseSettings.UseGraphicInterval)
        {
          var graphControl = _graph.Value;
          // Without a graph control, no channel is calculated.
          if (graphControl == null)
            return;

          NoiseSettings.BeginNoiseInterval = graphControl.MinX;
          NoiseSettings.EndNoiseInterval = graphControl.MaxX;
        }

				foreach (var channel in channels)
				{
				  Chromatogram.Checkup.Process.NoiseCalculation.CalcChannel(new ChannelWrapper(channel), NoiseSettings, null);
				}
			}
			catch (Exception ex)
			{
				StaticLog.Log(ex);
			}
		}

		/// <summary>
		/// False when the delegate is unset or returns no channels. The delegate is called here and
		/// again in DoNoiseCalculation.
		/// </summary>
		private bool CanNoiseCalculation()
		{
			return _getChannel != null && _getChannel().Any();
		}

		/// <summary>
		/// The dialog edits a copy held in a NoiseSettings built on an empty Extras and
		/// Chromatogram, so cancelling leaves NoiseSettings untouched. On OK the edited values are
		/// copied back, and the calculation runs at once if any channel is available.
		/// </summary>
		private void DoNoiseCalculationSetup()
		{
			StaticLog.LogCommand("DoNoiseCalculationSetup");
			var window = new WindowProcessSetup
			{
				EditControl = new NoiseProcessUi()
			};
			GuiUtils.RegisterInStorage(window, Storage.UniversalStorage, "Analytic31WindowProcessSetup");
			var settings = new NoiseSettings(new Extras(), new Chromatogram.Model.Chromatogram());
			CommonClasses.Utils.Copy(NoiseSettings, settings);
			window.Settings = settings;
		  var dlgResult = GuiUtils.ShowDialog(window);
			if (dlgResult == true)
			{
				CommonClasses.Utils.Copy(window.Settings, NoiseSettings);

        if (CanNoiseCalculation())
					DoNoiseCalculation();
			}
		}
		#endregion "Реализация команды NoiseCalculation"

		#region "Реализация команды Help"
		public IAnalytic31Command Help { get; private set; }
		#endregion "Реализация команды Help"

		#region "Реализация команд SaveStandartSample, ApplyStandartSample, RemoveStandartSample"
		public IAnalytic31Command SaveStandartSample { get; private set; }

		/// <summary>
		/// Builds a separate package that holds one channel of the same name for each integrable
		/// channel with at least one permanent peak. Each such channel holds deep clones of those
		/// permanent peaks.
		/// </summary>
		private void SaveStandartSampleExecute()
		{
			var chromat = ChromatogramPackage;
			if (chromat == null)
				return;

			var clr = new ChromatogramPackage();
			var channels = clr.Chromatogram.Channels;
			foreach (var channel in chromat.Chromatogram.Channels.Where(a => a.IsIntegrable))
			{
				var peaksForClear = channel.Peaks.Where(a => a.IsPermanent).ToArray();
				if (peaksForClear.Any())
				{
				  peaksForClear = Serializer.DeepClone(peaksForClear);
          var chl = new Channel { Name = channel.Name };
					foreach (var peak in peaksForClear)
					{
						chl.Peaks.Add(peak);
					}
					channels.Add(chl);
				}
			}

			// Nothing is saved when no channel has a permanent peak.
			if (!channels.Any())
			{
				GuiUtils.ShowWarningMessageBox(Properties.Resources.Analytic31View_SaveStandartSampleExecute_Не_обнаружено_ни_одного_нормального_компонента);
				return;
			}

			var dlg = new InputTextWindow();
			GuiUtils.SetupWindow(dlg, null);
			GuiUtils.RegisterInStorage(dlg, Storage.UniversalStorage, "StandartSampleWindow");
			var sampleName = chromat.Chromatogram.Sample.Name;
			dlg.Setup(Properties.Resources.Analytic31View_SaveStandartSampleExecute_Стандартный_образец, sampleName, Properties.Resources.Analytic31View_SaveStandartSampleExecute_Название_стандартного_образца);
			// The name field starts with the current sample name. Cancelling saves nothing but
			// still refreshes the menus. An empty name shows an error and returns before the menus
			// are refreshed.
			if (GuiUtils.ShowDialog(dlg) == true)
			{
				sampleName = dlg.InputText;
				if (string.IsNullOrEmpty(sampleName))
				{
					GuiUtils.ShowErrorMessageBox(Properties.Resources.Analytic31View_SaveStandartSampleExecute_Пустое_название_образца);
					return;
				}

				clr.Chromatogram.Sample.Name = sampleName;
				ProjectProvider.AddStandartSample(clr, sampleName);
			}

    	// Rebuilds the apply and remove menus so that they list the project's current standard
    	// samples.
    	FillTheseMenu(SpecialMenuItem.ApplyStandartSample, SpecialMenuItem.RemoveStandartSample);
		}

		public IAnalytic31Command ApplyStandartSample { get; private set; }

		/// <summary>
		/// The argument is the sample name. A non-string or empty argument, or the absence of a
		/// chromatogram package, makes this a no-op. The named sample is loaded and passed with the
		/// current chromatogram to ProcessBySample, using the default Standart parameters with
		/// UseClone turned off. A failed load is only logged and the current chromatogram is not
		/// touched.
		/// </summary>
		private void ApplyStandartSampleExecute(object standartSample)
		{
			try
			{
				var samName = standartSample as string;
				if (string.IsNullOrEmpty(samName) || !HaveChromatogramPackage)
					return;

				var data = DataProvider.Load(samName);
				var param = Logic.CreateDefault(TypeCombine.Standart);
				param.UseClone = false;
				if (data.IsSuccessful)
				{
					Logic.ProcessBySample(data.ChromatogramPackage.Chromatogram, ChromatogramPackage.Chromatogram, param);
				}
				else
				{
					StaticLog.Log(data.Exception);
				}
			}
			catch(Exception ex)
			{
				StaticLog.Log(ex);
			}
		}

		public IAnalytic31Command RemoveStandartSample { get; private set; }

		/// <summary>
		/// A non-string argument reaches RemoveStandartSample as null. The menus are rebuilt
		/// afterwards in either case.
		/// </summary>
		private void RemoveStandartSampleExecute(object obj)
		{
			ProjectProvider.RemoveStandartSample(obj as string);
			FillTheseMenu(SpecialMenuItem.RemoveStandartSample, SpecialMenuItem.ApplyStandartSample);
		}
		#endregion "Реализация команд SaveStandartSample, ApplyStandartSample, RemoveStandartSample"

		#region "Реализация команд ChangeCache, DeleteCache, CacheEdit"
		public IAnalytic31Command DeleteCache { get; private set; }

		/// <summary>
		/// Both deletions run before the result is checked, so the plugin cache is deleted even
		/// when deleting the extension cache fails. The success message appears only when both
		/// calls return true, and any other combination shows the error message.
		/// </summary>
		public static void DeleteCacheExecute()
		{
			try
			{
				var extCache = ExtensionsCache.DeleteCache();
				var pluginCache = PluginsCache.DeleteCache();
				if (extCache && pluginCache)
				{
					GuiUtils.ShowInformationMessageBox(Properties.Resources.Analytic31View_DeleteCacheExecute_Файлы_кэша_успешно_удалены, 5);
					return;
				}
				GuiUtils.ShowErrorMessageBox(Properties.Resources.Analytic31View_DeleteCacheExecute_Ошибка_удаления_файлов_кэша);
			}
			catch (Exception ex)
			{
				StaticLog.Log(ex);
			}
		}

		public IAnalytic31Command CacheEdit { get; private set; }

		/// <summary>
		/// Opens the cache editor, bound to this view, in a non-modal window. The window is
		/// registered in UniversalStorage under its own key, then centred and checked before it is
		/// shown.
		/// </summary>
		public void CacheEditExecute()
		{
			try
			{
				var win = new ContentToolWindow { Title = Properties.Resources.Analytic31View_CacheEditExecute_Радактор_кэша, Width = 600, Height = 400 };
      win.Content = new Analytic31.UserControls.SpecialControls.CacheEdit { View = this };
      GuiUtils.RegisterInStorage(win, Storage.UniversalStorage, "Analytic31CaheEdit");

				GuiUtils.CenterWindow(win);
				GuiUtils.CheckWindow(win);

				GuiUtils.Show(win);
			}
			catch (Exception ex)
			{
				StaticLog.Log(ex);
			}
		}
		#endregion "Реализация команд ChangeCache, DeleteCache, CacheEdit"

		#region Реализация команды DeleteCacheChromatogram
		public IAnalytic31Command DeleteCacheChromatogram { get; private set; }

		/// <summary>
		/// Empties the package's chromatogram cache after a confirmation that warns the calibration
		/// will be lost. The calibration count is taken before Clear, because the list is empty
		/// afterwards; with 7 cached chromatograms, 2 of them Calibration, the message reports 7
		/// and 2. An empty cache only shows a message and asks nothing.
		/// </summary>
		public void DeleteCacheChromatogramExecute()
		{
			try
			{
				var pckg = ChromatogramPackage;
				if (pckg == null)
					return;

				var countJcc = pckg.Chromatograms.Count;
				if (countJcc == 0)
				{
					GuiUtils.ShowInformationMessageBox(Properties.Resources.Analytic31View_DeleteCacheChromatogramExecute_Кэш_пуст__Удалять_нечего, 5);
						return;
				}

				var mrez = GuiUtils.ShowQuestionMessageBox(Properties.Resources.Analytic31View_DeleteCacheChromatogramExecute_Градуировка_будет_удалена__Вы_действительно_хотите_удалить_кэш_хроматограммы_);
				if (mrez == MessageBoxResult.Yes)
				{
					var countCalibr = pckg.Chromatograms.Count(a => a.Purpose == ChromatogramPurpose.Calibration);
					pckg.Chromatograms.Clear();

					GuiUtils.ShowInformationMessageBox(string.Format(Properties.Resources.Analytic31View_DeleteCacheChromatogramExecute_Удалено_из_кэша__0__хроматограмм_из_них__1__градуировочных,
						countJcc,
						countCalibr), 5); // "Удалено из кэша {0} хроматограмм, из них {1} градуировочных"
				}				
			}
			catch (Exception ex)
			{
				StaticLog.Log(ex);
			}
		}
		#endregion "Реализация команды DeleteCacheChromatogram"

		#region Реализация команды CleanPackage
		public IAnalytic31Command CleanPackage { get; private set; }

		/// <summary>
		/// CleanChannels does the removal itself. The returned counts of removed diagnostic
		/// channels and unnamed peaks are reported, or a "nothing to clean" message is shown when
		/// the result is empty.
		/// </summary>
		public void CleanPackageExecute()
		{
			try
			{
				var chromatogramPackage = ChromatogramPackage;
				if (chromatogramPackage == null)
					return;

				var cleanParams = chromatogramPackage.CleanChannels();
				if (cleanParams.IsEmpty)
				{
					GuiUtils.ShowInformationMessageBox(Properties.Resources.Analytic31View_CleanPackageExecute_Очищать_нечего, 5);
					return;
				}

				GuiUtils.ShowInformationMessageBox(string.Format(Properties.Resources.Analytic31View_CleanPackageExecute_Хроматограмма_очищена__Удалено___0__диагностических_каналов___1__безымянных_пиков, cleanParams.CountChannels, cleanParams.CountPeaks), 5);
			}
			catch (Exception ex)
			{
				StaticLog.Log(ex);
				return;
			}
		}
		#endregion "Реализация команды CleanPackage"
		
		#region "Реализация команды RestoreDefaultView"
		public IAnalytic31Command RestoreDefaultView { get; private set; }

		/// <summary>
		/// Resets the project and universal storages, then the project and global column handlers,
		/// and finally the view storage.
		/// </summary>
		public void RestoreDefault()
		{
			StaticLog.LogCommand("RestoreDefault");
			Storage.ProjectStorage.ResetToDefault();
			Storage.UniversalStorage.ResetToDefault();
			ProjectColumnHandlers.RestoreDefaultValues();
			GlobalColumnHandlers.RestoreDefaultValues();
			Storage.ViewStorage.ResetToDefault();
		}
		#endregion "Реализация команды RestoreDefaultView"

		#region "Реализация команды ChangeMainView"
		public IAnalytic31Command ChangeMainViewType { get; private set; }
		#endregion "Реализация ChangeMainViewType"

		#region "Реализация команды ChangeReport"
		public IAnalytic31Command ChangeReport { get; private set; }

		/// <summary>
		/// The getter returns true whatever the setter stored in _useSmartReport.
		/// </summary>
		public bool UseSmartReport
		{
			get { return true; }
			private set
			{
				_useSmartReport = value;
				OnPropertyChanged("UseSmartReport");
			}
		}

		/// <summary>
		/// Refreshes the ChangeReport command and then the report, which is cast to SmartReport.
		/// </summary>
		public void CallChangeReport()
		{
			UseSmartReport = !UseSmartReport;
			StaticLog.LogCommand("CallChangeReport={0}", UseSmartReport);
			GuiUtils.Refresh(ChangeReport);
		  ((SmartReport) _report.Value).Refresh();
		}
		#endregion "Реализация команды ChangeReport"

		#region "Реализация команды Редактировать формулы"
		public IAnalytic31Command ShowFormulaEditWindow { get; private set; }

		/// <summary>
		/// Opens the formula editor modally on the current package and chromatogram, passing the
		/// resource labels for absolute and relative paths.
		/// </summary>
		public void ShowFormulaWindow()
		{
			StaticLog.LogCommand("ShowFormulaWindow");
			var win = new FormulaEditWindow { Width = 1024, Height = 768 };
			win.Init(ChromatogramPackage, ChromatogramPackage.Chromatogram, Properties.Resources.Analytic31View_ShowFormulaWindow_Абсолютные_пути, Properties.Resources.Analytic31View_ShowFormulaWindow_Относительные_пути);
    GuiUtils.RegisterInStorage(win, Storage.UniversalStorage, "FormulaEditWindow");
			GuiUtils.ShowDialog(win);
		}
		#endregion "Реализация команды Редактировать формулы"

		#region "Реализация команды ProcessByDefault"
		public IAnalytic31Command ProcessByDefault { get; private set; }

		/// <summary>
		/// Users without the ChangeCalc right get an auto-closing warning and the process list is
		/// left unchanged. Otherwise the list is cleared and refilled with one new Process per
		/// entry of the default queue, created by Id and kept in queue order.
		/// </summary>
		public void ProcessByDefaultExecute()
		{
			if (!UserRights.ChangeCalc)
			{
				GuiUtils.ShowAutoCloseWarningMessageBox(UserRights.ChangeCalcDenied);
				return;
			}
			StaticLog.LogCommand("ProcessByDefaultExecute");
			var processes = ChromatogramPackage.Chromatogram.Processes;
			processes.Clear();
			foreach (var p in ProcessesUtils.GetDefaultQueue())
				processes.Add(new Process(p.Id));
		}
		#endregion "Реализация команды ProcessByDefault"

		#region KeyboardHook / Console handling

		/// <summary>
		/// Registers two typed sequences, each ending in Tab. Typing CONSOLE opens the console and
		/// typing COMMAND calls OnCommand. It then recreates the console command table, where each
		/// entry has a name, a help text and a handler that receives the arguments. The entry with
		/// an empty name makes blank input behave like Push.
		/// </summary>
		public void InitKeyboardHook()
		{
			_keySequence = new Analytic31ConsoleView.KeysSequences();
			_keySequence.AddSequence(null, new[] { Analytic31ConsoleView.Keys.C, Analytic31ConsoleView.Keys.O, Analytic31ConsoleView.Keys.N, Analytic31ConsoleView.Keys.S, Analytic31ConsoleView.Keys.O, Analytic31ConsoleView.Keys.L, Analytic31ConsoleView.Keys.E, Analytic31ConsoleView.Keys.Tab },
				_ => StartConsole(false));
			_keySequence.AddSequence(null, new[] { Analytic31ConsoleView.Keys.C, Analytic31ConsoleView.Keys.O, Analytic31ConsoleView.Keys.M, Analytic31ConsoleView.Keys.M, Analytic31ConsoleView.Keys.A, Analytic31ConsoleView.Keys.N, Analytic31ConsoleView.Keys.D, Analytic31ConsoleView.Keys.Tab },
				_ => OnCommand());
			_keySequence.KeyboardHook.OnKey += KeyboardHook_OnKey;

			//Init console commands
			_consoleCommands = new List<ConsoleCommand>();
			AddCommand("Help", "Справка по командам консоли", _ => ShowHelp());
			AddCommand("Exit", "Закрыть консоль", _ => Analytic31ConsoleView.ConsoleManager.Hide());
			AddCommand("List", "Получить список", List);
			AddCommand("Lst", "Получить список свойств. (Короткий эквивалент List props)", _ => List(new[] { Props }));
			AddCommand("Connect", "Подключиться к панели управления (для получения списка панелей см. List)", ConsoleConnect);
			AddCommand("Get", "Получить значение. (Например: get ChromatogramPackage.Chromatogram или get 1 (после List props))", a => Get(a, false));
			AddCommand("Push", "Запомнить последний полученный объект функцией get", Push);
			AddCommand("", "(пустая строка) Эквивалент Push", Push);
			AddCommand("Pop", "Забыть последний объект запомненный командой Push", a => Pop(a, false));
			AddCommand("Clear", "Забыть все запомненные объекты", a => Pop(a, true));
			AddCommand("Set", "Установить значение (Например: set ChromatogramPackage.Chromatogram.Sample.Name \"Test\" или set 1 test (после List props))", Set);
		}

		/// <summary>
		/// Reacts only to logged exceptions that are not already marked as processing. The
		/// exception text goes to the clipboard, and clipboard failures are ignored. The console is
		/// then opened, and the text is written under _lockObject only if the console signals
		/// readiness within 5000 ms. After a timeout nothing is written.
		/// </summary>
		private void StaticLog_OnLog(object sender, LogEventArgs args)
		{
			if (args.Exception == null || args.IsProcessing)
				return;

			try
			{
				Clipboard.SetText(args.Exception.ToString());
			}
			catch (Exception){}
			StartConsole(true);
			if (Analytic31ConsoleView.ConsoleManager.Event.WaitOne(5000))
			{
				lock (_lockObject)
				{
					WriteColorLine(ConsoleColor.Yellow, "--------------------------------------------------");
					WriteColorLine(ConsoleColor.Red, args.Exception.ToString());
				}
			}
		}

		void KeyboardHook_OnKey(object sender, Analytic31ConsoleView.KeyboardHook.KeyboardHookStruct keyInfo)
		{
		}

		/// <summary>
		/// False when there is no Application. GetIsWindowActive always runs on the dispatcher
		/// thread: directly when the caller is already on it, otherwise through a synchronous
		/// Invoke that blocks the caller until it finishes.
		/// </summary>
		private bool IsWindowActive
		{
			get
			{
				var app = Application.Current;
				if (app == null)
					return false;

				var result = false;
				if (app.Dispatcher.CheckAccess())
					result = GetIsWindowActive(app);
				else app.Dispatcher.Invoke(new Action(() => { result = GetIsWindowActive(app); }));
				return result;
			}			
		}
		#endregion
	}
}
