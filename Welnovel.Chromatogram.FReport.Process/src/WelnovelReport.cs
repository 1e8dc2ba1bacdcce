/*
 * Extends the FastReport report with a settings object of type T and, on construction, registers
 * three custom report objects under the "ReportPage" category, each with an icon and display text
 * from resources. The FindObject checks keep each type from being registered twice when several
 * reports are created.
 */
using FastReport.Utils;
using FR = FastReport;
using Welnovel.Chromatogram.FReport.Process.Controls;
using Welnovel.Chromatogram.FReport.Process.Properties;

namespace Welnovel.Chromatogram.FReport.Process
{
    /// <summary>
    /// 带任务设置的报表
    /// </summary>
    /// <typeparam name="T">任务设置类型</typeparam>
    public class WelnovelReport<T> : FR.Report
    {
        /// <summary>
        /// 初始化 Reoprt 对象
        /// </summary>
        public WelnovelReport()
        {
            //注册色谱图控件
            if (RegisteredObjects.FindObject(typeof(ChannelGraph)) == null)
            {
                // The lookup above skips this when the type is already registered, so only the
                // first report instance adds it.
                RegisteredObjects.Add(typeof(ChannelGraph), "ReportPage", Resources.GraphIcon, Resources.ChannelGraphic);
            }
            //注册结果色谱图控件
            if (RegisteredObjects.FindObject(typeof(ChromatogramGraphic)) == null)
            {
                RegisteredObjects.Add(typeof(ChromatogramGraphic), "ReportPage", Resources.ChromatogramGraphIcon,
                                          Resources.ChromatogramGraphic);
            }
            //注册图片控件
            if (RegisteredObjects.FindObject(typeof(Image)) == null)
            {
                // Same guard as the two registrations above.
                RegisteredObjects.Add(typeof(Image), "ReportPage", Resources.ShowImageIcon, Resources.Image);
            }
        }

        /// <summary>
        /// 当前任务信息
        /// </summary>
        public T Settings { get; set; }
    }
}
