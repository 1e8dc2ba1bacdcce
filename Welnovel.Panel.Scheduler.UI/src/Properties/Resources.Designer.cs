namespace Welnovel.Panel.Scheduler.UI.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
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
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Panel.Scheduler.UI.Properties.Resources", typeof(Resources).Assembly);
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
        
        public static string Activity {
            get {
                return ResourceManager.GetString("Activity", resourceCulture);
            }
        }
        
        public static string Add5Analyzes {
            get {
                return ResourceManager.GetString("Add5Analyzes", resourceCulture);
            }
        }
        
        public static string AddAnalysis {
            get {
                return ResourceManager.GetString("AddAnalysis", resourceCulture);
            }
        }
        
        public static string AddFromClipBoard {
            get {
                return ResourceManager.GetString("AddFromClipBoard", resourceCulture);
            }
        }
        
        public static string AddGroupActions {
            get {
                return ResourceManager.GetString("AddGroupActions", resourceCulture);
            }
        }
        
        public static string AddNAnalyzes {
            get {
                return ResourceManager.GetString("AddNAnalyzes", resourceCulture);
            }
        }
        
        public static string AddSection {
            get {
                return ResourceManager.GetString("AddSection", resourceCulture);
            }
        }
        
        public static string AddSequence {
            get {
                return ResourceManager.GetString("AddSequence", resourceCulture);
            }
        }
        
        public static string AddSession {
            get {
                return ResourceManager.GetString("AddSession", resourceCulture);
            }
        }
        
        public static string AddSingleActions {
            get {
                return ResourceManager.GetString("AddSingleActions", resourceCulture);
            }
        }
        
        public static string AddTAsks {
            get {
                return ResourceManager.GetString("AddTAsks", resourceCulture);
            }
        }
        
        public static string Analyses {
            get {
                return ResourceManager.GetString("Analyses", resourceCulture);
            }
        }
        
        public static string AnalysisTime {
            get {
                return ResourceManager.GetString("AnalysisTime", resourceCulture);
            }
        }
        
        public static string Analyst {
            get {
                return ResourceManager.GetString("Analyst", resourceCulture);
            }
        }
        
        public static string As {
            get {
                return ResourceManager.GetString("As", resourceCulture);
            }
        }
        
        public static string As1 {
            get {
                return ResourceManager.GetString("As1", resourceCulture);
            }
        }
        
        public static string As2 {
            get {
                return ResourceManager.GetString("As2", resourceCulture);
            }
        }
        
        public static string As3 {
            get {
                return ResourceManager.GetString("As3", resourceCulture);
            }
        }
        
        public static string AUX {
            get {
                return ResourceManager.GetString("AUX", resourceCulture);
            }
        }
        
        public static string ByReadiness {
            get {
                return ResourceManager.GetString("ByReadiness", resourceCulture);
            }
        }
        
        public static string ByTime {
            get {
                return ResourceManager.GetString("ByTime", resourceCulture);
            }
        }
        
        public static string CalculationError {
            get {
                return ResourceManager.GetString("CalculationError", resourceCulture);
            }
        }
        
        public static string CalibrationLevel {
            get {
                return ResourceManager.GetString("CalibrationLevel", resourceCulture);
            }
        }
        
        public static string CalibrationUnaaceptable {
            get {
                return ResourceManager.GetString("CalibrationUnaaceptable", resourceCulture);
            }
        }
        
        public static string CaommandSavePlan {
            get {
                return ResourceManager.GetString("CaommandSavePlan", resourceCulture);
            }
        }
        
        public static string Channels {
            get {
                return ResourceManager.GetString("Channels", resourceCulture);
            }
        }
        
        public static string CheckCalibrationAcceptability {
            get {
                return ResourceManager.GetString("CheckCalibrationAcceptability", resourceCulture);
            }
        }
        
        public static string Clone {
            get {
                return ResourceManager.GetString("Clone", resourceCulture);
            }
        }
        
        public static string CollapseAll {
            get {
                return ResourceManager.GetString("CollapseAll", resourceCulture);
            }
        }
        
        public static string ColumnsVisibility {
            get {
                return ResourceManager.GetString("ColumnsVisibility", resourceCulture);
            }
        }
        
        public static string CommandLoadPlan {
            get {
                return ResourceManager.GetString("CommandLoadPlan", resourceCulture);
            }
        }
        
        public static string Comment {
            get {
                return ResourceManager.GetString("Comment", resourceCulture);
            }
        }
        
        public static string Comments {
            get {
                return ResourceManager.GetString("Comments", resourceCulture);
            }
        }
        
        public static string Connection {
            get {
                return ResourceManager.GetString("Connection", resourceCulture);
            }
        }
        
        public static string ContinueCalibration {
            get {
                return ResourceManager.GetString("ContinueCalibration", resourceCulture);
            }
        }
        
        public static string Copy {
            get {
                return ResourceManager.GetString("Copy", resourceCulture);
            }
        }
        
        public static string CreateMethod {
            get {
                return ResourceManager.GetString("CreateMethod", resourceCulture);
            }
        }
        
        public static string Cycle {
            get {
                return ResourceManager.GetString("Cycle", resourceCulture);
            }
        }
        
        public static string DalayBeforeTaskRun {
            get {
                return ResourceManager.GetString("DalayBeforeTaskRun", resourceCulture);
            }
        }
        
        public static string Default {
            get {
                return ResourceManager.GetString("Default", resourceCulture);
            }
        }
        
        public static string DefaultConnection {
            get {
                return ResourceManager.GetString("DefaultConnection", resourceCulture);
            }
        }
        
        public static string DefaultDevice {
            get {
                return ResourceManager.GetString("DefaultDevice", resourceCulture);
            }
        }
        
        public static string DefaultPlugin {
            get {
                return ResourceManager.GetString("DefaultPlugin", resourceCulture);
            }
        }
        
        public static string DelayBeforeTaskStartTime {
            get {
                return ResourceManager.GetString("DelayBeforeTaskStartTime", resourceCulture);
            }
        }
        
        public static string DeleteSection {
            get {
                return ResourceManager.GetString("DeleteSection", resourceCulture);
            }
        }
        
        public static string Desynchronize {
            get {
                return ResourceManager.GetString("Desynchronize", resourceCulture);
            }
        }
        
        public static string Dilution {
            get {
                return ResourceManager.GetString("Dilution", resourceCulture);
            }
        }
        
        public static string Enable {
            get {
                return ResourceManager.GetString("Enable", resourceCulture);
            }
        }
        
        public static string EventEditAbility {
            get {
                return ResourceManager.GetString("EventEditAbility", resourceCulture);
            }
        }
        
        public static string ExpandAll {
            get {
                return ResourceManager.GetString("ExpandAll", resourceCulture);
            }
        }
        
        public static string Extension {
            get {
                return ResourceManager.GetString("Extension", resourceCulture);
            }
        }
        
        public static string ExtensionSettings {
            get {
                return ResourceManager.GetString("ExtensionSettings", resourceCulture);
            }
        }
        
        public static string FillDown {
            get {
                return ResourceManager.GetString("FillDown", resourceCulture);
            }
        }
        
        public static string FillIncrement {
            get {
                return ResourceManager.GetString("FillIncrement", resourceCulture);
            }
        }
        
        public static string GraduationLevelsProvider_Level {
            get {
                return ResourceManager.GetString("GraduationLevelsProvider_Level", resourceCulture);
            }
        }
        
        public static string GraduationLevelsProvider_NoLevel {
            get {
                return ResourceManager.GetString("GraduationLevelsProvider_NoLevel", resourceCulture);
            }
        }
        
        public static string IdentifyGroupBySampleName {
            get {
                return ResourceManager.GetString("IdentifyGroupBySampleName", resourceCulture);
            }
        }
        
        public static string InletNumber {
            get {
                return ResourceManager.GetString("InletNumber", resourceCulture);
            }
        }
        
        public static string InstrumentMethod {
            get {
                return ResourceManager.GetString("InstrumentMethod", resourceCulture);
            }
        }
        
        public static string Last {
            get {
                return ResourceManager.GetString("Last", resourceCulture);
            }
        }
        
        public static string LoadFromFile {
            get {
                return ResourceManager.GetString("LoadFromFile", resourceCulture);
            }
        }
        
        public static string LockEditor {
            get {
                return ResourceManager.GetString("LockEditor", resourceCulture);
            }
        }
        
        public static string Log {
            get {
                return ResourceManager.GetString("Log", resourceCulture);
            }
        }
        
        public static string MenuItem_Add1Analysis {
            get {
                return ResourceManager.GetString("MenuItem.Add1Analysis", resourceCulture);
            }
        }
        
        public static string Message {
            get {
                return ResourceManager.GetString("Message", resourceCulture);
            }
        }
        
        public static string Mode {
            get {
                return ResourceManager.GetString("Mode", resourceCulture);
            }
        }
        
        public static string ModeFileNotFound {
            get {
                return ResourceManager.GetString("ModeFileNotFound", resourceCulture);
            }
        }
        
        public static string MsdSetup_Action {
            get {
                return ResourceManager.GetString("MsdSetup_Action", resourceCulture);
            }
        }
        
        public static string MsdSetup_ErrorAction {
            get {
                return ResourceManager.GetString("MsdSetup_ErrorAction", resourceCulture);
            }
        }
        
        public static string MsdSetup_Notification {
            get {
                return ResourceManager.GetString("MsdSetup_Notification", resourceCulture);
            }
        }
        
        public static string MsdSetup_NotificationsSetup {
            get {
                return ResourceManager.GetString("MsdSetup_NotificationsSetup", resourceCulture);
            }
        }
        
        public static string MsdSetup_Recipients {
            get {
                return ResourceManager.GetString("MsdSetup_Recipients", resourceCulture);
            }
        }
        
        public static string MsdSetup_Settings {
            get {
                return ResourceManager.GetString("MsdSetup_Settings", resourceCulture);
            }
        }
        
        public static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        public static string Normative {
            get {
                return ResourceManager.GetString("Normative", resourceCulture);
            }
        }
        
        public static string Of {
            get {
                return ResourceManager.GetString("Of", resourceCulture);
            }
        }
        
        public static string Passport {
            get {
                return ResourceManager.GetString("Passport", resourceCulture);
            }
        }
        
        public static string Paste {
            get {
                return ResourceManager.GetString("Paste", resourceCulture);
            }
        }
        
        public static string PlanLoading {
            get {
                return ResourceManager.GetString("PlanLoading", resourceCulture);
            }
        }
        
        public static string PlanSaving {
            get {
                return ResourceManager.GetString("PlanSaving", resourceCulture);
            }
        }
        
        public static string Plugin {
            get {
                return ResourceManager.GetString("Plugin", resourceCulture);
            }
        }
        
        public static string Pressure1 {
            get {
                return ResourceManager.GetString("Pressure1", resourceCulture);
            }
        }
        
        public static string Pressure2 {
            get {
                return ResourceManager.GetString("Pressure2", resourceCulture);
            }
        }
        
        public static string Project {
            get {
                return ResourceManager.GetString("Project", resourceCulture);
            }
        }
        
        public static string Purpose {
            get {
                return ResourceManager.GetString("Purpose", resourceCulture);
            }
        }
        
        public static string RebootInstrument {
            get {
                return ResourceManager.GetString("RebootInstrument", resourceCulture);
            }
        }
        
        public static string RebootOs {
            get {
                return ResourceManager.GetString("RebootOs", resourceCulture);
            }
        }
        
        public static string Remaining {
            get {
                return ResourceManager.GetString("Remaining", resourceCulture);
            }
        }
        
        public static string RemoveAnalysis {
            get {
                return ResourceManager.GetString("RemoveAnalysis", resourceCulture);
            }
        }
        
        public static string RemoveEvent {
            get {
                return ResourceManager.GetString("RemoveEvent", resourceCulture);
            }
        }
        
        public static string RemoveGroupActions {
            get {
                return ResourceManager.GetString("RemoveGroupActions", resourceCulture);
            }
        }
        
        public static string RemoveSelectedTasks {
            get {
                return ResourceManager.GetString("RemoveSelectedTasks", resourceCulture);
            }
        }
        
        public static string RemoveSession {
            get {
                return ResourceManager.GetString("RemoveSession", resourceCulture);
            }
        }
        
        public static string RemoveSingleActions {
            get {
                return ResourceManager.GetString("RemoveSingleActions", resourceCulture);
            }
        }
        
        public static string RepeatAnalysis {
            get {
                return ResourceManager.GetString("RepeatAnalysis", resourceCulture);
            }
        }
        
        public static string RepeatDelay {
            get {
                return ResourceManager.GetString("RepeatDelay", resourceCulture);
            }
        }
        
        public static string RestartSchedulerAtConnectionLost {
            get {
                return ResourceManager.GetString("RestartSchedulerAtConnectionLost", resourceCulture);
            }
        }
        
        public static string Result {
            get {
                return ResourceManager.GetString("Result", resourceCulture);
            }
        }
        
        public static string RetransferMode {
            get {
                return ResourceManager.GetString("RetransferMode", resourceCulture);
            }
        }
        
        public static string RetransferModeIfNotReady {
            get {
                return ResourceManager.GetString("RetransferModeIfNotReady", resourceCulture);
            }
        }
        
        public static string RunImmediatelly {
            get {
                return ResourceManager.GetString("RunImmediatelly", resourceCulture);
            }
        }
        
        public static string RunOnce {
            get {
                return ResourceManager.GetString("RunOnce", resourceCulture);
            }
        }
        
        public static string Sample {
            get {
                return ResourceManager.GetString("Sample", resourceCulture);
            }
        }
        
        public static string Sampler {
            get {
                return ResourceManager.GetString("Sampler", resourceCulture);
            }
        }
        
        public static string SamplingDate {
            get {
                return ResourceManager.GetString("SamplingDate", resourceCulture);
            }
        }
        
        public static string SamplingPlace {
            get {
                return ResourceManager.GetString("SamplingPlace", resourceCulture);
            }
        }
        
        public static string SaveToFile {
            get {
                return ResourceManager.GetString("SaveToFile", resourceCulture);
            }
        }
        
        public static string SCWaitingTime {
            get {
                return ResourceManager.GetString("SCWaitingTime", resourceCulture);
            }
        }
        
        public static string Section {
            get {
                return ResourceManager.GetString("Section", resourceCulture);
            }
        }
        
        public static string SectionName {
            get {
                return ResourceManager.GetString("SectionName", resourceCulture);
            }
        }
        
        public static string Sessions {
            get {
                return ResourceManager.GetString("Sessions", resourceCulture);
            }
        }
        
        public static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }
        
        public static string Shutdown {
            get {
                return ResourceManager.GetString("Shutdown", resourceCulture);
            }
        }
        
        public static string SortEvents {
            get {
                return ResourceManager.GetString("SortEvents", resourceCulture);
            }
        }
        
        public static string Source {
            get {
                return ResourceManager.GetString("Source", resourceCulture);
            }
        }
        
        public static string Start {
            get {
                return ResourceManager.GetString("Start", resourceCulture);
            }
        }
        
        public static string Start1 {
            get {
                return ResourceManager.GetString("Start1", resourceCulture);
            }
        }
        
        public static string Start2 {
            get {
                return ResourceManager.GetString("Start2", resourceCulture);
            }
        }
        
        public static string Start3 {
            get {
                return ResourceManager.GetString("Start3", resourceCulture);
            }
        }
        
        public static string Start4 {
            get {
                return ResourceManager.GetString("Start4", resourceCulture);
            }
        }
        
        public static string Status {
            get {
                return ResourceManager.GetString("Status", resourceCulture);
            }
        }
        
        public static string StreamMode {
            get {
                return ResourceManager.GetString("StreamMode", resourceCulture);
            }
        }
        
        public static string Synchronization {
            get {
                return ResourceManager.GetString("Synchronization", resourceCulture);
            }
        }
        
        public static string Synchronize {
            get {
                return ResourceManager.GetString("Synchronize", resourceCulture);
            }
        }
        
        public static string TasksControl_AddAnalysisTask_Add {
            get {
                return ResourceManager.GetString("TasksControl_AddAnalysisTask_Add", resourceCulture);
            }
        }
        
        public static string TasksControl_AddAnalysisTask_AddTasks {
            get {
                return ResourceManager.GetString("TasksControl_AddAnalysisTask_AddTasks", resourceCulture);
            }
        }
        
        public static string TasksControl_AddAnalysisTask_Analyzes {
            get {
                return ResourceManager.GetString("TasksControl_AddAnalysisTask_Analyzes", resourceCulture);
            }
        }
        
        public static string TasksControl_MethodChanged {
            get {
                return ResourceManager.GetString("TasksControl_MethodChanged", resourceCulture);
            }
        }
        
        public static string TextBlock_Text {
            get {
                return ResourceManager.GetString("TextBlock.Text", resourceCulture);
            }
        }
        
        public static string Time {
            get {
                return ResourceManager.GetString("Time", resourceCulture);
            }
        }
        
        public static string TimeEventsPriority {
            get {
                return ResourceManager.GetString("TimeEventsPriority", resourceCulture);
            }
        }
        
        public static string TimeMin {
            get {
                return ResourceManager.GetString("TimeMin", resourceCulture);
            }
        }
        
        public static string TimeMinutes {
            get {
                return ResourceManager.GetString("TimeMinutes", resourceCulture);
            }
        }
        
        public static string TransferPassportParameters {
            get {
                return ResourceManager.GetString("TransferPassportParameters", resourceCulture);
            }
        }
        
        public static string TurnOffChromatograph {
            get {
                return ResourceManager.GetString("TurnOffChromatograph", resourceCulture);
            }
        }
        
        public static string TurnOffComputer {
            get {
                return ResourceManager.GetString("TurnOffComputer", resourceCulture);
            }
        }
        
        public static string UpdateMethod {
            get {
                return ResourceManager.GetString("UpdateMethod", resourceCulture);
            }
        }
        
        public static string UpgradeFirmware {
            get {
                return ResourceManager.GetString("UpgradeFirmware", resourceCulture);
            }
        }
        
        public static string Value {
            get {
                return ResourceManager.GetString("Value", resourceCulture);
            }
        }
        
        public static string Vial {
            get {
                return ResourceManager.GetString("Vial", resourceCulture);
            }
        }
        
        public static string Volume {
            get {
                return ResourceManager.GetString("Volume", resourceCulture);
            }
        }
        
        public static string WaitCalculationTimeHeader {
            get {
                return ResourceManager.GetString("WaitCalculationTimeHeader", resourceCulture);
            }
        }
        
        public static string WaitForCalculationComplete {
            get {
                return ResourceManager.GetString("WaitForCalculationComplete", resourceCulture);
            }
        }
        
        public static string WaitingTime {
            get {
                return ResourceManager.GetString("WaitingTime", resourceCulture);
            }
        }
    }
}
