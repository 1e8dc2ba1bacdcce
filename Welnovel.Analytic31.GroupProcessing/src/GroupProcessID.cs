using Welnovel.Analytic31.CommonClasses;
using System.ComponentModel;

namespace Welnovel.Analytic31.GroupProcessing
{
    /// <summary>
    /// 批处理控件项的ID值定义
    /// </summary>
    public static class GroupProcessIDs
    {
        /// <summary>
        /// 批处理组件的ID
        /// </summary>
        public const string GroupProcessingId = "Welnovel.Analytic31.Calculation.GroupProcessing";
    }

    /// <summary>
    /// 批处理配置窗口类型
    /// </summary>
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum GroupProcessingType
    {
        /// <summary>
        /// 按照样品处理
        /// </summary>
        ProcessBySample,
        /// <summary>
        /// 设定参数
        /// </summary>
        SetupPassportField,
        /// <summary>
        /// 设定按照样品的参数
        /// </summary>
        SetupPassportFieldSample,
        /// <summary>
        /// 制作方法
        /// </summary>
        CreateMethod,
        /// <summary>
        /// 导出
        /// </summary>
        Export,
        /// <summary>
        /// 导入
        /// </summary>
        Import,
        /// <summary>
        /// 删除
        /// </summary>
        Delete,
        /// <summary>
        /// 报告
        /// </summary>
        Report,
    }

    /// <summary>
    /// 批处理色谱图类型
    /// </summary>
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum GroupProcessingChromatogramType
    {
        /// <summary>
        /// 目标
        /// </summary>
        Dest,
        /// <summary>
        /// 原始
        /// </summary>
        Source
    }

    /// <summary>
    /// 批处理配置设置错误
    /// </summary>
    public enum GroupProcessSettingsErrors
    {
        /// <summary>
        /// 批处理配置参数为空
        /// </summary>
        SettingsEmpty,
        /// <summary>
        /// 未选择任何目标色谱图
        /// </summary>
        NoSelectDestChroms,
        /// <summary>
        /// 未选择任何原始色谱图
        /// </summary>
        NoSelectSampleChrom,
        /// <summary>
        /// 未选择需要拷贝的样品信息
        /// </summary>
        NoSelectPassportFieldToCopy,
        /// <summary>
        /// 未指定导出文件名
        /// </summary>
        NoExportFileName,
        /// <summary>
        /// 未选择导入数据类型
        /// </summary>
        NoImportFiles,
        /// <summary>
        /// 未选择导入项目
        /// </summary>
        NoImportProject,
        /// <summary>
        /// 未选择批处理报告类型
        /// </summary>
        WrongReportMode
    }

    /// <summary>
    /// 导出类型
    /// </summary>
    public enum ExportType
    {
        /// <summary>
        /// Zchrx数据
        /// </summary>
        Zchrx,
        /// <summary>
        /// Txt质谱数据
        /// </summary>
        TxtMSD
    }
}
