/*
 * Graduation support for the analytic view: a cached list of the views used for graduation work, a
 * level controller, and the commands that open the level window, add chromatograms and edit, fill,
 * recalculate or save a graduation. CreateGraduationCommands builds every command property set
 * here, so those properties stay null until it has run. Each command's can-execute delegate reads
 * shared view state (IsCalculated, HaveChromatogramPackage, IsSpecialMode, IsGraduationMode), so
 * availability follows that state. Adding chromatograms hands a load parameter to the shared
 * background worker, and ClassicAdd receives the result when loading finishes.
 */
using System.ServiceModel;
using System.Windows;
using Welnovel.Analytic31.CommonClasses;
using static Welnovel.Analytic31.CommonClasses.Storage;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.DataAccesHub;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Controls.DownControls;
using Welnovel.Analytic31.UserControls.Controls.DownControls.ChannelsControl;
using Welnovel.Analytic31.UserControls.Controls.PDA;
using Welnovel.Analytic31.UserControls.Windows;
using Welnovel.Analytic31.ViewModel.Properties;
using Welnovel.CommonSettingsLibrary;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Converter.ChromatogramOpener;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Analytic31.Calculation.Classes;

namespace Welnovel.Analytic31.ViewModel
{
    public partial class Analytic31View : BaseAsyncCalculation, IWeakEventListener, IAnalytic31ViewGui, IAnalytic31View, IView, IProjectViewer, IAnalytic31SpecialView, IDisposable
    {
        #region Graduation
        
        #region Graduation Commands Setup

        /// <summary>
        /// Built on first access and cached; these are the views GradViewTypes lists for graduation
        /// work.
        /// </summary>
        private static ViewType[] _gradViewTypes;

        internal static ViewType[] GradViewTypes
        {
            get
            {
                // The null-coalescing assignment builds the array on the first read and returns
                // that same instance afterwards, so any change to an element is seen by every
                // caller.
                return _gradViewTypes ??
                       (_gradViewTypes = new[]
                                             {
                                                 ViewType.Channels, ViewType.Components, ViewType.Processing,
                                                 ViewType.Grad, ViewType.Result
                                             });
            }
        }

        /// <summary>
        /// Created with the view and never replaced, so Controller always returns this one
        /// instance.
        /// </summary>
        private readonly GraduationLevelController _controller = new GraduationLevelController();

        public GraduationLevelController Controller
        {
            get
            {
                return _controller;
            }
        }

        /// <summary>
        /// Unlike the other command properties, this one has a public setter, so code outside the
        /// class can replace the command that CreateGraduationCommands assigns.
        /// </summary>
        public IAnalytic31Command ShowGraduationWindow { get; set; }

        public IAnalytic31Command ShowGraduationLevels { get; private set; }

        /// <summary>
        /// Levels can be shown only when a chromatogram package is loaded and no calculation is
        /// running.
        /// </summary>
        private bool ShowGraduationLevelsCanExecute(object obj)
        {
            // For example, a loaded package with no calculation running gives true, and starting a
            // calculation disables the command until it ends.
            return !IsCalculated && HaveChromatogramPackage;
        }

        /// <summary>
        /// The window is modal; the data context is cleared after it closes so the window no longer
        /// holds this view model.
        /// </summary>
        private void ShowGraduationLevelsExecute(object obj)
        {
            // The window binds directly to this view model, including Controller, rather than to a
            // copy.
            var window = new GraduationLevelWindow
                            {
                                DataContext = this
                            };
            // Registers the window in storage under a fixed key.
            GuiUtils.RegisterInStorage(window, Storage.UniversalStorage, "Analytic31ViewGraduationLevelWindow");
            GuiUtils.ShowDialog(window, true);
            window.DataContext = null;
        }

        public IAnalytic31Command AddGraduationChromatograms { get; private set; }

        /// <summary>
        /// Enabled only for a non-empty List of IChromatogramInfo; any other parameter type,
        /// including another collection type, disables the command.
        /// </summary>
        private bool AddGraduationChromatogramsCanExecute(object param)
        {
            // The as cast is exact, so an IChromatogramInfo array or another IEnumerable gives
            // null here and the command stays disabled.
            var lst = param as List<IChromatogramInfo>;
            if (lst == null)
            {
                return false;
            }
            return lst.Any();
        }

        /// <summary>
        /// Loading runs on the background worker against the current package, and ClassicAdd is
        /// called when it finishes. The cast assumes CanExecute already accepted the parameter.
        /// </summary>
        private void AddGraduationChromatogramsExecute(object param)
        {
            // The package is read now and stored in the parameter, so the load works on the
            // package current at execution even if ChromatogramPackage changes before loading
            // ends.
            var loadParam = new SpecialModeLoadParam(false)
            {
                ChromatogramInfo = (List<IChromatogramInfo>)param,
                Package = ChromatogramPackage,
                Finished = ClassicAdd
            };
            // Any later ViewType assignment, even to the same view, calls CancelBackgroundWorkerEx
            // before notifying, so switching views during this load requests its cancellation.
            _backgroundWorkerEx.RunWorkerAsync(loadParam);
        }

