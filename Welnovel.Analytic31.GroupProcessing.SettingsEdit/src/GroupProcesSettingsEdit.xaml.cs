/*
 * Edits a GroupProcessSettings set as the control's DataContext. On each context change it binds
 * two chromatogram selectors to the settings' first and second GroupsInfo entries, listens weakly
 * to SettingsChanged and to Type changes on the settings and their PassportCopy, and picks a
 * type-specific sub-editor. ReceiveWeakEvent routes those events into SetupSubControl,
 * RefreshCaption, CopySampleChromatogramInfo and CheckError, so captions, sub-editor and error
 * text follow the type. Results reach the host through Errors, HaveErrors and DataValidChanged,
 * two commands point a selector at the view's open project or chromatogram, and RegisterIn
 * persists one column's width.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.GroupProcessing.SettingsEdit
{
    /// <summary>
    /// Interaction logic for GroupProcessSettingsEdit.xaml
    /// </summary>
    public partial class GroupProcessSettingsEdit:INotifyPropertyChanged, IWeakEventListener
    {
        /// <summary>
        /// Property names raised by RefreshCaption; they must match the DestCaption and
        /// SourceCaption property names or bound captions stop updating.
        /// </summary>
        public const string DestCaptionStr = "DestCaption";
        public const string SourceCaptionStr = "SourceCaption";
    
        /// <summary>
        /// Holds the current DataContext when it is a GroupProcessSettings, else null; the four
        /// sub-editor fields below are filled lazily by their properties and reused across type
        /// switches.
        /// </summary>
        GroupProcessSettings _settings;        
        Control _subControl;
        PassportCopySettings _passportCopySettings;
        CreateMethodSettings _createMethodSettings;
        ExportSettings _exportSettings;
        ImportSettings _importSettings;
        private string _errors;
        private ISelectorChromatogram _dest;
        private ISelectorChromatogram _source;

        public GroupProcessSettingsEdit()
        {
            // Runs before FindMaxSizeString, which localizes every GroupProcessingType through
            // Enums.Converter.
            Enums.AddResourceManager(Welnovel.Analytic31.GroupProcessing.Properties.Resources.ResourceManager);

            // The command properties and MaxSizeString raise no change notification, so both are
            // filled before InitializeComponent builds the XAML that binds to them.
            CreateCommands();
            
            FindMaxSizeString();

            InitializeComponent();

            // All per-settings setup happens in this handler, so nothing is bound to settings
            // until a GroupProcessSettings arrives as DataContext.
            DataContextChanged += GroupProcessingSettingsEditDataContextChanged;
            
            Source = BuilderSelectorChromatogram.CreateSelectorChromatogram();
            Dest = BuilderSelectorChromatogram.CreateSelectorChromatogram();

            // Removing before adding keeps exactly one subscription per selector; both selectors
            // share the handler, which tells them apart by sender.
            Source.SelectorMouseUp -= SelectorMouseUp;
            Source.SelectorMouseUp += SelectorMouseUp;

            Dest.SelectorMouseUp -= SelectorMouseUp;
            Dest.SelectorMouseUp += SelectorMouseUp;
        }

        public string DestCaption
        {
            get { return GetChromText(true); }
        }
        public string SourceCaption
        {
            get { return GetChromText(false); }
        }

        void RefreshCaption()
        {
            OnPropertyChanged(SourceCaptionStr);
            OnPropertyChanged(DestCaptionStr);
        }

        /// <summary>
        /// dest true gives the caption over the Dest selector, false the one over Source. It
        /// returns null with no settings; Export and SetupPassportField get an empty Source
        /// caption, and types without their own case, such as Import and Report, get the same pair
        /// as ProcessBySample.
        /// </summary>
        string GetChromText(bool dest)
        {
            var t = _settings;
            if (t == null) return null;
                switch (t.Type)
                {
                    case GroupProcessingType.ProcessBySample:                    
                            if (dest)
                                return Properties.Resources.GroupProcessSettingsEdit_GetChromText_Хроматограммы_для_обработки;
                            return Properties.Resources.GroupProcessSettingsEdit_GetChromText_Образец;
                    case GroupProcessingType.CreateMethod:                      
                            if (dest)
                                return Properties.Resources.GroupProcessSettingsEdit_GetChromText_Градуировочные_хроматограммы;
                            return Properties.Resources.GroupProcessSettingsEdit_GetChromText_Градуировочный_образец;
                    case GroupProcessingType.SetupPassportFieldSample:                        
                            if (dest)
                                return Properties.Resources.GroupProcessSettingsEdit_GetChromText_Изменяемые_хроматограммы;
                            return Properties.Resources.GroupProcessSettingsEdit_GetChromText_Источник;
                    case GroupProcessingType.Export:
                        if (dest)
                            return Properties.Resources.GroupProcessSettingsEdit_GetChromText_Хроматограммы_для_экспорта;
                        return string.Empty;
                    case GroupProcessingType.SetupPassportField:
                        if (dest)
                            return Properties.Resources.GroupProcessSettingsEdit_GetChromText_Изменяемые_хроматограммы;
                        return string.Empty;
                    default:
                    if (dest) return Properties.Resources.GroupProcessSettingsEdit_GetChromText_Хроматограммы_для_обработки;
                        return Properties.Resources.GroupProcessSettingsEdit_GetChromText_Образец;
                }            
        }

        /// <summary>
        /// Set once, by FindMaxSizeString in the constructor.
        /// </summary>
        public string MaxSizeString { get; set; }

        public GroupProcessSettings Settings
        {
            get { return _settings; }

            // Set only from the DataContextChanged handler, including to null; raising Settings
            // lets XAML bound to it follow.
            private set
            {
                _settings = value;
                OnPropertyChanged("Settings");
            }
        }

        void SelectorMouseUp(object sender, EventArgs e)
        {
            // A click in either selector can change the selection that
            // SelectCurrentChromatogramCanExecute compares against, so that command is refreshed
            // first.
            GuiUtils.Refresh(SelectCurrentChromatogram);
            // Only the Source selector supplies the sample whose info is copied into PassportCopy.
            if (sender == Source)
                CopySampleChromatogramInfo();

        }

        /// <summary>
        /// Acts only for SetupPassportFieldSample, and only with the first selected sample whose
        /// additional info is valid; every other case leaves PassportCopy untouched.
        /// </summary>
        void CopySampleChromatogramInfo()
        {
            var settings = Settings;
            if (settings == null) return;
            // Source runs in SingleSelectionMode, so the first entry is normally the only selected
            // sample.
            var chromatogramsInfo = Source.SelectedChromatogramsInfo;
            if (chromatogramsInfo == null) return;
            if (!chromatogramsInfo.Any()) return;
            var passportCopy = settings.PassportCopy;
            var firstInfo = chromatogramsInfo.First();
            if (!firstInfo.IsAdditionInfoValid) return;

            if (settings.Type == GroupProcessingType.SetupPassportFieldSample)
                passportCopy.CopyFrom(firstInfo);              
        }

        /// <summary>
        /// The setter raises SubControl so bindings to it show the editor chosen by
        /// SetupSubControl; null shows no sub-editor.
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
        /// Each sub-editor is created on first access and kept, so switching types back and forth
        /// reuses one instance with a new DataContext.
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
        /// Picks the longest localized type name and wraps it as ###name###; on equal lengths the
        /// earlier name stays, and an empty name is replaced by the next one. For example names of
        /// 6, 14 and 9 characters give the 14-character one, and a 20-character result.
        /// </summary>
        void FindMaxSizeString()
        {            
            string maxString=null;
            foreach (GroupProcessingType type in Enum.GetValues(typeof(GroupProcessingType)))
            {
                var localized = Enums.Converter.Convert(type);
                if (string.IsNullOrEmpty(maxString)|| localized.Length>maxString.Length)
                    maxString = localized;
            }            
            MaxSizeString = string.Format("###{0}###",maxString);
        }

       

        /// <summary>
        /// A context that is not a GroupProcessSettings clears Settings and returns before any
        /// binding or listener registration.
        /// </summary>
        void GroupProcessingSettingsEditDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var settings = DataContext as GroupProcessSettings;
            Settings = settings;
            if (settings== null) return;
            
            // Each Remove before Add keeps a single registration when the same settings object is
            // assigned again. These weak registrations route SettingsChanged and Type changes into
            // ReceiveWeakEvent without the settings keeping this control alive.
            SettingsChangedEventManager.RemoveListener(settings, this);
            SettingsChangedEventManager.AddListener(settings, this);
            SetupSubControl(settings);

            PropertyChangedEventManager.RemoveListener(settings, this, "Type");
            PropertyChangedEventManager.AddListener(settings, this, "Type");

            var passportCopy = settings.PassportCopy;
            PropertyChangedEventManager.RemoveListener(passportCopy, this, "Type");
            PropertyChangedEventManager.AddListener(passportCopy, this, "Type");

            // GroupsInfo must hold at least two entries: index 0 feeds the destination
            // chromatograms and index 1 the sample or source.
            Dest.BindChromatograms(settings.GroupsInfo[0], "Chromatograms", "Project");
            Source.BindChromatograms(settings.GroupsInfo[1], "Chromatograms", "Project");
            // Source allows one chromatogram only, matching CopySampleChromatogramInfo's use of
            // the first selected entry.
            Source.SingleSelectionMode = true;
            CheckError();

            RefreshCaption();
            // Both selectors are then pointed at the project open in the view;
            // SelectCurrentProjectExecuted does nothing when no project is open.
            SelectCurrentProject.Execute(SelectCurrentProjectParam.Dest);
            SelectCurrentProject.Execute(SelectCurrentProjectParam.Source);
        }

        /// <summary>
        /// An exception from the settings check is logged and Errors keeps its previous text; the
        /// finally block raises DataValidChanged either way, passing HaveErrors.
        /// </summary>
        void CheckError()
        {
            try
            {
                Errors = GroupProcess.CheckSettingsStr(Settings);
            }
            catch(Exception ex)
            {
                StaticLog.Log(ex, false);
            }
            finally
            {
                if (DataValidChanged != null)
                    DataValidChanged(HaveErrors);
            }
        }
        /// <summary>
        /// The setter raises HaveErrors too, because that property is computed from the same field.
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
        /// True when the error text is null or empty, and this is the value handed to
        /// DataValidChanged; for example CheckSettingsStr returning "" gives true.
        /// </summary>
        public bool HaveErrors
        {
            get { return string.IsNullOrEmpty(_errors); }
        }

        public IAnalytic31View View { get; set; }
        /// <summary>
        /// Registers two values under keys built from the calculation id: storedColumn's current
        /// width and its last remembered size. Both setters cast the stored value to double, so
        /// whatever the storage hands back must be a double.
        /// </summary>
        public void RegisterIn(UniversalStorage storage)
        {
            storage.Register(UniversalStorage.BuildDefaultKey("columnWidth", "Welnovel.Analytic31.Calculation.GroupProcessing"),
                             () => storedColumn.Width.ToDouble(),
                             a => { storedColumn.Width = StoreGridLength.FromDouble((double)a); });

            storage.Register(UniversalStorage.BuildDefaultKey("columnWidthLast", "Welnovel.Analytic31.Calculation.GroupProcessing"),
                             () => storedColumn.GetLastSize().Value,
                             a => { storedColumn.SetLastSize(new GridLength((double)a)); });

        }

        public event Action<bool> DataValidChanged;
        

        /// <summary>
        /// Dest and Source are created in the constructor; their setters notify so XAML bound to a
        /// selector follows a replacement.
        /// </summary>
        public ISelectorChromatogram Dest
        {
            get { return _dest; }
            set
            {
                _dest = value;
                OnPropertyChanged("Dest");
            }
        }

        public ISelectorChromatogram Source
        {
            get { return _source; }
            set
            {
                _source = value;
                OnPropertyChanged("Source");
            }
        }

        public void Refresh()
        {            
            
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        [Localizable(false)]
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Implementation of IWeakEventListener

        /// <summary>
        /// Receives events from the centralized event manager.
        /// </summary>
        /// <param name="managerType">The type of the <see cref="T:System.Windows.WeakEventManager"/> calling this method.</param>
        /// <param name="sender">Object that originated the event.</param>
        /// <param name="e">Event data.</param>
        /// <returns>
        /// true if the listener handled the event. It is considered an error by the <see cref="T:System.Windows.WeakEventManager"/> handling in WPF to register a listener for an event that the listener does not handle. Regardless, the method should return false if it receives an event that it does not recognize or handle.
        /// </returns>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // The Type events come from both the settings and their PassportCopy. A settings Type
            // change swaps the sub-control and captions. Either change then re-copies the sample
            // info, so a sample picked earlier is applied to the passport copy from a sample.
            if (managerType == typeof(PropertyChangedEventManager))
            {
                if (sender is GroupProcessSettings)
                {
                    SetupSubControl((GroupProcessSettings)sender);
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

        #endregion

        /// <summary>
        /// Gives each sub-editor the matching part of settings (PassportCopy, CreateMethod, Export
        /// or Import) as DataContext, then always calls SetupVisibility so the selector layout
        /// matches the same type.
        /// </summary>
        void SetupSubControl(GroupProcessSettings settings)
        {
            switch(settings.Type)
            {
                // SetupPassportField and SetupPassportFieldSample share one PassportCopySettings
                // instance and differ only in IsCopyFromSample. Sub-controls are created once and
                // reused with a new DataContext each time.
                case GroupProcessingType.SetupPassportField:
                    var passportCopySettings = PassportCopySettings;
                    passportCopySettings.IsCopyFromSample = false;
                    passportCopySettings.DataContext = settings.PassportCopy;
                    SubControl = passportCopySettings;
                    break;
                case GroupProcessingType.SetupPassportFieldSample:
                    var passportCopySettings1 = PassportCopySettings;
                    passportCopySettings1.IsCopyFromSample = true;
                    passportCopySettings1.DataContext = settings.PassportCopy;
                    SubControl = passportCopySettings1;
                    break;
                case GroupProcessingType.CreateMethod:
                    var createMethodSettings = CreateMethodSettings;
                    createMethodSettings.DataContext = settings.CreateMethod;
                    SubControl = createMethodSettings;
                    break;
                case GroupProcessingType.Export:
                    var exportSettings = ExportSettings;
                    exportSettings.DataContext = settings.Export;
                    SubControl = exportSettings;
                    break;
                case GroupProcessingType.Import:
                    var importSettings = ImportSettings;
                    importSettings.DataContext = settings.Import;
                    SubControl = importSettings;
                    break;
                
                default:
                    // Types with no sub-editor, such as ProcessBySample and Report, show none.
                    SubControl = null;
                    break;
            }
            SetupVisibility(settings);
        }

        /// <summary>
        /// gridSelector can have only one parent, so for CreateMethod it leaves grdHost before
        /// becoming contentControl's content inside the tab control, and for other types that
        /// content is cleared before it goes back into grdHost.
        /// </summary>
        void SetupVisibility(GroupProcessSettings settings)
        {
            if (settings.Type==GroupProcessingType.CreateMethod)
             {
                 grdHost.Children.Remove(gridSelector);
                 grdHost.Visibility = Visibility.Collapsed;
                 tabControl.Visibility = Visibility.Visible;
                 contentControl.Content = gridSelector;
             }
                    else
             {
                 contentControl.Content = null;
                 // Re-adding is skipped when gridSelector is already a child of grdHost, since
                 // adding an element that already has a parent throws.
                 if (!ReferenceEquals(gridSelector.Parent, grdHost))
                    grdHost.Children.Add(gridSelector);
                 grdHost.Visibility = Visibility.Visible;
                 tabControl.Visibility = Visibility.Collapsed;
             }
        }

        /// <summary>
        /// Both commands take a SelectCurrentProjectParam as parameter, which
        /// GetSelectorChromatogram maps to Dest or Source.
        /// </summary>
        void CreateCommands()
        {
            SelectCurrentProject = Analytic31Command.CreateCommand(SelectCurrentProjectExecuted, SelectCurrentProjectCanExecute,
                                                    Properties.Resources.GroupProcessSettingsEdit_CreateCommands_Выбрать_проект__открытый_сейчас_в_аналитике,
                                                    Analytic31CommandType.CanExecuteRequery);
            SelectCurrentChromatogram = Analytic31Command.CreateCommand(SelectCurrentChromatogramExecuted,
                                                                        SelectCurrentChromatogramCanExecute,
                                                                        Properties.Resources.GroupProcessSettingsEdit_CreateCommands_Выделить_текущую_хроматограмму,
                                                                        Analytic31CommandType.CanExecuteRequery);
        }

        public IAnalytic31Command SelectCurrentChromatogram { get; private set; }

        /// <summary>
        /// Disabled without a view or an open chromatogram name. Enabled when the selector does not
        /// hold exactly one selection, otherwise only when that one id differs: selection {"A"}
        /// with view chromatogram "A" gives false, {"A","B"} gives true.
        /// </summary>
        bool SelectCurrentChromatogramCanExecute(object param)
        {
             var view = View;
            if (view == null) return false;
             if (string.IsNullOrEmpty(view.ChromatogramName)) return false;  
            var selector = GetSelectorChromatogram(param);
            var names = selector.SelectedChromatogramsId;
            if (names == null || names.Count()!=1) return true;
            return names.First()!=view.ChromatogramName;
        }

        void SelectCurrentChromatogramExecuted(object param)
        {
            var view = View;
            if (view == null) return;
            var selector = GetSelectorChromatogram(param);
            // Replaces the whole selection with the single current chromatogram.
            selector.SelectedChromatogramsId = new[] {view.ChromatogramName};
        }

        public IAnalytic31Command SelectCurrentProject { get; private set; }

        /// <summary>
        /// Enabled only when a view with an open project exists and the chosen selector shows a
        /// different project.
        /// </summary>
        bool SelectCurrentProjectCanExecute(object param)
        {
            var view = View;
            if (view == null) return false;
            if (String.IsNullOrEmpty(view.OpenedProjectId)) return false;
            var selector = GetSelectorChromatogram(param);
            return selector.ProjectId != view.OpenedProjectId;
        }

        void SelectCurrentProjectExecuted(object param)
        {
            var selector = GetSelectorChromatogram(param);
            if (String.IsNullOrEmpty(View.OpenedProjectId)) return;
            selector.ProjectId = View.OpenedProjectId;
        }

        ISelectorChromatogram GetSelectorChromatogram(object param)
        {
            // The parameter must be a SelectCurrentProjectParam or the cast throws; Dest maps to
            // Dest and every other value to Source.
            var code = (SelectCurrentProjectParam) param;
            return code == SelectCurrentProjectParam.Dest
                       ? Dest
                       : Source;
        }

       

       
    }        
}
