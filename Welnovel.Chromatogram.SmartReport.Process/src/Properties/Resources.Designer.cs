namespace Welnovel.Chromatogram.SmartReport.Process.Properties {
    using System;
    
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    //1.0.0.0 с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Chromatogram.SmartReport.Process.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Переопределяет свойство CurrentUICulture текущего потока для всех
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
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string ChannelGraphic {
            get {
                return ResourceManager.GetString("ChannelGraphic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string ChromatogramGraphic {
            get {
                return ResourceManager.GetString("ChromatogramGraphic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ChromatogramGraphIcon {
            get {
                object obj = ResourceManager.GetObject("ChromatogramGraphIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;FastReport version=&quot;4.7.27&quot;&gt;
        ///  &lt;DotMatrixReport scriptlanguage=&quot;CSharp&quot; groupstartevent=&quot;0x00000008&quot; cropareaheight=&quot;1346.97&quot; cropareawidth=&quot;973.65&quot; unicode=&quot;true&quot; frxDeviceName=&quot;First Device&quot; frxPrintOnSheetWidth=&quot;400&quot; frxPrintOnSheetHeight=&quot;400&quot;&gt;
        ///    &lt;ScriptText&gt;using System;
        ///using System.Drawing;
        ///using System.Collections;
        ///using System.Windows.Forms;
        ///using System.Data;
        ///using System.Diagnostics;
        ///using FastReport;
        ///using FastReport.Data;
        ///using FastReport.Dialog;
        ///using FastReport.Barcode;
        ///using FastReport.Table;
        ///using FastReport.Utils;
        ///using FastReport.CrossView;
        ///using Welnovel.Chromatogram.SmartReport.Process.Utils;
        ///
        ///using System.Collections.Generic;
        ///
        ///namespace FastReport
        ///{
        ///  public class ReportS [остальное не показано]&quot;;.
        /// </summary>
        public static string DefaultSettings {
            get {
                return ResourceManager.GetString("DefaultSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap GraphIcon {
            get {
                object obj = ResourceManager.GetObject("GraphIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string Image {
            get {
                return ResourceManager.GetString("Image", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.Byte[].
        /// </summary>
        public static byte[] MainTemplate31 {
            get {
                object obj = ResourceManager.GetObject("MainTemplate31", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.Byte[].
        /// </summary>
        public static byte[] MasterMainPage {
            get {
                object obj = ResourceManager.GetObject("MasterMainPage", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string PageOrientation_Landscape {
            get {
                return ResourceManager.GetString("PageOrientation_Landscape", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string PageOrientation_Portrait {
            get {
                return ResourceManager.GetString("PageOrientation_Portrait", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string Plugin_Icon {
            get {
                return ResourceManager.GetString("Plugin_Icon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string Process_Calibration {
            get {
                return ResourceManager.GetString("Process_Calibration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string Process_Chromatotgram {
            get {
                return ResourceManager.GetString("Process_Chromatotgram", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string Process_ComponentSpectrum {
            get {
                return ResourceManager.GetString("Process_ComponentSpectrum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string Process_ExtraParams {
            get {
                return ResourceManager.GetString("Process_ExtraParams", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string Process_Groups {
            get {
                return ResourceManager.GetString("Process_Groups", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string Process_GroupsDetail {
            get {
                return ResourceManager.GetString("Process_GroupsDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string Process_InstrumentInfo {
            get {
                return ResourceManager.GetString("Process_InstrumentInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string Process_MsQual {
            get {
                return ResourceManager.GetString("Process_MsQual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string Process_Peaks {
            get {
                return ResourceManager.GetString("Process_Peaks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string Process_SampleInfo {
            get {
                return ResourceManager.GetString("Process_SampleInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string Process_Spectrum {
            get {
                return ResourceManager.GetString("Process_Spectrum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string Process_Standard {
            get {
                return ResourceManager.GetString("Process_Standard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string ProcessName {
            get {
                return ResourceManager.GetString("ProcessName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string ReportProcessor_SaveReport_CertificatePasswordProtected {
            get {
                return ResourceManager.GetString("ReportProcessor_SaveReport_CertificatePasswordProtected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string ReportProcessor_SaveReport_EnterPassword {
            get {
                return ResourceManager.GetString("ReportProcessor_SaveReport_EnterPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string ReportTemplateNotSelected {
            get {
                return ResourceManager.GetString("ReportTemplateNotSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string SampleInfoCombineDist {
            get {
                return ResourceManager.GetString("SampleInfoCombineDist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string SampleInfoCombineDistIstd {
            get {
                return ResourceManager.GetString("SampleInfoCombineDistIstd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string SampleInfoCombineDistIstdMass {
            get {
                return ResourceManager.GetString("SampleInfoCombineDistIstdMass", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string SampleInfoCombineDistK1 {
            get {
                return ResourceManager.GetString("SampleInfoCombineDistK1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string SampleInfoCombineDistTotalWeight {
            get {
                return ResourceManager.GetString("SampleInfoCombineDistTotalWeight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string SampleInfoCombineDistWeight {
            get {
                return ResourceManager.GetString("SampleInfoCombineDistWeight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string SampleInfoCombineSulfur {
            get {
                return ResourceManager.GetString("SampleInfoCombineSulfur", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string SampleInfoCombineSulfurAmbientPressure {
            get {
                return ResourceManager.GetString("SampleInfoCombineSulfurAmbientPressure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string SampleInfoCombineSulfurDensity {
            get {
                return ResourceManager.GetString("SampleInfoCombineSulfurDensity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string SampleInfoCombineSulfurSampleTempetature {
            get {
                return ResourceManager.GetString("SampleInfoCombineSulfurSampleTempetature", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string SampleInfoConditions {
            get {
                return ResourceManager.GetString("SampleInfoConditions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string SampleInfoSampler {
            get {
                return ResourceManager.GetString("SampleInfoSampler", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ShowImageIcon {
            get {
                object obj = ResourceManager.GetObject("ShowImageIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.Byte[].
        /// </summary>
        public static byte[] SlaveCalibration {
            get {
                object obj = ResourceManager.GetObject("SlaveCalibration", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.Byte[].
        /// </summary>
        public static byte[] SlaveComponentSpectrum {
            get {
                object obj = ResourceManager.GetObject("SlaveComponentSpectrum", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.Byte[].
        /// </summary>
        public static byte[] SlaveGraph {
            get {
                object obj = ResourceManager.GetObject("SlaveGraph", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.Byte[].
        /// </summary>
        public static byte[] SlaveInstrumentMethod {
            get {
                object obj = ResourceManager.GetObject("SlaveInstrumentMethod", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.Byte[].
        /// </summary>
        public static byte[] SlaveSampleInfo {
            get {
                object obj = ResourceManager.GetObject("SlaveSampleInfo", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.Byte[].
        /// </summary>
        public static byte[] SlaveSpectrum {
            get {
                object obj = ResourceManager.GetObject("SlaveSpectrum", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.Byte[].
        /// </summary>
        public static byte[] SlaveTableExtra {
            get {
                object obj = ResourceManager.GetObject("SlaveTableExtra", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.Byte[].
        /// </summary>
        public static byte[] SlaveTableGroup {
            get {
                object obj = ResourceManager.GetObject("SlaveTableGroup", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.Byte[].
        /// </summary>
        public static byte[] SlaveTableGroupDetail {
            get {
                object obj = ResourceManager.GetObject("SlaveTableGroupDetail", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.Byte[].
        /// </summary>
        public static byte[] SlaveTableMsQual {
            get {
                object obj = ResourceManager.GetObject("SlaveTableMsQual", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.Byte[].
        /// </summary>
        public static byte[] SlaveTablePeak {
            get {
                object obj = ResourceManager.GetObject("SlaveTablePeak", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string SmartReportFileTags_AnalysisDate {
            get {
                return ResourceManager.GetString("SmartReportFileTags_AnalysisDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string SmartReportFileTags_Analyst {
            get {
                return ResourceManager.GetString("SmartReportFileTags_Analyst", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string SmartReportFileTags_ReportDate {
            get {
                return ResourceManager.GetString("SmartReportFileTags_ReportDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string SmartReportFileTags_SampleName {
            get {
                return ResourceManager.GetString("SmartReportFileTags_SampleName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string SmartReportFileTags_SamplingDate {
            get {
                return ResourceManager.GetString("SmartReportFileTags_SamplingDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string SmartReportFileTags_SamplingPlace {
            get {
                return ResourceManager.GetString("SmartReportFileTags_SamplingPlace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string SmartReportMode_Design {
            get {
                return ResourceManager.GetString("SmartReportMode_Design", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string SmartReportMode_Preview {
            get {
                return ResourceManager.GetString("SmartReportMode_Preview", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string SmartReportMode_Print {
            get {
                return ResourceManager.GetString("SmartReportMode_Print", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string SmartReportMode_Save {
            get {
                return ResourceManager.GetString("SmartReportMode_Save", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string SmartReportSettings_ReportName {
            get {
                return ResourceManager.GetString("SmartReportSettings_ReportName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap SpectreIcon {
            get {
                object obj = ResourceManager.GetObject("SpectreIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string TablePeakPresets_AllPeaksAndComponents {
            get {
                return ResourceManager.GetString("TablePeakPresets_AllPeaksAndComponents", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string TablePeakPresets_AllPeaksOnChromatogram {
            get {
                return ResourceManager.GetString("TablePeakPresets_AllPeaksOnChromatogram", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string TablePeakPresets_OnlyComponents {
            get {
                return ResourceManager.GetString("TablePeakPresets_OnlyComponents", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string TablePeakPresets_OnlyComponentsWithConcentrationAboveZero {
            get {
                return ResourceManager.GetString("TablePeakPresets_OnlyComponentsWithConcentrationAboveZero", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.String.
        /// </summary>
        public static string TablePeakPresets_PeaksWithConcentrationAboveZero {
            get {
                return ResourceManager.GetString("TablePeakPresets_PeaksWithConcentrationAboveZero", resourceCulture);
            }
        }
    }
}
