/*
 * Edits one GroupProcessSettings object supplied as DataContext. It picks a type-specific
 * sub-editor, shows captions for the target and source chromatogram selectors, and keeps the text
 * from GroupProcess.CheckSettingsStr in Errors. When the context changes, it attaches weak
 * listeners to the settings and to its PassportCopy, binds the two selectors to the first two
 * GroupsInfo entries, and points both at the project open in View. Later events come back through
 * ReceiveWeakEvent. A Type change rebuilds the sub-editor and captions, and any settings change
 * reruns the check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.Calculation;
using Welnovel.Controls.Common;
using Welnovel.Analytic31.GroupProcessing.SettingsEdit.Properties;

namespace Welnovel.Analytic31.GroupProcessing.SettingsEdit
{
    /// <summary>
    /// Names the selector a command acts on; GetSelectorChromatogram maps Dest to the target
    /// selector and the other value to Source.
    /// </summary>
    public enum SelectCurrentProjectParam { Dest, Source }
}

namespace Welnovel.Analytic31.GroupProcessing.SettingsEdit.NewGroupProcessing
{
    /// <summary>
    /// Interaction logic for GroupProcessSE.xaml
    /// </summary>
    public partial class GroupProcessSE : UserControl, INotifyPropertyChanged, IWeakEventListener
    {
        /// <summary>
        /// Names passed to OnPropertyChanged for DestCaption and SourceCaption; they must match
        /// those property names for bound captions to refresh.
        /// </summary>
        public const string DestCaptionStr = "DestCaption";
        public const string SourceCaptionStr = "SourceCaption";

        private Control _subControl;
        private PassportCopySettings _passportCopySettings;
        private CreateMethodSettings _createMethodSettings;
        private ExportSettings _exportSettings;
        private ImportSettings _importSettings;
        private string _errors;

        public GroupProcessSE()
        {
            Enums.AddResourceManager(Welnovel.Analytic31.GroupProcessing.Properties.Resources.ResourceManager);
            // SelectCurrentProject and SelectCurrentChromatogram have private setters with no
            // change notification, so they are built before InitializeComponent and already exist
            // when the XAML is loaded.
            CreateCommands();
            InitializeComponent();
            InitTypes(GroupProcessingType.ProcessBySample, GroupProcessingType.Report);
            Source = BuilderSelectorChromatogram.CreateSelectorChromatogram();
            Dest = BuilderSelectorChromatogram.CreateSelectorChromatogram();

        }

        /// <summary>
        /// Builds Types with the given values first, in argument order, then appends each other
        /// GroupProcessingType once in declaration order, e.g. ProcessBySample, Report, then the
        /// rest without repeating those two.
        /// </summary>
        private void InitTypes(params GroupProcessingType[] start)
        {
            var res = new List<GroupProcessingType>(start);
            foreach (var value in Enum.GetValues(typeof(GroupProcessingType)).Cast<GroupProcessingType>())
            {
                if (!res.Contains(value))
                    res.Add(value);
            }
            Types = res.ToArray();
        }

        /// <summary>
        /// Computed by GetChromText on every read and never cached, so bound captions change only
        /// when RefreshCaption raises these names.
        /// </summary>
        public string DestCaption { get { return GetChromText(true); } }
        public string SourceCaption { get { return GetChromText(false); } }

        /// <summary>
        /// Caption for the target (dest true) or source selector by processing type. Null when no
        /// settings are attached. An empty string means the type has no source caption
        /// (SetupPassportField, Export).
        /// </summary>
        private string GetChromText(bool dest)
        {
            var set = Settings;
            if (set == null)
                return null;
            switch (set.Type)
            {
                case GroupProcessingType.ProcessBySample:
                    if (!dest)
                    {
                        return Welnovel.Analytic31.GroupProcessing.SettingsEdit.Properties.Resources.GroupProcessSettingsEdit_GetChromText_Образец;
                    }
                    return Welnovel.Analytic31.GroupProcessing.SettingsEdit.Properties.Resources.GroupProcessSettingsEdit_GetChromText_Хроматограммы_для_обработки;
                case GroupProcessingType.SetupPassportField:
                    if (!dest)
                    {
                        return string.Empty;
                    }
                    return Welnovel.Analytic31.GroupProcessing.SettingsEdit.Properties.Resources.GroupProcessSettingsEdit_GetChromText_Изменяемые_хроматограммы;
                case GroupProcessingType.SetupPassportFieldSample:
                    if (!dest)
                    {
                        return Welnovel.Analytic31.GroupProcessing.SettingsEdit.Properties.Resources.GroupProcessSettingsEdit_GetChromText_Источник;
                    }
                    return Welnovel.Analytic31.GroupProcessing.SettingsEdit.Properties.Resources.GroupProcessSettingsEdit_GetChromText_Изменяемые_хроматограммы;
                case GroupProcessingType.CreateMethod:
                    if (!dest)
                    {
                        return Welnovel.Analytic31.GroupProcessing.SettingsEdit.Properties.Resources.GroupProcessSettingsEdit_GetChromText_Градуировочный_образец;
                    }
                    return Welnovel.Analytic31.GroupProcessing.SettingsEdit.Properties.Resources.GroupProcessSettingsEdit_GetChromText_Градуировочные_хроматограммы;
                case GroupProcessingType.Export:
                    if (!dest)
                    {
                        return string.Empty;
                    }
                    return Welnovel.Analytic31.GroupProcessing.SettingsEdit.Properties.Resources.GroupProcessSettingsEdit_GetChromText_Хроматограммы_для_экспорта;
                // Report, Import and any other type without its own case get the same captions as
                // ProcessBySample.
                default:
                    if (!dest)
                    {
                        return Welnovel.Analytic31.GroupProcessing.SettingsEdit.Properties.Resources.GroupProcessSettingsEdit_GetChromText_Образец;
                    }
                    return Welnovel.Analytic31.GroupProcessing.SettingsEdit.Properties.Resources.GroupProcessSettingsEdit_GetChromText_Хроматограммы_для_обработки;
            }
        }

        /// <summary>
        /// Called after the settings or their Type change, because both caption getters depend on
        /// Settings.Type and raise no notification of their own.
        /// </summary>
        private void RefreshCaption()
        {
            OnPropertyChanged(SourceCaptionStr);
            OnPropertyChanged(DestCaptionStr);
        }

        /// <summary>
        /// Created once in the constructor and rebound to each new settings object in
        /// UserControl_DataContextChanged; neither setter raises change notification.
        /// </summary>
        public ISelectorChromatogram Source { get; set; }

        public ISelectorChromatogram Dest { get; set; }

        public GroupProcessingType[] Types { get; set; }
        /// <summary>
        /// Mirrors DataContext as GroupProcessSettings, or null when the context is another type;
        /// read by the captions, the error check and the sample copy.
        /// </summary>
        public GroupProcessSettings Settings { get; set; }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var setting = DataContext as GroupProcessSettings;

            // Assigned before the null check, so a context that is not GroupProcessSettings clears
            // both Settings and the report editor's settings.
            Settings = setting;

            reportSetup.Settings = setting;

            if (setting == null)
                return;

            // Removing before adding keeps a single registration when the same settings object
            // arrives again, so its events are not delivered twice.
            SettingsChangedEventManager.RemoveListener(setting, this);
            SettingsChangedEventManager.AddListener(setting, this);
            SetupSubControl(setting);
            // Only Type changes are watched, on both the settings and its PassportCopy;
            // ReceiveWeakEvent tells the two senders apart by their type.
            PropertyChangedEventManager.RemoveListener(setting, this, "Type");
            PropertyChangedEventManager.AddListener(setting, this, "Type");
            var copy = setting.PassportCopy;
            PropertyChangedEventManager.RemoveListener(copy, this, "Type");
            PropertyChangedEventManager.AddListener(copy, this, "Type");

            // GroupsInfo must hold at least two entries: index 0 feeds the target selector and
            // index 1 the source selector, each bound by the Chromatograms and Project member
            // names.
            Dest.BindChromatograms(setting.GroupsInfo[0], "Chromatograms", "Project");
            Source.BindChromatograms(setting.GroupsInfo[1], "Chromatograms", "Project");
            // The source selector allows a single chromatogram, in line with
            // CopySampleChromatogramInfo, which reads only the first selected item.
            Source.SingleSelectionMode = true;

            // The check and captions run after binding so they see the new settings. Then both
            // selectors are sent through SelectCurrentProject to the project open in View.
            CheckError();
            RefreshCaption();

            SelectCurrentProject.Execute(SelectCurrentProjectParam.Dest);
            SelectCurrentProject.Execute(SelectCurrentProjectParam.Source);
        }

        /// <summary>
        /// Holds the editor chosen by SetupSubControl, or null for types without one; the setter
        /// notifies so the view can swap the hosted control.
        /// </summary>
        public Control SubControl
        {
            get { return _subControl; }
            set
            {
                _subControl = value;
                OnPropertyChanged("SubControl");
            }
        }

        /// <summary>
        /// Each sub-editor is created on first use and then reused, so switching types keeps one
        /// instance per editor and only its DataContext changes.
        /// </summary>
        public PassportCopySettings PassportCopySettings
        {
            get { return _passportCopySettings ?? (_passportCopySettings = new PassportCopySettings()); }
        }

        public CreateMethodSettings CreateMethodSettings
        {
            get { return _createMethodSettings ?? (_createMethodSettings = new CreateMethodSettings()); }
        }

        public ExportSettings ExportSettings
        {
            get { return _exportSettings ?? (_exportSettings = new ExportSettings()); }
        }

        public ImportSettings ImportSettings
        {
            get { return _importSettings ?? (_importSettings = new ImportSettings()); }
        }

        /// <summary>
        /// Picks the sub-editor for settings.Type and points its DataContext at the matching part
        /// of the settings. Both passport types share one PassportCopySettings instance and differ
        /// only in IsCopyFromSample. ProcessBySample, Report and other types without a case clear
        /// SubControl.
        /// </summary>
        private void SetupSubControl(GroupProcessSettings settings)
        {
            var type = settings.Type;
            switch (type)
            {
                case GroupProcessingType.SetupPassportField:
                    {
                        var copy = PassportCopySettings;
                        copy.IsCopyFromSample = false;
                        copy.DataContext = settings.PassportCopy;
                        SubControl = copy;
                        break;
                    }
                case GroupProcessingType.SetupPassportFieldSample:
                    {
                        var copy = PassportCopySettings;
                        copy.IsCopyFromSample = true;
                        copy.DataContext = settings.PassportCopy;
                        SubControl = copy;
                        break;
                    }
                case GroupProcessingType.CreateMethod:
                    {
                        var copy = CreateMethodSettings;
                        copy.DataContext = settings.CreateMethod;
                        SubControl = copy;
                        break;
                    }
                case GroupProcessingType.Export:
                    {
                        var copy = ExportSettings;
                        copy.DataContext = settings.Export;
                        SubControl = copy;
                        break;
                    }
                case GroupProcessingType.Import:
                    {
                        var copy = ImportSettings;
                        copy.DataContext = settings.Import;
                        SubControl = copy;
                        break;
                    }
                default:
                    SubControl = null;
                    break;
            }
            SetupVisibility(settings);
        }

        private void SetupVisibility(GroupProcessSettings settings)
        {
        }


        /// <summary>
        /// If CheckSettingsStr throws, the exception is logged and Errors keeps its previous value.
        /// The finally block still raises DataValidChanged with HaveErrors, so listeners hear after
        /// every check, whether or not it succeeded.
        /// </summary>
        private void CheckError()
        {
            try
            {
                Errors = GroupProcess.CheckSettingsStr(Settings);
            }
            catch (Exception e)
            {
                StaticLog.Log(e, false);
            }
            finally
            {
                var ch = DataValidChanged;
                if (ch != null)
                    ch(HaveErrors);
            }
        }

        /// <summary>
        /// The setter also raises HaveErrors, since that property is derived from the same field
        /// and has no notification of its own.
        /// </summary>
        public string Errors
        {
            get { return _errors; }
            private set
            {
                _errors = value;
                OnPropertyChanged("Errors");
                OnPropertyChanged("HaveErrors");
            }
        }

        /// <summary>
        /// True when _errors is null or empty.
        /// </summary>
        public bool HaveErrors
        {
            get { return string.IsNullOrEmpty(_errors); }
        }

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        [Localizable(false)]
        protected void OnPropertyChanged(string propertyName)
        {
            var ch = PropertyChanged;
            if (ch != null) ch(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// Raised by CheckError with the current HaveErrors value; ExtensionSettingsEditor passes
        /// it on to its own subscribers.
        /// </summary>
        public event Action<bool> DataValidChanged;

        /// <summary>
        /// Supplies the open project id and current chromatogram name to the select commands; while
        /// it is null, both can-execute handlers return false.
        /// </summary>
        public IAnalytic31View View { get; set; }

        /// <summary>
        /// Registers two values under keys built from the calculation id: the stored column width
        /// and its remembered last size. A restored width below zero is raised to 0, e.g. -5
        /// becomes 0, while the last size is restored as given.
        /// </summary>
        public void RegisterIn(UniversalStorage storage)
        {
            storage.Register(
                UniversalStorage.BuildDefaultKey("columnWidth", "Welnovel.Analytic31.Calculation.GroupProcessing"),
                () => storedColumn.Width.ToDouble(),
                a => storedColumn.Width = StoreGridLength.FromDouble(Math.Max((double)a, 0)));
            storage.Register(
               UniversalStorage.BuildDefaultKey("columnWidthLast", "Welnovel.Analytic31.Calculation.GroupProcessing"),
               () =>    storedColumn.GetLastSize().Value,
               a => storedColumn.SetLastSize( new GridLength((double)a)));
        }

        /// <summary>
        /// Copies passport data from the first selected source chromatogram into PassportCopy. This
        /// happens only for SetupPassportFieldSample, and only when the selection is non-empty and
        /// its additional info is valid.
        /// </summary>
        private void CopySampleChromatogramInfo()
        {
            var set = Settings;
            if (set == null)
                return;
            var selectedChromatogramsInfo = Source.SelectedChromatogramsInfo;
            if (selectedChromatogramsInfo == null || !selectedChromatogramsInfo.Any())
                return;

            var copy = set.PassportCopy;
            var info = selectedChromatogramsInfo.First();
            if(!info.IsAdditionInfoValid)
                return;

            if ( set.Type == GroupProcessingType.SetupPassportFieldSample )
            {
                copy.CopyFrom(info);
            }
        }

        #region IWeakEventListener

        /// <summary>
        /// Handles the two weak events registered in UserControl_DataContextChanged. A Type change
        /// sent by the settings rebuilds the sub-editor and captions, while one sent by
        /// PassportCopy skips that step. Both then try the sample copy. Any settings change reruns
        /// CheckError. Returning false for other managers reports the event as not handled, as
        /// IWeakEventListener expects.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(PropertyChangedEventManager))
            {
                var set = sender as GroupProcessSettings;
                if (set != null)
                {
                    SetupSubControl(set);
                    RefreshCaption();
                }
                CopySampleChromatogramInfo();
                return true;
            }
            if (managerType == typeof(SettingsChangedEventManager))
            {
                CheckError();
                return true;
            }
            return false;
        }

        #endregion


        /// <summary>
        /// Both commands take a boxed SelectCurrentProjectParam as their parameter to choose which
        /// selector they act on.
        /// </summary>
        private void CreateCommands()
        {
            SelectCurrentProject = Analytic31Command.CreateCommand(SelectCurrentProjectExecuted,
                                                                   SelectCurrentProjectCanExecute,
                                                                   Welnovel.Analytic31.GroupProcessing.SettingsEdit.Properties.Resources.GroupProcessSettingsEdit_CreateCommands_Выбрать_проект__открытый_сейчас_в_аналитике);

            SelectCurrentChromatogram = Analytic31Command.CreateCommand(SelectCurrentChromatogramExecuted,
                                                                        SelectCurrentChromatogramCanExecute,
                                                                        Welnovel.Analytic31.GroupProcessing.SettingsEdit.Properties.Resources.GroupProcessSettingsEdit_CreateCommands_Выделить_текущую_хроматограмму);
        }

        public IAnalytic31Command SelectCurrentChromatogram { get; private set; }

        /// <summary>
        /// Disabled without a view or a current chromatogram name. With exactly one selected id, it
        /// is enabled only when that id differs from the current name, e.g. {"A"} with current "A"
        /// gives false. A null, empty or multiple selection gives true.
        /// </summary>
        private bool SelectCurrentChromatogramCanExecute(object param)
        {
            var view = View;
            if (view == null || String.IsNullOrEmpty(view.ChromatogramName))
                return false;
            var selectorChromatogram = GetSelectorChromatogram(param);
            var ids = selectorChromatogram.SelectedChromatogramsId;
            if (ids != null && ids.Count() == 1)
                return ids.First() != view.ChromatogramName;
            return true;
        }

        private void SelectCurrentChromatogramExecuted(object param)
        {
            var view = View;
            if (view == null)
                return;
            var selectorChromatogram = GetSelectorChromatogram(param);
            // Replaces the whole selection with the single current chromatogram id.
            selectorChromatogram.SelectedChromatogramsId = new[] { view.ChromatogramName };
        }

        public IAnalytic31Command SelectCurrentProject { get; private set; }

        /// <summary>
        /// Enabled only when View has an open project whose id differs from the selector's
        /// ProjectId, so a selector already on that project is left alone.
        /// </summary>
        private bool SelectCurrentProjectCanExecute(object param)
        {
            var view = View;
            if (view == null || String.IsNullOrEmpty(view.OpenedProjectId))
                return false;
            var selectorChromatogram = GetSelectorChromatogram(param);
            return selectorChromatogram.ProjectId != view.OpenedProjectId;
        }

        private void SelectCurrentProjectExecuted(object param)
        {
            var selectorChromatogram = GetSelectorChromatogram(param);
            if (String.IsNullOrEmpty(View.OpenedProjectId))
                return;
            selectorChromatogram.ProjectId = View.OpenedProjectId;
        }

        /// <summary>
        /// param must be a boxed SelectCurrentProjectParam; the cast throws for null or any other
        /// type.
        /// </summary>
        private ISelectorChromatogram GetSelectorChromatogram(object param)
        {
            if ((SelectCurrentProjectParam) param == SelectCurrentProjectParam.Dest)
                return Dest;
            return Source;
        }
    }
}
