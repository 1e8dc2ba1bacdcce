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
    public partial class Mode : System.Windows.Controls.UserControl, Welnovel.Panel.Peripheral.Common.UI.ITabControl, System.Windows.Markup.IComponentConnector {
        private static readonly string ControlName = Welnovel.Periphery.LAS2.Properties.Resources.ModeEditorName;
        
        public static readonly System.Windows.DependencyProperty SelectedModeIdProperty = System.Windows.DependencyProperty.Register("SelectedModeId", typeof(string), typeof(Mode), new System.Windows.PropertyMetadata(null));
        
        private readonly Microsoft.Win32.SaveFileDialog _saveFileDialog;
        
        private readonly Microsoft.Win32.OpenFileDialog _openFileDialog;
        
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
                Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData.LASMode mode;
                try {
                    mode = Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers.SerializerHelper.FromXmlString<Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData.LASMode>(System.IO.File.ReadAllText(this._openFileDialog.FileName));
                }
                catch (System.Exception ex) {
                    System.Windows.MessageBox.Show(ex.Message, Welnovel.Periphery.LAS2.Properties.Resources.OpeningMethod, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    return;
                }
                this.AddOrUpdateMode(mode);
            }
        }
        
        public Welnovel.Panel.Peripheral.Common.UI.VisibilityType VisibilityType {
            get {
                return Welnovel.Panel.Peripheral.Common.UI.VisibilityType.Always;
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
    }
}
