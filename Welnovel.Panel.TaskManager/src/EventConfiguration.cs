/*
 * Enumerations for task events: comment tags, event kind (ready item or timed), event progress
 * status, and the two start channels. All except StartChannel carry a resource-based type
 * converter for their display.
 */
using System.ComponentModel;

namespace Welnovel.Panel.TaskManager
{
    [TypeConverter(typeof(Welnovel.Panel.TaskManager.Helpers.ResourceEnumConverter))]
    public enum CommentTag
    {
        AnalysisNumber,
        VialNumber,
        CycleNumber,
        PortNumber,
    }

    /// <summary>
    /// 事件类型
    /// </summary>
    [TypeConverter(typeof(Welnovel.Panel.TaskManager.Helpers.ResourceEnumConverter))]
    public enum EventType
    {
        Ready = 0, //准备项

        Time = 1 //定时
    }

    /// <summary>
    /// 事件状态
    /// </summary>
    [TypeConverter(typeof(Welnovel.Panel.TaskManager.Helpers.ResourceEnumConverter))]
    public enum EventStatus
    {
        Waiting = 0, //等待中

        Processing = 1, //进行中

        Finished = 2, //已完成

        /// <summary>
        /// Status for events switched off, besides the three progress stages.
        /// </summary>
        Disabled = 3,
    }

    /// <summary>
    /// Numbered from 1, so a default-initialized StartChannel is 0 and matches neither member.
    /// </summary>
    public enum StartChannel { Start1 = 1, Start2 = 2 }
}
