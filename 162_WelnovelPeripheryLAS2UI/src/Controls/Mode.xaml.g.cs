namespace Welnovel.Periphery.LAS2.UI.Controls {
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    
    
    /// <summary>
    /// Mode
    /// </summary>
    public class Mode : System.Windows.Controls.UserControl, Welnovel.Panel.Peripheral.Common.UI.ITabControl, System.Windows.Markup.IComponentConnector {
        private static readonly string ControlName = Welnovel.Periphery.LAS2.Properties.Resources.ModeEditorName;
        
        public static readonly System.Windows.DependencyProperty SelectedModeIdProperty = System.Windows.DependencyProperty.Register("SelectedModeId", typeof(string), typeof(Mode), new System.Windows.PropertyMetadata(null));
        
        private readonly Microsoft.Win32.SaveFileDialog _saveFileDialog;
        
        private readonly Microsoft.Win32.OpenFileDialog _openFileDialog;
        
        internal System.Windows.Controls.ScrollViewer ScrollViewer1;
        
        internal System.Windows.Controls.TextBlock TextBlock14;
        
        internal System.Windows.Controls.CheckBox CheckWashingPortBeforeDose;
        
        internal System.Windows.Controls.CheckBox CheckInjectionPortBeforeDose;
        
        internal System.Windows.Controls.CheckBox CheckSolventWashingInVialBeforeDose;
        
        internal System.Windows.Controls.TextBlock TextBlock17;
        
        internal System.Windows.Controls.TextBlock TextBlock19;
        
        internal System.Windows.Controls.CheckBox CheckDilution;
        
        internal System.Windows.Controls.TextBlock TextBlock20;
        
        internal System.Windows.Controls.TextBlock TextBlock21;
        
        internal System.Windows.Controls.TextBlock TextBlock23;
        
        internal System.Windows.Controls.TextBlock TextBlock24;
        
        internal System.Windows.Controls.CheckBox CheckDerivatization;
        
        internal System.Windows.Controls.TextBlock TextBlock25;
        
        internal System.Windows.Controls.CheckBox CheckSampling;
        
        internal System.Windows.Controls.TextBlock TextBlock39;
        
        internal System.Windows.Controls.CheckBox CheckWashingPortAfterDose;
        
        internal System.Windows.Controls.CheckBox CheckInjectionPortAfterDose;
        
        internal System.Windows.Controls.CheckBox CheckSolventWashingInVialAfterDose;
        
        internal System.Windows.Controls.TextBlock textBlock41;
        
        internal System.Windows.Controls.TextBlock textBlock47;
        
        internal System.Windows.Controls.TextBlock textBlock52;
        
        internal System.Windows.Controls.TextBlock textBlock53;
        
        internal System.Windows.Controls.TextBlock textBlock55;
        
        internal System.Windows.Controls.TextBox WashingVolume;
        
        internal System.Windows.Controls.TextBox VialANumber;
        
        internal System.Windows.Controls.ComboBox VialBNumber;
        
        internal System.Windows.Controls.TextBox EndVolume;
        
        internal System.Windows.Controls.TextBox DilutionCoefficient;
        
        internal System.Windows.Controls.ComboBox SolventVialNumber;
        
        internal System.Windows.Controls.TextBox DerivatizationVolume;
        
        internal System.Windows.Controls.TextBox SampleVolume;
        
        internal System.Windows.Controls.TextBlock textBlock1;
        
        internal System.Windows.Controls.ComboBox ReagentVialNumber;
        
        internal System.Windows.Controls.TextBox WashingInjectionPortBeforeDose;
        
        internal System.Windows.Controls.TextBox SolventWashingInVialBeforeDose;
        
        internal System.Windows.Controls.TextBox WashingPortBeforeDose;
        
        internal System.Windows.Controls.TextBlock textBlock2;
        
        internal System.Windows.Controls.TextBox WashingPortAfterDose;
        
        internal System.Windows.Controls.TextBox WashingInjectionPortAfterDose;
        
        internal System.Windows.Controls.TextBox SolventWashingInVialAfterDose;
        
        internal System.Windows.Controls.TextBlock textBlock4;
        
        internal System.Windows.Controls.TextBlock textBlock5;
        
        internal System.Windows.Controls.TextBlock textBlock6;
        
        internal System.Windows.Controls.TextBlock textBlock7;
        
        internal System.Windows.Controls.TextBlock textBlock8;
        
        internal System.Windows.Controls.TextBlock textBlock3;
        
        internal System.Windows.Controls.TextBox textBlock9;
        
        internal System.Windows.Controls.ListBox LasModes;
        
        private bool _contentLoaded;
        
        /// <summary>
        /// SelectedModeId Dependency Property
        /// </summary>
        public string SelectedModeId {
            get {
                return ((string)(this.GetValue(SelectedModeIdProperty)));
            }
            set {
                this.SetValue(SelectedModeIdProperty, value);
            }
        }
        
        private string _saveDirectory = "";
        
        public Mode() {
            this.InitializeComponent();
            this.DataContextChanged += OnDataContextChanged;
            this._saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            this._openFileDialog = new Microsoft.Win32.OpenFileDialog();
            FileDialogConfigurator();
            CommandsInitialization();
        }
        
        ~Mode() {
            AddModeCommand.OnCanExecute -= AddModeCanExecute;
            AddModeCommand.OnExecute -= AddModeExecute;
            RemoveModeCommand.OnCanExecute -= RemoveModeCanExecute;
            RemoveModeCommand.OnExecute -= RemoveModeExecute;
            SaveModeCommand.OnCanExecute -= SaveModeCanExecute;
            SaveModeCommand.OnExecute -= SaveModeExecuted;
            ReadModeCommand.OnCanExecute -= OpenModeCanExecute;
            ReadModeCommand.OnExecute -= OpenModeExecuted;
        }
        
        private void CommandsInitialization() {
            this.SaveModeCommand = new Welnovel.Periphery.LAS2.UI.Helpers.PluginCommand {
                Icon = this.TryFindResource("SaveRegimeIcon") as System.Windows.Media.Brush, 
                DisabledIcon = this.TryFindResource("SaveRegimeIcon") as System.Windows.Media.Brush};
            this.SaveModeCommand.OnCanExecute += SaveModeCanExecute;
            this.SaveModeCommand.OnExecute += SaveModeExecuted;
            this.ReadModeCommand = new Welnovel.Periphery.LAS2.UI.Helpers.PluginCommand {
                Icon = this.TryFindResource("OpenRegimeIcon") as System.Windows.Media.Brush, 
                DisabledIcon = this.TryFindResource("OpenRegimeIcon") as System.Windows.Media.Brush};
            this.ReadModeCommand.OnCanExecute += OpenModeCanExecute;
            this.ReadModeCommand.OnExecute += OpenModeExecuted;
            this.AddModeCommand = new Welnovel.Periphery.LAS2.UI.Helpers.PluginCommand {
                Icon = this.TryFindResource("AddInstrSmallIcon") as System.Windows.Media.Brush, 
                DisabledIcon = this.TryFindResource("AddInstrSmallDisabledIcon") as System.Windows.Media.Brush, 
                Name = Welnovel.Periphery.LAS2.Properties.Resources.Mode_Add};
            this.AddModeCommand.OnCanExecute += AddModeCanExecute;
            this.AddModeCommand.OnExecute += AddModeExecute;
            this.RemoveModeCommand = new Welnovel.Periphery.LAS2.UI.Helpers.PluginCommand {
                Icon = this.TryFindResource("DeleteRowSmallIcon") as System.Windows.Media.Brush, 
                DisabledIcon = this.TryFindResource("DeleteRowSmallDisabledIcon") as System.Windows.Media.Brush, 
                Name = Welnovel.Periphery.LAS2.Properties.Resources.Mode_Delete};
            this.RemoveModeCommand.OnCanExecute += RemoveModeCanExecute;
            this.RemoveModeCommand.OnExecute += RemoveModeExecute;
        }
        
        private void SaveModeExecuted(object obj) {
            SaveMode();
        }
        
        private bool SaveModeCanExecute(object obj) {
            return true;
        }
        
        private void OpenModeExecuted(object obj) {
            OpenMode();
        }
        
        private bool OpenModeCanExecute(object obj) {
            return true;
        }
        
        private void FileDialogConfigurator() {
            this._saveFileDialog.FileName = Welnovel.Periphery.LAS2.Properties.Resources.Mode;
            this._saveFileDialog.DefaultExt = Welnovel.Periphery.LAS2.Properties.Resources.DefaultFileExtension;
            this._saveFileDialog.Filter = Welnovel.Periphery.LAS2.Properties.Resources.FilterFilesByExtension;
            this._saveFileDialog.Title = Welnovel.Periphery.LAS2.Properties.Resources.SavingMethod;
            this._openFileDialog.DefaultExt = Welnovel.Periphery.LAS2.Properties.Resources.DefaultFileExtension;
            this._openFileDialog.Filter = Welnovel.Periphery.LAS2.Properties.Resources.FilterFilesByExtension;
            this._openFileDialog.Title = Welnovel.Periphery.LAS2.Properties.Resources.OpeningMethod;
        }
        
        public Welnovel.Periphery.LAS2.UI.Helpers.PluginCommand SaveModeCommand {
            get;
            private set;
        }
        
        public Welnovel.Periphery.LAS2.UI.Helpers.PluginCommand ReadModeCommand {
            get;
            set;
        }
        
        public Welnovel.Periphery.LAS2.UI.Helpers.PluginCommand AddModeCommand {
            get;
            private set;
        }
        
        public Welnovel.Periphery.LAS2.UI.Helpers.PluginCommand RemoveModeCommand {
            get;
            private set;
        }
        
        private void SaveMode() {
            this._saveFileDialog.FileName = Device.LasModel.Mode.MethodName;
            if ((this._saveFileDialog.ShowDialog() == true)) {
                this._saveDirectory = this._saveFileDialog.FileName;
                Device.LasModel.Mode.MethodPath = this._saveDirectory;
                string fileSafeName = this._saveFileDialog.SafeFileName;
                Device.LasModel.Mode.MethodName = fileSafeName.Substring(0, fileSafeName.IndexOf(".", System.StringComparison.Ordinal));
                System.IO.File.WriteAllText(this._saveDirectory, Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers.SerializerHelper.ToXmlString<Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData.LASMode>(Device.LasModel.Mode));
                this.ReloadMode(Device.LasModel.Mode.MethodName, Device.LasModel.Mode.MethodPath);
            }
        }
        
        private void ReloadMode(string modeName, string modePath) {
            if (System.IO.File.Exists(modePath)) {
                Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData.LASMode modeFromList = System.Linq.Enumerable.FirstOrDefault(Device.Modes, m => m.MethodName == modeName);
                if ((modeFromList == null)) {
                    return;
                }
                Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers.SerializerHelper.FromXmlString<Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData.LASMode>(System.IO.File.ReadAllText(modePath));
            }
        }
        
        private void AddOrUpdateMode(Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData.LASMode mode) {
            Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData.LASModes modes = Device.Modes;
            if ((mode == null)) {
                return;
            }
            Device.UploadingMode<Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData.LASMode>(modes, mode);
            this.SelectedModeId = mode.MethodId;
        }
        
        private void OpenMode() {
            this._openFileDialog.FileName = this._saveDirectory != string.Empty ? this._saveDirectory : string.Empty;
            if ((this._openFileDialog.ShowDialog() == true)) {
                Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData.LASMode mode = Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers.SerializerHelper.FromXmlString<Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData.LASMode>(System.IO.File.ReadAllText(this._openFileDialog.FileName));
                this.AddOrUpdateMode(mode);
            }
        }
        
        public Welnovel.Panel.Peripheral.Common.UI.VisibilityType VisibilityType {
            get {
                return Welnovel.Panel.Peripheral.Common.UI.VisibilityType.Main;
            }
        }
        
        public string TabName {
            get {
                return string.Format("{0} [{1}]", ControlName, Plugin.PluginName);
            }
        }
        
        System.Windows.Visibility Welnovel.Panel.Peripheral.Common.UI.ITabControl.Visibility {
            get {
                return this.Visibility;
            }
        }
        
        public System.Collections.Generic.IEnumerable<Welnovel.Panel.Peripheral.Common.UI.IPluginCommand> Commands {
            get {
                yield return this.AddModeCommand;
                yield return this.RemoveModeCommand;
                yield return this.SaveModeCommand;
                yield return this.ReadModeCommand;
            }
        }
        
        public bool IsChecked {
            get;
            set;
        }
        
        private bool AddModeCanExecute(Welnovel.Periphery.LAS2.UI.Helpers.PluginCommand arg) {
            return true;
        }
        
        private void AddModeExecute(Welnovel.Periphery.LAS2.UI.Helpers.PluginCommand obj) {
            Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData.LASModes mes = this.LasModes.ItemsSource as Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData.LASModes;
            if ((mes == null)) {
                return;
            }
            mes.Add(this.CreateMode());
            Welnovel.Periphery.LAS2.Helpers.MethodHelper.CheckMethodNames(mes);
        }
        
        private Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData.LASMode CreateMode() {
            return new Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData.LASMode {
                    MethodName = Welnovel.Periphery.LAS2.Properties.Resources.DefaultModeName};
        }
        
        private bool RemoveModeCanExecute(Welnovel.Periphery.LAS2.UI.Helpers.PluginCommand arg) {
            if ((this.LasModes.Items.Count < 2)) {
                return false;
            }
            if ((this.LasModes.ItemsSource is Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData.LASModes) == false) {
                return false;
            }
            Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData.LASMode m = this.LasModes.SelectedItem as Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData.LASMode;
            return m != null && m.MethodId != "{C824BF5A-D6A2-41AA-ABD4-D7C6A0759A7A}";
        }
        
        private void RemoveModeExecute(Welnovel.Periphery.LAS2.UI.Helpers.PluginCommand obj) {
            if ((this.LasModes.Items.Count < 2)) {
                return;
            }
            Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData.LASModes resultItem = this.LasModes.ItemsSource as Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData.LASModes;
            if ((resultItem == null)) {
                return;
            }
            Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData.LASMode current = this.LasModes.SelectedItem as Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData.LASMode;
            if ((current == null)) {
                return;
            }
            resultItem.Remove(current);
            this.LasModes.SelectedIndex = resultItem.Count - 1;
        }
        
        public LASDevice Device {
            get;
            private set;
        }
        
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
            this.Device = Welnovel.Panel.Periphery.Common.Ui.Helpers.GroupEditDataGrid.GetValue(this.DataContext, "PeripheralDevice") as LASDevice;
        }
        
        private void Mode_OnIsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e) {
            if ((true.Equals(e.NewValue) == false)) {
                return;
            }
            this.SelectFirstMode();
        }
        
        private void SelectFirstMode() {
            if (((this.LasModes.SelectedIndex < 0) 
                        && (this.LasModes.Items.Count > 0))) {
                this.LasModes.SelectedIndex = 0;
            }
        }
        
        private void LasModes_OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            System.Windows.Controls.ListBox box = sender as System.Windows.Controls.ListBox;
            if ((box == null)) {
                return;
            }
            Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData.LASMode mode = box.SelectedItem as Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData.LASMode;
            if ((mode == null)) {
                return;
            }
            Device.LasModel.Mode = mode;
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId="0")]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Welnovel.Periphery.LAS2.UI;component/controls/mode.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\Fuli.Periphery.LAS2.UI\Controls\Mode.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.IsVisibleChanged += this.Mode_OnIsVisibleChanged;
            return;
            case 2:
            this.ScrollViewer1 = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 3:
            this.TextBlock14 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 4:
            this.CheckWashingPortBeforeDose = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 5:
            this.CheckInjectionPortBeforeDose = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 6:
            this.CheckSolventWashingInVialBeforeDose = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 7:
            this.TextBlock17 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 8:
            this.TextBlock19 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 9:
            this.CheckDilution = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 10:
            this.TextBlock20 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 11:
            this.TextBlock21 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 12:
            this.TextBlock23 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 13:
            this.TextBlock24 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 14:
            this.CheckDerivatization = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 15:
            this.TextBlock25 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 16:
            this.CheckSampling = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 17:
            this.TextBlock39 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 18:
            this.CheckWashingPortAfterDose = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 19:
            this.CheckInjectionPortAfterDose = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 20:
            this.CheckSolventWashingInVialAfterDose = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 21:
            this.textBlock41 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 22:
            this.textBlock47 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 23:
            this.textBlock52 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 24:
            this.textBlock53 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 25:
            this.textBlock55 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 26:
            this.WashingVolume = ((System.Windows.Controls.TextBox)(target));
            return;
            case 27:
            this.VialANumber = ((System.Windows.Controls.TextBox)(target));
            return;
            case 28:
            this.VialBNumber = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 29:
            this.EndVolume = ((System.Windows.Controls.TextBox)(target));
            return;
            case 30:
            this.DilutionCoefficient = ((System.Windows.Controls.TextBox)(target));
            return;
            case 31:
            this.SolventVialNumber = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 32:
            this.DerivatizationVolume = ((System.Windows.Controls.TextBox)(target));
            return;
            case 33:
            this.SampleVolume = ((System.Windows.Controls.TextBox)(target));
            return;
            case 34:
            this.textBlock1 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 35:
            this.ReagentVialNumber = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 36:
            this.WashingInjectionPortBeforeDose = ((System.Windows.Controls.TextBox)(target));
            return;
            case 37:
            this.SolventWashingInVialBeforeDose = ((System.Windows.Controls.TextBox)(target));
            return;
            case 38:
            this.WashingPortBeforeDose = ((System.Windows.Controls.TextBox)(target));
            return;
            case 39:
            this.textBlock2 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 40:
            this.WashingPortAfterDose = ((System.Windows.Controls.TextBox)(target));
            return;
            case 41:
            this.WashingInjectionPortAfterDose = ((System.Windows.Controls.TextBox)(target));
            return;
            case 42:
            this.SolventWashingInVialAfterDose = ((System.Windows.Controls.TextBox)(target));
            return;
            case 43:
            this.textBlock4 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 44:
            this.textBlock5 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 45:
            this.textBlock6 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 46:
            this.textBlock7 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 47:
            this.textBlock8 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 48:
            this.textBlock3 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 49:
            this.textBlock9 = ((System.Windows.Controls.TextBox)(target));
            return;
            case 50:
            this.LasModes = ((System.Windows.Controls.ListBox)(target));
            
            #line 648 "..\..\..\..\Fuli.Periphery.LAS2.UI\Controls\Mode.xaml"
            this.LasModes.SelectionChanged += this.LasModes_OnSelectionChanged;
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
    }
}
