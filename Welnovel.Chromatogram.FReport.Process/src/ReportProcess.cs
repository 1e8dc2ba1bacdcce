/*
 * Builds chromatography reports with FastReport: it loads a template, feeds the chromatogram
 * package into it as named data sources, and then previews, designs, prints or exports the result
 * to a file. Both entry points, the plugin Run and the static Export, build a ReportSettings and
 * go through the private Run. That method does the work on a separate STA thread and, when a WPF
 * application exists, marshals it onto that application's dispatcher. PrepareReport loads the
 * template, calls DeclareNamespaces and SetReportData, then PrepareReferences and AdjustGraphics,
 * so the template's script and bands match the registered data. SaveReport prepares the pages and
 * writes them through SaveFile, which exports to a temporary file, copies it into the target
 * folder and writes a journal entry. State is shared through static fields: _lastReport lets the
 * next run close the previous report window, and SetReportData hands the package and graphic parts
 * to ChromatogramGraphic.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Xml.XPath;
using FastReport;
using FastReport.Barcode;
using FastReport.Data;
using FastReport.Design;
using FastReport.Design.StandardDesigner;
using FastReport.Export;
using FastReport.Export.Csv;
using FastReport.Export.Html;
using FastReport.Export.OoXML;
using FastReport.Export.Odf;
using FastReport.Export.Pdf;
using FastReport.Export.Text;
using FastReport.Utils;
using Welnovel.Account;
using Welnovel.Chromatogram.FReport.Process.Controls;
using Welnovel.Chromatogram.FReport.Process.Data;
using Welnovel.Chromatogram.FReport.Process.Helpers;
using Welnovel.Chromatogram.FReport.Process.Properties;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.GLPLibrary;
using Welnovel.Panel.InstrumentInfo;
using Welnovel.UI.Chart;

namespace Welnovel.Chromatogram.FReport.Process
{
	/// <summary>
	/// Плагин создания отчётов
	/// </summary>
	public class ReportProcess : IProcessPlugin, IPluginInit, IPluginUserField
	{
		/// <summary>
		/// Шаблон по-умолчанию
		/// </summary>
		public static readonly Model.ReportTemplate ReportTemplate = new Model.ReportTemplate(Resources.ReportTemplate_Name, Resources.ReportTemplate);

		/// <summary>
		/// Идентификатор плагина
		/// </summary>
		public const string ID = "Rennodex.Chromatogram.FReport.Process";

		/// <summary>
		/// Имя алиаса для хроматограмм в шаблоне 
		/// </summary>
		public const string ChromatogramsAliasName = "Chromatograms";

		/// <summary>
		/// Hyphens instead of colons in the time part keep the formatted value usable in Windows
		/// file names; used for default report names and for the date tags in PrepareFileName.
		/// </summary>
		private const string FileDateFormat = "yyyy-MM-dd HH-mm-ss";

		/// <summary>
		/// Метка параметров для групп Extra в отчётах.
		/// </summary>
		public const string ReportExtraGroup = "Report";

		/// <summary>
		/// Prefix of the Extras group names that SetReportData exposes as passport user fields; any
		/// group starting with it qualifies.
		/// </summary>
		private const string UserField = "Input";

		/// <summary>
		/// Exact group name whose user fields take their value from PluginHelper.Convert of the key
		/// instead of the stored value.
		/// </summary>
		private const string ModelUserField = "Input_A3M";

		/// <summary>
		/// Last report created by Run, shared across calls; the next Run reads it on the dispatcher
		/// to find and close its preview or designer window before opening a new one.
		/// </summary>
		private static FastReport.Report _lastReport;

		/// <summary>
		/// Journal file under the data root that SaveFile and the XPS signing step append entries
		/// to.
		/// </summary>
		private static readonly string AuditPath = Path.Combine(Analytic3DataPath.Root, "Reports", "journal.txt");

		public string Id => ID;

		int IPluginInfo.Order => int.MaxValue - 100;

		PluginUse IPluginInfo.Use => PluginUse.Report;

		string IPluginInfo.Name => Resources.ReportProcess_Name;

		string IPluginInfo.Icon => Resources.Plugin_Icon;

		string IPluginInfo.Group => Resources.ReportProcess_Group;

		string IPluginInfo.Description => Resources.ReportProcess_Description;

		/// <summary>
		/// Выполнение описанных в плагине действий
		/// </summary>
		/// <param name="pluginData">Данные для передачи в плагин</param>
		/// <param name="extras">Служебные данные</param>
		/// <param name="log">Объект логирования</param>
		/// <param name="parallel">Пакетный режим</param>
		void IProcessPlugin.Run(PluginData pluginData, Extras extras, ILog log, ParallelOptions parallel)
		{
			var settings = new ReportSettings(extras, pluginData);
			// No template bytes are passed here, so PrepareReport loads the template from the
			// report manager by settings.TemplatePath.
			Run(pluginData, pluginData.ObjectTables, pluginData.MatrixTables, settings, log);
		}

		/// <summary>
		/// Событие формирования графика
		/// </summary>
		public static event Func<Channel, double, double, double, double, int, int, bool, Bitmap> OnRender;

		/// <summary>
		/// Событие формирования графика калибровки
		/// </summary>
		public static event Func<Peak, int, int, Bitmap> OnRenderCalibration;

		/// <summary>
		/// Экспорт отчёта.
		/// </summary>
		/// <param name="pluginData">Пакет хроматограмм</param>
		/// <param name="extras">Доп. данные</param>
		/// <param name="targetFileName">Имя файла экспорта</param>
		/// <param name="format">Формат экспорта</param>
		/// <returns>Результирующее имя файла отчёта</returns>
		public static string Export(PluginData pluginData, Extras extras, string targetFileName, ReportFormat format)
		{
			byte[] template;
			// Forces a non-interactive save: the target path is split into a folder and a base
			// name, and SaveReport later appends the extension for the format and expands any
			// %Tag% placeholders in the name.
			var settings = new ReportSettings(extras, pluginData)
			{
				ReportFormat = format,
				ReportMode = ReportMode.Save,
				SaveReport = true,
				UserFileName = Path.GetFileNameWithoutExtension(targetFileName),
				ReportFolder = Path.GetDirectoryName(targetFileName)
			};
			// Each format gets its own embedded template; XLSX, CSV and ODS also switch every page
			// to landscape in PrepareReport. Any other enum value throws before anything is run.
			switch (format)
			{
				case ReportFormat.PDF:
				case ReportFormat.XPS:
					template = Resources.ReportTemplate;
					break;
				case ReportFormat.XLSX:
					settings.PageOrientation = PageOrientation.Landscape;
					template = Resources.XLSX;
					break;
				case ReportFormat.HTML:
					template = Resources.HTML;
					break;
				case ReportFormat.CSV:
					template = Resources.CSV;
					settings.PageOrientation = PageOrientation.Landscape;
					break;
				case ReportFormat.TXT:
					template = Resources.TXT;
					break;
				case ReportFormat.ODS:
					settings.PageOrientation = PageOrientation.Landscape;
					template = Resources.ODS;
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(format), format, null);
			}
			// Returns the written file path, or null if saving failed or settings.TemplatePath is
			// empty, because Run skips the whole report in that case even though a template is
			// supplied here.
			return Run(pluginData, pluginData.ObjectTables, pluginData.MatrixTables, settings, template: template);
		}

		/// <summary>
		/// Основной метод выполнения
		/// </summary>
		private static string Run(PluginData data, IDictionary<string, object> objectTables, IDictionary<string, MatrixTable> matrixTables, ReportSettings settings, ILog log = null, byte[] template = null)
		{
			var dispatcher = System.Windows.Application.Current?.Dispatcher;
			// With a WPF application running, all report work is marshalled synchronously onto its
			// dispatcher thread; without one, actions run directly on the worker thread created
			// below.
			Action<Action> invokeAction = dispatcher != null ? (Action<Action> ) ((action) =>
			{
				dispatcher.Invoke(action);
			}) : (a => a());

			// Signalled in the finally block of the main action, so the caller's WaitOne below
			// returns on success, on failure and on the early return for an empty template path.
			var work = new ManualResetEvent(false);
			string message = null;
			string reportFile = null;
			var thread = new Thread(() =>
			{
				var isAnyReports = false;
				// The shared _lastReport is read on the dispatcher, the same thread that owns the
				// previous report window.
				invokeAction(() => isAnyReports = _lastReport != null);
				if (isAnyReports)
				{
					// Starts unsignalled; it is set when the old window has closed, or at once
					// when no window is found.
					var closedEvent = new ManualResetEvent(true);
					closedEvent.Reset();
					invokeAction(() =>
					{
						try
						{
							// The window is the parent form of the preview, or of the designer
							// when there is no preview.
							var form = _lastReport.Preview != null ? _lastReport.Preview.Parent as Form : _lastReport.Designer?.Parent as Form;
							if (form != null)
							{
								form.Close();
								form.Closed += (sender, args) => { closedEvent.Set(); };
							}
							else
							{
								closedEvent.Set();
							}
						}
						catch { }
					});
					// Waits at most 10 seconds for the old window; after that the new report opens
					// regardless.
					closedEvent.WaitOne(10000);
				}
				invokeAction(() =>
				{
					try
					{
						// Adds or overwrites the ReportParams entry, so the template sees protocol
						// number, laboratory, barcode and the most frequent concentration unit as
						// a one-row data source; SetReportData wraps this non-enumerable value in
						// a single-item sequence.
						objectTables["ReportParams"] = new
						{
							ProtocolNumber = settings.Chromatogram.UserInfo.ProtocolNumber,
							LaboratoryName = settings.Chromatogram.UserInfo.LaboratoryName,
							MainUnits = GetMainUnits(data.Package.Chromatogram),
							Barcode = settings.Chromatogram.UserInfo.Barcode
						};

						// The package is registered with ReportUtils only when a template path is
						// set; with an empty path no report is built and the action returns on the
						// next line, still signalling work through the finally block.
						if (!string.IsNullOrEmpty(settings.TemplatePath))
						{
							ReportUtils.RegisterPackage(data.Package);
						}
						if (string.IsNullOrEmpty(settings.TemplatePath)) return;
						using (var report = new WelnovelReport<ReportSettings>{Settings = settings})
						{
							try
							{
								// Stored before preparation so that a later Run can close this
								// report's window while it is still open.
								_lastReport = report;
								PrepareReport(report, data, objectTables, matrixTables, settings, template);
								// Preview, Design and Print each jump on to the Save case, so
								// after the interactive step the report is also written to disk
								// when SaveReport is set.
								switch (settings.ReportMode)
								{
									case ReportMode.Preview:
										// Interactive windows are shown with impersonation lifted
										// through SecureUser.DeImpersonate; the modal Show call
										// blocks until the preview closes.
										new EnvironmentSettings().PreviewSettings.Buttons = PreviewButtons.Print | PreviewButtons.Save | PreviewButtons.Email | PreviewButtons.Find | PreviewButtons.Zoom | PreviewButtons.Outline | PreviewButtons.PageSetup | PreviewButtons.Navigator | PreviewButtons.Close;
										using (SecureUser.DeImpersonate())
										{
											report.Show(true);
										}
										goto case ReportMode.Save;
									case ReportMode.Design:
										var settings1 = new EnvironmentSettings();
										// The custom save handlers route template saving through
										// SaveTemplateDialog and SaveTemplate; the finally block
										// removes them again even when the goto leaves the try
										// block.
										settings1.DesignerSettings.CustomSaveDialog += SaveTemplateDialog;
										settings1.DesignerSettings.CustomSaveReport += SaveTemplate;
										try
										{
											using (SecureUser.DeImpersonate())
											{
												report.Design(true);
											}
											goto case ReportMode.Save;
										}
										finally
										{
											settings1.DesignerSettings.CustomSaveDialog -= SaveTemplateDialog;
											settings1.DesignerSettings.CustomSaveReport -= SaveTemplate;
										}
									case ReportMode.Print:
										// Prints straight to the configured printer without a
										// dialog.
										report.PrintSettings.ShowDialog = false;
										using (SecureUser.DeImpersonate())
										{
											report.Print();
										}
										goto case ReportMode.Save;
									case ReportMode.Save:
										if (settings.SaveReport)
										{
											// The path returned by SaveReport becomes the value
											// returned from Run.
											reportFile = SaveReport(report, settings, data.Package.Chromatogram);
										}
										break;
									default:
										throw new ArgumentOutOfRangeException();
								}
							}
							catch (Exception ex)
							{
								// Any failure, including one from SaveReport, becomes a localized
								// message that the caller logs after the worker ends; Export
								// passes no log, so there it shows only as a null result.
								message = string.Format(Resources.ReportProcess_Template_Error, ex.Message);
							}
						}
					}
					finally
					{
						work.Set();
					}
				});
			});
			// FastReport's WinForms preview, designer and dialogs need a single-threaded
			// apartment; the caller's culture is copied so formatting in the report matches the
			// calling thread.
			thread.SetApartmentState(ApartmentState.STA);
			thread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
			thread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
			thread.Start();
			// Blocks the caller until the report work has finished, including the whole time an
			// interactive window stays open.
			work.WaitOne();
			if (!string.IsNullOrEmpty(message))
			{
				log?.Error(message);
			}
			return reportFile;
		}

		private static void SaveTemplate(object sender, OpenSaveReportEventArgs e)
		{
			// Designer save handler: writes the template through ReportCorrector.SmartSave under
			// impersonation.
			using (SecureUser.Impersonate(false))
			{
				ReportCorrector.SmartSave(e.Report, e.FileName);
			}
		}

		private static void SaveTemplateDialog(object sender, OpenSaveDialogEventArgs e)
		{
			// Replaces the designer's own save dialog with a .frx file dialog that starts in the
			// report manager's template folder and proposes the current template's name;
			// cancelling the dialog cancels the save. It returns without touching e when the
			// sender is not a designer holding a WelnovelReport.
			using (SecureUser.Impersonate(false))
			{
				var designer = sender as DesignerControl;
				if (designer == null) return;
				var report = designer.Report as WelnovelReport<ReportSettings>;
				if (report == null) return;
				var save = new SaveFileDialog
				{
					Filter = string.Format("({0})|{0}", "*.frx"),
					FilterIndex = 1,
					AddExtension = true,
					FileName = Path.GetFileNameWithoutExtension(report.Settings.TemplatePath ?? ""),
					InitialDirectory = report.Settings.ReportManager.TemplateFolderPath,
					CheckFileExists = false
				};
				// Sets the thread culture before the dialog is shown; both culture and UI culture
				// take CultureInfo.CurrentCulture.
				Thread.CurrentThread.CurrentCulture = CultureInfo.CurrentCulture;
				Thread.CurrentThread.CurrentUICulture = CultureInfo.CurrentCulture;
				if (save.ShowDialog() == DialogResult.OK)
				{
					e.FileName = save.FileName;
				}
				else
				{
					e.Cancel = true;
				}
			}
		}

		private static string GetMainUnits(Model.Chromatogram chromatogram)
		{
			// Returns the concentration unit found on the most peaks across all channels, ignoring
			// peaks without a unit, or an empty string when none has one. On a tie the later group
			// wins, because Aggregate keeps the current group unless the running maximum is
			// strictly larger: units mg, mg, g give mg, while mg, g give g.
			var units = chromatogram.Channels
				.SelectMany(ch => ch.Peaks)
				.Where(p => !string.IsNullOrEmpty(p.Concentration.Unit))
				.Select(p => p.Concentration.Unit)
				.GroupBy(u => u).ToArray();
			var mainUnits = string.Empty;
			if (!units.Any()) return mainUnits;
			mainUnits = units
				.Aggregate((max, current) => max.Count() > current.Count() ? max : current)
				.Key;
			return mainUnits;
		}
		
		/// <summary>
		/// Инициализация плагина
		/// </summary>
		/// <param name="pluginData">Общие данные</param>
		/// <param name="extras">Доп. параметры</param>
		public void Init(PluginData pluginData, Extras extras)
		{
			// Adds the built-in template only when no template with the same name is present, so
			// repeated Init calls don't duplicate it.
			if (pluginData.ReportTemplates.All(rt => rt.Name != ReportTemplate.Name))
			{
				pluginData.ReportTemplates.Add(ReportTemplate);
			}
		}

		/// <summary>
		/// Очистка плагина
		/// </summary>
		/// <param name="pluginData">Общие данные</param>
		public void Clear(PluginData pluginData)
		{
			// Removes the same static template instance that Init added.
			pluginData.ReportTemplates.Remove(ReportTemplate);
		}
		
		bool IPluginUserField.IsFieldUsing(string key)
		{
			return ReportSettings.IsFieldUsing(key);
		}

		/// <summary>
		/// Подготовка отчёта
		/// </summary>
		private static void PrepareReport(WelnovelReport<ReportSettings> report, PluginData data, IDictionary<string, object> objectTables, IDictionary<string, MatrixTable> matrixTables, ReportSettings settings, byte[] template = null)
		{
			// With no template bytes, the template is looked up by settings.TemplatePath in the
			// report manager; if it is not found the report stays as constructed. A stored
			// template also has its saved settings restored through ReportWrapper from the string
			// kept under the template's Id.
			if (template == null || template.Length == 0)
			{
				var manager = settings.ReportManager;
				var exist = manager.GetReport(settings.TemplatePath);
				if (exist != null)
				{
					using (var stream = new MemoryStream(exist.ReportTemplate.Template))
					{
						ReportCorrector.SmartLoad(report, stream);
					}
					var wrapper = new ReportWrapper(exist.ReportTemplate, report, settings);
					wrapper.Deserialize(settings.RestoreString(exist.ReportTemplate.Id));
				}
			}
			else
			{
				using (var stream = new MemoryStream(template))
				{
					ReportCorrector.SmartLoad(report, stream);
				}
			}
			
			// The orientation from the settings overrides whatever the template stored, on every
			// report page.
			foreach (var page in report.Pages.OfType<ReportPage>())
			{
				page.Landscape = settings.PageOrientation == PageOrientation.Landscape;
			}

			// BarcodeHelper maps the configured barcode type to a class; without a mapping, the
			// template's barcodes are left unchanged.
			var barcodeType = BarcodeHelper.Instance[settings.BarcodeType];
			if (barcodeType != null)
			{
				foreach (var barcode in report.AllObjects.OfType<BarcodeObject>().Where(b => b.Name.Contains("WelnovelBarcode")))
				{
					// A new barcode instance of the configured type replaces the barcode on every
					// object whose name contains "WelnovelBarcode".
					barcode.Barcode = (BarcodeBase)Activator.CreateInstance(barcodeType);
					// QR and Aztec codes are square: the text line is hidden, auto-size is turned
					// off and width is set to the height; a QR code also drops its quiet zone.
					// Linear codes show their text and size themselves.
					if (barcode.Barcode is BarcodeQR || barcode.Barcode is BarcodeAztec)
					{
						barcode.ShowText = false;
						if (barcode.Barcode is BarcodeQR)
						{
							((BarcodeQR) barcode.Barcode).QuietZone = false;
						}
						barcode.AutoSize = false;
						barcode.Width = barcode.Height;
					}
					else
					{
						barcode.ShowText = true;
						barcode.AutoSize = true;
					}
				}
			}
			
			// Adds using lines for the model, instrument info and XPath namespaces to the report
			// script, so template expressions can use those types by short name.
			DeclareNamespaces(report, typeof(Model.Chromatogram), typeof(InstrumentInfo), typeof(XPathDocument));
			Model.ExtraProperties.Update(data.Package.AllChromatograms);
			SetReportData(report, data, objectTables, matrixTables, settings);
			new EnvironmentSettings().UIStyle = UIStyle.Office2003;
			Config.PreviewSettings.ShowInTaskbar = true;
			Config.DesignerSettings.ShowInTaskbar = true;
			// The script compiler needs the assemblies of the types used by the template, so their
			// file names are added to the report's referenced assemblies.
			PrepareReferences(report);
			FastReportFunctions.Register();
			// Bands are resized last, because AdjustGraphics reads each band's data source type,
			// which SetReportData has registered above.
			AdjustGraphics(report, settings.ChromatogramHeight);
		}

		private static void DeclareNamespaces(FastReport.Report report, params Type[] types)
		{
			// Splits the script into lines and inserts each missing using directive at the top;
			// any line that merely contains the directive text counts as present. Because each
			// insert goes to index 0, the last missing type ends up first.
			var fullScript = report.ScriptText.Split(new[] {Environment.NewLine}, StringSplitOptions.None).ToList();
			foreach(var type in types)
			{
				var typestr = $"using {type.Namespace};";
				if(!fullScript.Any(l => l.Contains(typestr)))
				{
					fullScript.Insert(0, typestr);
				}
			}
			report.ScriptText = string.Join(Environment.NewLine, fullScript);
		}

		private static void AdjustGraphics(FastReport.Report report, double height)
		{
			// A band holding a chromatogram graphic is resized when its data source type is
			// generic with a type argument that is GraphicPart or a base of it. The new height is
			// the band's Indent multiplied by the configured chromatogram height; for example,
			// Indent 2 and height 150 give 300.
			var graphics = GetReportObjects<ChromatogramGraphic>(report);
			foreach (var graphic in graphics)
			{
				var band = graphic.Parent as DataBand;
				// A graphic whose parent is not a DataBand gives null here and is skipped.
				if (band?.DataSource.DataType.IsGenericType == true)
				{
					var genericTypes = band.DataSource.DataType.GetGenericArguments();
					if (genericTypes.Length > 0)
					{
						var nongraficTypes = genericTypes.All(ga => !ga.IsAssignableFrom(typeof(GraphicPart)));
						if (!nongraficTypes)
						{
							band.Height = band.Indent * (float)height;
							graphic.Dock = graphic.Dock;
						}
					}
				}
			}
		}

		private static IEnumerable<T> GetReportObjects<T>(FastReport.Report report)
		{
			var objects = new List<T>();
			// Walks every DataBand on the report pages and collects matching objects from it and
			// from DataBands nested among its child objects; objects placed in other band kinds
			// are not found.
			foreach (var band in report.Pages.OfType<ReportPage>().SelectMany(rp=>rp.Bands.OfType<DataBand>()))
			{
				objects.AddRange(GetChildObjects<T>(band));
			}
			return objects;
		}

		private static IEnumerable<T> GetChildObjects<T>(DataBand band)
		{
			var objs = new List<T>();
			objs.AddRange(band.ChildObjects.OfType<T>());
			// Recursive: the matches inside a nested DataBand are added after the outer band's
			// direct matches.
			objs.AddRange(band.ChildObjects.OfType<DataBand>().SelectMany(GetChildObjects<T>));
			return objs;
		}

		/// <summary>
		/// Возвращает необходимость сбора таблиц данных
		/// </summary>
		public static bool IsCollectDataNeeded(Extras extras, PluginData pluginData)
		{
			// Creates a ReportSettings only to read whether the configured report needs the data
			// grid tables collected.
			return new ReportSettings(extras, pluginData).IsNeedCollectDataGrid;
		}

		/// <summary>
		/// Получение вложенного параметра
		/// </summary>
		private static Parameter GetParameter(Parameter parent, string name)
		{
			// Returns the named child parameter, creating and attaching it when missing, so
			// repeated calls reuse one node.
			var parameter = parent.Parameters.FindByName(name);
			if (parameter == null)
			{
				parameter = new Parameter(name);
				parent.Parameters.Add(parameter);
			}

			return parameter;
		}

		/// <summary>
		/// Помещение данных в отчёт
		/// </summary>
		private static void SetReportData(FastReport.Report report, PluginData pluginData, IDictionary<string, object> objectTables, IDictionary<string, MatrixTable> matrixTables, ReportSettings settings)
		{
			var package = pluginData.Package;
			foreach (var chromatogram in package.AllChromatograms)
			{
				// Reorders each chromatogram's channels in place so that non-integrable channels
				// come first (false sorts before true), keeping the existing order within each
				// kind; this changes the model objects themselves.
				var sortedChannels = chromatogram.Channels.OrderBy(ch => ch.IsIntegrable).ToArray();
				chromatogram.Channels.Clear();
				foreach (var channel in sortedChannels)
				{
					chromatogram.Channels.Add(channel);
				}
			}

			// The alias is ChromatogramsAliasName, which the expressions built in FillExtraParams
			// also reference by the literal name Chromatograms.
			RegisterData(report, package.AllChromatograms, ChromatogramsAliasName);

			// Graphic parts are built for the current chromatogram only, using the
			// channels-per-chart and section-width settings.
			var graphData = new GraphicData(package.Chromatogram, settings.ChannelsOnOneChart, settings.ChromatogramSectionWidth, false);
			RegisterData(report, new[] { graphData }, "GraphicData");

			ChromatogramGraphic._package = package;
			ChromatogramGraphic._parts = graphData.Parts.ToArray();
			// These static fields of ChromatogramGraphic hold this run's package and parts until
			// the next run overwrites them. The analysis view is chosen when the section width is
			// zero, NaN or negative.
			ChromatogramGraphic._isAnlView = Math.Abs(settings.ChromatogramSectionWidth) < Double.Epsilon || Double.IsNaN(settings.ChromatogramSectionWidth) || settings.ChromatogramSectionWidth < 0;

			// Every peak of every chromatogram in the package, together with its chromatogram and
			// channel, ordered by ordinal number and then by name.
			var peaks = package.AllChromatograms.SelectMany(chromatogram => chromatogram.Channels, (chromatogram, channel) => new { chromatogram, channel })
				.SelectMany(a => a.channel.Peaks, (a, peak) => new { Peak = peak, Charomatogram = a.chromatogram, Channel = a.channel })
				.OrderBy(p => p.Peak.OrdinalNumber)
				.ThenBy(p => p.Peak.Name)
				.ToArray();
			RegisterData(report, peaks, "All Peaks");

			// Calibration rows cover the current chromatogram only. Statistics come from the
			// calibration function when it implements ICalibrationStatistics, otherwise both
			// values are NaN. TemplatePeaks holds what PeakTuple.ParallelPeaks returns for
			// calibration-purpose chromatograms.
			var cpeaks = package.Chromatogram.Channels.SelectMany(channel => channel.Peaks, (channel, peak) => new { Peak = peak, Channel = channel })
				.Select(p=>new{p, ist= p.Peak.CalibrationFunc as ICalibrationStatistics})
				.Select(a=>new{a, s=a.ist?.Statistics})
				.Select(a => new
				{
					Peak = a.a.p.Peak,
					TemplatePeaks = Model.PeakTuple.ParallelPeaks(a.a.p.Peak, a.a.p.Channel, package, ChromatogramPurpose.Calibration).ToArray(),
					RelativeStdDev = a.s != null ? a.s.RelativeStandardDeviation : Double.NaN,
					DeterminationRatio = a.s != null ? a.s.Determination : Double.NaN
				})
				.ToArray();
			RegisterData(report, cpeaks, "CalibrationPeaks");

			// Group sums use the current chromatogram only and leave out calibration (linearity) chromatograms;
			// Expert uses Calculation, while other programs use Calculation2.
			var groups = peaks.Where(p => p.Charomatogram == package.Chromatogram && !string.IsNullOrEmpty(p.Peak.Group) && p.Charomatogram.Purpose != ChromatogramPurpose.Calibration).Select(p => p.Peak).GroupBy(p => p.Group);
			RegisterData(report, groups.Select(g => new
			{
				Name = g.Key,
				Concentration = g.Sum(p => pluginData.Program == Program.Expert ? p.Calculation.Concentration.Value : p.Calculation2.Concentration.Value),
				Peaks = g.ToArray()
			}).ToArray(), "Groups");

			foreach (var table in objectTables)
			{
				// Entries holding a Func<object> are evaluated only at this point; a result that
				// is not an IEnumerable is wrapped in a one-item sequence so it still registers as
				// a table.
				var data = table.Value is Func<object> ? ((Func<object>)table.Value)() : table.Value;
				RegisterData(report, data as IEnumerable ?? Enumerable.Repeat(data, 1), table.Key);
			}
			//Регистрация таблиц
			foreach (var table in matrixTables)
			{
				// Each matrix table is registered under its key as a flat array of its cells.
				RegisterData(report, table.Value.Cells.ToArray(), table.Key);
			}
			// Extras of the current chromatogram whose group starts with Input become Name/Value
			// rows; for the Input_A3M group the value comes from PluginHelper.Convert of the key
			// instead.
			var uf = package.Chromatogram.Extras.Where(ex => ex.Group != null && ex.Group.StartsWith(UserField)).Select(ex => new {ex.Name, Value = (object)(ex.Group == ModelUserField ? PluginHelper.Convert(ex.Key) : ex.Value)}).ToArray();
			RegisterData(report, uf, "Passport user fields");
			// When FromString returns null, an empty InstrumentInfo is used, so this source always
			// has one row.
			var instrInfo = InstrumentInfo.FromString(package.Chromatogram.InstrumentInfoXml) ?? new InstrumentInfo();
			RegisterData(report, Enumerable.Repeat(instrInfo, 1), "InstrumentInfo");

			PrepareMode(package, report);
		}

		private static void PrepareMode(ChromatogramPackage package, FastReport.Report report)
		{
			// Mode and configuration text are registered line by line, as rows with a single V
			// field.
			RegisterData(report, GetModeConfig(package.Chromatogram, false).Split('\n').Select(s => new {V = s}), "Analytic3_ModeArray");
			RegisterData(report, GetModeConfig(package.Chromatogram, true).Split('\n').Select(s => new {V = s}), "Analytic3_ConfigArray");
		}

		public static string GetModeConfig(Model.Chromatogram chromatogram, bool config)
		{
			// The instrument string holds sections separated by NUL characters: the first is the
			// mode text, the second the configuration. A null chromatogram, an empty instrument or
			// a missing section gives an empty string; for A\0B, config false returns A and config
			// true returns B.
			if (chromatogram == null) return string.Empty;
			var instrument = chromatogram.Instrument;
			if (string.IsNullOrEmpty(instrument)) return string.Empty;
			var saver = config ? 1 : 0;
			var splitted = instrument.Split('\0');
			if (splitted.Length <= saver) return string.Empty;
			return splitted[saver];
		}


		private static void RegisterData(FastReport.Report report, System.Collections.IEnumerable data, string aliasName)
		{
			// Registration keeps the template's choice: a source that the template already had
			// enabled stays enabled, while a new source or one that was disabled gets need = true
			// and ends up registered but disabled. The last argument to RegisterData limits how
			// many levels of nested business objects are expanded into fields.
			var exist = report.GetDataSource(aliasName);
			var need = exist == null || !exist.Enabled;
			report.RegisterData(data, aliasName, BOConverterFlags.AllowFields, 5);
			exist = report.GetDataSource(aliasName); if (exist == null) return;
			exist.Enabled = !need;
		}

		[System.ComponentModel.Localizable(false)]
		private static void FillExtraParams(FastReport.Report report, IEnumerable<Model.Chromatogram> source)
		{
			// Builds an Extras parameter tree with Chromatogram, Channel, Peak and Processes
			// branches; each leaf gets an expression that reads one extra by key from the item the
			// Chromatograms data source is currently on, through ReportUtils.
			var parent = report.Parameters.FindByName("Extras");
			if (parent == null)
			{
				parent = new Parameter("Extras");
				report.Parameters.Add(parent);
			}
			var chrmtParam = GetParameter(parent, "Chromatogram");
			var chlParam = GetParameter(parent, "Channel");
			var pkParam = GetParameter(parent, "Peak");

			// The helper method name is taken from ReportUtils by reflection; if GetMethod
			// returned null, reading Name would throw here.
			var exprMethod = $"{typeof(ReportUtils).FullName}.{typeof(ReportUtils).GetMethod("GetCurrentChromatogram").Name}({@"Report.GetDataSource(""Chromatograms"")"})";
			FillParam(chrmtParam, source.ToList().SelectMany(chm => chm.Extras, (chm, ex) => ex).Distinct(new ExtraComparer()), exprMethod);

			var chrmExs = source.ToList()
				.SelectMany(chm => chm.Channels, (chm, chan) => new { chm, chan })
				.SelectMany(a => a.chan.Extras, (a, ex) => ex).Distinct(new ExtraComparer());
			exprMethod = $"{typeof(ReportUtils).FullName}.{typeof(ReportUtils).GetMethod("GetCurrentChannel").Name}({@"Report.GetDataSource(""Chromatograms"")"})";
			FillParam(chlParam, chrmExs, exprMethod);

			var chlExs = source.ToList()
				.SelectMany(chm => chm.Channels, (chm, chan) => new { chm, chan })
				.SelectMany(a => a.chan.Peaks, (a, peak) => new { a, peak })
				.SelectMany(a => a.peak.Extras, (a, ex) => ex).Distinct(new ExtraComparer());
			exprMethod = $"{typeof(ReportUtils).FullName}.{typeof(ReportUtils).GetMethod("GetCurrentPeak").Name}({@"Report.GetDataSource(""Chromatograms"")"})";
			FillParam(pkParam, chlExs, exprMethod);

			var processesParam = GetParameter(parent, "Processes");
			var duplicated = new List<string>();
			// Processes other than this plugin itself, deduplicated by Id.
			var processExs = source.ToList()
				.SelectMany(chromatogram => chromatogram.Processes, (chromatogram, proc) => new { chromatogram, proc })
				.Where(a => a.proc.Id != ID).Select(a => a.proc).Distinct(new ProcessComparer());
			if (source.ToList().Any())
			{
				foreach (var process in processExs)
				{
					if (process.Extras.Any())
					{
						int index = 0;
						// The parameter name is the last dot-separated part of the Id's file name
						// without extension. Repeated names get a counter suffix that is also
						// passed to GetProcess: Ids Lib.Smooth.dll and Other.Smooth.dll give
						// Smooth with index 0 and Smooth_1 with index 1.
						var name = (Path.GetFileNameWithoutExtension(process.Id) ?? "Unknown").Split(".".ToArray()).Last();
						var temp = name;
						while (duplicated.Contains(name))
						{
							index++;
							name = $"{temp}_{index}";
						}
						temp = name;
						duplicated.Add(temp);
						var processParam = GetParameter(processesParam, temp);
						var method =
							$"{typeof(ReportUtils).FullName}.GetProcess({@"Report.GetDataSource(""Chromatograms"")"}, \"{process.Id}\", {index})";
						FillParam(processParam, process.Extras, method);
					}
				}
			}
			// Sorted last, so every level of the tree is in alphabetical order.
			SortParams(parent);
		}

		private static void SortParams(Parameter parameter)
		{
			// Sorts children by name recursively: each child is sorted first, then all are removed
			// and re-added in name order.
			var parameters = parameter.Parameters.OfType<Parameter>().OrderBy(p => p.Name).ToList();
			foreach (var child in parameters)
			{
				SortParams(child);
				parameter.Parameters.Remove(child);
			}
			foreach (var child in parameters)
			{
				parameter.Parameters.Add(child);
			}
		}

		[System.ComponentModel.Localizable(false)]
		private static void FillParam(Parameter param, IEnumerable<Model.Extra> extras, string source)
		{
			if (source == null || param == null || extras == null) return;
			// Extras are deduplicated by key and walked in key order; each becomes a child
			// parameter described by the extra's name.
			var distincted = extras.Distinct(new ExtraComparer()).ToList();
			foreach (var extra in distincted.OrderBy(ex=>ex.Key))
			{
				var subParam = GetParameter(param, extra.Key);
				subParam.Description = extra.Name;
				
				if (extra.Value != null)
				{
					// Values whose type comes from an assembly this plugin references get a typed
					// GetExtra<T> expression and data type; other values and null values are read
					// as strings. GetParameter has already attached the child, so the typed branch
					// skips AddChild.
					if (IsKnownType(extra.Value.GetType()))
					{
						subParam.Expression = $"{typeof(ReportUtils).FullName}.GetExtra<{extra.Value.GetType().FullName}>({source}.Extras, \"{extra.Key}\")";
						subParam.DataType = extra.Value.GetType();
						continue;
					}
					else
					{
						subParam.Expression = $"{typeof(ReportUtils).FullName}.GetExtraString({source}.Extras, \"{extra.Key}\")";
					}
				}
				else
				{
					subParam.Expression = $"{typeof(ReportUtils).FullName}.GetExtraString({source}.Extras, \"{extra.Key}\")";
				}

				param.AddChild(subParam);
			}
		}

		private static bool IsKnownType(Type type)
		{
			Assembly typeAssembly = Assembly.GetAssembly(type);
			// Compares full assembly names, so a type counts as known only if that exact assembly
			// identity is in the reference list; types defined in this plugin's own assembly are
			// not in that list.
			return Assembly.GetAssembly(typeof(ReportProcess)).GetReferencedAssemblies().FirstOrDefault(asm => asm.FullName == typeAssembly.FullName) != null;
		}

		private static string PrepareFileName(string source, Model.Chromatogram chromatogram)
		{
			// Replaces each %Tag% placeholder named after a ReportFileTags value. Text tags are
			// skipped when the value is empty, which leaves the placeholder in the name, while
			// date tags use FileDateFormat.
			foreach (var tagEnum in Enum.GetValues(typeof(ReportFileTags)).OfType<ReportFileTags>())
			{
				switch (tagEnum)
				{
					case ReportFileTags.SampleName:
						if (!string.IsNullOrEmpty(chromatogram.Sample.Name))
						{
							source = source.Replace(GetTag(tagEnum), chromatogram.Sample.Name);
						}
						break;
					case ReportFileTags.SamplingPlace:
						if (!string.IsNullOrEmpty(chromatogram.Sample.SamplingPlace))
						{
							source = source.Replace(GetTag(tagEnum), chromatogram.Sample.SamplingPlace);
						}
						break;
					case ReportFileTags.SamplingDate:
						source = source.Replace(GetTag(tagEnum), chromatogram.Sample.SamplingDate.ToString(FileDateFormat));
						break;
					case ReportFileTags.AnalysisDate:
						source = source.Replace(GetTag(tagEnum), chromatogram.AnalyseDate.ToString(FileDateFormat));
						break;
					case ReportFileTags.ReportDate:
						source = source.Replace(GetTag(tagEnum), DateTime.Now.ToString(FileDateFormat));
						break;
					case ReportFileTags.Analyst:
						if(!string.IsNullOrEmpty(chromatogram.User))
						{
							source = source.Replace(GetTag(tagEnum), chromatogram.User);
						}
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			// Every run of characters not allowed in file names becomes a single underscore, so a
			// sample name A/B yields A_B and a:/b yields a_b.
			return Regex.Replace(source, @"[\\/?:*""><|]+", "_", RegexOptions.Compiled);
		}

		private static string GetTag(ReportFileTags tag)
		{
			return $"%{tag}%";
		}

		private static string SaveReport(FastReport.Report report, ReportSettings settings, Model.Chromatogram chromatogram)
		{
			// Prepare builds the pages before any export. Without a user file name, the current
			// time becomes the name.
			report.Prepare();
			var name = string.IsNullOrEmpty(settings.UserFileName)
				? DateTime.Now.ToString(FileDateFormat)
				: PrepareFileName(settings.UserFileName, chromatogram);
			var dir = settings.ReportFolder;
			var tempName = Path.Combine(dir, name);
			if (!Directory.Exists(settings.ReportFolder)) Directory.CreateDirectory(settings.ReportFolder);
			string fileName;
			// The extension is appended per format; a format not listed here throws.
			switch (settings.ReportFormat)
			{
				case ReportFormat.PDF:
					fileName = tempName + ".pdf";
					SaveFile(fileName, s => report.Export(new PDFExport(), s));
					break;
				case ReportFormat.XLSX:
					fileName = tempName + ".xlsx";
					SaveFile(fileName, s => report.Export(new Excel2007Export(), s));
					break;
				case ReportFormat.CSV:
					fileName = tempName + ".csv";
					SaveFile(fileName, s => report.Export(new CSVExport(), s));
					break;
				case ReportFormat.HTML:
					fileName = tempName + ".html";
					SaveFile(fileName, s => report.Export(new HTMLExport { SinglePage = true, Navigator = false, EmbedPictures = true, Pictures = true }, s));
					break;
				case ReportFormat.TXT:
					fileName = tempName + ".txt";
					SaveFile(fileName, s => report.Export(new TextExport { PageBreaks = false }, s));
					break;
				case ReportFormat.ODS:
					fileName = tempName + ".ods";
					SaveFile(fileName, s => report.Export(new ODSExport(), s));
					break;
				case ReportFormat.XPS:
					fileName = tempName + ".xps";
					SaveFile(fileName, s => report.Export(new XPSExport(), s));
					// When the active account has a certificate, the written XPS file is reopened
					// and signed under impersonation, and the signing is recorded in the journal.
					if (AccountManager.Instance.Active != null && AccountManager.Instance.Active.Certificate != null)
					{
						using (SecureUser.Impersonate(false))
						{
							var cert = new X509Certificate2(AccountManager.Instance.Active.Certificate, "", X509KeyStorageFlags.Exportable);
							using (var xpsDocument = new XpsDocument(fileName, FileAccess.ReadWrite))
							{
								xpsDocument.SignDigitally(cert, true,
									XpsDigSigPartAlteringRestrictions.None);
							}
							WelnovelJournal.AddToJournal(AuditPath, fileName, JournalAction.Signing,
								Resources.DigitalSignatureAdded);
						}
					}

					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
			return fileName;
		}

		private static void SaveFile(string fileName, Action<string> fileFactory)
		{
			if (string.IsNullOrEmpty(fileName)) return;
			// Exports to a file of the same name in the temp folder, then copies it to the target
			// under TryImpersonate, creating the folder if needed. OpenOrCreate plus SetLength(0)
			// overwrites an existing file fully. If the exporter produced no temp file, nothing is
			// written and no journal entry is made.
			var tempPath = Path.Combine(Path.GetTempPath(), Path.GetFileName(fileName) ?? "");
			fileFactory(tempPath);
			var dir = Path.GetDirectoryName(fileName) ?? "";
			if (!File.Exists(tempPath)) return;
			{
				using (var temp = new FileStream(tempPath, FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
				{
					using (SecureUser.TryImpersonate())
					{
						if (!Directory.Exists(dir))
							Directory.CreateDirectory(dir);
						using (
							var fileStream = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite,
								FileShare.Read))
						{
							fileStream.SetLength(0);
							temp.CopyTo(fileStream);
							WelnovelJournal.AddToJournal(AuditPath, fileName, JournalAction.Writing, "");
						}
					}
				}
			}
			// The temp file is deleted only after both streams are closed.
			File.Delete(tempPath);
		}

		private static void PrepareReferences(FastReport.Report report)
		{
			// Adds the file names of the assemblies behind the chromatogram model, this plugin,
			// LINQ, charting and instrument info, so that the report script can compile against
			// them.
			var references = report.ReferencedAssemblies.ToList();
			var chromatogramsDll = Path.GetFileName(Assembly.GetAssembly(typeof(Model.Chromatogram)).CodeBase);
			AddReference(references, chromatogramsDll);
			var reportProcessDll = Path.GetFileName(Assembly.GetAssembly(typeof(ReportProcess)).CodeBase);
			AddReference(references, reportProcessDll);
			var systemCore = Path.GetFileName(Assembly.GetAssembly(typeof(Enumerable)).CodeBase);
			AddReference(references, systemCore);
			var uiChart = Path.GetFileName(Assembly.GetAssembly(typeof(System.Windows.Forms.DataVisualization.Charting.Series)).CodeBase);
			AddReference(references, uiChart);
			var instrInfo = Path.GetFileName(Assembly.GetAssembly(typeof(InstrumentInfo)).CodeBase);
			AddReference(references, instrInfo);
			report.ReferencedAssemblies = references.ToArray();
		}

		private static void AddReference(ICollection<string> references, string assembly)
		{
			// The duplicate check ignores case; a null name matches nothing and so is always
			// added.
			if (references.Any(r => assembly != null && r.ToUpper() == assembly.ToUpper())) return;
			references.Add(assembly);
		}

		#region Comparers

		/// <summary>
		/// Treats extras with equal keys as the same, so Distinct keeps the first extra for each
		/// key; a null key hashes to 0.
		/// </summary>
		class ExtraComparer : IEqualityComparer<Model.Extra>
		{
			public bool Equals(Model.Extra x, Model.Extra y)
			{
				return x.Key == y.Key;
			}

			public int GetHashCode(Model.Extra obj)
			{
				return obj.Key?.GetHashCode() ?? 0;
			}
		}

		/// <summary>
		/// Treats processes with equal Ids as the same, so Distinct keeps the first process for
		/// each Id; a null Id hashes to 0.
		/// </summary>
		class ProcessComparer : IEqualityComparer<Model.Process>
		{
			public bool Equals(Model.Process x, Model.Process y)
			{
				return x.Id == y.Id;
			}

			public int GetHashCode(Model.Process obj)
			{
				return obj.Id?.GetHashCode() ?? 0;
			}
		}

		#endregion
	}
}
