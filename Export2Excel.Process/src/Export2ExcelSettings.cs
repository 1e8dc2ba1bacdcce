/*
 * Holds the Excel export options as keyed values read and written through the base settings' Get
 * and Set, with each getter supplying a default when no value is stored. Creating the settings
 * object writes the embedded template workbook to the configured template path when no file is
 * there yet. A separate enum converter turns enum values into display text looked up in the
 * resources, falling back to the standard enum conversion.
 */
using System.ComponentModel;
using System.Globalization;
using System.IO;
using Welnovel.Chromatogram.BaseProcessSettings;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Export2Excel
{
    /// <summary>
    /// 导出Excel、Xlsx
    /// </summary>
    public class Export2ExcelSettings : BaseSettings
    {
        /// <summary>
        /// 模板文件地址
        /// </summary>
        public string TemplateXlsx
        {
            // The default is the Templates data folder joined with the relative path
            // Export2XLSX\Template.xlsx; the constructor puts the embedded template there when the
            // file is missing.
            get { return this.Get("TemplateXlsx",Path.Combine(Analytic3DataPath.Templates,"Export2XLSX\\Template.xlsx")); }
            set { this.Set("TemplateXlsx", value); }
        }
        /// <summary>
        /// 模板表格名称
        /// </summary>
        public string TemplateSheetName
        {
            get { return this.Get("TemplateSheetName",Properties.Resources.SheetReport); }
            set { this.Set("TemplateSheetName", value); }
        }
        /// <summary>
        /// 输出文件夹
        /// </summary>
        public string OutputFolderXlsx
        {
            get { return this.Get("OutputFolderXlsx", Analytic3DataPath.Reports); }
            set { this.Set("OutputFolderXlsx", value); }
        }
        /// <summary>
        /// 输出文件名
        /// </summary>
        public string OutputFileXlsx
        {
            get { return this.Get("OutputFileXlsx",Properties.Resources.SettingsFileNameDefault); }
            set { this.Set("OutputFileXlsx", value); }
        }
        /// <summary>
        /// 峰筛选器
        /// </summary>
        public PeakFilter PeakFilterXlsx
        {
            get { return this.Get("PeakFilterXlsx", PeakFilter.All); }
            set { this.Set("PeakFilterXlsx", value); }
        }
        /// <summary>
        /// 是否打开文件
        /// </summary>
        public bool IsOpenFileXlsx
        {
            get { return this.Get("IsOpenFileXlsx",true); }
            set { this.Set("IsOpenFileXlsx", value); }
        }
        /// <summary>
        /// 是否添加表格
        /// </summary>
        public bool IsAddSheetXlsx
        {
            get { return this.Get("IsAddSheetXlsx", false); }
            set { this.Set("IsAddSheetXlsx", value); }
        }
        /// <summary>
        /// 图表的宽度
        /// </summary>
        public int ImageWidthXlsx
        {
            // Together with the 320 default height, this gives a 640×320 image, a 2:1
            // width-to-height ratio.
            get { return this.Get("ImageWidthXlsx", 640); }
            set { this.Set("ImageWidthXlsx", value); }
        }
        /// <summary>
        /// 图表的高度
        /// </summary>
        public int ImageHeightXlsx
        {
            get { return this.Get("ImageHeightXlsx", 320); }
            set { this.Set("ImageHeightXlsx", value); }
        }
        /// <summary>
        /// 是否添加点
        /// </summary>
        public bool IsAddPoints
        {
            get { return this.Get("IsAddPoints", false); }
            set { this.Set("IsAddPoints", value); }
        }

        /// <summary>
        /// 是否以分组名作为峰名,默认否
        /// </summary>
        public bool IsGroupNameAsPeak
        {
            get { return this.Get("IsGroupNameAsPeak", false); }
            set { this.Set("IsGroupNameAsPeak", value); }
        }

        /// <summary>
        /// 导出Excel用的Settings，继承自
        /// <see cref="BaseSettings"/>
        /// </summary>
        /// <param name="id">设置标识</param>
        /// <param name="data">PluginData的实例</param>
        /// <param name="settings">Extras的实例</param>
        public Export2ExcelSettings(string id, PluginData data, Extras settings)
            : base(id, data, settings)
        {
            // The getter returns the stored path or the default; this runs on every construction
            // but writes nothing once the file exists.
            SaveTemplate(TemplateXlsx);
        }

        private static void SaveTemplate(string fileTemplate)
        {
            // A null or empty path, or an existing file, returns at once, so a template already on
            // disk is never overwritten.
            if(string.IsNullOrEmpty(fileTemplate) || File.Exists(fileTemplate))
            {
                return;
            }
            var buffer = Properties.Resources.Template;
            // GetDirectoryName returns null for a root path, which is why both directory checks
            // below test for null before creating the folder.
            var folder = Path.GetDirectoryName(fileTemplate);

            try
            {
                if(folder != null && !Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                File.WriteAllBytes(fileTemplate, buffer);
            }
            catch
            {
                // The second attempt repeats the directory check, because the first attempt may
                // have thrown before the folder was created; it runs inside the scope returned by
                // SecureUser.Impersonate(false), and if this also throws, the empty catch leaves
                // the template unwritten without raising an error.
                try
                {
                    using(SecureUser.Impersonate(false))
                    {
                        if(folder != null && !Directory.Exists(folder))
                        {
                            Directory.CreateDirectory(folder);
                        }
                        File.WriteAllBytes(fileTemplate, buffer);
                    }
                }
                catch
                {
                }
            }
        }
    }

    /// <summary>
    /// Shows an enum value as localized text when a matching resource entry exists, and otherwise
    /// shows the usual enum name.
    /// </summary>
    internal class ResourceEnumConverter : EnumConverter
    {

        public ResourceEnumConverter(System.Type type)
            : base(type) { }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
        {
            string output = string.Empty;
            if(value is System.Enum && destinationType == typeof(string))
            {
                // The resource key is the enum type name and the value name joined by an
                // underscore, so value Foo of type Bar is looked up as "Bar_Foo" for the given
                // culture.
                output = Properties.Resources.ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value), culture);
            }
            // A missing resource entry leaves output null or empty, and the call falls through to
            // the base EnumConverter; this also handles values that are not enums or targets other
            // than string.
            if(!string.IsNullOrEmpty(output))
            {
                return output;
            }
            else
            {
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }
    }
}
