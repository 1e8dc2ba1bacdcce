/*
 * Choices for report output: export format, page orientation and mode (preview, design, print or
 * save).
 */
using System.ComponentModel;

namespace Welnovel.Chromatogram.FReport.Process
{


    public enum ReportFormat { PDF, XLSX, HTML, CSV, TXT, ODS, XPS }

    [TypeConverter(typeof(Helpers.ResourceEnumConverter))]
   public enum PageOrientation { Portrait, Landscape }


    [TypeConverter(typeof(Helpers.ResourceEnumConverter))]
    public enum ReportMode { Preview, Design, Print, Save }



}
