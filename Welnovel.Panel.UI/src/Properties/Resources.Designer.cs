namespace Welnovel.Panel.UI.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой VS-проект.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Panel.UI.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
          public static string AddDeviceDummy_AddAll {
            get {
                return ResourceManager.GetString("AddDeviceDummy_AddAll", resourceCulture);
            }
        }
        
        public static string AddDevicePage_Add {
            get {
                return ResourceManager.GetString("AddDevicePage_Add", resourceCulture);
            }
        }
        
        public static string AdditionalStateFilterControl_Channel {
            get {
                return ResourceManager.GetString("AdditionalStateFilterControl_Channel", resourceCulture);
            }
        }
        
        public static string AdditionalStateFilterControl_None {
            get {
                return ResourceManager.GetString("AdditionalStateFilterControl_None", resourceCulture);
            }
        }
        
        public static string AdditionalStateFilterControl_Start1 {
            get {
                return ResourceManager.GetString("AdditionalStateFilterControl_Start1", resourceCulture);
            }
        }
        
        public static string AdditionalStateFilterControl_Start2 {
            get {
                return ResourceManager.GetString("AdditionalStateFilterControl_Start2", resourceCulture);
            }
        }
        
        public static string AdditionalStateFilterType_DeviceId {
            get {
                return ResourceManager.GetString("AdditionalStateFilterType_DeviceId", resourceCulture);
            }
        }
        
        public static string AdditionalStateFilterType_StartChannel {
            get {
                return ResourceManager.GetString("AdditionalStateFilterType_StartChannel", resourceCulture);
            }
        }
        
        public static string AdditionalStateTab_NewFilter {
            get {
                return ResourceManager.GetString("AdditionalStateTab_NewFilter", resourceCulture);
            }
        }
        
        public static string AnlRootError {
            get {
                return ResourceManager.GetString("AnlRootError", resourceCulture);
            }
        }
        
        public static string AnlVersionsControl_Steps1 {
            get {
                return ResourceManager.GetString("AnlVersionsControl_Steps1", resourceCulture);
            }
        }
        
        public static string App_Run_ApplicationClosed {
            get {
                return ResourceManager.GetString("App_Run_ApplicationClosed", resourceCulture);
            }
        }
        
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        public static string CCDDeviceControl_Blowing {
            get {
                return ResourceManager.GetString("CCDDeviceControl_Blowing", resourceCulture);
            }
        }
        
        public static string ChbShowAnalyticAtStart_Content {
            get {
                return ResourceManager.GetString("ChbShowAnalyticAtStart.Content", resourceCulture);
            }
        }
        
        public static string CheckBox_Content {
            get {
                return ResourceManager.GetString("CheckBox.Content", resourceCulture);
            }
        }
        
        public static string ColumnsVisibility {
            get {
                return ResourceManager.GetString("ColumnsVisibility", resourceCulture);
            }
        }
        
        public static string ConfigPage_CommonParams {
            get {
                return ResourceManager.GetString("ConfigPage_CommonParams", resourceCulture);
            }
        }
        
        public static string ConfigPage_Cooling {
            get {
                return ResourceManager.GetString("ConfigPage_Cooling", resourceCulture);
            }
        }
        
        public static string ConfigPage_Expert {
            get {
                return ResourceManager.GetString("ConfigPage_Expert", resourceCulture);
            }
        }
        
        public static string ConfigPage_Firmwares {
            get {
                return ResourceManager.GetString("ConfigPage_Firmwares", resourceCulture);
            }
        }
        
        public static string ConfigPage_Ignition {
            get {
                return ResourceManager.GetString("ConfigPage_Ignition", resourceCulture);
            }
        }
        
        public static string ConfigPage_MSD {
            get {
                return ResourceManager.GetString("ConfigPage_MSD", resourceCulture);
            }
        }
        
        public static string ConfigPage_Save {
            get {
                return ResourceManager.GetString("ConfigPage_Save", resourceCulture);
            }
        }
        
        public static string ConfigPageEx_AddDevice {
            get {
                return ResourceManager.GetString("ConfigPageEx_AddDevice", resourceCulture);
            }
        }
        
        public static string ConfigPageEx_Apply {
            get {
                return ResourceManager.GetString("ConfigPageEx_Apply", resourceCulture);
            }
        }
        
        public static string ConfigPageEx_DeleteDevice {
            get {
                return ResourceManager.GetString("ConfigPageEx_DeleteDevice", resourceCulture);
            }
        }
        
        public static string ConfigPageEx_Refresh {
            get {
                return ResourceManager.GetString("ConfigPageEx_Refresh", resourceCulture);
            }
        }
        
        public static string ConfigPageEx_RemoveConfig {
            get {
                return ResourceManager.GetString("ConfigPageEx_RemoveConfig", resourceCulture);
            }
        }
        
        public static string ConfigPageExternalControl_CommandRemoveConfig {
            get {
                return ResourceManager.GetString("ConfigPageExternalControl_CommandRemoveConfig", resourceCulture);
            }
        }
        
        public static string ConfigPageExternalControl_ConfigSaved {
            get {
                return ResourceManager.GetString("ConfigPageExternalControl_ConfigSaved", resourceCulture);
            }
        }
        
        public static string ConnectionPage_AddPeriphery {
            get {
                return ResourceManager.GetString("ConnectionPage_AddPeriphery", resourceCulture);
            }
        }
        
        public static string ConnectionPage_AddSession {
            get {
                return ResourceManager.GetString("ConnectionPage_AddSession", resourceCulture);
            }
        }
        
        public static string ConnectionPage_AnalysisTime {
            get {
                return ResourceManager.GetString("ConnectionPage_AnalysisTime", resourceCulture);
            }
        }
        
        public static string ConnectionPage_AnalysisTimeSynchronization {
            get {
                return ResourceManager.GetString("ConnectionPage_AnalysisTimeSynchronization", resourceCulture);
            }
        }
        
        public static string ConnectionPage_Analytic {
            get {
                return ResourceManager.GetString("ConnectionPage_Analytic", resourceCulture);
            }
        }
        
        public static string ConnectionPage_AnalyticAutoStart {
            get {
                return ResourceManager.GetString("ConnectionPage_AnalyticAutoStart", resourceCulture);
            }
        }
        
        public static string ConnectionPage_AnalyticProgramm {
            get {
                return ResourceManager.GetString("ConnectionPage_AnalyticProgramm", resourceCulture);
            }
        }
        
        public static string ConnectionPage_AutoRun {
            get {
                return ResourceManager.GetString("ConnectionPage_AutoRun", resourceCulture);
            }
        }
        
        public static string ConnectionPage_AutoStartPlan {
            get {
                return ResourceManager.GetString("ConnectionPage_AutoStartPlan", resourceCulture);
            }
        }
        
        public static string ConnectionPage_Cancel {
            get {
                return ResourceManager.GetString("ConnectionPage_Cancel", resourceCulture);
            }
        }
        
        public static string ConnectionPage_Clear {
            get {
                return ResourceManager.GetString("ConnectionPage_Clear", resourceCulture);
            }
        }
        
        public static string ConnectionPage_ClearAll {
            get {
                return ResourceManager.GetString("ConnectionPage_ClearAll", resourceCulture);
            }
        }
        
        public static string ConnectionPage_CommandDeletePeripheryConfirmation {
            get {
                return ResourceManager.GetString("ConnectionPage_CommandDeletePeripheryConfirmation", resourceCulture);
            }
        }
        
        public static string ConnectionPage_CommandLIneParams {
            get {
                return ResourceManager.GetString("ConnectionPage_CommandLIneParams", resourceCulture);
            }
        }
        
        public static string ConnectionPage_Connected {
            get {
                return ResourceManager.GetString("ConnectionPage_Connected", resourceCulture);
            }
        }
        
        public static string ConnectionPage_Connection {
            get {
                return ResourceManager.GetString("ConnectionPage_Connection", resourceCulture);
            }
        }
        
        public static string ConnectionPage_Create {
            get {
                return ResourceManager.GetString("ConnectionPage_Create", resourceCulture);
            }
        }
        
        public static string ConnectionPage_CreateShortcut {
            get {
                return ResourceManager.GetString("ConnectionPage_CreateShortcut", resourceCulture);
            }
        }
        
        public static string ConnectionPage_CTS {
            get {
                return ResourceManager.GetString("ConnectionPage_CTS", resourceCulture);
            }
        }
        
        public static string ConnectionPage_DataCollection {
            get {
                return ResourceManager.GetString("ConnectionPage_DataCollection", resourceCulture);
            }
        }
        
        public static string ConnectionPage_Diagnostics {
            get {
                return ResourceManager.GetString("ConnectionPage_Diagnostics", resourceCulture);
            }
        }
        
        public static string ConnectionPage_DiagnosticsLogAutoSave {
            get {
                return ResourceManager.GetString("ConnectionPage_DiagnosticsLogAutoSave", resourceCulture);
            }
        }
        
        public static string ConnectionPage_DiagnosticsLogLifeTime {
            get {
                return ResourceManager.GetString("ConnectionPage_DiagnosticsLogLifeTime", resourceCulture);
            }
        }
        
        public static string ConnectionPage_Method {
            get {
                return ResourceManager.GetString("ConnectionPage_Method", resourceCulture);
            }
        }
        
        public static string ConnectionPage_ModeAutoLoad {
            get {
                return ResourceManager.GetString("ConnectionPage_ModeAutoLoad", resourceCulture);
            }
        }
        
        public static string ConnectionPage_MSD {
            get {
                return ResourceManager.GetString("ConnectionPage_MSD", resourceCulture);
            }
        }
        
        public static string ConnectionPage_New {
            get {
                return ResourceManager.GetString("ConnectionPage_New", resourceCulture);
            }
        }
        
        public static string ConnectionPage_PanelType {
            get {
                return ResourceManager.GetString("ConnectionPage_PanelType", resourceCulture);
            }
        }
        
        public static string ConnectionPage_Periphery {
            get {
                return ResourceManager.GetString("ConnectionPage_Periphery", resourceCulture);
            }
        }
        
        public static string ConnectionPage_Project {
            get {
                return ResourceManager.GetString("ConnectionPage_Project", resourceCulture);
            }
        }
        
        public static string ConnectionPage_RemoveSession {
            get {
                return ResourceManager.GetString("ConnectionPage_RemoveSession", resourceCulture);
            }
        }
        
        public static string ConnectionPage_Search {
            get {
                return ResourceManager.GetString("ConnectionPage_Search", resourceCulture);
            }
        }
        
        public static string ConnectionPage_Show {
            get {
                return ResourceManager.GetString("ConnectionPage_Show", resourceCulture);
            }
        }
        
        public static string ConnectionPage_Start1 {
            get {
                return ResourceManager.GetString("ConnectionPage_Start1", resourceCulture);
            }
        }
        
        public static string ConnectionPage_Start2 {
            get {
                return ResourceManager.GetString("ConnectionPage_Start2", resourceCulture);
            }
        }
        
        public static string ConnectionPage_Start3 {
            get {
                return ResourceManager.GetString("ConnectionPage_Start3", resourceCulture);
            }
        }
        
        public static string ConnectionPage_Start4 {
            get {
                return ResourceManager.GetString("ConnectionPage_Start4", resourceCulture);
            }
        }
        
        public static string ConnectionPage_Start5 {
            get {
                return ResourceManager.GetString("ConnectionPage_Start5", resourceCulture);
            }
        }
        
        public static string ConnectionPage_Start6 {
            get {
                return ResourceManager.GetString("ConnectionPage_Start6", resourceCulture);
            }
        }
        
        public static string ConnectionPage_Start7 {
            get {
                return ResourceManager.GetString("ConnectionPage_Start7", resourceCulture);
            }
        }
        
        public static string ConnectionPage_Start8 {
            get {
                return ResourceManager.GetString("ConnectionPage_Start8", resourceCulture);
            }
        }
        
        public static string ConnectionPage_StartWithScheduler {
            get {
                return ResourceManager.GetString("ConnectionPage_StartWithScheduler", resourceCulture);
            }
        }
        
        public static string ConnectionPage_TaskManager {
            get {
                return ResourceManager.GetString("ConnectionPage_TaskManager", resourceCulture);
            }
        }
        
        public static string ConnectionPageEx_Add {
            get {
                return ResourceManager.GetString("ConnectionPageEx_Add", resourceCulture);
            }
        }
        
        public static string ConnectionPageEx_Connect {
            get {
                return ResourceManager.GetString("ConnectionPageEx_Connect", resourceCulture);
            }
        }
        
        public static string ConnectionPageEx_Disconnect {
            get {
                return ResourceManager.GetString("ConnectionPageEx_Disconnect", resourceCulture);
            }
        }
        
        public static string ConnectionPageEx_Remove {
            get {
                return ResourceManager.GetString("ConnectionPageEx_Remove", resourceCulture);
            }
        }
        
        public static string ConnectionPageEx_Save {
            get {
                return ResourceManager.GetString("ConnectionPageEx_Save", resourceCulture);
            }
        }
        
        public static string Cycle {
            get {
                return ResourceManager.GetString("Cycle", resourceCulture);
            }
        }
        
        public static string DeveloperPage_ParamsCount {
            get {
                return ResourceManager.GetString("DeveloperPage_ParamsCount", resourceCulture);
            }
        }
        
        public static string Devices_Column {
            get {
                return ResourceManager.GetString("Devices_Column", resourceCulture);
            }
        }
        
        public static string Devices_ExternalDevice {
            get {
                return ResourceManager.GetString("Devices_ExternalDevice", resourceCulture);
            }
        }
        
        public static string Devices_FlowMeter {
            get {
                return ResourceManager.GetString("Devices_FlowMeter", resourceCulture);
            }
        }
        
        public static string Devices_GasRegulator {
            get {
                return ResourceManager.GetString("Devices_GasRegulator", resourceCulture);
            }
        }
        
        public static string Devices_ManualValve {
            get {
                return ResourceManager.GetString("Devices_ManualValve", resourceCulture);
            }
        }
        
        public static string DialogProjectSelector_SelectProject {
            get {
                return ResourceManager.GetString("DialogProjectSelector_SelectProject", resourceCulture);
            }
        }
        
        public static string DragDropHelper_WrongSource {
            get {
                return ResourceManager.GetString("DragDropHelper_WrongSource", resourceCulture);
            }
        }
        
        public static string DragDropHelper_WrongTarget {
            get {
                return ResourceManager.GetString("DragDropHelper_WrongTarget", resourceCulture);
            }
        }
        
        public static string EcdDeviceControl_Blowing {
            get {
                return ResourceManager.GetString("EcdDeviceControl_Blowing", resourceCulture);
            }
        }
        
        public static string EcdDeviceControl_Temp {
            get {
                return ResourceManager.GetString("EcdDeviceControl_Temp", resourceCulture);
            }
        }
        
        public static string EmergencyRestartHelper_ConfirmRestar {
            get {
                return ResourceManager.GetString("EmergencyRestartHelper_ConfirmRestar", resourceCulture);
            }
        }
        
        public static string EmptyLabelConverter_MethodEmpty {
            get {
                return ResourceManager.GetString("EmptyLabelConverter_MethodEmpty", resourceCulture);
            }
        }
        
        public static string FansControl_Fan {
            get {
                return ResourceManager.GetString("FansControl_Fan", resourceCulture);
            }
        }
        
        public static string FansControl_Parameter {
            get {
                return ResourceManager.GetString("FansControl_Parameter", resourceCulture);
            }
        }
        
        public static string FansControl_Value {
            get {
                return ResourceManager.GetString("FansControl_Value", resourceCulture);
            }
        }
        
        public static string FidDeviceControl_Air {
            get {
                return ResourceManager.GetString("FidDeviceControl_Air", resourceCulture);
            }
        }
        
        public static string FidDeviceControl_Blowing {
            get {
                return ResourceManager.GetString("FidDeviceControl_Blowing", resourceCulture);
            }
        }
        
        public static string FidDeviceControl_Hydrogen {
            get {
                return ResourceManager.GetString("FidDeviceControl_Hydrogen", resourceCulture);
            }
        }
        
        public static string FidDeviceControl_Temp {
            get {
                return ResourceManager.GetString("FidDeviceControl_Temp", resourceCulture);
            }
        }
        
        public static string FilamentSelection {
            get {
                return ResourceManager.GetString("FilamentSelection", resourceCulture);
            }
        }
        
        public static string FindPage_Apply {
            get {
                return ResourceManager.GetString("FindPage_Apply", resourceCulture);
            }
        }
        
        public static string FindPage_Cancel {
            get {
                return ResourceManager.GetString("FindPage_Cancel", resourceCulture);
            }
        }
        
        public static string FindPage_Refresh {
            get {
                return ResourceManager.GetString("FindPage_Refresh", resourceCulture);
            }
        }
        
        public static string FindPage_UnCheck {
            get {
                return ResourceManager.GetString("FindPage_UnCheck", resourceCulture);
            }
        }
        
        public static string FixChannelsControl_ChannelName {
            get {
                return ResourceManager.GetString("FixChannelsControl_ChannelName", resourceCulture);
            }
        }
        
        public static string FixChannelsControl_ChannelWidth {
            get {
                return ResourceManager.GetString("FixChannelsControl_ChannelWidth", resourceCulture);
            }
        }
        
        public static string FixChannelsControl_WaveLength {
            get {
                return ResourceManager.GetString("FixChannelsControl_WaveLength", resourceCulture);
            }
        }
        
        public static string FpdDeviceControl_Air {
            get {
                return ResourceManager.GetString("FpdDeviceControl_Air", resourceCulture);
            }
        }
        
        public static string FpdDeviceControl_Hydrogen {
            get {
                return ResourceManager.GetString("FpdDeviceControl_Hydrogen", resourceCulture);
            }
        }
        
        public static string GcbIsoBarControl_Flow {
            get {
                return ResourceManager.GetString("GcbIsoBarControl_Flow", resourceCulture);
            }
        }
        
        public static string GcbIsoBarControl_Time {
            get {
                return ResourceManager.GetString("GcbIsoBarControl_Time", resourceCulture);
            }
        }
        
        public static string GcbIsoBarPlugin_GetVisualValue {
            get {
                return ResourceManager.GetString("GcbIsoBarPlugin_GetVisualValue", resourceCulture);
            }
        }
        
        public static string GcGraph_AnalysisSectionName {
            get {
                return ResourceManager.GetString("GcGraph_AnalysisSectionName", resourceCulture);
            }
        }
        
        public static string GlobalCommands__helpFile {
            get {
                return ResourceManager.GetString("GlobalCommands__helpFile", resourceCulture);
            }
        }
        
        public static string GlobalCommands_CommandEnterActivationCodeCommand {
            get {
                return ResourceManager.GetString("GlobalCommands_CommandEnterActivationCodeCommand", resourceCulture);
            }
        }
        
        public static string GlobalCommands_CommandHelp {
            get {
                return ResourceManager.GetString("GlobalCommands_CommandHelp", resourceCulture);
            }
        }
        
        public static string GlobalCommands_CommandRemoveProtection {
            get {
                return ResourceManager.GetString("GlobalCommands_CommandRemoveProtection", resourceCulture);
            }
        }
        
        public static string GlobalCommands_CommandRemoveProtectionExecuted {
            get {
                return ResourceManager.GetString("GlobalCommands_CommandRemoveProtectionExecuted", resourceCulture);
            }
        }
        
        public static string GlobalCommands_CommandSetProtection {
            get {
                return ResourceManager.GetString("GlobalCommands_CommandSetProtection", resourceCulture);
            }
        }
        
        public static string GlobalCommands_Cooling {
            get {
                return ResourceManager.GetString("GlobalCommands_Cooling", resourceCulture);
            }
        }
        
        public static string GlobalCommands_CoolingOn {
            get {
                return ResourceManager.GetString("GlobalCommands_CoolingOn", resourceCulture);
            }
        }
        
        public static string GlobalCommands_Diagnostic {
            get {
                return ResourceManager.GetString("GlobalCommands_Diagnostic", resourceCulture);
            }
        }
        
        public static string GlobalCommands_EnableMnemoEdit {
            get {
                return ResourceManager.GetString("GlobalCommands_EnableMnemoEdit", resourceCulture);
            }
        }
        
        public static string GlobalCommands_ExportLog {
            get {
                return ResourceManager.GetString("GlobalCommands_ExportLog", resourceCulture);
            }
        }
        
        public static string GlobalCommands_GodMode {
            get {
                return ResourceManager.GetString("GlobalCommands_GodMode", resourceCulture);
            }
        }
        
        public static string GlobalCommands_HelpNotInstalled {
            get {
                return ResourceManager.GetString("GlobalCommands_HelpNotInstalled", resourceCulture);
            }
        }
        
        public static string GlobalCommands_Ignition {
            get {
                return ResourceManager.GetString("GlobalCommands_Ignition", resourceCulture);
            }
        }
        
        public static string GlobalCommands_LaunchLogViewer {
            get {
                return ResourceManager.GetString("GlobalCommands_LaunchLogViewer", resourceCulture);
            }
        }
        
        public static string GlobalCommands_MsdGatewayPumoing {
            get {
                return ResourceManager.GetString("GlobalCommands_MsdGatewayPumoing", resourceCulture);
            }
        }
        
        public static string GlobalCommands_MsdGatewayPumpingExecuted {
            get {
                return ResourceManager.GetString("GlobalCommands_MsdGatewayPumpingExecuted", resourceCulture);
            }
        }
        
        public static string GlobalCommands_MsdStartDiagnostics {
            get {
                return ResourceManager.GetString("GlobalCommands_MsdStartDiagnostics", resourceCulture);
            }
        }
        
        public static string GlobalCommands_MsdStartTune {
            get {
                return ResourceManager.GetString("GlobalCommands_MsdStartTune", resourceCulture);
            }
        }
        
        public static string GlobalCommands_MsdStop {
            get {
                return ResourceManager.GetString("GlobalCommands_MsdStop", resourceCulture);
            }
        }
        
        public static string GlobalCommands_MsdStopExecuted {
            get {
                return ResourceManager.GetString("GlobalCommands_MsdStopExecuted", resourceCulture);
            }
        }
        
        public static string GlobalCommands_NavigateBack {
            get {
                return ResourceManager.GetString("GlobalCommands_NavigateBack", resourceCulture);
            }
        }
        
        public static string GlobalCommands_NavigateToAbout {
            get {
                return ResourceManager.GetString("GlobalCommands_NavigateToAbout", resourceCulture);
            }
        }
        
        public static string GlobalCommands_NavigateToAddDevice {
            get {
                return ResourceManager.GetString("GlobalCommands_NavigateToAddDevice", resourceCulture);
            }
        }
        
        public static string GlobalCommands_NavigateToConfig {
            get {
                return ResourceManager.GetString("GlobalCommands_NavigateToConfig", resourceCulture);
            }
        }
        
        public static string GlobalCommands_NavigateToConnections {
            get {
                return ResourceManager.GetString("GlobalCommands_NavigateToConnections", resourceCulture);
            }
        }
        
        public static string GlobalCommands_NavigateToFind {
            get {
                return ResourceManager.GetString("GlobalCommands_NavigateToFind", resourceCulture);
            }
        }
        
        public static string GlobalCommands_NavigateToLoadConfig {
            get {
                return ResourceManager.GetString("GlobalCommands_NavigateToLoadConfig", resourceCulture);
            }
        }
        
        public static string GlobalCommands_NavigateToMode {
            get {
                return ResourceManager.GetString("GlobalCommands_NavigateToMode", resourceCulture);
            }
        }
        
        public static string GlobalCommands_NavigateToPeripheryPage {
            get {
                return ResourceManager.GetString("GlobalCommands_NavigateToPeripheryPage", resourceCulture);
            }
        }
        
        public static string GlobalCommands_NavigateToProfiles {
            get {
                return ResourceManager.GetString("GlobalCommands_NavigateToProfiles", resourceCulture);
            }
        }
        
        public static string GlobalCommands_NavigateToSaveConfig {
            get {
                return ResourceManager.GetString("GlobalCommands_NavigateToSaveConfig", resourceCulture);
            }
        }
        
        public static string GlobalCommands_NavigateToSchedulerPage {
            get {
                return ResourceManager.GetString("GlobalCommands_NavigateToSchedulerPage", resourceCulture);
            }
        }
        
        public static string GlobalCommands_NavigateToServiceOperationsCommand {
            get {
                return ResourceManager.GetString("GlobalCommands_NavigateToServiceOperationsCommand", resourceCulture);
            }
        }
        
        public static string GlobalCommands_NavigateToState {
            get {
                return ResourceManager.GetString("GlobalCommands_NavigateToState", resourceCulture);
            }
        }
        
        public static string GlobalCommands_NavigateToStopPage {
            get {
                return ResourceManager.GetString("GlobalCommands_NavigateToStopPage", resourceCulture);
            }
        }
        
        public static string GlobalCommands_Purge {
            get {
                return ResourceManager.GetString("GlobalCommands_Purge", resourceCulture);
            }
        }
        
        public static string GlobalCommands_PurgeDetector {
            get {
                return ResourceManager.GetString("GlobalCommands_PurgeDetector", resourceCulture);
            }
        }
        
        public static string GlobalCommands_ShowLogFolder {
            get {
                return ResourceManager.GetString("GlobalCommands_ShowLogFolder", resourceCulture);
            }
        }
        
        public static string GlobalCommands_StandBy {
            get {
                return ResourceManager.GetString("GlobalCommands_StandBy", resourceCulture);
            }
        }
        
        public static string GlobalCommands_StartMsdTunerExecuted {
            get {
                return ResourceManager.GetString("GlobalCommands_StartMsdTunerExecuted", resourceCulture);
            }
        }
        
        public static string GlobalCommands_StartMsdTunerNotInstalled {
            get {
                return ResourceManager.GetString("GlobalCommands_StartMsdTunerNotInstalled", resourceCulture);
            }
        }
        
        public static string GlobalCommands_StopPump {
            get {
                return ResourceManager.GetString("GlobalCommands_StopPump", resourceCulture);
            }
        }
        
        public static string GlobalCommands_StopPumps {
            get {
                return ResourceManager.GetString("GlobalCommands_StopPumps", resourceCulture);
            }
        }
        
        public static string GlobalCommands_StopPurge {
            get {
                return ResourceManager.GetString("GlobalCommands_StopPurge", resourceCulture);
            }
        }
        
        public static string GlobalCommands_StopPurgeDetector {
            get {
                return ResourceManager.GetString("GlobalCommands_StopPurgeDetector", resourceCulture);
            }
        }
        
        public static string GradientGraphBase_Analysis {
            get {
                return ResourceManager.GetString("GradientGraphBase_Analysis", resourceCulture);
            }
        }
        
        public static string GradientGraphBase_Preparing {
            get {
                return ResourceManager.GetString("GradientGraphBase_Preparing", resourceCulture);
            }
        }
        
        public static string GradientGraphBase_Ready {
            get {
                return ResourceManager.GetString("GradientGraphBase_Ready", resourceCulture);
            }
        }
        
        public static string GraphBase_Analysis {
            get {
                return ResourceManager.GetString("GraphBase_Analysis", resourceCulture);
            }
        }
        
        public static string GraphBase_Blowing {
            get {
                return ResourceManager.GetString("GraphBase_Blowing", resourceCulture);
            }
        }
        
        public static string GraphBase_DrawSections_Exception {
            get {
                return ResourceManager.GetString("GraphBase_DrawSections_Exception", resourceCulture);
            }
        }
        
        public static string GraphBase_Preparing {
            get {
                return ResourceManager.GetString("GraphBase_Preparing", resourceCulture);
            }
        }
        
        public static string GraphBase_Ready {
            get {
                return ResourceManager.GetString("GraphBase_Ready", resourceCulture);
            }
        }
        
        public static string GraphBase_TimeLabel {
            get {
                return ResourceManager.GetString("GraphBase_TimeLabel", resourceCulture);
            }
        }
        
        public static string GraphBase_Waiting {
            get {
                return ResourceManager.GetString("GraphBase_Waiting", resourceCulture);
            }
        }
        
        public static string GridFontSize {
            get {
                return ResourceManager.GetString("GridFontSize", resourceCulture);
            }
        }
        
        public static string IpConfigControl_IP {
            get {
                return ResourceManager.GetString("IpConfigControl_IP", resourceCulture);
            }
        }
        
        public static string IpConfigControl_Mask {
            get {
                return ResourceManager.GetString("IpConfigControl_Mask", resourceCulture);
            }
        }
        
        public static string IpConfigControl_Name {
            get {
                return ResourceManager.GetString("IpConfigControl_Name", resourceCulture);
            }
        }
        
        public static string IpConfigControl_USB {
            get {
                return ResourceManager.GetString("IpConfigControl_USB", resourceCulture);
            }
        }
        
        public static string IpConfigControl_USB_Mask {
            get {
                return ResourceManager.GetString("IpConfigControl_USB_Mask", resourceCulture);
            }
        }
        
        public static string JDeviceControl_downthrow {
            get {
                return ResourceManager.GetString("JDeviceControl_downthrow", resourceCulture);
            }
        }
        
        public static string JDeviceControl_Flow {
            get {
                return ResourceManager.GetString("JDeviceControl_Flow", resourceCulture);
            }
        }
        
        public static string JDeviceControl_Pressure {
            get {
                return ResourceManager.GetString("JDeviceControl_Pressure", resourceCulture);
            }
        }
        
        public static string JDeviceControl_Speed {
            get {
                return ResourceManager.GetString("JDeviceControl_Speed", resourceCulture);
            }
        }
        
        public static string JDeviceControl_Summary {
            get {
                return ResourceManager.GetString("JDeviceControl_Summary", resourceCulture);
            }
        }
        
        public static string LastByDate {
            get {
                return ResourceManager.GetString("LastByDate", resourceCulture);
            }
        }
        
        public static string LaunchingAnalytic {
            get {
                return ResourceManager.GetString("LaunchingAnalytic", resourceCulture);
            }
        }
        
        public static string LoadColumnConfig {
            get {
                return ResourceManager.GetString("LoadColumnConfig", resourceCulture);
            }
        }
        
        public static string LoadConfigPage_File {
            get {
                return ResourceManager.GetString("LoadConfigPage_File", resourceCulture);
            }
        }
        
        public static string LoadConfigPage_LoadConfig {
            get {
                return ResourceManager.GetString("LoadConfigPage_LoadConfig", resourceCulture);
            }
        }
        
        public static string LoadConfigPage_LoadFromFile {
            get {
                return ResourceManager.GetString("LoadConfigPage_LoadFromFile", resourceCulture);
            }
        }
        
        public static string LoadModePage_Analytic {
            get {
                return ResourceManager.GetString("LoadModePage_Analytic", resourceCulture);
            }
        }
        
        public static string LoadModePage_Chromatograph {
            get {
                return ResourceManager.GetString("LoadModePage_Chromatograph", resourceCulture);
            }
        }
        
        public static string LoadModePage_Delete {
            get {
                return ResourceManager.GetString("LoadModePage_Delete", resourceCulture);
            }
        }
        
        public static string LoadModePage_Expert {
            get {
                return ResourceManager.GetString("LoadModePage_Expert", resourceCulture);
            }
        }
        
        public static string LoadModePage_Load {
            get {
                return ResourceManager.GetString("LoadModePage_Load", resourceCulture);
            }
        }
        
        public static string LoadModePage_Mode {
            get {
                return ResourceManager.GetString("LoadModePage_Mode", resourceCulture);
            }
        }
        
        public static string LoadModePage_ModeAndConfig {
            get {
                return ResourceManager.GetString("LoadModePage_ModeAndConfig", resourceCulture);
            }
        }
        
        public static string LoadModePage_OnlyMethods {
            get {
                return ResourceManager.GetString("LoadModePage_OnlyMethods", resourceCulture);
            }
        }
        
        public static string LoadModePage_PC {
            get {
                return ResourceManager.GetString("LoadModePage_PC", resourceCulture);
            }
        }
        
        public static string LoadPlanLog {
            get {
                return ResourceManager.GetString("LoadPlanLog", resourceCulture);
            }
        }
        
        public static string MainControl_ChangeMethod {
            get {
                return ResourceManager.GetString("MainControl_ChangeMethod", resourceCulture);
            }
        }
        
        public static string MainControl_GetAndSendPassword_Ознакомительный_период_окончен__Введите_код_активации_ {
            get {
                return ResourceManager.GetString("MainControl_GetAndSendPassword_Ознакомительный_период_окончен__Введите_код_активации_", resourceCulture);
            }
        }
        
        public static string MainControl_Passport {
            get {
                return ResourceManager.GetString("MainControl_Passport", resourceCulture);
            }
        }
        
        public static string MainControl_ServiceOperations {
            get {
                return ResourceManager.GetString("MainControl_ServiceOperations", resourceCulture);
            }
        }
        
        public static string Maintenance_Left {
            get {
                return ResourceManager.GetString("Maintenance_Left", resourceCulture);
            }
        }
        
        public static string Maintenance_OperationType {
            get {
                return ResourceManager.GetString("Maintenance_OperationType", resourceCulture);
            }
        }
        
        public static string ManageWindow_Exception {
            get {
                return ResourceManager.GetString("ManageWindow_Exception", resourceCulture);
            }
        }
        
        public static string ManageWindow_RunPanel {
            get {
                return ResourceManager.GetString("ManageWindow_RunPanel", resourceCulture);
            }
        }
        
        public static string MethodLoader_ActivateChannels {
            get {
                return ResourceManager.GetString("MethodLoader_ActivateChannels", resourceCulture);
            }
        }
        
        public static string MnemoCommands_Config {
            get {
                return ResourceManager.GetString("MnemoCommands_Config", resourceCulture);
            }
        }
        
        public static string MnemoCommands_Mode {
            get {
                return ResourceManager.GetString("MnemoCommands_Mode", resourceCulture);
            }
        }
        
        public static string MnemoCommands_State {
            get {
                return ResourceManager.GetString("MnemoCommands_State", resourceCulture);
            }
        }
        
        public static string ModBusPage_ConfirmLoadSettings {
            get {
                return ResourceManager.GetString("ModBusPage_ConfirmLoadSettings", resourceCulture);
            }
        }
        
        public static string ModBusPage_ConformSort {
            get {
                return ResourceManager.GetString("ModBusPage_ConformSort", resourceCulture);
            }
        }
        
        public static string ModBusPage_LoadSettings {
            get {
                return ResourceManager.GetString("ModBusPage_LoadSettings", resourceCulture);
            }
        }
        
        public static string ModBusPage_SaveSettings {
            get {
                return ResourceManager.GetString("ModBusPage_SaveSettings", resourceCulture);
            }
        }
        
        public static string ModBusPage_Sort {
            get {
                return ResourceManager.GetString("ModBusPage_Sort", resourceCulture);
            }
        }
        
        public static string ModeMethodSelctor_Method {
            get {
                return ResourceManager.GetString("ModeMethodSelctor_Method", resourceCulture);
            }
        }
        
        public static string ModeMethodSelector_Project {
            get {
                return ResourceManager.GetString("ModeMethodSelector_Project", resourceCulture);
            }
        }
        
        public static string ModeMethodSelectro_SelectMethod {
            get {
                return ResourceManager.GetString("ModeMethodSelectro_SelectMethod", resourceCulture);
            }
        }
        
        public static string ModePage_Blowing {
            get {
                return ResourceManager.GetString("ModePage_Blowing", resourceCulture);
            }
        }
        
        public static string ModePage_HideNonProgrammingParameters {
            get {
                return ResourceManager.GetString("ModePage_HideNonProgrammingParameters", resourceCulture);
            }
        }
        
        public static string ModePage_MethodNotApplied {
            get {
                return ResourceManager.GetString("ModePage_MethodNotApplied", resourceCulture);
            }
        }
        
        public static string ModePage_ModeTab {
            get {
                return ResourceManager.GetString("ModePage_ModeTab", resourceCulture);
            }
        }
        
        public static string ModePage_MSD {
            get {
                return ResourceManager.GetString("ModePage_MSD", resourceCulture);
            }
        }
        
        public static string ModePage_Parameters {
            get {
                return ResourceManager.GetString("ModePage_Parameters", resourceCulture);
            }
        }
        
        public static string ModePage_PostRunTab {
            get {
                return ResourceManager.GetString("ModePage_PostRunTab", resourceCulture);
            }
        }
        
        public static string ModePage_Programming {
            get {
                return ResourceManager.GetString("ModePage_Programming", resourceCulture);
            }
        }
        
        public static string ModePage_SignalSavingSession1 {
            get {
                return ResourceManager.GetString("ModePage_SignalSavingSession1", resourceCulture);
            }
        }
        
        public static string ModePage_SignalSavingSession2 {
            get {
                return ResourceManager.GetString("ModePage_SignalSavingSession2", resourceCulture);
            }
        }
        
        public static string ModePage_SignalSavingSession3 {
            get {
                return ResourceManager.GetString("ModePage_SignalSavingSession3", resourceCulture);
            }
        }
        
        public static string ModePage_SignalSavingSession4 {
            get {
                return ResourceManager.GetString("ModePage_SignalSavingSession4", resourceCulture);
            }
        }
        
        public static string ModePage_SignalSavingSession5 {
            get {
                return ResourceManager.GetString("ModePage_SignalSavingSession5", resourceCulture);
            }
        }
        
        public static string ModePage_SignalSavingSession6 {
            get {
                return ResourceManager.GetString("ModePage_SignalSavingSession6", resourceCulture);
            }
        }
        
        public static string ModePage_SignalSavingSession7 {
            get {
                return ResourceManager.GetString("ModePage_SignalSavingSession7", resourceCulture);
            }
        }
        
        public static string ModePage_SignalSavingSession8 {
            get {
                return ResourceManager.GetString("ModePage_SignalSavingSession8", resourceCulture);
            }
        }
        
        public static string ModePageEx_Apply {
            get {
                return ResourceManager.GetString("ModePageEx_Apply", resourceCulture);
            }
        }
        
        public static string ModePageEx_ChangeAalysisTime {
            get {
                return ResourceManager.GetString("ModePageEx_ChangeAalysisTime", resourceCulture);
            }
        }
        
        public static string ModePageExternalControl_CommandChangeAnalysisTime {
            get {
                return ResourceManager.GetString("ModePageExternalControl_CommandChangeAnalysisTime", resourceCulture);
            }
        }
        
        public static string ModePageExternalControl_MSD {
            get {
                return ResourceManager.GetString("ModePageExternalControl_MSD", resourceCulture);
            }
        }
        
        public static string ModePageExternalControl_Programming {
            get {
                return ResourceManager.GetString("ModePageExternalControl_Programming", resourceCulture);
            }
        }
        
        public static string ModePageExternalControl_Signal {
            get {
                return ResourceManager.GetString("ModePageExternalControl_Signal", resourceCulture);
            }
        }
        
        public static string ModePageExternalControl_SignalsNotSet {
            get {
                return ResourceManager.GetString("ModePageExternalControl_SignalsNotSet", resourceCulture);
            }
        }
        
        public static string ModePageExternalControl_WrongMsdMethod {
            get {
                return ResourceManager.GetString("ModePageExternalControl_WrongMsdMethod", resourceCulture);
            }
        }
        
        public static string ModeSelector_DefaultMode {
            get {
                return ResourceManager.GetString("ModeSelector_DefaultMode", resourceCulture);
            }
        }
        
        public static string ModeSelectorControl_No {
            get {
                return ResourceManager.GetString("ModeSelectorControl_No", resourceCulture);
            }
        }
        
        public static string MSD_ToolTip {
            get {
                return ResourceManager.GetString("MSD_ToolTip", resourceCulture);
            }
        }
        
        public static string MsdAutoTune {
            get {
                return ResourceManager.GetString("MsdAutoTune", resourceCulture);
            }
        }
        
        public static string MsdDiagnostics {
            get {
                return ResourceManager.GetString("MsdDiagnostics", resourceCulture);
            }
        }
        
        public static string MsdDiagnostics_Interrupt {
            get {
                return ResourceManager.GetString("MsdDiagnostics_Interrupt", resourceCulture);
            }
        }
        
        public static string MsdDiagnostics_Ok {
            get {
                return ResourceManager.GetString("MsdDiagnostics_Ok", resourceCulture);
            }
        }
        
        public static string MsdTuner {
            get {
                return ResourceManager.GetString("MsdTuner", resourceCulture);
            }
        }
        
        public static string MvDeviceControl_Position {
            get {
                return ResourceManager.GetString("MvDeviceControl_Position", resourceCulture);
            }
        }
        
        public static string NewScheduler {
            get {
                return ResourceManager.GetString("NewScheduler", resourceCulture);
            }
        }
        
        public static string NpdDeviceControl_Air {
            get {
                return ResourceManager.GetString("NpdDeviceControl_Air", resourceCulture);
            }
        }
        
        public static string NpdDeviceControl_Flow {
            get {
                return ResourceManager.GetString("NpdDeviceControl_Flow", resourceCulture);
            }
        }
        
        public static string NpdDeviceControl_Hydrogen {
            get {
                return ResourceManager.GetString("NpdDeviceControl_Hydrogen", resourceCulture);
            }
        }
        
        public static string NpdDeviceControl_Temp {
            get {
                return ResourceManager.GetString("NpdDeviceControl_Temp", resourceCulture);
            }
        }
        
        public static string OkCancelEx_Cancel {
            get {
                return ResourceManager.GetString("OkCancelEx_Cancel", resourceCulture);
            }
        }
        
        public static string OkCancelEx_Ok {
            get {
                return ResourceManager.GetString("OkCancelEx_Ok", resourceCulture);
            }
        }
        
        public static global::System.Drawing.Icon Panel {
            get {
                object obj = ResourceManager.GetObject("Panel", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static string PanelDataGrid_Config {
            get {
                return ResourceManager.GetString("PanelDataGrid_Config", resourceCulture);
            }
        }
        
        public static string PanelDataGrid_ConfigTextBoxLostFocus {
            get {
                return ResourceManager.GetString("PanelDataGrid_ConfigTextBoxLostFocus", resourceCulture);
            }
        }
        
        public static string PanelDataGrid_Measured {
            get {
                return ResourceManager.GetString("PanelDataGrid_Measured", resourceCulture);
            }
        }
        
        public static string PanelDataGrid_Mode {
            get {
                return ResourceManager.GetString("PanelDataGrid_Mode", resourceCulture);
            }
        }
        
        public static string PanelDataGrid_Parameter {
            get {
                return ResourceManager.GetString("PanelDataGrid_Parameter", resourceCulture);
            }
        }
        
        public static string PanelDataGrid_ParamId {
            get {
                return ResourceManager.GetString("PanelDataGrid_ParamId", resourceCulture);
            }
        }
        
        public static string PanelDataGrid_Target {
            get {
                return ResourceManager.GetString("PanelDataGrid_Target", resourceCulture);
            }
        }
        
        public static string PanelDataGrid_WhereIsPluginEditor {
            get {
                return ResourceManager.GetString("PanelDataGrid_WhereIsPluginEditor", resourceCulture);
            }
        }
        
        public static string PanelWindow_ClosePanel {
            get {
                return ResourceManager.GetString("PanelWindow_ClosePanel", resourceCulture);
            }
        }
        
        public static string PanelWindow_PowerOf {
            get {
                return ResourceManager.GetString("PanelWindow_PowerOf", resourceCulture);
            }
        }
        
        public static string PassportControl_Analyst {
            get {
                return ResourceManager.GetString("PassportControl_Analyst", resourceCulture);
            }
        }
        
        public static string PassportControl_Dilution {
            get {
                return ResourceManager.GetString("PassportControl_Dilution", resourceCulture);
            }
        }
        
        public static string PassportControl_FillPassport {
            get {
                return ResourceManager.GetString("PassportControl_FillPassport", resourceCulture);
            }
        }
        
        public static string PassportControl_Purpose {
            get {
                return ResourceManager.GetString("PassportControl_Purpose", resourceCulture);
            }
        }
        
        public static string PassportControl_SampleName {
            get {
                return ResourceManager.GetString("PassportControl_SampleName", resourceCulture);
            }
        }
        
        public static string PassportControl_SampleNameInFile {
            get {
                return ResourceManager.GetString("PassportControl_SampleNameInFile", resourceCulture);
            }
        }
        
        public static string PassportControl_SamplingDate {
            get {
                return ResourceManager.GetString("PassportControl_SamplingDate", resourceCulture);
            }
        }
        
        public static string PassportControl_SamplingPlace {
            get {
                return ResourceManager.GetString("PassportControl_SamplingPlace", resourceCulture);
            }
        }
        
        public static string PassportControl_Volume {
            get {
                return ResourceManager.GetString("PassportControl_Volume", resourceCulture);
            }
        }
        
        public static string PeripheryPage_Log {
            get {
                return ResourceManager.GetString("PeripheryPage_Log", resourceCulture);
            }
        }
        
        public static string PeripheryPageEx_Add {
            get {
                return ResourceManager.GetString("PeripheryPageEx_Add", resourceCulture);
            }
        }
        
        public static string PeripheryPageEx_CyclePlan {
            get {
                return ResourceManager.GetString("PeripheryPageEx_CyclePlan", resourceCulture);
            }
        }
        
        public static string PeripheryPageEx_Load {
            get {
                return ResourceManager.GetString("PeripheryPageEx_Load", resourceCulture);
            }
        }
        
        public static string PeripheryPageEx_NoActiveSeries {
            get {
                return ResourceManager.GetString("PeripheryPageEx_NoActiveSeries", resourceCulture);
            }
        }
        
        public static string PeripheryPageEx_Pause {
            get {
                return ResourceManager.GetString("PeripheryPageEx_Pause", resourceCulture);
            }
        }
        
        public static string PeripheryPageEx_Remove {
            get {
                return ResourceManager.GetString("PeripheryPageEx_Remove", resourceCulture);
            }
        }
        
        public static string PEripheryPageEx_Save {
            get {
                return ResourceManager.GetString("PEripheryPageEx_Save", resourceCulture);
            }
        }
        
        public static string PeripheryPageEx_SaveAs {
            get {
                return ResourceManager.GetString("PeripheryPageEx_SaveAs", resourceCulture);
            }
        }
        
        public static string PeripheryPageEx_Sequence {
            get {
                return ResourceManager.GetString("PeripheryPageEx_Sequence", resourceCulture);
            }
        }
        
        public static string PeripheryPageEx_SequenceContainsAnalysesWithoutChannels {
            get {
                return ResourceManager.GetString("PeripheryPageEx_SequenceContainsAnalysesWithoutChannels", resourceCulture);
            }
        }
        
        public static string PeripheryPageEx_SetupColumns {
            get {
                return ResourceManager.GetString("PeripheryPageEx_SetupColumns", resourceCulture);
            }
        }
        
        public static string PeripheryPageEx_Start {
            get {
                return ResourceManager.GetString("PeripheryPageEx_Start", resourceCulture);
            }
        }
        
        public static string PeripheryPageEx_Stop {
            get {
                return ResourceManager.GetString("PeripheryPageEx_Stop", resourceCulture);
            }
        }
        
        public static string PeripheryPageEx_WrongSettings {
            get {
                return ResourceManager.GetString("PeripheryPageEx_WrongSettings", resourceCulture);
            }
        }
        
        public static string PeripheryPageExternalControl_CommandStartSequencesExecuted {
            get {
                return ResourceManager.GetString("PeripheryPageExternalControl_CommandStartSequencesExecuted", resourceCulture);
            }
        }
        
        public static string PeripheryPageExternalControl_CommandStopConfirmation {
            get {
                return ResourceManager.GetString("PeripheryPageExternalControl_CommandStopConfirmation", resourceCulture);
            }
        }
        
        public static string PeripheryPageExternalControl_ExtCommandsAndSettings {
            get {
                return ResourceManager.GetString("PeripheryPageExternalControl_ExtCommandsAndSettings", resourceCulture);
            }
        }
        
        public static string PeripheryPageExternalControl_StopAnalysis {
            get {
                return ResourceManager.GetString("PeripheryPageExternalControl_StopAnalysis", resourceCulture);
            }
        }
        
        public static string PeripheryPageExternalControl_TurnOffAtTheEndOfPlan {
            get {
                return ResourceManager.GetString("PeripheryPageExternalControl_TurnOffAtTheEndOfPlan", resourceCulture);
            }
        }
        
        public static string PeripheryPageExternalControl_TurnOffChromatograph {
            get {
                return ResourceManager.GetString("PeripheryPageExternalControl_TurnOffChromatograph", resourceCulture);
            }
        }
        
        public static string PeripheryPageExternalControl_TurnOffComputer {
            get {
                return ResourceManager.GetString("PeripheryPageExternalControl_TurnOffComputer", resourceCulture);
            }
        }
        
        public static string PeripheryPortsControl_AD {
            get {
                return ResourceManager.GetString("PeripheryPortsControl_AD", resourceCulture);
            }
        }
        
        public static string PeripheryPortsControl_Parameter {
            get {
                return ResourceManager.GetString("PeripheryPortsControl_Parameter", resourceCulture);
            }
        }
        
        public static string PeripheryPortsControl_Value {
            get {
                return ResourceManager.GetString("PeripheryPortsControl_Value", resourceCulture);
            }
        }
        
        public static string PeripheryType_Periphery {
            get {
                return ResourceManager.GetString("PeripheryType_Periphery", resourceCulture);
            }
        }
        
        public static string PeripheryType_ValvesValco {
            get {
                return ResourceManager.GetString("PeripheryType_ValvesValco", resourceCulture);
            }
        }
        
        public static string PeripheryType_ValveValcoMulPos {
            get {
                return ResourceManager.GetString("PeripheryType_ValveValcoMulPos", resourceCulture);
            }
        }
        
        public static string PidDeviceControl_Flow {
            get {
                return ResourceManager.GetString("PidDeviceControl_Flow", resourceCulture);
            }
        }
        
        public static string PidDeviceControl_Temp {
            get {
                return ResourceManager.GetString("PidDeviceControl_Temp", resourceCulture);
            }
        }
        
        public static string PowerPage_CommandMSDStopExecuted {
            get {
                return ResourceManager.GetString("PowerPage_CommandMSDStopExecuted", resourceCulture);
            }
        }
        
        public static string PowerPage_CommandPumpStopExecuted {
            get {
                return ResourceManager.GetString("PowerPage_CommandPumpStopExecuted", resourceCulture);
            }
        }
        
        public static string PowerPage_CommandSleepExecuetd {
            get {
                return ResourceManager.GetString("PowerPage_CommandSleepExecuetd", resourceCulture);
            }
        }
        
        public static string PowerPage_Cooling {
            get {
                return ResourceManager.GetString("PowerPage_Cooling", resourceCulture);
            }
        }
        
        public static string PowerPage_PumpStop {
            get {
                return ResourceManager.GetString("PowerPage_PumpStop", resourceCulture);
            }
        }
        
        public static string PowerPage_Reboot {
            get {
                return ResourceManager.GetString("PowerPage_Reboot", resourceCulture);
            }
        }
        
        public static string PowerPage_RebootChromatograph {
            get {
                return ResourceManager.GetString("PowerPage_RebootChromatograph", resourceCulture);
            }
        }
        
        public static string PowerPage_SleepMode {
            get {
                return ResourceManager.GetString("PowerPage_SleepMode", resourceCulture);
            }
        }
        
        public static string PowerPage_StopMSD {
            get {
                return ResourceManager.GetString("PowerPage_StopMSD", resourceCulture);
            }
        }
        
        public static string PowerPage_SwitchOff {
            get {
                return ResourceManager.GetString("PowerPage_SwitchOff", resourceCulture);
            }
        }
        
        public static string PowerPage_SwitchOffChromatograph {
            get {
                return ResourceManager.GetString("PowerPage_SwitchOffChromatograph", resourceCulture);
            }
        }
        
        public static string PowerPage_WakeUpTime {
            get {
                return ResourceManager.GetString("PowerPage_WakeUpTime", resourceCulture);
            }
        }
        
        public static string PrivilegesElevationNeeded {
            get {
                return ResourceManager.GetString("PrivilegesElevationNeeded", resourceCulture);
            }
        }
        
        public static string ProfilesPage_Connect {
            get {
                return ResourceManager.GetString("ProfilesPage_Connect", resourceCulture);
            }
        }
        
        public static string ProfilesPageEx_Connect {
            get {
                return ResourceManager.GetString("ProfilesPageEx_Connect", resourceCulture);
            }
        }
        
        public static string ProfilesPageEx_Disconnect {
            get {
                return ResourceManager.GetString("ProfilesPageEx_Disconnect", resourceCulture);
            }
        }
        
        public static string ProgControl_Edit {
            get {
                return ResourceManager.GetString("ProgControl_Edit", resourceCulture);
            }
        }
        
        public static string ProgParamsEditor_Parameter {
            get {
                return ResourceManager.GetString("ProgParamsEditor_Parameter", resourceCulture);
            }
        }
        
        public static string ProgParamsEditor_Value {
            get {
                return ResourceManager.GetString("ProgParamsEditor_Value", resourceCulture);
            }
        }
        
        public static string ProgrammableParamsControl_Blowing {
            get {
                return ResourceManager.GetString("ProgrammableParamsControl_Blowing", resourceCulture);
            }
        }
        
        public static string ProgrammableParamsControl_PreLaunch {
            get {
                return ResourceManager.GetString("ProgrammableParamsControl_PreLaunch", resourceCulture);
            }
        }
        
        public static string RControl_MeasuredAt0 {
            get {
                return ResourceManager.GetString("RControl_MeasuredAt0", resourceCulture);
            }
        }
        
        public static string RControl_MeasuredAt10 {
            get {
                return ResourceManager.GetString("RControl_MeasuredAt10", resourceCulture);
            }
        }
        
        public static string RControl_MeasuredAt100 {
            get {
                return ResourceManager.GetString("RControl_MeasuredAt100", resourceCulture);
            }
        }
        
        public static string RControl_MeasuredAt30 {
            get {
                return ResourceManager.GetString("RControl_MeasuredAt30", resourceCulture);
            }
        }
        
        public static string RemoveDeviceDummy_RemoveAll {
            get {
                return ResourceManager.GetString("RemoveDeviceDummy_RemoveAll", resourceCulture);
            }
        }
        
        public static string ResetServiceOperation {
            get {
                return ResourceManager.GetString("ResetServiceOperation", resourceCulture);
            }
        }
        
        public static string RVDeviceControl_Position {
            get {
                return ResourceManager.GetString("RVDeviceControl_Position", resourceCulture);
            }
        }
        
        public static string SampleNameTooltip {
            get {
                return ResourceManager.GetString("SampleNameTooltip", resourceCulture);
            }
        }
        
        public static string SamplerPlugin_Name {
            get {
                return ResourceManager.GetString("SamplerPlugin_Name", resourceCulture);
            }
        }
        
        public static string SaveColumnConfig {
            get {
                return ResourceManager.GetString("SaveColumnConfig", resourceCulture);
            }
        }
        
        public static string SaveConfigPage_Chromatograph {
            get {
                return ResourceManager.GetString("SaveConfigPage_Chromatograph", resourceCulture);
            }
        }
        
        public static string SaveConfigPage_File {
            get {
                return ResourceManager.GetString("SaveConfigPage_File", resourceCulture);
            }
        }
        
        public static string SaveConfigPage_SaveConfig {
            get {
                return ResourceManager.GetString("SaveConfigPage_SaveConfig", resourceCulture);
            }
        }
        
        public static string SaveConfigPage_SaveToChromatograph {
            get {
                return ResourceManager.GetString("SaveConfigPage_SaveToChromatograph", resourceCulture);
            }
        }
        
        public static string SaveConfigPage_SaveToFile {
            get {
                return ResourceManager.GetString("SaveConfigPage_SaveToFile", resourceCulture);
            }
        }
        
        public static string SaveMethodLog {
            get {
                return ResourceManager.GetString("SaveMethodLog", resourceCulture);
            }
        }
        
        public static string SaveModePage_AddToFavorites {
            get {
                return ResourceManager.GetString("SaveModePage_AddToFavorites", resourceCulture);
            }
        }
        
        public static string SaveModePage_Chromatograph {
            get {
                return ResourceManager.GetString("SaveModePage_Chromatograph", resourceCulture);
            }
        }
        
        public static string SaveModePage_CommandMethodSave {
            get {
                return ResourceManager.GetString("SaveModePage_CommandMethodSave", resourceCulture);
            }
        }
        
        public static string SaveModePage_ConfigAndExprt {
            get {
                return ResourceManager.GetString("SaveModePage_ConfigAndExprt", resourceCulture);
            }
        }
        
        public static string SaveModePage_Create {
            get {
                return ResourceManager.GetString("SaveModePage_Create", resourceCulture);
            }
        }
        
        public static string SaveModePage_Delete {
            get {
                return ResourceManager.GetString("SaveModePage_Delete", resourceCulture);
            }
        }
        
        public static string SaveModePage_Expert {
            get {
                return ResourceManager.GetString("SaveModePage_Expert", resourceCulture);
            }
        }
        
        public static string SaveModePage_GetNewMethodName {
            get {
                return ResourceManager.GetString("SaveModePage_GetNewMethodName", resourceCulture);
            }
        }
        
        public static string SaveModePage_MergeChannelsAndSave {
            get {
                return ResourceManager.GetString("SaveModePage_MergeChannelsAndSave", resourceCulture);
            }
        }
        
        public static string SaveModePage_Mode {
            get {
                return ResourceManager.GetString("SaveModePage_Mode", resourceCulture);
            }
        }
        
        public static string SaveModePage_ModeAndConfig {
            get {
                return ResourceManager.GetString("SaveModePage_ModeAndConfig", resourceCulture);
            }
        }
        
        public static string SaveModePage_PC {
            get {
                return ResourceManager.GetString("SaveModePage_PC", resourceCulture);
            }
        }
        
        public static string SaveModePage_Save {
            get {
                return ResourceManager.GetString("SaveModePage_Save", resourceCulture);
            }
        }
        
        public static string SavePlanLog {
            get {
                return ResourceManager.GetString("SavePlanLog", resourceCulture);
            }
        }
        
        public static string SchedulerPage_StopCurrentAnalysis {
            get {
                return ResourceManager.GetString("SchedulerPage_StopCurrentAnalysis", resourceCulture);
            }
        }
        
        public static string SchedulerPage_WaitAnalysisCompletion {
            get {
                return ResourceManager.GetString("SchedulerPage_WaitAnalysisCompletion", resourceCulture);
            }
        }
        
        public static string SchedulerPause {
            get {
                return ResourceManager.GetString("SchedulerPause", resourceCulture);
            }
        }
        
        public static string SchedulerStop {
            get {
                return ResourceManager.GetString("SchedulerStop", resourceCulture);
            }
        }
        
        public static string SchedulerType {
            get {
                return ResourceManager.GetString("SchedulerType", resourceCulture);
            }
        }
        
        public static string SelectFile {
            get {
                return ResourceManager.GetString("SelectFile", resourceCulture);
            }
        }
        
        public static string SequenceChanged {
            get {
                return ResourceManager.GetString("SequenceChanged", resourceCulture);
            }
        }
        
        public static string SequenceChangedSave {
            get {
                return ResourceManager.GetString("SequenceChangedSave", resourceCulture);
            }
        }
        
        public static string ServiceOperationPage_AddEvent {
            get {
                return ResourceManager.GetString("ServiceOperationPage_AddEvent", resourceCulture);
            }
        }
        
        public static string ServiceOperationPage_AddOperation {
            get {
                return ResourceManager.GetString("ServiceOperationPage_AddOperation", resourceCulture);
            }
        }
        
        public static string ServiceOperationPage_CreateOperation {
            get {
                return ResourceManager.GetString("ServiceOperationPage_CreateOperation", resourceCulture);
            }
        }
        
        public static string ServiceOperationPage_RemoveOperation {
            get {
                return ResourceManager.GetString("ServiceOperationPage_RemoveOperation", resourceCulture);
            }
        }
        
        public static string ServiceOperationPage_Save {
            get {
                return ResourceManager.GetString("ServiceOperationPage_Save", resourceCulture);
            }
        }
        
        public static string ServiceOperationPage_Start {
            get {
                return ResourceManager.GetString("ServiceOperationPage_Start", resourceCulture);
            }
        }
        
        public static string ServiceOperationPage_Stop {
            get {
                return ResourceManager.GetString("ServiceOperationPage_Stop", resourceCulture);
            }
        }
        
        public static string ServiceOperationsPage_SelectOperation {
            get {
                return ResourceManager.GetString("ServiceOperationsPage_SelectOperation", resourceCulture);
            }
        }
        
        public static string ServiceOperationStartLog {
            get {
                return ResourceManager.GetString("ServiceOperationStartLog", resourceCulture);
            }
        }
        
        public static string SettingsControl_CorrectFrequency {
            get {
                return ResourceManager.GetString("SettingsControl_CorrectFrequency", resourceCulture);
            }
        }
        
        public static string SettingsControl_CorrectFrequencyForIntegrables {
            get {
                return ResourceManager.GetString("SettingsControl_CorrectFrequencyForIntegrables", resourceCulture);
            }
        }
        
        public static string SettingsControl_FontSize {
            get {
                return ResourceManager.GetString("SettingsControl_FontSize", resourceCulture);
            }
        }
        
        public static string SettingsControl_InformSequenceChanged {
            get {
                return ResourceManager.GetString("SettingsControl_InformSequenceChanged", resourceCulture);
            }
        }
        
        public static string SettingsControl_MemoryControl {
            get {
                return ResourceManager.GetString("SettingsControl_MemoryControl", resourceCulture);
            }
        }
        
        public static string SettingsControl_TimeFormat {
            get {
                return ResourceManager.GetString("SettingsControl_TimeFormat", resourceCulture);
            }
        }
        
        public static string ShowAnalytic {
            get {
                return ResourceManager.GetString("ShowAnalytic", resourceCulture);
            }
        }
        
        public static string ShowAnalyticAtStartAnalysis {
            get {
                return ResourceManager.GetString("ShowAnalyticAtStartAnalysis", resourceCulture);
            }
        }
        
        public static string ShowAnalyticAtStartup {
            get {
                return ResourceManager.GetString("ShowAnalyticAtStartup", resourceCulture);
            }
        }
        
        public static string ShowIntegrableOnly {
            get {
                return ResourceManager.GetString("ShowIntegrableOnly", resourceCulture);
            }
        }
        
        public static string ShutDown {
            get {
                return ResourceManager.GetString("ShutDown", resourceCulture);
            }
        }
        
        public static string ShutdownDelay {
            get {
                return ResourceManager.GetString("ShutdownDelay", resourceCulture);
            }
        }
        
        public static string SoftwareReboot {
            get {
                return ResourceManager.GetString("SoftwareReboot", resourceCulture);
            }
        }
        
        public static string StartChannel {
            get {
                return ResourceManager.GetString("StartChannel", resourceCulture);
            }
        }
        
        public static string StartChannelControl_StageTime {
            get {
                return ResourceManager.GetString("StartChannelControl_StageTime", resourceCulture);
            }
        }
        
        public static string StartChannelControl_Start {
            get {
                return ResourceManager.GetString("StartChannelControl_Start", resourceCulture);
            }
        }
        
        public static string StartChannelControl_Stop {
            get {
                return ResourceManager.GetString("StartChannelControl_Stop", resourceCulture);
            }
        }
        
        public static string StartChannelControl_StopCommandConfirmation {
            get {
                return ResourceManager.GetString("StartChannelControl_StopCommandConfirmation", resourceCulture);
            }
        }
        
        public static string StartChannelControlRunAnalytic {
            get {
                return ResourceManager.GetString("StartChannelControlRunAnalytic", resourceCulture);
            }
        }
        
        public static string StartScheduler {
            get {
                return ResourceManager.GetString("StartScheduler", resourceCulture);
            }
        }
        
        public static string StartStopControl {
            get {
                return ResourceManager.GetString("StartStopControl", resourceCulture);
            }
        }
        
        public static string StatePage_AddFilter {
            get {
                return ResourceManager.GetString("StatePage_AddFilter", resourceCulture);
            }
        }
        
        public static string StatePage_AllowFirmware {
            get {
                return ResourceManager.GetString("StatePage_AllowFirmware", resourceCulture);
            }
        }
        
        public static string StatePage_Diagnostics {
            get {
                return ResourceManager.GetString("StatePage_Diagnostics", resourceCulture);
            }
        }
        
        public static string StatePage_FileTransfering {
            get {
                return ResourceManager.GetString("StatePage_FileTransfering", resourceCulture);
            }
        }
        
        public static string StatePage_Firmware {
            get {
                return ResourceManager.GetString("StatePage_Firmware", resourceCulture);
            }
        }
        
        public static string StatePage_Firmwares {
            get {
                return ResourceManager.GetString("StatePage_Firmwares", resourceCulture);
            }
        }
        
        public static string StatePage_Log {
            get {
                return ResourceManager.GetString("StatePage_Log", resourceCulture);
            }
        }
        
        public static string StatePage_Maintenance {
            get {
                return ResourceManager.GetString("StatePage_Maintenance", resourceCulture);
            }
        }
        
        public static string StatePage_Parameter {
            get {
                return ResourceManager.GetString("StatePage_Parameter", resourceCulture);
            }
        }
        
        public static string StatePage_Passport {
            get {
                return ResourceManager.GetString("StatePage_Passport", resourceCulture);
            }
        }
        
        public static string StatePage_SeparatedMode {
            get {
                return ResourceManager.GetString("StatePage_SeparatedMode", resourceCulture);
            }
        }
        
        public static string StatePage_Settings {
            get {
                return ResourceManager.GetString("StatePage_Settings", resourceCulture);
            }
        }
        
        public static string StatePage_Signal {
            get {
                return ResourceManager.GetString("StatePage_Signal", resourceCulture);
            }
        }
        
        public static string StatePage_State {
            get {
                return ResourceManager.GetString("StatePage_State", resourceCulture);
            }
        }
        
        public static string StatePage_Time {
            get {
                return ResourceManager.GetString("StatePage_Time", resourceCulture);
            }
        }
        
        public static string StatePage_UploadFirmware {
            get {
                return ResourceManager.GetString("StatePage_UploadFirmware", resourceCulture);
            }
        }
        
        public static string StatePage_Versions {
            get {
                return ResourceManager.GetString("StatePage_Versions", resourceCulture);
            }
        }
        
        public static string StatePageExtxternalControl_ValvesForcedSwitch {
            get {
                return ResourceManager.GetString("StatePageExtxternalControl_ValvesForcedSwitch", resourceCulture);
            }
        }
        
        public static string StopOfTheServiceOperationLog {
            get {
                return ResourceManager.GetString("StopOfTheServiceOperationLog", resourceCulture);
            }
        }
        
        public static string StopScheduler {
            get {
                return ResourceManager.GetString("StopScheduler", resourceCulture);
            }
        }
        
        public static string TaskManagerStatusControl_GetStatus {
            get {
                return ResourceManager.GetString("TaskManagerStatusControl_GetStatus", resourceCulture);
            }
        }
        
        public static string TcdDeviceControl_Blow {
            get {
                return ResourceManager.GetString("TcdDeviceControl_Blow", resourceCulture);
            }
        }
        
        public static string TcdDeviceControl_ComparisionGas {
            get {
                return ResourceManager.GetString("TcdDeviceControl_ComparisionGas", resourceCulture);
            }
        }
        
        public static string TemperatureControl_Temperature {
            get {
                return ResourceManager.GetString("TemperatureControl_Temperature", resourceCulture);
            }
        }
        
        public static string TemperatureControl_Time {
            get {
                return ResourceManager.GetString("TemperatureControl_Time", resourceCulture);
            }
        }
        
        public static string Timeout {
            get {
                return ResourceManager.GetString("Timeout", resourceCulture);
            }
        }
        
        public static string TitleConverter_Panel {
            get {
                return ResourceManager.GetString("TitleConverter_Panel", resourceCulture);
            }
        }
        
        public static string TransferredMethodLog {
            get {
                return ResourceManager.GetString("TransferredMethodLog", resourceCulture);
            }
        }
        
        public static string TransitionToNewScheduler {
            get {
                return ResourceManager.GetString("TransitionToNewScheduler", resourceCulture);
            }
        }
        
        public static string TrialDays {
            get {
                return ResourceManager.GetString("TrialDays", resourceCulture);
            }
        }
        
        public static string ValcoValveControl_Position {
            get {
                return ResourceManager.GetString("ValcoValveControl_Position", resourceCulture);
            }
        }
        
        public static string Value {
            get {
                return ResourceManager.GetString("Value", resourceCulture);
            }
        }
        
        public static string ValveControl_InitialPosition {
            get {
                return ResourceManager.GetString("ValveControl_InitialPosition", resourceCulture);
            }
        }
        
        public static string ValveControl_Parameter {
            get {
                return ResourceManager.GetString("ValveControl_Parameter", resourceCulture);
            }
        }
        
        public static string ValveControl_Position {
            get {
                return ResourceManager.GetString("ValveControl_Position", resourceCulture);
            }
        }
        
        public static string ValveControl_Time {
            get {
                return ResourceManager.GetString("ValveControl_Time", resourceCulture);
            }
        }
        
        public static string ValveControl_Value {
            get {
                return ResourceManager.GetString("ValveControl_Value", resourceCulture);
            }
        }
        
        public static string ValveParams_Switch {
            get {
                return ResourceManager.GetString("ValveParams_Switch", resourceCulture);
            }
        }
        
        public static string ValveParams_Time {
            get {
                return ResourceManager.GetString("ValveParams_Time", resourceCulture);
            }
        }
        
        public static string ValvePosition_PositionA {
            get {
                return ResourceManager.GetString("ValvePosition_PositionA", resourceCulture);
            }
        }
        
        public static string ValvePosition_PositionB {
            get {
                return ResourceManager.GetString("ValvePosition_PositionB", resourceCulture);
            }
        }
        
        public static string ValveType_Membrane {
            get {
                return ResourceManager.GetString("ValveType_Membrane", resourceCulture);
            }
        }
        
        public static string ValveType_Piston {
            get {
                return ResourceManager.GetString("ValveType_Piston", resourceCulture);
            }
        }
        
        public static string ValveType_Rotary {
            get {
                return ResourceManager.GetString("ValveType_Rotary", resourceCulture);
            }
        }
        
        public static string VDeviceControl_Position {
            get {
                return ResourceManager.GetString("VDeviceControl_Position", resourceCulture);
            }
        }
        
        public static string VersionInfo {
            get {
                return ResourceManager.GetString("VersionInfo", resourceCulture);
            }
        }
        
        public static string WatchDog {
            get {
                return ResourceManager.GetString("WatchDog", resourceCulture);
            }
        }
    }
}
