/*
 * A FastReport report with a typed Settings object and a master flag. Creating one ensures four
 * custom controls are registered with FastReport under the ReportPage category.
 */
using FastReport;
using FastReport.Utils;
using Welnovel.Chromatogram.FReport.Process.Controls;
using Welnovel.Chromatogram.SmartReport.Process.Controls;
using Image = Welnovel.Chromatogram.FReport.Process.Controls.Image;

namespace Welnovel.Chromatogram.SmartReport.Process
{
    using Properties;

    public class SmartReport<T> : Report
    {
        public SmartReport()
        {
            // RegisteredObjects is global, so each type is added only if it is not already found;
            // constructing many reports therefore registers each control once.
            if (RegisteredObjects.FindObject(typeof(ChannelGraph)) == null)
            {
                RegisteredObjects.Add(typeof(ChannelGraph), "ReportPage", Resources.GraphIcon, Resources.ChannelGraphic);
            }
            if (RegisteredObjects.FindObject(typeof(ChromatogramGraphic)) == null)
            {
                RegisteredObjects.Add(typeof(ChromatogramGraphic), "ReportPage", Resources.ChromatogramGraphIcon, Resources.ChromatogramGraphic);
            }
            if (RegisteredObjects.FindObject(typeof(Image)) == null)
            {
                RegisteredObjects.Add(typeof(Image), "ReportPage", Resources.ShowImageIcon, Resources.Image);
            }
            if (RegisteredObjects.FindObject(typeof(UniversalDataControl)) == null)
            {
                // This control's caption is a literal string rather than a resource.
                RegisteredObjects.Add(typeof(UniversalDataControl), "ReportPage", Resources.SpectreIcon, "UniversalDataControl");
            }
        }

        public T Settings { get; set; }
        public bool IsMaster { get; internal set; }
    }
}
