/*
 * Entry point of the console analyzer. Main sets up the language, runs Run and turns its
 * ConsoleResult into the exit code, and it disposes Logger on every exit. Run first installs
 * process-wide delegates and then picks one mode: show planner extension info, build the extension
 * description file, execute a planner extension, or load settings, start the console log and, in
 * WCF mode, load plugins, connect to the panel, create the chromatogram writer and ModBus, and
 * poll until the connection drops. Each save of the writer may start external informing on a
 * background worker and may disconnect when memory exceeds the limit. Logger, Connection,
 * ProjectSettings and UseSmartReport are static state shared across these steps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Welnovel.Analytic.ModBus;
using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.Connection;
using Welnovel.Analytic31.DataAccesHub;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Analytic31.FileDataWriter;
using Welnovel.Analytic31.FileMsdWriter;
using Welnovel.Analytic31.MSD;
using Welnovel.Analytic31.WcfPanelConnection;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Quantitation.Process;
using Welnovel.Chromatogram.SmartReport.Process;
using Welnovel.CommonSettingsLibrary;
using Welnovel.Globals.GlobalCollection;

namespace Analytic31Console
{
    partial class Program
    {
        public const string PlannerDelimiter = @"------------------------------------------------------------------------------------";
        /// <summary>
        /// Created only on the interactive path of Run, so the planner modes that return earlier
        /// leave it null, which Main checks before disposing.
        /// </summary>
        public static Analytic31ConsoleLog Logger;

        /// <summary>
        /// Maps a returned object to an exit code. A ConsoleResult passes through, an int is cast,
        /// and anything else, including null, counts as Ok.
        /// </summary>
        static ConsoleResult ToConsoleResult(object value)
        {
            // Example: a boxed 3 becomes (ConsoleResult)3 even if no named member has that value.
            if (value is ConsoleResult) {
                return (ConsoleResult)value;
            }
            if (value is int) {
                return (ConsoleResult)(int)value;
            }
            return ConsoleResult.Ok;
        }

        /// <summary>
        /// An empty parameter and a missing file give their own codes. Every other load failure
        /// collapses into FileCorrupted.
        /// </summary>
        static ConsoleResult Parse(string param, out ConsoleParam consoleParam)
        {
            consoleParam = null;
            if (String.IsNullOrEmpty(param)) {
                return ConsoleResult.FileNotDefined;
            }

            try {
                consoleParam = Planner.LoadExtensionParamFile(param);
                return ConsoleResult.Ok;
            }
            catch (FileNotFoundException) {
                return ConsoleResult.FileNotFound;
            }
            catch (Exception) {
                return ConsoleResult.FileCorrupted;
            }
        }

        [STAThread]
        static int Main(string[] args)
        {
            try {
                // If the command-line language cannot be set, the two-language setup is used
                // instead.
                if (!Language.SetupLanguage(CommandLine.Lang)) {
                    Language.SetupLanguage(CommandLine.Rus, CommandLine.Eng);
                }
                // The ConsoleResult is returned as its integer value, which becomes the process
                // exit code.
                return (int)Run(args);
            }
            catch (Exception e) {
                // Any exception escaping Run prints a message, is logged, and yields exit code -1
                // instead of a ConsoleResult value.
                PlannerMessage.Exception(e);
                StaticLog.Log(e, false);
                return -1;
            }
            finally {
                // Disposal runs on every exit path, which moves a log containing errors into the
                // error folder.
                if (Logger != null) {
                    Logger.Dispose();
                }
            }
        }

        static ConsoleResult Run(string[] args)
        {
            var unusedGenerator = MutexGenerator.Instance;
            Utils.IsConsole = true;
            // These process-wide hooks are set before any mode branch, so the planner modes below
            // also run with them.
            Extensions.CreateReportPluginDelegate = () => new Welnovel.Chromatogram.SmartReport.Process.Process();
            BaseAsyncCalculation.PreRunProcess = MSDComponentsV2.PreRun;
            PluginHelper.SupportPeaksDelegate = MSDComponentsV2.GetSupportPeaks;
            Utils.FileMutexDelegate = MutexGenerator.Instance.Generate;
            CSLUtils.FileMutexDelegate = MutexGenerator.Instance.Generate;
            Utils.ImpersonateDelegate = SecureUser.TryImpersonate;
            // Calculations open the store of the chromatograms they are given.
            Common.StoreDelegate = DataHub.CreateStore;
            // User processes read the user's rights (GLP mode forbids them).
            Common.UserRights = new ConsoleUserRights();
            // Process settings of the project and user levels stay with the project and the user.
            PluginHelper.ExtrasDelegate = Storage.GetProcessExtras;
            // Middle calculations run PostRun with a null log and an empty callback, so they
            // report no progress to the console.
            Welnovel.Analytic31.CommonClasses.CalcMiddle.MiddleCalc.CalcMiddleProcess = pack => Calculation.PostRun(pack, Log.Null, () => { });

            Console.BackgroundColor = ConsoleColor.White;
            Console.ForegroundColor = ConsoleColor.Blue;
            // The screen is cleared only when no planner extension is executed, so earlier output
            // stays visible to a caller.
            if (String.IsNullOrEmpty(CommandLine.PlanerExecute)) {
                Console.Clear();
            }
            // Prints all four parts of the entry assembly version.
            Console.WriteLine(@"Консольная версия аналитика {0}", Assembly.GetEntryAssembly().GetName().Version.ToString(4));
            Console.ForegroundColor = DefColor;

            //показываем информацию о расширениях для планировщика
            if (CommandLine.ShowPlanerExtension) {
                Console.WriteLine(@"Вывод информации о расширениях для планировщика");
                ShowPlanerExtensionInfo();
                return ConsoleResult.Ok;
            }

            //создаём файл-описание расширений для планировщика
            if (CommandLine.BuildPlannerExtensionInfo) {
                Console.WriteLine(@"Создание файла-описания расширений, которые могут работать с планировщиком");
                BuildPlannerExtensionInfo();
                return ConsoleResult.Ok;
            }

            var param = CommandLine.PlanerExecute;

            if (!String.IsNullOrEmpty(param)) {
                Console.WriteLine(@"Выполнение расширения");
                return ExecuteCalculation(param);
            }

            Storage.UniversalStorage.Load(Paths.GlobalSettingsAnalytic31FileName);
            // The delegate reads the property on each call, so later changes to UseSmartReport
            // take effect. The property starts as true before its key is registered with the
            // storage.
            DataProcessing.IsSmartReportDelegate = () => UseSmartReport;
            Logic.SetupReportsTemplateDelegate = AddReportTemplates;
            UseSmartReport = true;
            Storage.UniversalStorage.Register(String.Concat(@"Analytic31View", @"UseSmartReport"), () => UseSmartReport, a => UseSmartReport = (bool)a, null);

            Logger = new Analytic31ConsoleLog();
            // Echoes each non-processing event to the console. Error and Panel Error are shown in
            // red, Panel Warning in dark yellow, and anything else in dark green while the panel
            // connection is recording, dark blue otherwise. The colour stays set after the line is
            // written.
            StaticLog.OnLog += (sender, eventArgs) => {
                if (eventArgs.IsProcessing) {
                    return;
                }

                if (eventArgs.Type == @"Error" || eventArgs.Type == @"Panel Error") {
                    Console.ForegroundColor = ErrorColor;
                }
                else if (eventArgs.Type == @"Panel Warning") {
                    Console.ForegroundColor = WarningColor;
                }
                else {
                    var c = Connection;
                    if (c == null || !c.InRecord) {
                        Console.ForegroundColor = DefColor;
                    }
                    else {
                        Console.ForegroundColor = RecordColor;
                    }
                }
                Console.WriteLine(@"|{0}| {1} {2}", eventArgs.Type, eventArgs.Text, eventArgs.Exception);
            };

            // Register tests NeedRegister again itself.
            if (CommandLine.NeedRegister) {
                Register();
            }

            ModBus modBus;

            // Without WCF mode the tool only prints the intro and still exits with Ok.
            if (!CommandLine.IsWCF) {
                //ошибка - консольный аналитик работает только с панелью
                Intro();

                return ConsoleResult.Ok;
            }
            else {
                //консольный аналитик в режиме взаимодействия с панелью управления
                if (Storage.GlobalSettings.UseCache) {
                    StaticLog.LogInfo(@"Использование кэша для загрузки плагинов");
                    if (!PluginsCache.LoadCache()) {
                        PluginsCache.LoadPlugins();
                    }
                }
                else {
                    PluginsCache.LoadPlugins();
                }

                PluginFactory.Processes.ReInitPlugins(PluginsCache.Processes.AsReadOnly(), PluginsCache.ProcessesErrors.AsReadOnly());
                PluginFactory.Edits.ReInitPlugins(PluginsCache.Edits.AsReadOnly(), PluginsCache.EditErrors.AsReadOnly());

                // The PluginData factory marks plugins as running in console mode and points them
                // at the Analytic31 report templates.
                ProcessesUtils.Init(PluginFactory.Processes, null, () => new PluginData { ReportTemplatesPath = Utils.GetReportTemplatesPath(@"Analytic31"), Program = Welnovel.Chromatogram.Model.Program.Consol }, Enumerable.Empty<string>());
                // User processes, as Analytic does: a chromatogram that lists a process missing
                // from the plugins is looked up among them.
                CustomProgramming.InitInstance(Paths.Analytic31UserProcessPath);
                PluginFactory.CustomProcesses = CustomProgramming.Instance.Processes;

                Connection = new WcfConnection();
                var connection = Connection;
                // Both failure branches exit with Ok. On a version mismatch the tool waits
                // for a key so the message stays on screen.
                if (!connection.Connect(CommandLine.WcfSessionId)) {
                    if (connection.CurVersion != null) {
                        StaticLog.LogError(@"Несовместимая версия панели {0}. Нужна панель версии {1} или выше", connection.CurVersion, connection.MinPanelWorkVersion);
                        Console.ReadKey();
                    }
                    else {
                        StaticLog.LogError(@"Ошибка подключения к панели '{0}'", CommandLine.WcfSessionId);
                    }
                    return ConsoleResult.Ok;
                }

                StaticLog.LogInfo(@"Подключились");
                //создаем писалку (она же читалка)
                var writer = new ChromatogramWriter(CommandLine.ProjectPath ?? CommandLine.ChromatogramPath, CommandLine.ChromatogramPath, new MsdWriter());
                StaticLog.LogInfo(@"Создали писалку");

                // ModBus comes from the writer's project settings and is initialised before the
                // writer is attached to the connection.
                modBus = writer.ProjectSettings.ModBus;
                InitModBus(modBus);
                StaticLog.LogInfo(@"Проинициализировали ModBus");

                // The Saved handler is attached before SetConnection, so it is already in place
                // for any save made through the connection.
                writer.Saved += writer_Saved;
                writer.SetConnection(connection);
                ProjectSettings = writer.ProjectSettings;

                //контролируем подключение
                connection.CheckForAnalyse();
                while (connection.IsConnected) {
                    Thread.Sleep(100);
                }
            }

            return ConsoleResult.Ok;
        }

        public static ProjectSettings ProjectSettings { get; private set; }
        public static WcfConnection Connection { get; private set; }

        public static ConsoleColor DefColor
        {
            get { return ConsoleColor.DarkBlue; }
        }

        public static ConsoleColor ErrorColor
        {
            get { return ConsoleColor.Red; }
        }

        public static ConsoleColor RecordColor
        {
            get { return ConsoleColor.DarkGreen; }
        }

        public static ConsoleColor WarningColor
        {
            get { return ConsoleColor.DarkYellow; }
        }

        static PluginData AddReportTemplates(PluginData pluginData)
        {
            // Adds the smart-report standard template to the given data and returns the same
            // instance.
            Utils.TryAddTemplate(
                pluginData,
                Welnovel.Chromatogram.SmartReport.Process.Properties.Resources.Process_Standard,
                Welnovel.Chromatogram.SmartReport.Process.Properties.Resources.MasterMainPage,
                Welnovel.Chromatogram.SmartReport.Process.Properties.Resources.DefaultSettings);

            return pluginData;
        }

        static void connection_FinishRecord(object sender)
        {
            // Disconnects from the panel only when project settings exist, the close-on-memory
            // option is on, the memory check fails and a connection is present. Any unmet
            // condition returns quietly. Disconnecting ends the polling loop in Run.
            var settings = ProjectSettings;
            if (settings == null) {
                return;
            }

            var connection = settings.ConnectionSettings;
            if (!connection.CloseProgramIfExceedsMemory) {
                return;
            }

            if (Utils.CheckMemory(connection.MemoryLimit)) {
                return;
            }

            var c = Connection;
            if (c == null) {
                return;
            }

            StaticLog.LogError(@"Отключение от панели...");
            c.Disconnect();
        }

        public static bool UseSmartReport { get; set; }



        static void writer_Saved(object sender, FinishedDataProviderArgs args)
        {
            var writer = (ChromatogramWriter)sender;

            // A successful save that did not create a new chromatogram may inform external
            // clients. The memory check follows in either case.
            if (args.IsSuccessful && !args.CreateNew) {
                DoInformExternal(new Triplet<ChromatogramPackage, IProjectProvider, string>(args.ChromatogramPackage, writer.ProjectProvider, writer.Connection.ConnectionString), writer.ProjectSettings.ConnectionSettings);
            }

            // Memory is checked only while no record is in progress, so this handler does not cut
            // off a running record. Disconnecting ends the loop in Run and the program exits.
            if (writer.ProjectSettings.ConnectionSettings.CloseProgramIfExceedsMemory && !writer.Connection.InRecord && !Utils.CheckMemory(writer.ProjectSettings.ConnectionSettings.MemoryLimit)) {
                StaticLog.LogError(@"Закрытие программы потому что превышена память");
                writer.Connection.Disconnect();
            }
        }

        /// <summary>
        /// A single worker is shared by all saves and created on first use.
        /// </summary>
        static BackgroundWorker _bgExternal;

        static void DoInformExternal(Triplet<ChromatogramPackage, IProjectProvider, string> duplet, ConnectionSettings connectionSettings)
        {
            // Does nothing unless ForceInformExternal is set. Only one informing job runs at a
            // time; a save arriving while the worker is busy is dropped with an error, not queued.
            if (!connectionSettings.ForceInformExternal) {
                return;
            }

            if (_bgExternal == null) {
                StaticLog.LogInfo(@"Создаём фоновый поток для информирования");
                _bgExternal = new BackgroundWorker();
                _bgExternal.DoWork += BgExternalDoWork;
            }

            if (_bgExternal.IsBusy) {
                StaticLog.LogError(@"Фоновый поток информирования занят. Информирования не будет!");
                return;
            }

            StaticLog.LogInfo(@"Начинаем информирование...");
            _bgExternal.RunWorkerAsync(duplet);
        }

        static void BgExternalDoWork(object sender, DoWorkEventArgs e)
        {
            var duplet = e.Argument as Duplet<ChromatogramPackage, IProjectProvider>;
            if (duplet == null) {
                return;
            }

            var package = duplet.Value1;

            // A missing package is logged as having no chromatogram and skipped.
            if (package == null) {
                StaticLog.LogInfo(@"Информирование: нет хроматограммы");
                return;
            }

            // The written value comes from the chromatogram provider and the collection name from
            // the project provider id, both with their prefixes stripped.
            var prefix = Utils.UnPrefix(package.Chromatogram.Provider);             //префикс - chr://... -> ...
            var name = Utils.UnPrefix(duplet.Value2.Id);                            //название коллекции
            StaticLog.LogInfo(@"Информирование: название коллекции = '{0}'", name);

            try {
                // The value is written only when the collection reports itself active. Any failure
                // opening or writing it is logged rather than rethrown, so the worker finishes
                // normally.
                using (var c = new GlobalCollection(name)) {
                    if (c.IsActive) {
                        StaticLog.LogInfo(@"Информирование: выполняется... {0}", prefix);
                        c[@"inform_calcexecuted"] = prefix;
                        StaticLog.LogInfo(@"Информирование: выполнено {0}", prefix);
                    }
                    else {
                        StaticLog.LogInfo(@"Информирование: клиентов нет");
                    }
                }
            }
            catch (Exception err) {
                StaticLog.Log(err, false);
            }
        }

        static void Intro()
        {
            Console.WriteLine(@"Данная версия аналитика работает только с Панелью управления");
        }

        static void Register()
        {
            if (CommandLine.NeedRegister) {
                StaticLog.Log(@"Info", @"Пытаемся записаться в реестр");
                if (Utils.RegisterAnalytic31()) {
                    Console.WriteLine(@"Программа 'Аналитик 31 консоль' успешно зарегестрирована");
                }
            }
        }

        static void InitModBus(ModBus modBus)
        {
            // Gives ModBus a factory that wraps a new AnalyticModBusProcessor, plus callbacks that
            // pass settings and the chromatogram into it and copy its settings back into modBus.
            // The fourth callback does nothing.
            modBus.Init(() => new ProtoModBus { Object = new AnalyticModBusProcessor() }, (a, s) => ((AnalyticModBusProcessor)a).Settings = s, (a, chr) => ((AnalyticModBusProcessor)a).Chromatogram = chr, a => { }, a => modBus.SetSettings(((AnalyticModBusProcessor)a).Settings));
            try {
                // Reading Object here lets any exception it throws be logged at startup instead of
                // escaping from Run.
                var unused = modBus.Object;
            }
            catch (Exception e) {
                StaticLog.Log(e, true);
            }
        }
    }
}
