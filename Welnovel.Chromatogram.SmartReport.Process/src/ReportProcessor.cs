/*
 * Builds a FastReport report from a chromatogram package and then shows it, opens it in the
 * designer or prints it, and can also save an export of it. Run hands ProcessReport to the WPF
 * dispatcher when there is an application. ProcessReport either delegates to another registered
 * process or prepares the template settings, data sources, assembly references and graphic sizing,
 * raises ReportPrepared and then launches the output. Every data source goes through RegisterData,
 * which keeps the enabled state the template gave it. Saving exports into memory, writes the file
 * inside an impersonation scope and logs to an audit journal; XPS output may then be signed with
 * the active account's certificate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Security;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Forms;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Xml.XPath;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Account;
using Welnovel.Account.Helpers;
using Welnovel.Chromatogram.FReport.Process;
using Welnovel.Chromatogram.FReport.Process.Controls;
using Welnovel.Chromatogram.FReport.Process.Data;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.SmartReport.Process.Helpers;
using Welnovel.Chromatogram.SmartReport.Process.Primitives;
using Welnovel.Chromatogram.SmartReport.Process.Properties;
using Welnovel.Chromatogram.SmartReport.Process.Wrappers;
using Welnovel.GLPLibrary;
using Welnovel.Panel.InstrumentInfo;
using FastReport;
using FastReport.Barcode;
using FastReport.Data;
using FastReport.Design;
using FastReport.Export.Csv;
using FastReport.Export.Html;
using FastReport.Export.OoXML;
using FastReport.Export.Odf;
using FastReport.Export.Pdf;
using FastReport.Export.Text;
using FastReport.Utils;
using System.Data;
using Application = System.Windows.Application;

namespace Welnovel.Chromatogram.SmartReport.Process
{
	/// <summary>
	/// Класс, организующий подготовку и вывод отчета.
	/// </summary>
	public static class ReportProcessor
	{
		private const string UserField = "Input";
		private const string ModelUserField = "Input_A3M";

		/// <summary>
		/// Имя источника данных для таблицы хроматограмм
		/// </summary>
		public const string ChromatogramsAliasName = "Chromatograms";

		/// <summary>
		/// Used for the default file name and for the date tags in PrepareFileName; the time parts
		/// are separated by hyphens because colons are not allowed in Windows file names.
		/// </summary>
		private const string FileDateFormat = "yyyy-MM-dd HH-mm-ss";
        /// <summary>
        /// One journal file under the data root's Reports folder receives the entries for both file
        /// saves and added signatures.
        /// </summary>
        private static readonly string AuditPath = Path.Combine(Analytic3DataPath.Root, "Reports", "journal.txt");

        /// <summary>
		/// Событие, вызываемое после подготовки отчета к выводу.
		/// </summary>
		public static event Action<PluginData> ReportPrepared;

		/// <summary>
		/// When a WPF Application exists, the whole pipeline runs synchronously through
		/// Dispatcher.Invoke, so report windows are created on the UI thread and the caller blocks
		/// until processing ends; otherwise it runs inline on the calling thread.
		/// </summary>
		public static void Run(PluginData data, Extras extras, ILog log, ParallelOptions parallel)
		{
            var invocator = Application.Current != null
                ? new Action<Action>(action => Application.Current.Dispatcher.Invoke(action))
                : action => action();

            invocator(() => ProcessReport(data, extras, log, parallel));
		}

		/// <summary>
		/// Exceptions from any step are written to the log as text and not rethrown, so a failed
		/// report leaves only a log entry.
		/// </summary>
		private static void ProcessReport(PluginData data, Extras extras, ILog log, ParallelOptions parallel)
		{
			try
			{
				AdjustLocale();

				var settings = new SmartReportSettings(extras,
					data.Package.Chromatogram.UserInfo,
					new TemplatesManager(data.ReportTemplates, data.ReportTemplatesPath), null);
				// A process id other than this literal is looked up in ReportManager; if it
				// resolves, the whole job is delegated to that process and nothing below runs. An
				// id that does not resolve falls through to this processor.
				if (settings.ProcessId != "Rennodex.Chromatogram.SmartReport.Process")
				{
					var process = ReportManager.GetProcess(settings.ProcessId);
					if (process != null)
					{
						process.Run(data, extras, log, parallel);
						return;
					}
				}

				// Runs over all chromatograms before any data source is registered.
				ExtraProperties.Update(data.Package.AllChromatograms);
				using (var settingsManager = new ReportSettingsManager(settings))
				{   // Необходимо для корректной работы менеджера: ждем инициализации

					// The boolean result of WaitOne is ignored, so a 20 second timeout is only
					// detected by the null Report check that follows.
					settingsManager.Initialized.WaitOne(20000);
					if (settingsManager.Report == null)
						throw new Exception(Resources.ReportTemplateNotSelected);

					// The steps run in a fixed order: template settings and barcodes, data
					// sources, assembly references, graphic sizing, then function registration.
					// ReportPrepared subscribers therefore see a report that is ready to launch.
					settingsManager.PrepareReport();
					PrepareReportSettings(settingsManager.Report);
					PrepareReportData(data, settingsManager, settingsManager.Report.Report);
					PrepareReferences(settingsManager.Report.Report);
					AdjustGraphics(settingsManager.Report.Report, settings.ChromatogramHeight,
						settings.ColumnsCount);
					FastReportFunctions.Register();

					RaiseReportPrepared(data);
					LaunchRepport(settingsManager.Report.Report, data.Package.Chromatogram);
				}
			}
			catch (Exception ex)
			{
				log.Error(ex.ToString());
			}
		}

		/// <summary>
		/// Корректировка локализации
		/// </summary>
		private static void AdjustLocale()
		{
			// Only UI cultures whose name starts with "zh" or "ru" load a FastReport locale file,
			// and every "zh" variant gets the Traditional Chinese file. Any other culture keeps
			// whichever locale is already loaded.
			var cultureInfo = Thread.CurrentThread.CurrentUICulture;
			if (cultureInfo.Name.IndexOf("zh", StringComparison.InvariantCulture) == 0)
				Res.LoadLocale("Chinese (Traditional).frl");
			else if (cultureInfo.Name.IndexOf("ru", StringComparison.InvariantCulture) == 0)
				Res.LoadLocale("Russian.frl");
		}

		#region Report

		/// <summary>
		/// Preview and design bring the main window back to the front afterwards, but print does
		/// not. SaveReport runs after the output in every mode, and an unknown mode throws before
		/// anything is saved.
		/// </summary>
		private static void LaunchRepport(SmartReport<SmartReportSettings> report, Model.Chromatogram chromatogram)
		{
			switch (report.Settings.ReportMode)
			{
				case ReportMode.Preview:
					{
						Preview(report);
						ActivateMainWindow();
						break;
					}
				case ReportMode.Design:
					{
						// A master report whose SlaveVisible setting is off is only previewed,
						// even in design mode.
						if (report.IsMaster && !report.Settings.SlaveVisible) Preview(report);
						else Design(report);
						ActivateMainWindow();
						break;
					}
				case ReportMode.Print:
					{
						Print(report);
						break;
					}
				default:
					throw new ArgumentOutOfRangeException();
			}

			if (report.Settings.SaveReport)
				SaveReport(report, report.Settings, chromatogram);
		}

		/// <summary>
		/// Делает текущим окном основное окно приложения.
		/// </summary>
		private static void ActivateMainWindow()
		{
			// This is a no-op when there is no application, dispatcher or main window.
			var app = Application.Current;
			if (app == null) return;

			var dispatcher = app.Dispatcher;
			if (dispatcher == null) return;

			dispatcher.Invoke(new Action(() =>
			{
				var mainWindow = app.MainWindow;
				if (mainWindow == null) return;

				mainWindow.Activate();
				// Switching Topmost on and then off raises the window above the others without
				// leaving it pinned on top.
				mainWindow.Topmost = true;
				mainWindow.Topmost = false;
				mainWindow.Focus();
			}));
		}

		private static void Preview(Report report)
		{
			var eSettings = new EnvironmentSettings();
			eSettings.PreviewSettings.Buttons = PreviewButtons.Print
													| PreviewButtons.Save
													| PreviewButtons.Email
													| PreviewButtons.Find
													| PreviewButtons.Zoom
													| PreviewButtons.Outline
													| PreviewButtons.PageSetup
													| PreviewButtons.Navigator
													| PreviewButtons.Close;
			using (SecureUser.DeImpersonate())
				report.Show();
		}

		private static void Design(Report report)
		{
			var eSettings = new EnvironmentSettings();
			// The save handlers are detached in finally, even if Design throws, so repeated runs
			// do not stack duplicate handlers.
			eSettings.DesignerSettings.CustomSaveDialog += SaveTemplateDialog;
			eSettings.DesignerSettings.CustomSaveReport += SaveTemplate;

			try
			{
				using (SecureUser.DeImpersonate())
					report.Design();
			}
			finally
			{
				eSettings.DesignerSettings.CustomSaveDialog -= SaveTemplateDialog;
				eSettings.DesignerSettings.CustomSaveReport -= SaveTemplate;
			}
		}

		private static void Print(Report report)
		{
			// Prints straight to the configured printer settings without showing a print dialog.
			report.PrintSettings.ShowDialog = false;
			using (SecureUser.DeImpersonate())
				report.Print();
		}

		private static void SaveReport(Report report, SmartReportSettings settings, Model.Chromatogram chromatogram)
		{
			// The report is prepared again here so that the exporters below have generated pages
			// to write.
			report.Prepare();

			// With an empty user file name the current timestamp becomes the name; otherwise the
			// %Tag% placeholders are substituted and invalid characters are replaced.
			var fileName = string.IsNullOrEmpty(settings.UserFileName) ?
				DateTime.Now.ToString(FileDateFormat) : PrepareFileName(settings.UserFileName, chromatogram);

			// A relative folder is resolved under the Reports data path, and a rooted folder is
			// used as given.
			var folder = Path.IsPathRooted(settings.ReportFolder) ? settings.ReportFolder
				: Path.Combine(Analytic3DataPath.Reports, settings.ReportFolder);

			var pathWithoutExtension = Path.Combine(folder, fileName);

		    // The folder is created outside any impersonation scope; SaveFile checks for it again
		    // inside its own scope.
		    if (!Directory.Exists(folder))
		        Directory.CreateDirectory(folder);

			// Each format appends its own extension to the same base path. An unknown format
			// throws after the report has already been shown or printed.
			switch (settings.ReportFormat)
			{
				case SmartReportFormat.Pdf:
					var pdfFileName = pathWithoutExtension + ".pdf";
					SaveFile(pdfFileName, s => report.Export(new PDFExport(), s));
					break;
				case SmartReportFormat.Xlsx:
					var excelFileName = pathWithoutExtension + ".xlsx";
					SaveFile(excelFileName, s => report.Export(new Excel2007Export(), s));
					break;
				case SmartReportFormat.Csv:
					var csvFileName = pathWithoutExtension + ".csv";
					SaveFile(csvFileName, s => report.Export(new CSVExport(), s));
					break;
				case SmartReportFormat.Html:
					var htmlFileName = pathWithoutExtension + ".html";
					// A single HTML page with embedded pictures, so the file does not depend on
					// separate image files.
					SaveFile(htmlFileName,
						s =>
							report.Export(new HTMLExport { SinglePage = true, Navigator = false, Pictures = true, EmbedPictures = true }, s));
					break;
				case SmartReportFormat.Txt:
					var txtFileName = pathWithoutExtension + ".txt";
					// Plain text is written without page-break characters.
					SaveFile(txtFileName, s => report.Export(new TextExport { PageBreaks = false }, s));
					break;
				case SmartReportFormat.Ods:
					var odtFileName = pathWithoutExtension + ".ods";
					SaveFile(odtFileName, s => report.Export(new ODSExport(), s));
					break;
				case SmartReportFormat.Xps:
					var xpsFileName = pathWithoutExtension + ".xps";
					SaveFile(xpsFileName, s => report.Export(new XPSExport(), s));

					// SaveFile() ребенил-таки, поэтому загоняем юзверя культурно в андо. 
					if (AccountManager.Instance.Active != null && AccountManager.Instance.Active.HasCertificate)
					{
						// The certificate is first loaded without a password. Each failed load
						// asks for a password again until loading succeeds or the user cancels the
						// prompt, which leaves cert null.
						using (SecureUser.Impersonate(false))
						{
							SecureString sec = null;
							X509Certificate2 cert = CertificateManager.DeserializeCertificate(AccountManager.Instance.Active.Certificate, null);
							while (cert == null)
							{
								if (!InputBox.QueryPassword(Resources.ReportProcessor_SaveReport_CertificatePasswordProtected, Resources.ReportProcessor_SaveReport_EnterPassword, out sec))
									break;
								cert = CertificateManager.DeserializeCertificate(AccountManager.Instance.Active.Certificate, sec);
							}

							// Inside the switch this break leaves the XPS file unsigned and writes
							// no signature journal entry.
							if (cert == null)
								break;

							// The package is opened read-write so that a signature part can be
							// added; the certificate is embedded in the document.
							using (var doc = new XpsDocument(xpsFileName, FileAccess.ReadWrite))
							{
								doc.SignDigitally(cert,
								  true,
								  XpsDigSigPartAlteringRestrictions.None);
							}

							WelnovelJournal.AddToJournal(AuditPath, xpsFileName, JournalAction.FileFromAnalytic, Welnovel.Chromatogram.FReport.Process.Properties.Resources.DigitalSignatureAdded);
						}
					}
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		#region Private report methods

		/// <summary>
		/// The export goes into a memory stream first, so a failing exporter throws before the
		/// target file is touched. A null or empty name returns without doing anything.
		/// </summary>
		private static void SaveFile(string fileName, Action<Stream> streamFactory)
		{
			if (string.IsNullOrEmpty(fileName)) return;
			var folder = Path.GetDirectoryName(fileName) ?? "";
			// Создаем поток отчета
			using (var s = new MemoryStream())
			{
				streamFactory(s);
				// The stream is rewound after the export; without this, CopyTo would start at the
				// end and copy nothing.
				s.Position = 0;

				using (SecureUser.TryImpersonate())
				{
					if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);

					// OpenOrCreate followed by SetLength(0) truncates an existing file, so a
					// shorter export leaves no stale bytes at the end. FileShare.Read lets other
					// readers open the file while it is being written.
					using (var fileStr = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read))
					{
						fileStr.SetLength(0);
						s.CopyTo(fileStr);
						//Записываем действие в журнал учёта
						WelnovelJournal.AddToJournal(AuditPath, fileName, JournalAction.FileSavedFromAnalytic, "");
					}
				}
			}
		}

		/// <summary>
		/// The designer's save is routed to ReportCorrector.SmartSave inside a TryImpersonate
		/// scope.
		/// </summary>
		private static void SaveTemplate(object sender, OpenSaveReportEventArgs e)
		{
			using (SecureUser.TryImpersonate())
			{
				ReportCorrector.SmartSave(e.Report, e.FileName);
			}
		}

		/// <summary>
		/// This replaces the designer's save dialog. If the sender is not a designer control, or
		/// its report is not a SmartReport, the method returns and leaves FileName and Cancel
		/// unchanged.
		/// </summary>
		private static void SaveTemplateDialog(object sender, OpenSaveDialogEventArgs e)
		{
			using (SecureUser.Impersonate(false))
			{
				var designerControl = sender as FastReport.Design.StandardDesigner.DesignerControl;
				if (designerControl == null) return;

				var report = designerControl.Report as SmartReport<SmartReportSettings>;
				if (report == null) return;

				// The filter becomes "(*.frx)|*.frx". The default name is the template id without
				// its extension, and CheckFileExists is off so that a new file name can be chosen.
				var openFileDialog = new SaveFileDialog
				{
					Filter = string.Format("({0})|{0}", "*.frx"),
					FilterIndex = 1,
					AddExtension = true,
					FileName = Path.GetFileNameWithoutExtension(report.Settings.TemplateId ?? ""),
					InitialDirectory = report.Settings.TemplatesManager.TemplatesFolder,
					CheckFileExists = false,
				};

				// Both thread cultures are set to CultureInfo.CurrentCulture, so the dialog's UI
				// culture matches the formatting culture.
				Thread.CurrentThread.CurrentCulture = CultureInfo.CurrentCulture;
				Thread.CurrentThread.CurrentUICulture = CultureInfo.CurrentCulture;
				// Only OK assigns the chosen path; any other result cancels the designer's save.
				if (openFileDialog.ShowDialog() == DialogResult.OK)
				{
					e.FileName = openFileDialog.FileName;
				}
				else
				{
					e.Cancel = true;
				}
			}
		}
		#endregion Private methods

		#endregion Report

		#region Preparing report data

        /// <summary>
        /// Registers a single GraphicData row under "GraphicData" and fills the static fields of
        /// ChromatogramGraphic with the package, its parts and the view flag.
        /// </summary>
        private static void PrepareChromatogramGraphicData(ChromatogramPackage package, ReportSettingsManager settingsManager,
	        SmartReport<SmartReportSettings> report)
		{
			var chrGraphic = new GraphicData(package.Chromatogram, settingsManager.Settings.ChannelsOnOneChart,
				settingsManager.Settings.ChromatogramSectionWidth, settingsManager.Settings.DiagnosticsVisible);

			RegisterData(report, new[] { chrGraphic }, "GraphicData");

			ChromatogramGraphic._package = package;
			ChromatogramGraphic._parts = chrGraphic.Parts.ToArray();
			// True when the section width is zero within epsilon, NaN or negative. For example, 0
			// or -1 gives true and 5.0 gives false. NaN is caught only by IsNaN, because
			// Math.Abs(NaN) < epsilon is false.
			ChromatogramGraphic._isAnlView = Math.Abs(settingsManager.Settings.ChromatogramSectionWidth) < double.Epsilon ||
			                                 double.IsNaN(settingsManager.Settings.ChromatogramSectionWidth) ||
			                                 settingsManager.Settings.ChromatogramSectionWidth < 0;
		}
        
        private static void PrepareChromatogramsData(ChromatogramPackage package, SmartReport<SmartReportSettings> report)
        {
			var chromatograms = package.AllChromatograms.ToList();

			var emptyChromatogram = new Model.Chromatogram { Number = -1000 };
			var emptyChannel = new Model.Channel { Name = "Channel", IsIntegrable = true };
			var emptyPeak = new Peak { Name = "Peak" };

			emptyChannel.Peaks.Add(emptyPeak);
			emptyChromatogram.Channels.Add(emptyChannel);
			chromatograms.Add(emptyChromatogram);

			// Each chromatogram's channels are reordered in place. OrderBy on a boolean puts false
			// first, so non-integrable or peakless channels come before integrable channels with
			// peaks, and the stable sort keeps the original order inside each group. For example,
			// [A integrable with 3 peaks, B not integrable] becomes [B, A].
			foreach (var chromatogram in package.AllChromatograms)
			{
				var channels = chromatogram.Channels
											.OrderBy(ch => ch.IsIntegrable && ch.Peaks.Count > 0)
											.ToArray();
				// The sorted channels are materialized with ToArray before Clear; a lazy OrderBy
				// would read a list that Clear has just emptied.
				chromatogram.Channels.Clear();
				foreach (var channel in channels)
					chromatogram.Channels.Add(channel);
			}

			// The lazy sequence is enumerated only when RegisterData hands it to FastReport.
			RegisterData(report, GetChromatogramsEx(package, report), ChromatogramsAliasName);
		}

		private static Model.Chromatogram _templateChromatogram;
		/// <summary>
		/// The template chromatogram is created once (number -1000, one integrable channel with one
		/// peak) and cached in a static field, so every later report reuses the same instance.
		/// </summary>
		private static Model.Chromatogram GetTemplateChromatogram()
		{
			if (_templateChromatogram == null)
			{
				_templateChromatogram = new Model.Chromatogram { Number = -1000 };
				var emptyChannel = new Model.Channel { Name = "Channel", IsIntegrable = true };
				var emptyPeak = new Peak { Name = "Peak" };

				emptyChannel.Peaks.Add(emptyPeak);
				_templateChromatogram.Channels.Add(emptyChannel);
			}

			return _templateChromatogram;
		}
		
		/// <summary>
		/// Yields all chromatograms of the package, then adds the shared template chromatogram only
		/// when the report's Operation is None.
		/// </summary>
		private static IEnumerable<Model.Chromatogram> GetChromatogramsEx(ChromatogramPackage package,
			SmartReport<SmartReportSettings> report)
		{
			foreach (var chromatogram in package.AllChromatograms)
				yield return chromatogram;
			if (report.Operation == ReportOperation.None)
				// Создаем образец хроматограммы, чтобы выровнять ширину вьюв
				yield return GetTemplateChromatogram();
		}

		private static void PreparePeaksData(PluginData data, SmartReport<SmartReportSettings> report)
		{
			// Создание данных пиков
			var allPeaksData =
				data.Package.AllChromatograms
					.SelectMany(chromatogram => chromatogram.Channels, (chromatogram, channel) => new { chromatogram, channel })
					.SelectMany(a => a.channel.Peaks, (a, peak) => new { Peak = peak, Charomatogram = a.chromatogram, Channel = a.channel })
					.OrderBy(p => p.Peak.OrdinalNumber)
					.ThenBy(p => p.Peak.Name).ToArray();

			// "All Peaks" pairs every peak of every channel in every chromatogram with its
			// chromatogram and channel, sorted by ordinal number and then by name.
			RegisterData(report, allPeaksData, "All Peaks");

			// Данные по главным пикам
			var mainPeaksData = data.Package.Chromatogram.Channels.SelectMany(
				channel => channel.Peaks,
				(channel, peak) => new MainPeak(peak, channel, data.Package.Chromatogram))
									.OrderBy(p => p.Peak.OrdinalNumber)
									.ThenBy(p => p.Peak.Name)
                                    .ThenBy(p => p.Peak.Calculation.Index).ToArray();
			// "Main Peaks" covers only the package's main chromatogram, sorted by ordinal number,
			// then name, then calculation index.
			RegisterData(report, mainPeaksData, "Main Peaks");
		    // "ComponentSpectrum" has one row per main peak in the same order, with the spectrum
		    // taken from PluginHelper.GetPDASpectr.
		    RegisterData(report, mainPeaksData.Select(p => new SpectrumComponent { Name = p.Peak.Name, Spectrum = PluginHelper.GetPDASpectr(p.Peak) }).ToArray(), "ComponentSpectrum");

            // Данные по линеаризации
            var calibrationPeaksData = mainPeaksData.Select(p => new { p, ist = p.Peak.CalibrationFunc as ICalibrationStatistics })
                .Select(a => new { a, s = a.ist ==  null ? null :  a.ist.Statistics })
                .Select(a => new
                {
                    a.a.p.Peak,
                    PeakTuples = PeakTuple.ParallelPeaks(a.a.p.Peak, a.a.p.Channel, data.Package, ChromatogramPurpose.Calibration)
                    .ToArray(),
                    RSD = a.s != null ? a.s.RelativeStandardDeviation : double.NaN,
                    Determination = a.s != null ? a.s.Determination : double.NaN,
                }).ToArray();
			// For each main peak this lists its parallel peaks from calibration chromatograms. RSD
			// and Determination are NaN when the calibration function does not implement
			// ICalibrationStatistics or its Statistics is null.
			RegisterData(report, calibrationPeaksData, "CalibrationPeaks");

			// Группы
			var groups =
				allPeaksData.Where(a => a.Charomatogram == data.Package.Chromatogram).Select(p => p.Peak)
								.Where(p => p.Points != null ||
											p.Identification == PeakIdentification.Undetected)
								.GroupBy(p => string.IsNullOrEmpty(p.Group) ? p.Name : p.Group);

		    // Groups take the main chromatogram's peaks that have points or are Undetected, keyed
		    // by Group, or by Name when Group is empty. For example, X and Y with group "G" and Z
		    // without a group give groups "G" (X, Y) and "Z". The sums are per group, isManual has
		    // the same value in every row, and ConcUnit comes from the group's first peak.
		    RegisterData(report, groups.Select(g => new
		        {
		            Group = g.Key,
		            Conc = g.Sum(p => p.Calculation.Concentration.Value),
		            Conc2 = g.Sum(p => ((PeakCalculation)p.Calculation2).Concentration.Value),
		            OstalD = g.Sum(p => p.FormulaResult.Value0),
		            OstalD2 = g.Sum(p => p.FormulaResult.Value1),
		            OstalP = g.Sum(p => p.FormulaResult.Value2),
		            OstalP2 = g.Sum(p => p.FormulaResult.Value3),
		            Area = g.Sum(p => p.FormulaResult.Value4),
		            Area2 = g.Sum(p => p.FormulaResult.Value5),
		            Height = g.Sum(p => p.FormulaResult.Value6),
		            Height2 = g.Sum(p => p.FormulaResult.Value7),
		            Norm = g.Sum(p => p.FormulaResult.Value8),
		            Norm2 = g.Sum(p => p.FormulaResult.Value9),
		            goodWave = g.ToArray(),
		            isManual = data.Package.Chromatograms.Where(c => c.Purpose != ChromatogramPurpose.ReferenceMixture &&
		                                                             c.Purpose != ChromatogramPurpose.Baseline).Any(),
		            ConcUnit = g.First().Concentration.Unit
		        })
		        .ToArray(),
		        "Groups");
		}

		/// <summary>
		/// A Func&lt;object&gt; value is invoked at this point. A non-enumerable value is wrapped
		/// as a one-row sequence, and a null value becomes a single empty object so that the source
		/// still has one row.
		/// </summary>
		private static void PreparePackageData(PluginData data, SmartReport<SmartReportSettings> report)
		{
			foreach (var obj in data.ObjectTables)
			{
				var key = obj.Key;
				var value = obj.Value is Func<object> ? ((Func<object>)obj.Value)() : obj.Value;
				var values = value as IEnumerable ?? Enumerable.Repeat(value ?? new object(), 1);
				RegisterData(report, values, key);
			}

			// Each matrix table registers its cells as an array under the table's key.
			foreach (var table in data.MatrixTables)
				RegisterData(report, table.Value.Cells.ToArray(), table.Key);
		}

		private static void PrepareUserFieldsData(PluginData pluginData, SmartReport<SmartReportSettings> report)
		{
			// Anything that is not a PassportFields instance falls back to an empty set. Only
			// visible fields are registered, with values read from the main chromatogram.
			var userfields = pluginData.PassportFields as PassportFields ?? new PassportFields();

			var fields =
				from f in userfields.UserField
				where f.IsVisible
				select new
				{
					FieldName = f.Name,
					Order = f.Order,
					Value = userfields.GetValue(pluginData.Package.Chromatogram, f)
				};

			RegisterData(report, fields.ToArray(), "Passport user fields");
		}

		private static void PrepareInstrumentInfoData(ChromatogramPackage package, SmartReport<SmartReportSettings> report)
		{
			// A null parse result is replaced by a default InstrumentInfo, so the source always
			// has exactly one row.
			var info = InstrumentInfo.FromString(package.Chromatogram.InstrumentInfoXml) ?? new InstrumentInfo();
			RegisterData(report, new[] { info }, "InstrumentInfo");
		}

		#endregion

		#region Preparing report

		/// <summary>
		/// Подготовка данных отчета для вывода по шаблону 
		/// </summary>
		public static void PrepareReportData(PluginData data, ReportSettingsManager settingsManager, SmartReport<SmartReportSettings> report)
		{
			// Подготавливаем каждый источник данных по отдельности.
			var package = data.Package;
			ReportUtils.RegisterPackage(package);
			// The anonymous ReportParams object written into ObjectTables replaces any earlier
			// entry with that key; PreparePackageData later registers it as a one-row source
			// together with the other object tables.
			var chromatogram = package.Chromatogram;
			((IDictionary<string, object>)data.ObjectTables)["ReportParams"] = new
			                            {
			                                chromatogram.UserInfo.ProtocolNumber,
			                                chromatogram.UserInfo.LaboratoryName,
			                                Units = GetMainUnits(package.Chromatogram),
											chromatogram.UserInfo.Barcode,
											ReportName = report.Settings.ReportName
			                            };
            
			PrepareMode(data, report);

			// Channel reordering happens here, before the graphic and peak sources are built, so
			// those sources read the reordered channel lists.
			PrepareChromatogramsData(package, report);
			PrepareChromatogramGraphicData(package, settingsManager, report);

			PreparePeaksData(data, report);
			PreparePackageData(data, report);
			PrepareUserFieldsData(data, report);
			PrepareInstrumentInfoData(package, report);
		}

		/// <summary>
		/// Registers two sources with one row per newline-separated line, taken from the mode part
		/// and the config part of the instrument string.
		/// </summary>
		private static void PrepareMode(PluginData data, Report report)
		{
			RegisterData(report, GetModeConfig(data.Package.Chromatogram, false).Split('\n').Select(s => new { Line = s }), "Analytic3_ModeArray");
			RegisterData(report, GetModeConfig(data.Package.Chromatogram, true).Split('\n').Select(s => new { Line = s }), "Analytic3_ConfigArray");
		}

		/// <summary>
		/// The Instrument string holds NUL-separated parts: index 0 is the mode and index 1 is the
		/// config. For "A\0B", false gives "A" and true gives "B", while "A" with true gives an
		/// empty string. A null chromatogram or an empty Instrument also gives an empty string.
		/// </summary>
		public static string GetModeConfig(this Model.Chromatogram chromatogram, bool config)
		{
			if (chromatogram == null) return string.Empty;
			if (string.IsNullOrEmpty(chromatogram.Instrument)) return string.Empty;

			var str = chromatogram.Instrument.Replace("℃", "°C");
			var i = config ? 1 : 0;
			var parts = str.Split('\0');
			if (parts.Length <= i) return string.Empty;

			return parts[i];
		}

		/// <summary>
		/// Извлекает единицу измерения, которой соответствует наибольшее кол-во 
		/// пиков хроматограммы
		/// </summary>
		/// <param name="chromatogram"></param>
		/// <returns></returns>
		private static string GetMainUnits(Model.Chromatogram chromatogram)
		{
			// Ties go to the later group in order of first appearance, because Aggregate keeps the
			// current group unless the running maximum is strictly larger. For example, units mg,
			// mg, g, g give groups mg(2) and g(2), and the result is "g".
			var units =
				chromatogram.Channels.SelectMany(ch => ch.Peaks).Where(p => !string.IsNullOrEmpty(p.Concentration.Unit)).Select(p => p.Concentration.Unit)
					.GroupBy(u => u)
					.ToArray();

			var mainUnits = string.Empty;
			if (!units.Any()) return mainUnits;

			mainUnits = units.Aggregate((max, current) => max.Count() > current.Count() ? max : current).Key;

			return mainUnits;
		}

		#region Private peparing methods
		/// <summary>
		/// Подготавливает массив данных в указанном источнике
		/// и указывает ему алиас
		/// </summary>
		/// <param name="report"></param>
		/// <param name="data"></param>
		/// <param name="aliasName"></param>
		private static void RegisterData(Report report, IEnumerable data, string aliasName)
		{
			// The source ends up enabled only if it already existed and was enabled before
			// re-registration (flagEnabled is its negation). A new source or a disabled one stays
			// disabled, so a template must enable the sources it uses. The 5 is the nesting depth
			// passed to FastReport for business-object fields.
			var ds = report.GetDataSource(aliasName);
			var flagEnabled = ds == null || !ds.Enabled;

			// Данные должны быть загружены до подготовки к выводу:
			// Если данные устанлиты динамически, они ребилдятся
			// во время вывода, но после того, как страницы отчета сгенерированы
			report.RegisterData(data, aliasName, BOConverterFlags.AllowFields, 5);

			ds = report.GetDataSource(aliasName);
			// ReSharper disable once PossibleNullReferenceException
			if (ds == null) return;

			ds.Enabled = !flagEnabled;
		}
		#endregion

		#endregion



		#region Report settings

		private static void PrepareReportSettings(SmartReportWrapper reportWrapper)
		{
			var report = reportWrapper.Report;

			var settings = report.Settings;

			// Landscape is applied to the main page only.
			reportWrapper.MainPage.Landscape = settings.PageOrientation == PageOrientation.Landscape;

            var type = BarcodeHelper.Instance[settings.BarcodeType];
            if (type != null)
            {
                // Only barcode objects whose name contains the fixed marker string get a new
                // instance of the configured type; when BarcodeHelper returns null, all barcodes
                // are left as they are. QR and Aztec codes are made square (width = height) with
                // no text, and QR also drops its quiet zone. Other types show text and size
                // themselves.
                var barcodes = report.AllObjects.OfType<BarcodeObject>().Where(b => b.Name.Contains("Welnovel")).ToArray();
                foreach (var bc in barcodes)
                {
                    bc.Barcode = (BarcodeBase)Activator.CreateInstance(type);
                    if (bc.Barcode is BarcodeQR || bc.Barcode is BarcodeAztec)
                    {
                        bc.ShowText = false;
                        if (bc.Barcode is BarcodeQR)
                        {
                            ((BarcodeQR)bc.Barcode).QuietZone = false;
                        }
                        bc.AutoSize = false;
                        bc.Width = bc.Height;
                    }
                    else
                    {
                        bc.ShowText = true;
                        bc.AutoSize = true;
                    }
                }
            }

			// Adds using lines to the report script for the model, instrument info, XPath and LINQ
			// types, so script code can use them without full names.
			DeclareNamespaces(report,
				typeof(Model.Chromatogram),
				typeof(InstrumentInfo),
				typeof(XPathDocument),
				typeof(Enumerable));  //Нужно для работы Linq

			var environmentSettings = new EnvironmentSettings
			{
				UIStyle = FastReport.Utils.UIStyle.Office2003,
			};

			// These are global FastReport Config settings, so they also apply to preview and
			// designer windows opened later in the process.
			Config.PreviewSettings.ShowInTaskbar = true;
			Config.DesignerSettings.ShowInTaskbar = true;

			FastReportFunctions.Register();
		}

		private static void DeclareNamespaces(Report report, params Type[] types)
		{
			// A using line is inserted at the top only when no script line already contains it.
			// Because each insert goes to index 0, types later in the list end up above earlier
			// ones.
			var source = report.ScriptText.Split(new[] { Environment.NewLine }, StringSplitOptions.None).ToList();
			foreach (var type in types)
			{
				var typestr = $"using {type.Namespace};";
				if (!source.Any(l => l.Contains(typestr))) source.Insert(0, typestr);
			}

			report.ScriptText = string.Join(Environment.NewLine, source);
		}

		public static void PrepareReferences(Report report)
		{
			// Public so the same assemblies can be added to the report's referenced assemblies
			// outside this pipeline.
			AddReferences(report,
				typeof(Model.Chromatogram),
				typeof(ReportProcess),
				typeof(Enumerable),
				typeof(System.Windows.Forms.DataVisualization.Charting.Series),
				typeof(InstrumentInfo));
		}

		private static void AddReferences(Report report, params Type[] types)
		{
			var references = report.ReferencedAssemblies.ToList();
			foreach (var type in types)
			{
				// The assembly's file name is taken from its CodeBase and added only if no
				// existing reference matches it ignoring case.
				var assembly = Path.GetFileName(Assembly.GetAssembly(type).CodeBase);
				if (references.All(r => !string.Equals(r, assembly, StringComparison.CurrentCultureIgnoreCase))) references.Add(assembly);
			}
			report.ReferencedAssemblies = references.ToArray();
		}

		/// <summary>
		/// Only ChromatogramGraphic objects directly inside a DataBand whose data type is generic,
		/// with a generic argument assignable from GraphicPart, are resized. The band height is
		/// Indent times height (for example, Indent 10 and height 3 give 30), and the band gets the
		/// configured column count.
		/// </summary>
		private static void AdjustGraphics(Report report, double height, int columnsCount)
		{
			foreach (var chr in GetReportObjects<ChromatogramGraphic>(report))
			{
				var dataBand = chr.Parent as DataBand;
				if (dataBand == null || dataBand.DataSource == null ||
					dataBand.DataSource.DataType == null || !dataBand.DataSource.DataType.IsGenericType) continue;

				var genericArguments = dataBand.DataSource.DataType.GetGenericArguments();
				if (genericArguments.Length == 0 ||
					genericArguments.All(ga => !ga.IsAssignableFrom(typeof(GraphicPart))))
					continue;

				dataBand.Height = dataBand.Indent*(float) height;
				dataBand.Columns.Count = columnsCount;
				chr.Dock = chr.Dock;
			}
		}

		/// <summary>
		/// Collects matching objects from each ReportPage's DataBands and, recursively, from
		/// DataBands nested among their child objects; no other band type is searched.
		/// </summary>
		private static IEnumerable<T> GetReportObjects<T>(Report report)
		{
			var reportObjects = new List<T>();
			foreach (var band in report.Pages.OfType<ReportPage>().SelectMany(rp => rp.Bands.OfType<DataBand>()))
				reportObjects.AddRange(GetChildObjects<T>(band));

			return reportObjects;
		}

		private static IEnumerable<T> GetChildObjects<T>(DataBand band)
		{
			var reportObjects = new List<T>();
			reportObjects.AddRange(band.ChildObjects.OfType<T>());
			reportObjects.AddRange(band.ChildObjects.OfType<DataBand>().SelectMany(GetChildObjects<T>));

			return reportObjects;
		}

		/// <summary>
		/// Replaces every %Tag% placeholder. The sample name, sampling place and analyst are
		/// skipped when empty, so their placeholder text stays in the name, and dates use
		/// FileDateFormat. Afterwards, each run of \ / ? : * " &gt; &lt; | becomes a single "_";
		/// for example, "a//b:c" becomes "a_b_c".
		/// </summary>
		private static string PrepareFileName(string source, Model.Chromatogram chromatogram)
		{
			foreach (var tag in Enum.GetValues(typeof(ReportFileTags)).OfType<ReportFileTags>())
				switch (tag)
				{
					case ReportFileTags.SampleName:
						if (!string.IsNullOrEmpty(chromatogram.Sample.Name))
							source = source.Replace(GetTag(tag), chromatogram.Sample.Name);
						break;
					case ReportFileTags.SamplingPlace:
						if (!string.IsNullOrEmpty(chromatogram.Sample.SamplingPlace))
							source = source.Replace(GetTag(tag), chromatogram.Sample.SamplingPlace);
						break;
					case ReportFileTags.SamplingDate:
						source = source.Replace(GetTag(tag), chromatogram.Sample.SamplingDate.ToString(FileDateFormat));
						break;
					case ReportFileTags.AnalysisDate:
						source = source.Replace(GetTag(tag), chromatogram.AnalyseDate.ToString(FileDateFormat));
						break;
					case ReportFileTags.ReportDate:
						source = source.Replace(GetTag(tag), DateTime.Now.ToString(FileDateFormat));
						break;
					case ReportFileTags.Analyst:
						if (!string.IsNullOrEmpty(chromatogram.User))
							source = source.Replace(GetTag(tag), chromatogram.User);
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}

			return Regex.Replace(source, @"[\\/?:*""><|]+", "_", RegexOptions.Compiled);
		}

		private static string GetTag(ReportFileTags tag)
		{
			// Produces placeholders such as "%SampleName%" from the enum member's name.
			return string.Format("%{0}%", tag);
		}

        private static void RaiseReportPrepared(PluginData pluginData)
		{
			// The handler is copied to a local first, so an unsubscribe between the null check and
			// the call cannot leave a null delegate to invoke.
			var handler = ReportPrepared;
			if (handler != null) handler(pluginData);
		}
		#endregion
	}

}