        #endregion

        /// <summary>
        /// Every command here gets an execute delegate, a can-execute delegate and a resource
        /// tooltip; the optional icon pairs give the enabled and disabled images.
        /// </summary>
        private void CreateGraduationCommands()
        {
            // SetText supplies the short label and returns the command, so the chained result is
            // what gets stored in the property.
            AddGraduationChromatograms = Analytic31Command.CreateCommand(AddGraduationChromatogramsExecute, 
                AddGraduationChromatogramsCanExecute, "ElementDownIcon", "ElementDownDisabledIcon",
                Resources.Analytic31View_CreateGraduationCommands_Добавить_хроматограммы_в_градуировку).SetText(
                    Resources.Analytic31View_CreateGraduationCommands_Добавить);
            // This command passes the Property command type, while the add command above uses the
            // default type.
            RemoveGraduationChromatograms = Analytic31Command.CreateCommand(RemoveGraduationChromatogramsExecute, 
                RemoveGraduationChromatogramsCanExecute, "ElementUpIcon", "ElementUpDisabledIcon",
                Resources.Analytic31View_CreateGraduationCommands_Удалить_хроматограммы_из_градуировки,
                Analytic31CommandType.Property).
                SetText(Resources.Analytic31View_CreateGraduationCommands_Удалить);
            // Its can-execute is ShowGraduationLevelsCanExecute, so the button turns off while a
            // calculation runs.
            ShowGraduationLevels = Analytic31Command.CreateCommand(ShowGraduationLevelsExecute, 
                ShowGraduationLevelsCanExecute, "GraduationLevelIcon", "GraduationLevelDisabledIcon", 
                Resources.Analytic31View_CreateGraduationCommands_Показать_градуировочные_уровни, Analytic31CommandType.SwitchLevels);
            // Ctrl+G toggles the window. The icon and text depend on IsSpecialMode, and the
            // command is available only with a chromatogram package loaded.
            ShowGraduationWindow = Analytic31Command.CreateCommand(a => ShowGraduationExecute(a),
                                                                   a => HaveChromatogramPackage,
                                                                   () => IsSpecialMode, "ChangeGradIcon",
                                                                   "ChangeGradIcon",
                                                                   "ChangeGradDisabledIcon",
                                                                   "ChangeGradDisabledIcon",
                                                                   Resources.Analytic31View_CreateGraduationCommands_Показать_градуировочное_окно,
                                                                   Resources.Analytic31View_CreateCommands_К_Аналитику).
                SetKeyGesture(new KeyGesture(Key.G, ModifierKeys.Control));
            // The type is set after creation because this CreateCommand overload, with the extra
            // state delegate and icon pairs, takes no type argument.
            ShowGraduationWindow.Type = Analytic31CommandType.SwitchWindow;
            ShowGraduationWindow.ShowText = true;

            // Enabled only in graduation mode, so the command is off in plain special mode.
            ChangeGraduation = Analytic31Command.CreateCommand(ChangeGraduationExecute, a => IsGraduationMode,
                                                               "OpenIcon",
                                                               "DisabledOpenIcon",
                                                               Resources.Analytic31View_CreateGraduationCommands_Изменить_градуировку);
            // Needs only IsSpecialMode, unlike the neighbouring fill commands, which need
            // IsGraduationMode.
            FillProcessSettings = Analytic31Command.CreateCommand(a => FillProcessSettingsExecute(a),
                                                                  a => IsSpecialMode,
                                                                  Resources.Analytic31View_CreateGraduationCommands_Заполнить_процессы);
            FillComponents = Analytic31Command.CreateCommand(a => FillComponentsExecute(a),
                                                             a => IsGraduationMode,
                                                             Resources.Analytic31View_CreateGraduationCommands_Заполнить_компоненты);
            // Filling levels also needs the special package chromatogram to have at least one
            // graduation level; it reads SpecialPackage, which must be set in graduation mode.
            FillGradLevels = Analytic31Command.CreateCommand(a => FillGradLevelsExecute(a),
                                                             a => IsGraduationMode && SpecialPackage.Chromatogram.GraduationLevelSize > 0,
                                                             Resources.Analytic31View_CreateGraduationCommands_Заполнить_град__уровни);
            // Shift+F9 runs the full recalculation, and only in graduation mode.
            FullGradReCalc = Analytic31Command.CreateCommand(a => FullGradReCalcExecute(a),
                                                             a => IsGraduationMode,
                                                             Resources.Analytic31View_CreateGraduationCommands_Перерасчёт).
                SetKeyGesture(new KeyGesture(Key.F9, ModifierKeys.Shift));
            // The same resource string serves as both the tooltip and the button text.
            SaveGrad = Analytic31Command.CreateCommand(a => SaveGradExecute(a),
                                                       a => IsGraduationMode,
                                                       "SaveGradIcon",
                                                       "SaveGradDisabledIcon",
                                                       Resources.Analytic31View_CreateGraduationCommands_Сохранить).
                SetText(Resources.Analytic31View_CreateGraduationCommands_Сохранить, false);
        }

        #endregion
    }
}
