/*
 * Handles graduation mode for the analytic view: commands that queue background jobs, peak
 * selection, and the graduation project viewer. Each command only builds a parameter object
 * (GradSave, GradRecalc or SpecialModeLoadParam) and passes it to _backgroundWorkerEx. The
 * background methods work on a deep clone or a per-chromatogram copy and report progress through
 * GUI-thread invokes. A finished recalculation hands its clone back to the GUI thread.
 * SelectedPeak and ActiveTriangle are kept in step through SyncTriangleAndSelectedPeak, which the
 * _isSync flag guards against re-entry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Analytic31.FileDataWriter;
using Welnovel.Analytic31.OutDatedUserControls;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.ViewModel.Properties;
using Welnovel.Analytic31.WorkThreads;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.Quantitation.Process;

namespace Welnovel.Analytic31.ViewModel
{
	/// <summary>
	/// Представление.
	/// </summary>
	public partial class Analytic31View : BaseAsyncCalculation, IWeakEventListener, IAnalytic31ViewGui, IAnalytic31View, IView, IProjectViewer, IAnalytic31SpecialView, IDisposable
	{

		/// <summary>Комманда удаления всех хроматограмм из графуировки</summary>
		public IAnalytic31Command RemoveGraduationChromatograms { get; private set; }

		/// <summary>
		/// Cancels any running background job before touching the package. A null argument means
		/// "remove everything"; only in that case is the removed count reported to the user.
		/// </summary>
		private void RemoveGraduationChromatogramsExecute(object obj)
		{
			_backgroundWorkerEx.Cancel();

			var chromatogramsToRemove = CommonClasses.Utils.Cast<List<Chromatogram.Model.Chromatogram>>(obj);

			var graduationPackage = ChromatogramPackage;

			if (graduationPackage == null)
				return;

			if (obj == null)
				chromatogramsToRemove = graduationPackage.Chromatograms.ToList();				

			foreach (var chromatogram in chromatogramsToRemove)
				graduationPackage.Chromatograms.Remove(chromatogram);			

			if (obj == null && chromatogramsToRemove.Any())
				GuiUtils.ShowInformationMessageBox(string.Format(Resources.Analytic31View_RemoveGraduationChromatogramsExecute_Кэш_хроматограмм_пуст__Удалено__0__хроматограмм_, chromatogramsToRemove.Count));
		}

		/// <summary>
		/// Mirrors the execute method. With null the command is enabled only when a package exists
		/// and has chromatograms; otherwise the argument must cast to a non-empty list.
		/// </summary>
		private bool RemoveGraduationChromatogramsCanExecute(object obj)
		{
			if (obj == null)
			{
				var package = ChromatogramPackage;
				return package != null && package.Chromatograms.Any();
			}

			var chromatogramsToRemove = CommonClasses.Utils.Cast<List<Chromatogram.Model.Chromatogram>>(obj);

			return chromatogramsToRemove != null && chromatogramsToRemove.Any();
		}

		public void ShowGraduation()
		{
			ShowGraduationExecute(null);
		}

		/// <summary>Элемент отображения - окно градуировки</summary>
		public IAnalytic31ProjectViewer GraduationProjectViewer
		{
			// The viewer is built on first access and then cached in _graduationProjectViewer. Its
			// font size is bound to the shared Gui setting, so it follows later changes to that
			// setting.
			get
			{
				if (_graduationProjectViewer != null)
					return _graduationProjectViewer;
				var projectViewer = new ProjectViewer
				                    {
				                    		ProjectViewerTemplate = ProjectViewerTemplate.Graduation,
				                    		Tag = "Mulder"
				                    };
				projectViewer.Setup(DataStore);
				System.Windows.Data.BindingOperations.SetBinding(projectViewer, System.Windows.Controls.Control.FontSizeProperty, new System.Windows.Data.Binding("FontSize")
				{
					Source = UserControlClasses.Gui
				});
				_graduationProjectViewer = projectViewer;
				return _graduationProjectViewer;
			}
		}

		/// <summary>
		/// Окно окна градуировки
		/// </summary>
		public Window GraduationWindow { get; private set; }

		#region GraduationMode

		/// <summary>Выделенный пик</summary>
		public Peak SelectedPeak
		{
			get { return _selectedPeak; }
			// Assignments through the property count as coming from the graph and are logged;
			// internal callers use SetSelectedPeak with false.
			set { SetSelectedPeak(value, true); }
		}
		/// <summary>
		/// Stores the peak, then moves ActiveTriangle to match it (triangle = false), then raises
		/// the change notification.
		/// </summary>
		private void SetSelectedPeak(Peak peak, bool fromGraph)
		{
			_selectedPeak = peak;

			if(fromGraph)
				StaticLog.LogDebug("Выделился пик {0}", peak);

			SyncTriangleAndSelectedPeak(false);
			OnPropertyChanged("SelectedPeak");
		}

		/// <summary>Выделенные пики</summary>
		public Peak[] SelectedPeaks
		{
			get { return _selectedPeaks; }
			set
			{
				_selectedPeaks = value;
				OnPropertyChanged("SelectedPeaks");
			}
		}

		/// <summary>
		/// With triangle true it selects the peak whose top time matches ActiveTriangle.ReperTime;
		/// with false it picks the triangle matching the selected peak's top time. SetSelectedPeak
		/// calls back into this method, and the _isSync flag makes that nested call return at once.
		/// </summary>
		private void SyncTriangleAndSelectedPeak(bool triangle)
		{
			if (_isSync)
				return;
			
			_isSync = true;
   		
			GuiUtils.InvokeInGui(
					() =>
		   	    {
		   		    try
		   		    {
		   			    if (triangle)
		   			    {
		   				    var trg = ActiveTriangle;
		   				    var package = ChromatogramPackage;

		   				    if (trg == null || package == null)
		   					    return;

		   				    // Ordering by a boolean puts false first, so the graph's active
		   				    // channel is searched before the others. If channels X (active) and Y
		   				    // both hold a matching peak, the peak on X is selected.
		   				    var channels = from channel in package.Chromatogram.Channels
		   				                   where channel.IsIntegrable
		   				                   orderby channel != _graph.Value.ActiveChannel
		   				                   select channel;

		   				    foreach (var channel in channels)
		   				    {
		   					    var cs = StorageUI.ProjectSettings.GetChannelSettings(channel);
		   					    // Only visible channels are searched, and peaks without Points are
		   					    // skipped because their top time is needed.
		   					    if (cs.IsVisible)
		   					    {
		   						    var peaks = from peak in channel.Peaks
		   						                where peak.Points != null
		   						                select peak;
		   						    foreach (var peak in peaks)
		   							    if (Utils.IsSame(trg.ReperTime, peak.Points.Top.Time))
		   							    {
		   								    SetSelectedPeak(peak, false);
		   								    return;
		   							    }
		   					    }
		   				    }
		   				    // No matching peak in any channel clears the selection.
		   				    SetSelectedPeak(null, false);
		   			    }
		   			    else
		   			    {
		   				    var package = ChromatogramPackage;
		   				    var msd = MSDSearchResult;

		   				    var pk = SelectedPeak;

		   				    if (msd == null || package == null || pk == null)
		   					    return;

		   				    double t = pk.Points.Top.Time;

		   				    foreach (var trg in msd.Triangles)
		   					    if (Utils.IsSame(trg.ReperTime, t))
		   					    {
		   						    ActiveTriangle = trg;
		   						    return;
		   					    }

		   				    // No triangle matching the peak's top time clears ActiveTriangle.
		   				    ActiveTriangle = null;
		   			    }
		   		    }
		   		    catch (Exception x)
		   		    {
		   			    StaticLog.Log(x, true);
		   		    }
		   	    });
			
			_isSync = false;
		}

		/// <summary>
		/// Функция используется для обработки перемещения пиков в окне градуировки
		/// </summary>
		/// <param name="source"></param>
		/// <param name="dest"></param>
		public void SwapPeaks(Peak source, Peak dest)
		{
			// The move is allowed only within the same chromatogram and channel, and only for a
			// permanent source peak.
			if (source == null || dest == null || source == dest)
				return;

			var sc = source.FindOwner<Chromatogram.Model.Chromatogram>();
			var dc = dest.FindOwner<Chromatogram.Model.Chromatogram>();
			if (sc != dc)
				return;

			if (!source.IsPermanent)
				return;

			var sch = source.FindOwner<Channel>();
			var dch = dest.FindOwner<Channel>();
			if (sch != dch)
				return;

			// A permanent destination means two components swap places. Otherwise the source takes
			// over the destination's points and time, and the destination peak is dropped.
			if (GuiUtils.ShowMessageBox(dest.IsPermanent
			                            	? string.Format(Resources.Analytic31View_ConnectPeaks_Вы_точно_хотите_поменять_2_компонента_местами___0_________1__, source.Name, dest.Name)
			                            	: string.Format(CultureInfo.InvariantCulture, Resources.Analytic31View_ConnectPeaks_Вы_точно_хотите_переместить_пик___0___на_новое_место____1__мин__,
			                            	                source.Name, Utils.ToString(dest.Retention.Time)),
			                            GuiUtils.Program, MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK )
			{
				// The clone keeps the source's old points and time, since both are overwritten
				// before the destination receives them.
				var tm = source.DeepClone();

				source.Points = dest.Points;
				source.Retention.Time = dest.Retention.Time;

				if (dest.IsPermanent)
				{
					dest.Points = tm.Points;
					dest.Retention.Time = tm.Retention.Time;
				}
				else
					sch.Peaks.Remove(dest);

				// The selection follows the moved component.
				SetSelectedPeak(source, false);
			}
		}

		/// <summary>
		/// Восстанавливает связь выбранного компонента после перерасчета
		/// </summary>
		/// <param name="selectedPeak"></param>
		/// <param name="chromatogramPackage"></param>
		private void RestoreSelectedPeak(Peak selectedPeak, ChromatogramPackage chromatogramPackage)
		{
			// Matches by name among permanent peaks of integrable channels of the package's main
			// chromatogram, because the package holds new peak objects. The first match is
			// selected; with no match the selection is left unchanged. Errors are logged, not
			// rethrown.
			try
			{
				if (selectedPeak == null) return;

				var peakName = selectedPeak.Name;

				if(chromatogramPackage == null) return;

				foreach (var channel in chromatogramPackage.Chromatogram.Channels.Where(a => a.IsIntegrable))
				{					
					foreach (var peak in channel.Peaks.Where(a => a.IsPermanent))
					{
						if (peak.Name != peakName) continue;
						SetSelectedPeak(peak, false);
						return;
					}
				}
			}
			catch (Exception x)
			{
				StaticLog.Log(x, false);
			}
		}		

		private void StoreSelectedPeak()
		{
			_storedSelectedPeak = SelectedPeak;
		}
		#endregion

		#region SaveGrad

		/// <summary>Команда для сохранения поставленных в градуировочной таблице удалений</summary>
		public IAnalytic31Command SaveGrad { get; private set; }
		/// <summary>Нельзя выгружать (из-за контекстного меню в градуировочной таблице)</summary>
		public void SaveGradExecute(object param)
		{
			// Queues the save of the current special package; the worker receives it as a
			// GradSave.
			_backgroundWorkerEx.RunWorkerAsync(new GradSave(SpecialPackage));
		}

		/// <summary>
		/// Saves each chromatogram separately. The ids are taken once, in reverse order, and each
		/// chromatogram is looked up again by id. With 4 chromatograms the progress shows 0, 0.25,
		/// 0.5 and 0.75 before each save. Cancellation is checked only after a save completes.
		/// </summary>
		private void BackgroundSaveGrad(object gradsave, Func<bool> cancel)
		{
			var param = gradsave as GradSave;

			if (param == null)
				return;
			
			try
			{
				var package = param.Package;
				GuiUtils.Invoke(()=>ShowProgress(0, Resources.Analytic31View_Запись_градуировки__Сохранение_хроматограмм___));

				var all = package.AllChromatograms.Reverse().Select(a=>a.GetId()).ToArray();

				double tot = all.Length;
				for(int i=0; i<all.Length; i++)
				{
					SetProgress(i/tot);

					Chromatogram.Model.Chromatogram c = package.AllChromatograms.First(a=> a.GetId() == all[i]);

					// Each save works on a deep copy whose channels are cleaned and whose links
					// are restored, so the package shown on screen is not changed by the save.
					var cp = ShufflePackage(package, c).DeepClone();
					cp.CleanChannels();
					cp.Chromatogram.RestoreLink();

					var x = ActiveConnectionWriter;

					DataProvider.Save(cp, null, new SaveParam(true));

					// When the active writer holds the same package and is not recording, it
					// receives the saved copy.
					if (x != null && x.RecordPackage.IsSame(cp) && !x.Connection.InRecord)
						x.SetRecordPackageFromGraduationEdit(cp);

					if(cancel())
						return;
				}				
			}
			catch (Exception x)
			{
				StaticLog.Log(x, false);
			}
			finally
			{
				// Progress is hidden on the GUI thread on completion, cancellation or error.
				GuiUtils.BeginInvoke(() => HideProgress());
			}
		}
		#endregion

		#region FillAll

		private IAnalytic31Command _fillProcessSettings;
		/// <summary>Команда для заполнения настроек обработки из выделенного компонента</summary>
		public IAnalytic31Command FillProcessSettings
		{
			get { return _fillProcessSettings; }
			private set { _fillProcessSettings = value; }
		}

		public void FillProcessSettingsExecute(object param)
		{
			var package = this.SpecialPackage;
			if(package == null)
				return;
			// The fill and recalculation commands each queue a GradRecalc with a single flag set.
			// A null SpecialPackage does nothing.
			_backgroundWorkerEx.RunWorkerAsync(new GradRecalc(package){IsFillProcessSettings = true});
		}

		private IAnalytic31Command _fillComponents;
		/// <summary>Команда для заполнения компонентов из уже обработанных пиков</summary>
		public IAnalytic31Command FillComponents
		{
			get { return _fillComponents; }
			private set { _fillComponents = value; }
		}

		public void FillComponentsExecute(object param)
		{
			var package = SpecialPackage;
			if (package == null)
				return;
			_backgroundWorkerEx.RunWorkerAsync(new GradRecalc(package) { IsFillComponents = true });
		}
		
		private IAnalytic31Command _fillGradLevels;
		/// <summary>Команда для заполнения значений уровней градуировки</summary>
		public IAnalytic31Command FillGradLevels
		{
			get { return _fillGradLevels; }
			private set { _fillGradLevels = value; }
		}

		public void FillGradLevelsExecute(object param)
		{
			var package = SpecialPackage;
			if (package == null)
				return;
			_backgroundWorkerEx.RunWorkerAsync(new GradRecalc(package) { IsFillGradLevelTable = true });
		}

		private IAnalytic31Command _fullGradReCalc;
		/// <summary>Команда для полного перерасчета градуировки</summary>
		public IAnalytic31Command FullGradReCalc
		{
			get { return _fullGradReCalc; }
			private set { _fullGradReCalc = value; }
		}

		public void FullGradReCalcExecute(object param)
		{
			var package = SpecialPackage;
			if (package == null)
				return;
			_backgroundWorkerEx.RunWorkerAsync(new GradRecalc(package) { IsCalc = true });
		}

		/// <summary>
		/// The steps run in a fixed order on a deep clone: fill components, fill process settings,
		/// fill the level table, then recalculate. Several flags may be combined. A return on
		/// cancel leaves isSuccesfull false, so no result is applied.
		/// </summary>
		private void BackgroundFullGradReCalc(object gradrecalc, Func<bool> cancel)
		{
			var param = gradrecalc as GradRecalc;

			if (param == null)
				return;

			bool isSuccesfull = false;
			ChromatogramPackage resultPackage = null;

			try
			{
				GuiUtils.Invoke(() => ShowProgress(0));

				var package = param.Package.DeepClone();

				if (param.IsFillComponents)
				{
					// Collects the first peak seen for each pair of peak name and channel name
					// across all chromatograms. If chromatogram A has peaks P and Q on channel X,
					// and B has P and R on X, the list holds P, Q and R for X.
					var peakChannels = new List<PeakChannel>();

					foreach (var chromatogram in package.AllChromatograms)
						foreach (var channel in chromatogram.Channels.Where(a => a.IsIntegrable))
							foreach (var peak in channel.Peaks)
								if (!peakChannels.Any(a => a.Peak.Name == peak.Name && a.Channel.Name == channel.Name))
									peakChannels.Add(new PeakChannel(peak, channel));

					// Every chromatogram is marked as calibration. Each integrable channel gets a
					// clone of every component it lacks by name, with Points cleared so that no
					// integrated shape is copied.
					foreach (var chromatogram in package.AllChromatograms)
					{
						chromatogram.Purpose = ChromatogramPurpose.Calibration;
						foreach (var channel in chromatogram.Channels.Where(a => a.IsIntegrable))
						{
							var gradPeaks = peakChannels.Where(a => a.Channel.Name == channel.Name).ToArray();
							for (int j = 0; j < gradPeaks.Length; j++ )
							{
								var gradPeak = gradPeaks[j];
								if (channel.Peaks.Any(a => a.Name == gradPeak.Peak.Name) == false)
								{
									var newPeak = gradPeak.Peak.DeepClone();
									newPeak.Points = null;
									channel.Peaks.Add(newPeak);
								}
							}
							if (cancel())
								return;
						}
					}
				}

				if (param.IsFillProcessSettings)
					BackgroudFillProcess(package);

				if (cancel())
					return;

				if (param.IsFillGradLevelTable)
				{
					GuiUtils.Invoke(() => ShowProgress(0, Resources.Analytic31View_Заполнение_таблицы_уровней_градуировки___));

					// The level count and the source values come from the package's main
					// chromatogram. Values and deltas for indices 0 to nlevels-1 are copied as new
					// PeakConcentration objects into matching permanent peaks of every
					// chromatogram, matched by peak name and channel name.
					var nlevels = package.Chromatogram.GraduationLevelSize;
					var PeakChannels = package.Chromatogram.AllPeakChannel(true).ToArray();

					var t = new GraduationLevelController();
					foreach (var chrom in package.Chromatograms)
					{
						var oldnumber = chrom.GraduationLevelNumber;
						chrom.GraduationLevelSize = nlevels;
						t.Chromatogram = chrom;

						foreach (var channel in chrom.Channels.Where(a => a.IsIntegrable))
							foreach (var peak in channel.Peaks.Where(a => a.IsPermanent))
							{
								var sp = PeakChannels.FirstOrDefault(a => a.Peak.Name == peak.Name && a.Channel.Name == channel.Name);
								if(sp != null)
								{
									var sppeak = sp.Peak;

									for(int i=0; i< nlevels; i++)
									{
										var pk = sppeak.GraduationLevels[i];
										peak.GraduationLevels[i] = new PeakConcentration
										                           {
										                           	Value = pk.Value,
										                           	Delta = pk.Delta
										                           };
									}
								}
							}
						// Assigning 0 first means the old number is then set as a change from 0,
						// not as the same value again.
						chrom.GraduationLevelNumber = 0;
						chrom.GraduationLevelNumber = oldnumber;

						t.Chromatogram = null;

						if (cancel())
							return;
					}
				}

				if (cancel())
					return;

				if (param.IsCalc)
				{
					GuiUtils.Invoke(() => { ShowProgress(0); ShowProgress(0, Resources.Analytic31View_Перерасчет_градуировки___); });
					// The clone is passed by ref, so resultPackage takes whatever package
					// BackgroudRecalc leaves in the variable.
					BackgroudRecalc(ref package, false, cancel);
				}

				isSuccesfull = true;
				resultPackage = package;
			}
			catch (Exception x)
			{
				StaticLog.Log(x, false);
			}
			finally
			{
				GuiUtils.BeginInvoke(() =>
				{
					HideProgress();
					HideProgress();
					// The finished clone replaces the shown package; a failed or cancelled run
					// leaves it.
					if (isSuccesfull)
						SetSpecialPackage(resultPackage);
				});
			}
		}

		#endregion
		
		/// <summary>Комманда смены градуировки</summary>
		public IAnalytic31Command ChangeGraduation { get; private set; }

		private void ChangeGraduationExecute(object param)
		{
			// A null result from the selection window queues nothing.
			var spargs = ShowSelectChromatogramWindow(false);
			if(spargs != null)
				_backgroundWorkerEx.RunWorkerAsync(spargs);
		}

		/// <summary>
		/// Setting the same value is ignored, so OnSpecialModeChanged runs only on a real change.
		/// </summary>
		public bool IsGraduationMode
		{
			get { return _isGraduationMode; }
			set
			{
				if(_isGraduationMode == value)
					return;
				_isGraduationMode = value;
				OnSpecialModeChanged();
			}
		}

		/// <summary>
		/// Lists provider strings of the calibration chromatograms. The project provider's
		/// corrected string is used first, with the saved string as a fallback; a chromatogram with
		/// neither is skipped. The new package receives a clone of the main chromatogram only if
		/// that chromatogram is itself for calibration.
		/// </summary>
		public void SetGraduationMode()
		{
			var package = ChromatogramPackage;
			if (package == null)
				return;

			var spargs = new SpecialModeLoadParam(false);

			var ds = new List<string>();
			var projectProvider = ProjectProvider;
			foreach (var chrom in package.Chromatograms.Where(a => a.Purpose == ChromatogramPurpose.Calibration))
			{
				string prov = projectProvider.CorrectDataProviderString(chrom.Provider);
				if (string.IsNullOrEmpty(prov))
				{
					prov = chrom.GetSavedProviderString(); 
					if (string.IsNullOrEmpty(prov))
						continue;
				}
				ds.Add(prov);
			}
			spargs.ProviderList = ds;

			spargs.Finished = BackgroundSpecialModeFinished;
			ChromatogramPackage package2 = new ChromatogramPackage();
			if (package.Chromatogram.Purpose == ChromatogramPurpose.Calibration)
				package2.Chromatogram = ChromatogramPackageSerializer.DeepCloneMainChrom(package.Chromatogram);
			spargs.Package = package2;
			_backgroundWorkerEx.RunWorkerAsync(spargs);
		}

		/// <summary>
		/// Acts as a toggle: an active special mode is left; otherwise the graduation view is
		/// entered and loading starts.
		/// </summary>
		public void ShowGraduationExecute(object param)
		{
			if(IsSpecialMode)
				LeaveSpecialMode();
			else
			{
				EnterSpecialMode(GradViewTypes, ViewType.Grad);
				SetGraduationMode();
			}			
		}

		/// <summary>
		/// The handler unsubscribes itself and clears DataContext and GraduationWindow, so a later
		/// window can be assigned anew. The main window is then brought to the front.
		/// </summary>
		private void GraduationWindowClosed(object sender, EventArgs e)
		{
			var wnd = (Window)sender;
			wnd.Closed -= GraduationWindowClosed;
			wnd.DataContext = null;
			GraduationWindow = null;
			GuiUtils.BringToFrontMainWindow(wnd);
		}

		/// <summary>
		/// On success, only loaded chromatograms with calibration purpose are added to the package.
		/// Failures are logged, not rethrown.
		/// </summary>
		private void ClassicAdd(SpecialModeLoadParam param, bool isSucces)
		{
			try
			{
				if (!isSucces)
					return;

				ChromatogramPackage package = param.Package;
				foreach (var chrom in param.LoadedChromatograms.Where(a => a.Purpose == ChromatogramPurpose.Calibration))
					package.AddToCollection(chrom);
			}
			catch (Exception x)
			{
				StaticLog.Log(x, false);
			}
		}
	}
}
