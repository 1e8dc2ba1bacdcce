/*
 * Sets up GLP journaling of chromatogram changes and the converter, import and export commands of
 * the main view. InitGLP binds GLP settings to a file under a root folder read from the registry,
 * configures the value formatters of ChromatogramJournal and creates the journal command.
 * SubscribeToPackage gives each loaded package a journal whose changes raise the package and
 * journal change flags. CheckLogChange, run before saving or closing, may demand a user comment
 * through a modal window that GlpLogCloseAction closes. Import runs on _backgroundWorkerEx through
 * BackgroundImport, and export converts the current chromatogram to CDF files in a folder or to an
 * ANZ file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Threading;
using Welnovel.Analytic.ModBus;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.Calculation.UI;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.DataAccesHub;
using Welnovel.Analytic31.FileDataAcces;
using Welnovel.Analytic31.MSD;
using Welnovel.Analytic31.UserControls;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.SpecialControls;
using Welnovel.Analytic31.UserControls.SpecialControls.GLP;
using Welnovel.Analytic31.UserControls.ThirdPartyClasses;
using Welnovel.Analytic31.UserControls.Windows;
using Welnovel.Analytic31.ViewModel.Classes;
using Microsoft.Win32;
using Application = System.Windows.Application;
using Welnovel.Analytic31.NIST;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Analytic31.ViewModel.Properties;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Control = System.Windows.Controls.Control;
using Welnovel.Controls.Common;
using Utils = Welnovel.Analytic31.CommonClasses.Utils;
using Converters = Welnovel.Analytic31.UserControls.Classes.Converters;

namespace Welnovel.Analytic31.ViewModel
{
    /// <summary>
    /// Окно программы Аналитик 3.1
    /// </summary>
    public partial class Analytic31View : BaseAsyncCalculation, System.Windows.IWeakEventListener, IAnalytic31ViewGui
    {

        #region GLP-Файл

        /// <summary>
        /// When the registry root is empty or the folder does not exist, GLP is marked as not set
        /// up and the settings are not connected to any file. Otherwise they are bound to
        /// GLPSettingsFileName inside that root.
        /// </summary>
        private void InitGLP()
        {
            string glpRoot = GetRoot();
            if (string.IsNullOrEmpty(glpRoot) || !Directory.Exists(glpRoot))
            {
                Analytic3.GLPSettings.Settings.SetIsGLPSetuped(false);
            }
            else
            {
                Analytic3.GLPSettings.Settings.SetIsGLPSetuped(true);

                CommonSettingsLibrary.CSLStorage.ConnectToFile(Analytic3.GLPSettings.Settings, Path.Combine(glpRoot, GLPSettingsFileName));
            }
            // df is captured by the numeric formatter below, which unboxes its argument as double,
            // so that formatter expects a boxed double.
            Welnovel.Controls.Common.DigitFormat df=Welnovel.Controls.Common.DigitFormat.DefaultFormat;
            // The first delegate supplies the text of UserRights.ChangeUser, and the other four
            // turn process values, function values, enums and numbers into strings with the
            // invariant culture. The "as string" casts yield null when a converter returns
            // something other than a string.
            ChromatogramJournal.Init(() => UserRights.ChangeUser.Text, (value) => Converters.ProcessConverter.Convert(value, typeof(string), null, CultureInfo.InvariantCulture) as string,
                (value) => Converters.FunctionToStr.Convert(value, typeof(string), null, CultureInfo.InvariantCulture) as string,
                                     (value) => ((Enum)value).ConvertToString(), (value) => df.ToString((double)value, null));


            // The journal command can run only while HaveChromatogramPackage is true.
            ShowChromatogramJournal = Analytic31Command.CreateCommand(_ => ShowChromatogramJournalExecute(), _ => HaveChromatogramPackage, Resources.Analytic31View_InitGLP_Показать_журнал_хроматограммы, Analytic31CommandType.Default);
        }     

        /// <summary>
        /// Reads RegValue under HKEY_LOCAL_MACHINE\RegKey. It returns an empty string when the key
        /// is absent, the value is absent or not a string, or opening the key throws, so callers
        /// only need an empty check.
        /// </summary>
        static string GetRoot()
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegKey))
                {
                    if (key != null)
                    {
                        return key.GetValue(RegValue) as string ?? string.Empty;
                    }
                }
            }
            catch (Exception)
            {
                ;
            }
            return string.Empty;
        }

        public IAnalytic31Command ShowChromatogramJournal { get; private set; }

        /// <summary>
        /// Shows the journal view in a modal 640x480 window whose DataContext is this view. The
        /// window is registered in UniversalStorage under a fixed key.
        /// </summary>
        public void ShowChromatogramJournalExecute()
        {
            var control = new ChromatogramJournalView();

            var wnd = new ContentToolWindow
            {
                Title = Resources.Analytic31View_ShowChromatogramJournalExecute_Журнал_хроматограммы,
                Content = control,
                DataContext = this,
                Width = 640,
                Height = 480,
                WindowStyle = WindowStyle.SingleBorderWindow,
            };

            GuiUtils.SetupWindow(wnd, null, true);
            GuiUtils.RegisterInStorage(wnd, Welnovel.Analytic31.CommonClasses.Storage.UniversalStorage, "Analytic31ChromatogramJournal");
            GuiUtils.ShowDialog(wnd, true);
            // ShowDialog blocks until the window closes, so the view is detached and its data
            // cleared only after the user is done with it.
            wnd.Content = null;
            control.ClearData();
        }

        #region Подписка на изменения

        /// <summary>
        /// Writes a journal line that names the peak removal mode. Any other enum value writes
        /// nothing.
        /// </summary>
        void AddToJournal(RemovePeaksParam removeParam)
        {
            switch (removeParam)
            {
                case RemovePeaksParam.All:
					AddToJournal(Resources.Analytic31View_Journal_RemovePeaksParamAll);
					break;
                case RemovePeaksParam.Undetected:
					AddToJournal(Resources.Analytic31View_Journal_RemovePeaksParamUndetected);
					break;
                case RemovePeaksParam.NotUserCorrected:
					AddToJournal(Resources.Analytic31View_Journal_RemovePeaksParamNotUserCorrected);
					break;
            }
        }

         /// <summary>
         /// This is a no-op while no package is subscribed. The field is read once into a local, so
         /// a concurrent reset to null between the check and the call cannot cause a null
         /// dereference. Exceptions are logged and swallowed, so a journaling failure never
         /// interrupts the operation being journaled.
         /// </summary>
         void AddToJournal(string text, string info = null)
        {
            try
            {
                var journal = _chromatogramJournal;
                if (journal == null)
                    return;

                journal.AddToJournal(text, info);
            }
            catch (Exception exc)
            {
                StaticLog.Log(exc);
            }
        }

        /// <summary>
        /// A null package clears the journal, which turns every later AddToJournal into a no-op.
        /// </summary>
        void SubscribeToPackage(ChromatogramPackage chromatogramPackage)
        {
            if (chromatogramPackage == null)
            {
                _chromatogramJournal = null;
                return;
            }

            // The GLP-active check is handed over as a delegate rather than a value, so the
            // journal can read the setting as it stands when it is used.
            _chromatogramJournal = new ChromatogramJournal(chromatogramPackage, () => Analytic3.GLPSettings.Settings.IsGLPActive);
            // Each change marks the package as changed. The journal flag is OR-ed in, so a change
            // reported with false never clears an earlier true; GlpLogCloseAction resets it.
            _chromatogramJournal.OnChanged += flgJournal =>
            {
                IsChromatogramPackageChanged = true;
                IsJournalChanged |= flgJournal;
            };
        }

        public bool IsChromatogramPackageChanged
        {
            get
            {               
                return _isChromatogramPackageChanged;
            }
            set
            {
                
                // In middle mode, every assignment of true calls AddToMiddleSave, even when the
                // flag is already true, because this runs before the equality check.
                if (IsMiddleMode && value)
                {
                    AddToMiddleSave();
                }
                if (_isChromatogramPackageChanged == value)
                    return;
                _isChromatogramPackageChanged = value;
                OnPropertyChanged("IsChromatogramPackageChanged");
            }
        }

        public bool IsJournalChanged
        {
            get
            {
                return _isJournalChanged;
            }
            set
            {
                // PropertyChanged is raised only on a real change.
                if (_isJournalChanged == value)
                    return;
                _isJournalChanged = value;
                OnPropertyChanged("IsJournalChanged");
            }
        }

        #endregion

        /// <summary>
        /// Проверят нужно ли сохранение, если требуется записываем комментарий пользователя  
        /// Вызывается перед сохранением и при закрытии программы.
        /// Если функция возвращает Cancel операция сохранения/закрытия будет отменена.
        /// </summary>
        public LogChangeResult CheckLogChange()
        {
            // A comment is required only when GLP forces comments and the journal has unsaved
            // changes. In every other case saving proceeds.
            if (Analytic3.GLPSettings.Settings.IsForcedComment && IsJournalChanged)
            {
                // result starts as Cancel, so the save or close is cancelled unless the GUI
                // delegate assigns a result.
                var result = LogChangeResult.Cancel;
                GuiUtils.InvokeInGui(() => result = ShowLogMessageWindow());
                return result;
            }

            return LogChangeResult.Save;
        }

        /// <summary>
        /// null maps to DontSave, false to Cancel and true to Save. GlpLogCloseAction produces
        /// these from a null string, an empty string and real text.
        /// </summary>
        LogChangeResult BoolQToLogChangeResult(bool? result)
        {
            if (result == null)
                return LogChangeResult.DontSave;

            if (result.Value == false)
                return LogChangeResult.Cancel;

            return LogChangeResult.Save;
        }

        /// <summary>
        /// The window is re-entrancy guarded: if a GLP window is already open, Cancel is returned
        /// at once and no second window opens.
        /// </summary>
        LogChangeResult ShowLogMessageWindow()
        {
            StaticLog.LogCommand("GLPLogWindowShow");
            var wnd = _glpLogEditWindow;

            if (wnd != null)
                return LogChangeResult.Cancel;

            var control = new GLPUserLogMessageEdit();
            control.CloseAction += GlpLogCloseAction;
            wnd = new ContentToolWindow
            {
                Title = Resources.Analytic31View_ShowLogMessageWindow_GLP___окно,
                Content = control,
                Width = 640,
                Height = 480,
            };
            // The field is set before ShowDialog so that GlpLogCloseAction can find and close this
            // window. It is cleared afterwards so the next request can open a new one.
            _glpLogEditWindow=wnd;
            GuiUtils.SetupWindow(wnd, null, true);
            GuiUtils.RegisterInStorage(wnd, Welnovel.Analytic31.CommonClasses.Storage.UniversalStorage, "GLPWindow");
            WindowPositionBehavior.SetIsEnabled(wnd ,true);
            GuiUtils.ShowDialog(wnd, true);
            // MyDialogResult holds whatever CloseWithResult set from GlpLogCloseAction.
            var executeResult = BoolQToLogChangeResult(wnd.MyDialogResult);
            _glpLogEditWindow=null;
            return executeResult;
        }


        /// <summary>
        /// null closes with null (DontSave) and an empty string closes with false (Cancel). Any
        /// other text is journaled as a user comment and closes with true (Save).
        /// </summary>
        void GlpLogCloseAction(string str)
        {
            try
            {
                var w = _glpLogEditWindow;
                if (w == null)
                    return;

                if (str == null)
                {
                    w.CloseWithResult(null);
                    return;
                }

                if (str == string.Empty)
                {
                    w.CloseWithResult(false);
                    return;
                }

                // The resource label becomes the entry text and the user's comment goes into info.
                AddToJournal(Resources.Analytic31View_glpLogCloseAction_Комментарий_пользователя, str);
                // The flag is cleared after writing the entry, so any change flag raised by the
                // entry itself is overwritten. The next CheckLogChange then asks again only after
                // new changes.
                IsJournalChanged = false;
                w.CloseWithResult(true);
            }
            catch (Exception exc)
            {
                StaticLog.Log(exc);
            }
        }

        #endregion

        #region Конвертер, импорт и экспорт

        void CreateImportExportCommands()
        {
            // The converter is always enabled and bound to F4.
            RunConverter = Analytic31Command.CreateCommand(RunConverterExecuted, _ => true,
                                                                "ConverterIcon",
                                                                "DisabledConverterIcon",
                                                                Resources.Analytic31View_CreateCommands_Запустить_конвертер_хроматограмм).SetKeyGesture(new KeyGesture(Key.F4));

            // Import is disabled while the project provider is fake, and export needs a loaded
            // package.
            Import = Analytic31Command.CreateCommand(ImportExecuted, _ => !ProjectProvider.IsFake, Resources.Analytic31View_CreateImportExportCommands_Импорт);
            Export = Analytic31Command.CreateCommand(ExportExecuted, _ => HaveChromatogramPackage, Resources.Analytic31View_CreateImportExportCommands_Экспорт);

            // Both paths persist through UniversalStorage. A restored value that is not a string
            // becomes null, and CorrectPath then falls back to the drive root.
            Welnovel.Analytic31.CommonClasses.Storage.UniversalStorage.Register("Analytic31ExportInitialPath", () => ExportInitialPath, value => { ExportInitialPath = value as string; });
            Welnovel.Analytic31.CommonClasses.Storage.UniversalStorage.Register("Analytic31ExportTrianglePath", () => ExportTrianglePath, value => { ExportTrianglePath = value as string; });
        }

        public IAnalytic31Command RunConverter { get; private set; }

        [System.ComponentModel.Localizable(false)]
        void RunConverterExecuted(object param)
        {
            // The converter executable must sit in Paths.ExePath. If it is missing, an error box
            // is shown and nothing is launched.
            var path = Path.Combine(Paths.ExePath, "Converter 2.0.exe");
            if (!File.Exists(path))
            {
                GuiUtils.ShowErrorMessageBox(string.Format(Resources.Analytic31View_RunConverterExecuted_Файл_не_найден___0__, path));
                return;
            }

            try
            {
                // The cleaned chromatogram name is passed in quotes so that a path with spaces
                // stays one argument. When the name is empty, the converter starts without
                // arguments. Launch failures are only logged.
                var s = DataHub.CleanString(ChromatogramName);
                if (string.IsNullOrEmpty(s))
                {
                    External.Run(path);
                }
                else
                {
                    External.Run(path, string.Format("\"{0}\"", s));
                }
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex);     
            }
        }

        public IAnalytic31Command Import { get; private set; }

        void ImportExecuted(object obj)
        {
            // Extensions and descriptions are parallel arrays, and MakeFilter requires them to
            // have equal length and matching order.
            var extensions = new string[] { CDF, ANZ, ANX, ZCHRX };
            var descriptions = new string[] { Resources.Analytic31View_ImportExecuted_Файлы_CDF, Resources.Analytic31View_ImportExecuted_Файлы_ANZ, Resources.Analytic31View_ImportExecuted_Файлы_ANX, Resources.Analytic31View_ImportExecuted_Архив_хроматограмм };
            var res = GuiUtils.ShowOpenFileDialog(null, new SystemDialogParam { Filter = MakeFilter(extensions, descriptions) });

            // Work starts only when the dialog returns true. The chosen files are handed to
            // _backgroundWorkerEx as an ImportParam.
            if (res.Result == true)
                _backgroundWorkerEx.RunWorkerAsync(new ImportParam(res.FileNames));
        }

        /// <summary>
        /// The whole import runs inside one impersonation scope. Files are processed in order, and
        /// cancel is checked before each one, so a file already started finishes. .zchrx-type
        /// archives are unpacked into the project by id, and any other file is converted to Chrx in
        /// the active chromatograms provider. An exception from one file aborts the remaining
        /// files.
        /// </summary>
        public void BackgroundImport(object param, Func<bool> cancel)
        {
            bool done = false;
            using (SecureUser.TryImpersonate())
                try
                {
                    var importParams = param as ImportParam;

                    // A wrong parameter type returns with done still false, so the finally block
                    // reports a failure.
                    if (importParams == null)
                        return;

                    var activeChromatogramsProvider = DataHub.CleanString(ProjectProvider.GetChromatogramsDataProviderString());
                    var title = string.Format(Resources.Analytic31View_BackgroundImport_Импорт_в__0_, ProjectProvider.Name);

                    // This code runs off the GUI thread, so the worker title is set through
                    // InvokeInGui.
                    GuiUtils.InvokeInGui(() => _backgroundWorkerEx.Title = title);

                    var projectId = ProjectProvider.Id;

                    foreach (var file in importParams.Files)
                    {
                        if (cancel())
                            return;

                        string extension = Path.GetExtension(file);
                        if (string.Equals(extension, ZCHRX, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Progress and the current file name go to the worker. Errors passed
                            // to the error callback are only logged.
                            FileDataUtils.UnPack(projectId, file, cancel, (pb, fileName) => _backgroundWorkerEx.ReportProgress((int)pb * 100, fileName), (ex, fileName) =>
                            {
                                StaticLog.Log(ex);
                            });
                        }
                        else
                        {
                            Converter.ChromatogramOpener.ChromatogramOpener.Convert(file, activeChromatogramsProvider, Converter.ChromatogramOpener.ChromatogramOpener.ConvertionType.Chrx);
                        }
                    }
                    // done is set only when the loop completes. Both a cancel return and an
                    // exception leave it false.
                    done = true;
                }
                catch (Exception ex)
                {
                    StaticLog.Log(ex);
                }
                finally
                {
                    // Cancellation is sampled on the worker thread before posting, so the message
                    // tells whether the failure came from cancelling or from an error.
                    var isCanceled = cancel();
                    GuiUtils.BeginInvoke(() =>
                    {
                        if (done)
                        {
                            _backgroundWorkerEx.DoneWork();
                        }
                        else
                        {
                            _backgroundWorkerEx.HideProgress();
                            var message = string.Format(Resources.Analytic31View_BackgroundImport_Импортирование_хроматограмм__не_удалось_, (isCanceled) ? Resources.Analytic31View_BackgroundImport_операция_была_отменена : Resources.Analytic31View_BackgroundImport_возникла_ошибка_);
                            UniversalCommands.ShowStickyMessage.Execute(message);
                        }
                    });
                }
        }

        /// <summary>
        /// Builds a file-dialog filter string. With two or more extensions, an "all supported"
        /// group comes first. For extensions A and B this gives "All|*A;*B|descA|descB", where each
        /// description part comes from GetDescriptionFromExtension. Mismatched array lengths throw,
        /// an empty array gives an empty filter, and a single extension gives only its own entry.
        /// </summary>
        static string MakeFilter(string[] extensions, string[] descriptions)
        {
            if (extensions.Length != descriptions.Length)
                throw new Exception("Размеры массивов расширений и описания должны быть одной длины");

            if (extensions.Length == 0)
                return string.Empty;

            if (extensions.Length == 1)
                return GuiUtils.GetDescriptionFromExtension(extensions[0], descriptions[0]);

            StringBuilder res = new StringBuilder();
            res.Append(Resources.Analytic31View_MakeFilter_Все_поддерживаемые_форматы);
            res.Append("|");
            foreach (var extension in extensions)
            {
                res.Append("*");
                res.Append(extension);
                res.Append(";");
            }
            // This drops the trailing ';' after the last pattern. It is safe here because at least
            // two patterns were appended.
            res = new StringBuilder(res.ToString(0, res.Length - 1));

            for (int i = 0; i < extensions.Length; i++)
            {
                string extension = extensions[i];
                string desription = descriptions[i];
                res.Append("|");
                res.Append(GuiUtils.GetDescriptionFromExtension(extension, desription));
            }
            return res.ToString();
        }

        public IAnalytic31Command Export { get; private set; }

        string ExportInitialPath { get; set; }

        /// <summary>
        /// Only a boxed ExportParam is handled, and any other parameter is ignored. An ExportParam
        /// outside the switch leaves r null and returns without a dialog.
        /// </summary>
        void ExportExecuted(object param)
        {

            if (!(param is ExportParam))
                return;

            try
            {
                // The root of the system folder's path gives the system drive, such as "C:\". It
                // is used when the remembered export folder is empty or no longer exists.
                var d = System.IO.Path.GetPathRoot(System.Environment.GetFolderPath(System.Environment.SpecialFolder.System));
                SystemDialogResult r = null;
                SystemDialogParam p = new SystemDialogParam { InitialDirectory = CorrectPath(ExportInitialPath, d) };
                ExportParam exportParam = (ExportParam)param;

                switch (exportParam)
                {
                    case ExportParam.AIA:
                        p.Filter = MakeFilter(new[] { CDF }, new[] { Resources.Analytic31View_ImportExecuted_Файлы_CDF });
                        r = GuiUtils.ShowSaveFileDialog(null, p);
                        break;
                    case ExportParam.XML:
                        p.Filter = MakeFilter(new[] { ANZ }, new[] { Resources.Analytic31View_ImportExecuted_Файлы_ANZ });
                        r = GuiUtils.ShowSaveFileDialog(null, p);
                        break;
                }

                if (r == null)
                    return;

                // On confirmation, the chosen folder is remembered for the next export, and the
                // path returned by the conversion is passed to Utils.ShowFile.
                if (r.Result == true)
                {
                    ExportInitialPath = Path.GetDirectoryName(r.FileName);
                    Utils.ShowFile(DoExportConverter(((ExportParam)param), r.FileName));
                }
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex);
            }
        }

        /// <summary>
        /// The source is the cleaned ChromatogramName. For AIA, the chosen file name is used as a
        /// folder, and the CDF output, with MSDData, goes there; the folder path is returned. For
        /// XML, the converter writes into the chosen file's directory, and its output file is then
        /// renamed to the chosen name. null is returned when the converter reports no output or the
        /// type is unknown.
        /// </summary>
        string DoExportConverter(ExportParam param, string exportFileName)
        {
            var path = DataHub.CleanString(ChromatogramName);
            var destinationPath = exportFileName;


            switch (param)
            {
                case ExportParam.AIA:
                    {
                        // A folder inside a protected location is created under impersonation, and
                        // any other folder is created with the current rights.
                        if (DataHub.IsProtectedFolder(destinationPath))
                        {
                            using (SecureUser.TryImpersonate())
                            {
                                destinationPath = CreateFolder(destinationPath);
                            }
                        }
                        else
                        {
                            destinationPath = CreateFolder(destinationPath);
                        }
                        Converter.ChromatogramOpener.ChromatogramOpener.Convert(path, destinationPath, Converter.ChromatogramOpener.ChromatogramOpener.ConvertionType.Cdf, MSDData);
                        return destinationPath;
                    }
                case ExportParam.XML:
                    {
                        var directory = Path.GetDirectoryName(exportFileName);
                        var res = Converter.ChromatogramOpener.ChromatogramOpener.Convert(path, directory, Converter.ChromatogramOpener.ChromatogramOpener.ConvertionType.Anz);
                        if (String.IsNullOrEmpty(res))
                            return null;

                        using (SecureUser.TryImpersonate())
                        {
                            // The rename runs under impersonation and replaces any existing file
                            // with the chosen name.
                            Rename(res, exportFileName);
                        }
                        return exportFileName;
                    }
                default:
                    return null;
            }
        }

        /// <summary>
        /// Directory.CreateDirectory also succeeds for an existing folder, so that folder is
        /// reused. On failure it tries path+"1" up to path+"99" and returns the first one created;
        /// for example "D:\out\run" becomes "D:\out\run1". If all attempts fail, it returns "…99"
        /// even though that folder was not created.
        /// </summary>
        private static string CreateFolder(string path)
        {
            string destinationPath = path;
            try
            {
                Directory.CreateDirectory(destinationPath);
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex);
                for (int i = 1; i < 100; i++)
                {
                    try
                    {
                        destinationPath = path + i;
                        Directory.CreateDirectory(destinationPath);
                        break;
                    }
                    catch (Exception)
                    {
                        ;
                    }
                }
            }
            return destinationPath;
        }

        private static void Rename(string sourceFile, string destFile)
        {
            // File.Move throws when the destination exists, so an existing file is deleted first.
            if (File.Exists(destFile))
            {
                File.Delete(destFile);
            }
            File.Move(sourceFile, destFile);
        }

        /// <summary>
        /// Adds two menu items that both run Export, one with the AIA parameter and one with the
        /// XML parameter.
        /// </summary>
        void CreateFixedPartExportMenu(IList collection)
        {
            UserControlClasses.CreateMenuItems(collection, new CommandWithParam(Export, ExportParam.AIA, Resources.Analytic31View_CreateExportMenu_Экспорт_в_AIA__netCDF_),
                                               new CommandWithParam(Export, ExportParam.XML, Resources.Analytic31View_CreateExportMenu_Экспорт_в_XML__Аналитик_2_x_));
        }

        /// <summary>
        /// Returns path only when it is non-empty and names an existing directory, and correctPath
        /// otherwise.
        /// </summary>
        private static string CorrectPath(string path, string correctPath)
        {
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
            {
                return correctPath;
            }
            return path;
        }        

        #endregion

        #region Переименоывание старых MSD каналов

        /// <summary>
        /// Both the rename command and its undo command are enabled only while a chromatogram
        /// package is loaded.
        /// </summary>
        void CreateMsdOldCommands()
        {
            MsdOldChannelRename = Analytic31Command.CreateCommand(_ => MsdOldChannelRenameExecute(), _ => HaveChromatogramPackage,
                                                                  "CalculationIcon", "CalcDisabledIcon",
                                                                  Resources.Analytic31View_CreateMsdOldCommands_Переименовать_старые_МСД_каналы);
            MsdOldChannelRenameUndo = Analytic31Command.CreateCommand(_ => MsdOldChannelRenameUndoExecute(), _ => HaveChromatogramPackage, "UndoIcon", "DisabledUndoIcon",
                                                                      Resources.Analytic31View_CreateMsdOldCommands_Отменить_переименование_старых_МСД_каналов);
        }

        public IAnalytic31Command MsdOldChannelRename { get; private set; }

        #endregion
    }
}
